/*
 * Scheduled report settings that carry a replaceable list of zone GUIDs and can be compared for
 * equality with any scheduled report settings.
 */
using System;
using System.Collections.Generic;
using Gardalor.ScheduledReports;

namespace Gardalor.Action_
{
    public interface IActivityMonitoringScheduledReportSettings : IScheduledReportSettings, IEquatable<IScheduledReportSettings>
    {
        List<Guid> ZoneIds { get; set; }
    }
}
