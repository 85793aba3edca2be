/*
 * Shared constants and statics for the monitoring app: brand and app names, file names for auth,
 * settings, the journal database and translation data, the web port, and the process start stamp.
 */
using System;

namespace MiroNex
{
    public class MonitoringGlobals
    {
        public const string Brand = "Brirarel";
        public const string AppName = "MiroNex";
        public const string AuthFileName = "MiroNexAuth.json";
        public const string SettingsFileName = "MiroNexSettings.json";
        public const string DbName = "MiroNexJournal.db";
        public const string MonitoringTranslatingPath = "MonitoringTranlsate.json";
        public const string MonitoringSubjectTranslatingPath = "MonitoringSubjectTranlsate.json";

        public const int WebAppPort = 8889;

        /// <summary>
        /// 1000*60 = 60000 ms, so one minute.
        /// </summary>
        public static int MaxAgentPushPeriodMs = 1000*60;
        /// <summary>
        /// Computed once, on first use of the class, in the same yyyy-MM-dd#HH_mm_ss form that
        /// MonitoringLogger uses for its log folder names.
        /// </summary>
        public static string DateTimeStartApp = DateTime.Now.ToString("yyyy-MM-dd#HH_mm_ss");
    }
}
