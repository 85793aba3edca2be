/*
 * Contract for storing one workstation report and reading the aggregated monitoring state.
 */
using MiroNex.WebJson;

namespace MiroNex.Common
{
	public interface ITotalMonitoringInfoProvider
	{
		void SaveServerMonitoringInfo(WorkstationInfo oneWorkstationInfo);

		TotalMonitoringInfo GetTotalMonitoringInfo();		
	}
}
