/*
 * Nullable archive and disk error flags for one server, with IsAny summarizing them.
 */
namespace MiroNex.WebJson 
{
[Serializable]
[GardalorSerializable]
public class ArchiveErrors
{
    
    public bool? ErrorDb { get; }
    public bool? ErrorFrameSaving { get; }
    public bool? ErrorAllDrives { get; }
    public bool? ErrorFramesShrinked { get; }
    
    public bool? BadSmartStatus { get; }

    public ArchiveErrors(bool? errorDb, bool? errorFrameSaving, bool? errorAllDrives, bool? errorFramesShrinked, bool? badSmartStatus)
    {
        ErrorDb = errorDb;
        ErrorFrameSaving = errorFrameSaving;
        ErrorAllDrives = errorAllDrives;
        ErrorFramesShrinked = errorFramesShrinked;
        BadSmartStatus = badSmartStatus;
    }

    /// <summary>
    /// Only an exact true counts, so null and false are treated alike. For example, (null, false,
    /// true, null, null) gives true, while all null gives false.
    /// </summary>
    public bool IsAny => ErrorDb == true || ErrorAllDrives == true || ErrorFrameSaving == true || ErrorFramesShrinked == true || BadSmartStatus == true;
}
}
