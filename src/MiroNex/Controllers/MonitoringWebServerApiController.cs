/*
 * Exposes the monitoring service over HTTP under the api route prefix, with each action delegating
 * to IMonitoringWebApiService. Most actions first pass the caller's login, password and an
 * operation name to CheckAuthInfo and answer 401 on failure; ChangeLanguage and GetLanguage make
 * no such check. Credentials arrive either inside a SerializedDataWithAuth body or as query
 * parameters. Every action logs any exception and rethrows it, leaving the error response to the
 * ASP.NET Core pipeline. The emailsettings GET and POST pair translates between the stored
 * EmailSettings and the flatter EmailSettingsDto, copying only the fields of the selected SMTP
 * route.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MiroNex.Settings;
using MiroNex.WebJson;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace MiroNex.Controllers
{
    [ApiController]
    [Route("api")]
    public class MonitoringWebServerApiController : ControllerBase
    {
        private readonly IMonitoringWebApiService _monitoringWebApiService;

        public MonitoringWebServerApiController(IMonitoringWebApiService monitoringWebApiService)
        {
            _monitoringWebApiService = monitoringWebApiService;
        }

        [Route("DetachServer")]
        [HttpPost]
        public async Task<IActionResult> DetachServer([FromBody]SerializedDataWithAuth<string> request)
        {
            try
            {
                var login = request.Login;
                var pass = request.Password;
                // The id is parsed before the credential check, so a malformed or missing id
                // throws and is logged even when the credentials are bad.
                var serverId = Guid.Parse(request.Data);
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(DetachServer)))
                    return Unauthorized();
                _monitoringWebApiService.DetachServer(serverId);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }           
        }

        /// <summary>
        /// Runs without CheckAuthInfo; the new language comes from the query string.
        /// </summary>
        [Route("ChangeLanguage")]
        [HttpGet]
        public async Task<IActionResult> ChangeLanguage(string newLanguage)
        {
            try
            {
                _monitoringWebApiService.ChangeLanguage(newLanguage);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Also runs without CheckAuthInfo.
        /// </summary>
        [Route("GetLanguage")]
        [HttpGet]
        public async Task<IActionResult> GetLanguage()
        {
            try
            {
                var language = _monitoringWebApiService.GetLanguage();
                return Ok(language);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Reads the raw body itself instead of using model binding, so it can decompress gzip
        /// payloads before parsing the JSON.
        /// </summary>
        [Route("SaveMonitoringInfo")]
        [HttpPost]
        public async Task<IActionResult> SaveMonitoringInfo()
        {
            try
            {
                Stream requestContent = Request.Body;
                var headers = Request.Headers;
                string requestBody;
                // Decompresses when any request header's whole value is "gzip", such as
                // Content-Encoding: gzip; otherwise it reads the body as plain text.
                if (headers.Values.Contains("gzip"))
                {
                    using (var gZipStream = new GZipStream(requestContent, CompressionMode.Decompress))
                    {
                        using (var streamReader = new StreamReader(gZipStream))
                        {
                            requestBody = await streamReader.ReadToEndAsync();
                        }
                    }
                }
                else
                {
                    using (var streamReader = new StreamReader(requestContent))
                    {
                        requestBody = await streamReader.ReadToEndAsync();
                    }
                }
                // Credentials travel inside the payload. Deserialization runs before the auth
                // check, so malformed JSON throws and is logged regardless of the credentials.
                var data = JsonConvert.DeserializeObject<SerializedDataWithAuth<WorkstationInfo>>(requestBody);
                var login = data.Login;
                var pass = data.Password;
                var monitoringInfo = data.Data;
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SaveMonitoringInfo)))
                    return Unauthorized();
                _monitoringWebApiService.SaveMonitoringInfo(monitoringInfo);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        [Route("GetAllInfo")]
        [HttpGet]
        public async Task<IActionResult> GetAllInfo(string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(GetAllInfo)))
                    return Unauthorized();
                var allMonitoringInfo = _monitoringWebApiService.GetAllInfo();
                return Ok(allMonitoringInfo);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }
        
        /// <summary>
        /// Credentials and the server structure arrive together in the JSON body.
        /// </summary>
        [Route("SaveMonitoringServers")]
        [HttpPost]
        public async Task<IActionResult> SaveMonitoringServers([FromBody]SerializedDataWithAuth<MonitoringStructureInfo> request)
        {
            try
            {
                var login = request.Login;
                var pass = request.Password;
                var monitoringStructureInfo = request.Data;
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SaveMonitoringServers)))
                    return Unauthorized();
                _monitoringWebApiService.SaveMonitoringServers(monitoringStructureInfo);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Returns the full stored EmailSettings, unlike the emailsettings route, which copies only
        /// the selected route's fields into a DTO.
        /// </summary>
        [Route("GetEmailSettings")]
        [HttpGet]
        public async Task<IActionResult> GetEmailSettings(string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(GetEmailSettings)))
                    return Unauthorized();
                var emailSettings = _monitoringWebApiService.GetEmailSettings();
                return Ok(emailSettings);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Lets a client verify its credentials; answers 200 or 401 with no body.
        /// </summary>
        [Route("CheckAuthInfo")]
        [HttpGet]
        public async Task<IActionResult> CheckAuthInfo(string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(CheckAuthInfo)))
                    return Unauthorized();
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Settings arrive as a JSON string in the jsonData query parameter and are deserialized
        /// only after the credential check passes.
        /// </summary>
        [Route("SetEmailSettings")]
        [HttpGet]
        public async Task<IActionResult> SetEmailSettings(string jsonData, string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SetEmailSettings)))
                    return Unauthorized();
                var emailSettings = JsonConvert.DeserializeObject<EmailSettings>(jsonData);
                _monitoringWebApiService.SetEmailSettings(emailSettings);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        [Route("emailsettings")]
        [HttpGet]
        public async Task<IActionResult> GetMonitoringEmailSettings(string login, string pass)
        {
            try
            {
                // Checked under the SetEmailSettings operation name, the same name its POST
                // counterpart uses.
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SetEmailSettings)))
                    return Unauthorized();
                var emailSettings = _monitoringWebApiService.GetEmailSettings();
                var smtpAuthorizationType = emailSettings.SmtpAuthorizationType;
                var emailSettingsDto = new EmailSettingsDto
                {
                    AddressFrom = emailSettings.AdressFrom,
                    MailLocale = emailSettings.LanguageLocale,
                    SendServerErrors = emailSettings.SendServerType,
                    SendCameraErrors = emailSettings.SendCameraType,
                    SendOtherErrors = emailSettings.SendOtherType,
                    SmtpAuthorizationType = smtpAuthorizationType
                };
                // Only the selected route's fields are copied. For example, with Google the DTO
                // carries OauthAddress and OauthRefreshToken but leaves the SMTP fields and
                // AddressTo unset.
                switch (smtpAuthorizationType)
                {
                    case SmtpAuthorizationType.Google:
                        emailSettingsDto.OauthAddress = emailSettings.GoogleAddress;
                        emailSettingsDto.OauthRefreshToken = emailSettings.GoogleRefreshToken;
                        break;
                    case SmtpAuthorizationType.Yandex:
                        emailSettingsDto.OauthAddress = emailSettings.YandexAddress;
                        emailSettingsDto.OauthRefreshToken = emailSettings.YandexRefreshToken;
                        break;
                    case SmtpAuthorizationType.Other:
                        emailSettingsDto.SmtpServerAddress = emailSettings.SmtpServerAdress;
                        emailSettingsDto.SmtpServerPass = emailSettings.SmtpServerPass;
                        emailSettingsDto.SmtpServerPort = emailSettings.SmtpServerPort;
                        emailSettingsDto.AddressTo = emailSettings.AdressTo;
                        break;
                    default:
                        // An enum value outside the three cases throws here; the catch logs it and
                        // rethrows.
                        throw new ArgumentOutOfRangeException($"Unknown SmtpAuthorizationType value: {smtpAuthorizationType}");
                }

                return Ok(emailSettingsDto);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }
        
        /// <summary>
        /// Mirrors the GET route: the DTO comes in the body and the credentials in the query
        /// string. A fresh EmailSettings is built, so it holds only the common fields plus those of
        /// the selected route.
        /// </summary>
        [Route("emailsettings")]
        [HttpPost]
        public async Task<IActionResult> SaveMonitoringEmailSettings([FromBody]EmailSettingsDto emailSettingsJson, string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SetEmailSettings)))
                    return Unauthorized();
                var smtpAuthorizationType = emailSettingsJson.SmtpAuthorizationType;
                var emailSettings = new EmailSettings
                {
                    AdressFrom = emailSettingsJson.AddressFrom,
                    LanguageLocale = emailSettingsJson.MailLocale,
                    SendServerType = emailSettingsJson.SendServerErrors,
                    SendCameraType = emailSettingsJson.SendCameraErrors,
                    SendOtherType = emailSettingsJson.SendOtherErrors,
                    SmtpAuthorizationType = smtpAuthorizationType
                };
                // The address that must be present depends on the route: the OAuth mailbox for
                // Google and Yandex, and the sender address for Other.
                bool isAddressEmpty;
                switch (smtpAuthorizationType)
                {
                    case SmtpAuthorizationType.Google:
                        emailSettings.GoogleAddress = emailSettingsJson.OauthAddress;
                        emailSettings.GoogleRefreshToken = emailSettingsJson.OauthRefreshToken;
                        isAddressEmpty = string.IsNullOrEmpty(emailSettings.GoogleAddress);
                        break;
                    case SmtpAuthorizationType.Yandex:
                        emailSettings.YandexAddress = emailSettingsJson.OauthAddress;
                        emailSettings.YandexRefreshToken = emailSettingsJson.OauthRefreshToken;
                        isAddressEmpty = string.IsNullOrEmpty(emailSettings.YandexAddress);
                        break;
                    case SmtpAuthorizationType.Other:
                        emailSettings.SmtpServerAdress = emailSettingsJson.SmtpServerAddress;
                        emailSettings.SmtpServerPass = emailSettingsJson.SmtpServerPass;
                        emailSettings.SmtpServerPort = emailSettingsJson.SmtpServerPort;
                        emailSettings.AdressTo = emailSettingsJson.AddressTo;
                        isAddressEmpty = string.IsNullOrEmpty(emailSettings.AdressFrom);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Unknown SmtpAuthorizationType value: {smtpAuthorizationType}");
                }

                // Rejects the request with 400 before anything is saved.
                if (isAddressEmpty)
                    return BadRequest("Address must be specified");
                _monitoringWebApiService.SetEmailSettings(emailSettings);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// The current credentials must pass before they are replaced with newLogin and newPass;
        /// all four values come from the query string.
        /// </summary>
        [Route("SetAuth")]
        [HttpGet]
        public async Task<IActionResult> SetAuth(string login, string pass, string newLogin, string newPass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(SetAuth)))
                    return Unauthorized();
                _monitoringWebApiService.SetAuth(newLogin, newPass);
                return Ok();
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }

        [Route("GetWithFilter")]
        [HttpGet]
        public async Task<IActionResult> GetWithFilter(string jsonData, string login, string pass)
        {
            try
            {
                if (!_monitoringWebApiService.CheckAuthInfo(login, pass, nameof(GetWithFilter)))
                    return Unauthorized();
                // jsonData is handed to the service as a raw string, and the awaited result is
                // returned as JSON.
                var browserProblems = await _monitoringWebApiService.GetWithFilterBrowserProblemsAsync(jsonData);
                return Ok(browserProblems);
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e);
                throw;
            }
        }
    }
}
