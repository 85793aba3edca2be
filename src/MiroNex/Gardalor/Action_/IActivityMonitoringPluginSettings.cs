/*
 * Exposes a getter-only list of monitoring zone GUIDs for plugin settings.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Action_
{
    public interface IActivityMonitoringPluginSettings
    {
        List<Guid> MonitoringZoneIds { get; }
    }
}
