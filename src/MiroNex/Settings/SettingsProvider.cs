/*
 * Loads Settings from MonitoringGlobals.SettingsFile once at construction, serves its values under
 * a lock, and rewrites the whole file after each change. A missing or unreadable file leaves
 * defaults in memory: empty email settings, no monitored systems and an empty language. Getters
 * return the references the Settings object holds, not copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MiroNex.Settings
{
    public class SettingsProvider : ISettingsProvider
    {
        private readonly Settings _settings;
        private readonly object _objLocker = new object();

        public SettingsProvider()
        {
            lock (_objLocker)
            {
                // The file is read only here. Later edits to the file on disk are not picked up by
                // this instance.
                _settings = LoadSettings();
            }
        }

        public string GetLanguage()
        {
            lock (_objLocker)
            {
                return _settings.Language;
            }
        }

        public void SetLanguage(string newLanguage)
        {
            lock (_objLocker)
            {
                MonitoringLogger.InfoLogger.Info($"save language: {newLanguage}");

                _settings.SaveLanguage(newLanguage);
                // Each setter serializes and writes the complete settings, not just the value that
                // changed.
                SaveSettings();
            }
        }

        public EmailSettings GetEmailSettings()
        {
            lock (_objLocker)
            {
                return _settings.EmailSettings;
            }
        }
        public void SetEmailSettings(EmailSettings emailSettings)
        {
            lock (_objLocker)
            {
                MonitoringLogger.InfoLogger.Info("save email settings");
                _settings.SaveEmailSettings(emailSettings);
                SaveSettings();
            }
        }

        public void SaveMonitoringServers(List<MonitoringStructureInfo> monitoringStructure)
        {
            lock (_objLocker)
            {
                _settings.SaveMonitoringServersInfo(monitoringStructure);
                SaveSettings();
            }
        }

        public List<MonitoringStructureInfo> GetMonitoringStructureInfos()
        {
            lock (_objLocker)
            {
                // Returns the live list. MonitoringStructureProvider keeps this list and modifies
                // it in place.
                return _settings.MonitoringServersInfo;
            }
        }

        private Settings LoadSettings()
        {
            // These defaults are returned when the file is absent, and they are kept when reading
            // or parsing fails.
            var settings = new Settings(
                EmailSettings.Empty,
                new List<MonitoringStructureInfo>(),
                string.Empty);

            if (!File.Exists(MonitoringGlobals.SettingsFile))
            {
                MonitoringLogger.InfoLogger.Info($"Settings NOT EXIST, create new: {Common.JsonConverter.SerializeObject(settings)}");
                return settings;
            }

            try
            {
                string jsonResult = File.ReadAllText(MonitoringGlobals.SettingsFile);
                settings = Common.JsonConverter.DeserializeObject<Settings>(jsonResult);
                MonitoringLogger.InfoLogger.Info("Read settings");
            }
            catch (Exception e)
            {
                // The failure is only logged. The next setter call then writes the defaults plus
                // that one change over the unreadable file.
                MonitoringLogger.ErrorLogger.Error(e, "can't read monitoring settings");
            }

            return settings;
        }

        private void SaveSettings()
        {
            try
            {
                string jsonResult = Common.JsonConverter.SerializeObject(_settings);
                // The file is written as UTF-8 text.
                Common.FileTransactionUtils.WriteAllBytes(MonitoringGlobals.SettingsFile, Encoding.UTF8.GetBytes(jsonResult));
            }
            catch (Exception e)
            {
                // A failed write is logged and swallowed. The in-memory value keeps the change
                // while the file keeps its older content.
                MonitoringLogger.ErrorLogger.Error(e, "can't read monitoring settings");
            }
        }
    }
}
