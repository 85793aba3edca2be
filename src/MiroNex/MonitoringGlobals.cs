/*
 * Central constants for the service: brand and app names, the web port, file names, and file paths
 * built from the executable's base directory. Path properties are recomputed on every read, and
 * the two translation files sit in a Translate subfolder.
 */
using System.Runtime.InteropServices;

namespace MiroNex;

public class MonitoringGlobals
{
    public const string Brand = "Brirarel";
    public const string AppName = "MiroNex";
    public const int WebAppPort = 8889;
    public const string AuthFileName = "MiroNexAuth.json";
    public const string SettingsFileName = "MiroNexSettings.json";
    
    public const string DbFileName = "MiroNexJournal.db";
    /// <summary>
    /// A mutable static rather than a const; 60_000 ms is one minute.
    /// </summary>
    public static int MaxAgentPushPeriodMs = 60_000;
    /// <summary>
    /// Captured once, when the class is first initialized, in the same yyyy-MM-dd#HH_mm_ss form
    /// used for log folder names.
    /// </summary>
    public static string DateTimeStartApp = DateTime.Now.ToString("yyyy-MM-dd#HH_mm_ss");

    public const string TranslateDirectoryName = "Translate";
    public const string MonitoringTranslatingFileName = "MonitoringTranslate.json";
    public const string MonitoringSubjectTranslatingFileName = "MonitoringSubjectTranslate.json";
    public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    public static string AppDirectory => AppDomain.CurrentDomain.BaseDirectory;
    public static string AuthFile => Path.Combine(AppDirectory, AuthFileName);
    public static string SettingsFile => Path.Combine(AppDirectory, SettingsFileName);
    public static string DbFile => Path.Combine(AppDirectory, DbFileName);
    public static string MonitoringTranslatingFile => Path.Combine(AppDirectory, TranslateDirectoryName, MonitoringTranslatingFileName);

    public static string MonitoringSubjectTranslatingFile => Path.Combine(AppDirectory, TranslateDirectoryName, MonitoringSubjectTranslatingFileName);
}
