/*
 * Handles POST api/GetFilteredInfo. It checks the login and pass against the
 * "GetAllMonitoringInfo" right, then returns the service's monitoring snapshot narrowed to the
 * requested server ids and channel ids. A null list applies no filter for its dimension. When both
 * lists are null, the service's object is returned unchanged. Exceptions are logged and rethrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MiroNex.Common;
using MiroNex.WebJson;
using Microsoft.AspNetCore.Mvc;
using System.Linq;

namespace MiroNex.Controllers.FilteredInfo
{
    [Route("api/GetFilteredInfo")]
    [ApiController]
    public class FilteredInfoController : ControllerBase
    {
        private readonly IMonitoringWebApiService _monitoringWebApiService;

        public FilteredInfoController(IMonitoringWebApiService monitoringWebApiService)
        {
            _monitoringWebApiService = monitoringWebApiService;
        }

        [HttpPost]
        public async Task<IActionResult> GetFilteredInfo(string login, string pass,
            [FromBody] FilteredInfoRequestParams filteredInfoRequestParams)
        {
            try
            {
                // A failed check returns 401 before any data is fetched.
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, "GetAllMonitoringInfo"))
                    return Unauthorized();

                var filteredMonitoringInfo = GetFilteredMonitoringInfo(filteredInfoRequestParams);

                return Ok(filteredMonitoringInfo);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);

                // The rethrow keeps the original stack, so the framework still sees the failure
                // after it is logged.
                throw;
            }
        }

        private TotalMonitoringInfo GetFilteredMonitoringInfo(FilteredInfoRequestParams filteredInfoRequestParams)
        {
            var fullMonitoringInfo = _monitoringWebApiService.GetAllInfo();

            // Only null turns a filter off. An empty array matches nothing, so AvailableServers =
            // [] yields no servers.
            if (filteredInfoRequestParams.AvailableServers == null && filteredInfoRequestParams.AvailableChannels == null)
                return fullMonitoringInfo;

            // IntersectBy keeps servers in their original order, and only the first server for
            // each matching ServerId.
            var filteredServers = filteredInfoRequestParams.AvailableServers != null ? fullMonitoringInfo.Servers.IntersectBy(filteredInfoRequestParams.AvailableServers, server => server.ServerId)
                .ToList() : fullMonitoringInfo.Servers;

            var filteredMonitoringInfo = new TotalMonitoringInfo(filteredServers);

            // With no channel filter, the servers keep all their cameras.
            if (filteredInfoRequestParams.AvailableChannels == null) return filteredMonitoringInfo;

            var availableChannels = filteredInfoRequestParams.AvailableChannels;

            // Both camera lists are cut to the requested channel ids, matched by Id, so the two
            // lists keep the same set of channels. They are cut on copies of the answer's servers,
            // so the stored state keeps all its cameras.
            filteredMonitoringInfo = new TotalMonitoringInfo(JsonConverter.DeserializeObject<List<WorkstationInfo>>(
                JsonConverter.SerializeObject(filteredMonitoringInfo.Servers)));
            // With channels [A], a server with cameras A and B keeps only A. A server with neither
            // keeps an empty list but stays in the result.
            foreach (var server in filteredMonitoringInfo.Servers)
            {
                // When ServerInfo is null, the null-conditional assignment is skipped and its
                // right side is not evaluated.
                server.ServerInfo?.Cameras = server.ServerInfo.Cameras.IntersectBy(availableChannels, channel => channel.Id)
                    .ToList();

                server.Cameras = server.Cameras.IntersectBy(availableChannels, channel => channel.Id).ToList();
            }

            return filteredMonitoringInfo;
        }
    }

    /// <summary>
    /// Bound from the JSON request body. Each array holds ids to keep, and null means that
    /// dimension is not filtered.
    /// </summary>
    public record FilteredInfoRequestParams
    {
        public Guid[]? AvailableServers { get; init; }
        public Guid[]? AvailableChannels { get; init; }
    }
}
