/*
 * Persisted settings: UI language, email settings and the monitored system structures, serialized
 * to JSON as a whole by SettingsProvider. The Save methods only replace the held reference.
 * Writing to disk is done by the caller.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.Settings
{
    [Serializable]
    [System.AlarusSerializable]
    internal class Settings
    {
        private string _language;
        private EmailSettings _emailSettings;
        private List<MonitoringStructureInfo> _monitoringServersInfo;

        public Settings(
            EmailSettings emailSettings,
            List<MonitoringStructureInfo> monitoringServersInfo,
            string language)
        {
            _emailSettings = emailSettings;
            _monitoringServersInfo = monitoringServersInfo;
            _language = language;
        }

        public string Language => _language;

        /// <summary>
        /// Returns the held list itself, so changes made through it change these settings without
        /// any Save call.
        /// </summary>
        public List<MonitoringStructureInfo> MonitoringServersInfo => _monitoringServersInfo;

        public EmailSettings EmailSettings => _emailSettings;


        public void SaveEmailSettings(EmailSettings emailSettings)
        {
            _emailSettings = emailSettings;
        }

        public void SaveMonitoringServersInfo(List<MonitoringStructureInfo> monitoringServersInfo)
        {
            _monitoringServersInfo = monitoringServersInfo;
        }

        public void SaveLanguage(string language)
        {
            _language = language;
        }
    }
}
