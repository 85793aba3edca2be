/*
 * Contract for persisted settings: interface language, email settings, and the list of monitoring
 * structure entries, saved and read as a whole.
 */
using System.Collections.Generic;

namespace MiroNex.Settings
{
	public interface ISettingsProvider
	{
		string GetLanguage();

		void SetLanguage(string newLanguage);

		EmailSettings GetEmailSettings();

		void SetEmailSettings(EmailSettings emailSettings);

		void SaveMonitoringServers(List<MonitoringStructureInfo> monitoringStructure);

		List<MonitoringStructureInfo> GetMonitoringStructureInfos();

	}
}
