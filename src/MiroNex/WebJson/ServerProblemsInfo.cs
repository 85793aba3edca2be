/*
 * Server-level problem flags plus nested ArchiveErrors; unlike the archive flags, these are plain
 * bools.
 */
namespace MiroNex.WebJson;

[Serializable]
[GardalorSerializable]
public class ServerProblemsInfo
{
    public bool LicenseProblem { get; set; }
    public bool NoConfigSynchronization { get; set; }
    public bool SubSystemsOverload { get; set; }
    public bool ReservedModeActivated { get; set; }
    public ArchiveErrors ArchiveErrors { get; set; }
}
