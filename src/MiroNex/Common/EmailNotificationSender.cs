/*
 * Sends email alerts for detected problems through one of three routes chosen by the stored
 * SmtpAuthorizationType: Gmail's REST send endpoint, Yandex SMTP with OAuth2, or a user-configured
 * SMTP server with a password. SendNotification reads the email settings. It drops the alert if
 * the chosen route lacks its address or if the problem's category (server, camera or other) is
 * switched off, and otherwise dispatches it. The OAuth routes first exchange the stored refresh
 * token for an access token and keep it in _actualAccessToken, and they send only when that
 * refresh reports success. Every route splits the recipient list, then builds and sends one
 * message per address, logging failures per recipient so one bad address does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using MiroNex.ProblemsDetector;
using MiroNex.Settings;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using SmtpClient = MailKit.Net.Smtp.SmtpClient;

namespace MiroNex.Common
{
    public class EmailNotificationSender : INotificationSender
    {
        /// <summary>
        /// Holds the access token from the latest successful refresh. SendGoogleMessage and
        /// SendYandexMessage read it, which is why PrepareAndSendMailMessage refreshes before each
        /// OAuth send.
        /// </summary>
        private string _actualAccessToken;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IMonitoringStructureProvider _monitoringStructureProvider;

        /// <summary>
        /// Problem ids treated as server problems; SendServerType decides whether they are sent.
        /// </summary>
        private readonly List<Guid> _serverTypes = new List<Guid>
            {ProblemIdentifiers.ComputerNotResponsingId, ProblemIdentifiers.ServerNotResponsingId};

        /// <summary>
        /// Problem ids treated as camera problems; SendCameraType decides whether they are sent,
        /// and GetEmailSubject gives all of them one shared subject.
        /// </summary>
        private readonly List<Guid> _camerasTypes = new List<Guid>
        {
            ProblemIdentifiers.MainVideoErrorId,
            ProblemIdentifiers.AltVideoErrorId,
            ProblemIdentifiers.SoundErrorId
        };
        
        /// <summary>
        /// Client id and secret sent with the Google refresh-token request.
        /// </summary>
        private string _googleClientId = "GOOGLE_CLIENT_ID";
        private string _googleClientSecret = "GOOGLE_CLIENT_SECRET";
        private string _googleSmtpServer = "smtp.gmail.com";

        /// <summary>
        /// Client id and secret sent with the Yandex refresh-token request; _yandexSmtpServer is
        /// the host SendYandexMessage connects to.
        /// </summary>
        private string _yandexClientId = "YANDEX_CLIENT_ID";
        private string _yandexClientSecret = "YANDEX_CLIENT_SECRET";
        private string _yandexSmtpServer = "smtp.yandex.com";

        public EmailNotificationSender(ISettingsProvider settingsProvider, IMonitoringStructureProvider monitoringStructureProvider)
        {
            _settingsProvider = settingsProvider;
            _monitoringStructureProvider = monitoringStructureProvider;
        }

        /// <summary>
        /// Settings are fetched from the provider on every call rather than cached in this class.
        /// </summary>
        public void SendNotification(Problem notification)
        {
            var settings = _settingsProvider.GetEmailSettings();
            if (!ShouldSendNotification(notification, settings)) 
                return;
            PrepareAndSendMailMessage(notification, settings);
        }

        /// <summary>
        /// Returns false when the selected route has no address configured; otherwise the result is
        /// the flag for the problem's category. Server ids are checked before camera ids, and any
        /// id in neither list falls to SendOtherType. Example: SoundErrorId with SendCameraType
        /// false is dropped even if SendOtherType is true.
        /// </summary>
        private bool ShouldSendNotification(Problem notification, EmailSettings settings) 
        {
            if (settings.SmtpAuthorizationType == SmtpAuthorizationType.Other && string.IsNullOrEmpty(settings.SmtpServerAdress))
                return false;
            if (settings.SmtpAuthorizationType == SmtpAuthorizationType.Google && string.IsNullOrEmpty(settings.GoogleAddress))
                return false;
            if (settings.SmtpAuthorizationType == SmtpAuthorizationType.Yandex && string.IsNullOrEmpty(settings.YandexAddress))
                return false;
            
            if (_serverTypes.Contains(notification.ProblemId))
                return settings.SendServerType;
            if (_camerasTypes.Contains(notification.ProblemId))
                return settings.SendCameraType;
            return settings.SendOtherType;

        }

        private void PrepareAndSendMailMessage(Problem notification, EmailSettings settings)
        {
            if (settings.SmtpAuthorizationType == SmtpAuthorizationType.Google)
            {
                // Result blocks until the asynchronous refresh finishes, so _actualAccessToken is
                // set before the send reads it. A false result skips sending; a non-200 reply
                // produces no log entry.
                var result = RefreshGoogleToken(settings);
                if(result.Result)
                    SendGoogleMessage(notification, settings);
            }
            else if (settings.SmtpAuthorizationType == SmtpAuthorizationType.Yandex)
            {
                var result = RefreshYandexToken(settings);
                if(result.Result)
                    SendYandexMessage(notification, settings);
            }
            else
            {
                // Any type other than Google or Yandex, including Other, uses the configured SMTP
                // server.
                SendMessageFromUsersSmtpServerUseMailKit(notification, settings);
            }
        }

        /// <summary>
        /// The body is two localized lines in the configured mail locale. The first describes the
        /// server, built from a Problem whose id is Guid.Empty and whose arguments are the server's
        /// name and IP; the second is the problem's own description.
        /// </summary>
        private string GetEmailMessageBody(Problem notification)
        {
            var serverName = _monitoringStructureProvider.GetServerNameById(notification.ServerId);
            var serverIp = _monitoringStructureProvider.GetServerIpById(notification.ServerId);
            var serverDescr = new Problem(Guid.Empty, new object[] { serverName, serverIp });
            var serverDescription = serverDescr.GetLocalizedDescription(_settingsProvider.GetEmailSettings().LanguageLocale);
            var mailDescription = notification.GetLocalizedDescription(_settingsProvider.GetEmailSettings().LanguageLocale);
            return serverDescription +"\n" + mailDescription;
        }

        /// <summary>
        /// Unknown locales fall back to the English subject table. Camera problems are mapped to
        /// MainVideoErrorId first, so main video, alternate video and sound errors share one
        /// subject.
        /// </summary>
        private string GetEmailSubject(Problem notification)
        {
            var languageLocale = _settingsProvider.GetEmailSettings().LanguageLocale;
            if (!ProblemsLocalization.TranslatedSubjectsDictionary.TryGetValue(languageLocale, out var translatedSubjects))
                translatedSubjects = ProblemsLocalization.TranslatedSubjectsDictionary["en"];
            var problemType = notification.ProblemId;
            if (_camerasTypes.Contains(problemType))
                problemType = ProblemIdentifiers.MainVideoErrorId;
            return translatedSubjects[problemType];
        }

        private void SendMessageFromUsersSmtpServerUseMailKit(Problem notification, EmailSettings settings)
        {
            // A null AdressTo makes Split throw here, outside the per-recipient try, so the
            // exception leaves SendNotification.
            var addressees = SplitAddresses(settings.AdressTo);
            foreach (var addressTo in addressees)
            {
                try
                {
                    // Each recipient gets its own message and its own connection; an exception for
                    // one address is logged and the loop moves on.
                    var mailMessage = CreateNotificationMessage(notification, settings.AdressFrom, addressTo);
                    MonitoringLogger.InfoLogger.Info("sending email to " + addressTo);
                    using (var client = new SmtpClient())
                    {
                        client.Connect(settings.SmtpServerAdress, settings.SmtpServerPort, SecureSocketOptions.Auto);
                        // Removing XOAUTH2 keeps MailKit from picking OAuth2 on this server, so
                        // the password login below is used.
                        client.AuthenticationMechanisms.Remove("XOAUTH2");
                        // Login happens only when both the sender address and the password are
                        // set; otherwise the message goes out without authenticating.
                        if (!string.IsNullOrEmpty(settings.AdressFrom) && !string.IsNullOrEmpty(settings.SmtpServerPass))
                            client.Authenticate(settings.AdressFrom, settings.SmtpServerPass);
                        client.Send(mailMessage);
                        client.Disconnect(true);
                    }
                }
                catch (Exception e)
                {
                    MonitoringLogger.ErrorLogger.Error(e, "sendmail" + addressTo);
                }
            }
        }
        
        private void SendGoogleMessage(Problem notification, EmailSettings settings)
        {
            var addressees = SplitAddresses(settings.AdressTo);
            
            foreach (var addressTo in addressees)
            {
                try
                {
                    var mailMessage = CreateNotificationMessage(notification, settings.GoogleAddress, addressTo);
                    // The sender's Gmail address forms the user segment of the send URL.
                    var url = "https://www.googleapis.com/gmail/v1/users/" + settings.GoogleAddress + "/messages/send";

                    string json;
                    HttpWebResponse response;
                    using (var memory = new MemoryStream())
                    {
                        mailMessage.WriteTo(memory);
                        var arrBytes = memory.ToArray();
                        var arrBase64 = Convert.ToBase64String(arrBytes);
                        // Swapping '+' and '/' for '-' and '_' turns standard Base64 into the
                        // URL-safe alphabet that the Gmail raw field expects; the padding is kept.
                        var modifiedB64 = arrBase64.Replace('+', '-').Replace('/', '_');
                        var body = new Dictionary<string, string> { { "raw", modifiedB64 } };
                        json = JsonConverter.SerializeObject(body);
                    }

                    using (response = SendGoogleRequest(url, _actualAccessToken, json))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // Skips the error log below; the using block still disposes the
                            // response.
                            continue;
                        }
                        MonitoringLogger.ErrorLogger.Error("Failed to send email (Google) to " + addressTo + 
                                                           $"status code = {response.StatusCode}");
                    }
                }
                catch (Exception e)
                {
                    (e as WebException)?.Response?.Dispose();
                    // GetResponse throws WebException for error status codes, so those failures
                    // land here rather than at the StatusCode check; any response the exception
                    // carries is disposed just before this log.
                    MonitoringLogger.ErrorLogger.Error($"Failed to send email (Google) to {addressTo}, ex={e}");
                }
            }
        }
        
        /// <summary>
        /// POSTs the JSON with a Bearer header and returns the response undisposed, so the caller
        /// owns it and must dispose it. Error status codes surface as a thrown WebException, not as
        /// a returned response.
        /// </summary>
        private HttpWebResponse SendGoogleRequest(string url, string accessToken, string jsonData)
        {
            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            var bearer = "Bearer " + accessToken;
            request.Headers.Add(HttpRequestHeader.Authorization, bearer);
            
            using (var stream = request.GetRequestStream())
            {
                var data = Encoding.UTF8.GetBytes(jsonData);
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }

            return (HttpWebResponse) request.GetResponse();
        }

        private void SendYandexMessage(Problem notification, EmailSettings settings)
        {
            var addressees = SplitAddresses(settings.AdressTo);
            foreach (var addressTo in addressees)
            {
                try
                {
                    var mailMessage = CreateNotificationMessage(notification, settings.YandexAddress, addressTo);
                    using (var client = new SmtpClient())
                    {
                        // Port 0 lets MailKit choose the default port for
                        // SecureSocketOptions.Auto.
                        client.Connect(_yandexSmtpServer, 0, SecureSocketOptions.Auto);
                        // Authenticates with SASL OAuth2, using the mailbox address and the token
                        // stored by the preceding RefreshYandexToken call.
                        var oauth = new SaslMechanismOAuth2(settings.YandexAddress, _actualAccessToken);
                        client.Authenticate(oauth);
                        client.Send(mailMessage);
                        client.Disconnect(true);
                    }
                }
                catch (Exception e)
                {
                    MonitoringLogger.ErrorLogger.Error($"Failed to send email (yandex) to {addressTo}, ex={e}");
                }
            }
        }

        /// <summary>
        /// Builds a System.Net.Mail message with UTF-8 headers, subject and body, then uses
        /// MimeKit's explicit conversion so that all three routes send a MimeMessage. Invalid,
        /// empty or null addresses throw from MailAddress, and each caller catches this per
        /// recipient.
        /// </summary>
        private MimeMessage CreateNotificationMessage(Problem notification, string addressFrom, string addressTo)
        {
            var mailMessage = new MailMessage(new MailAddress(addressFrom), new MailAddress(addressTo))
            {
                Subject = GetEmailSubject(notification),
                HeadersEncoding = Encoding.UTF8,
                SubjectEncoding = Encoding.UTF8,
                Body = GetEmailMessageBody(notification),
                BodyEncoding = Encoding.UTF8
            };
            return (MimeMessage)mailMessage;
        }
        
        /// <summary>
        /// Runs the OAuth refresh-token grant by posting the client credentials and the stored
        /// refresh token as form data. On HTTP 200 it stores access_token from the JSON reply and
        /// returns true. A non-200 status or a null deserialization returns false without logging;
        /// an exception is logged and also returns false.
        /// </summary>
        private async Task<bool> RefreshYandexToken(EmailSettings settings)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var dataMap = new Dictionary<string, string>
                    {
                        {"client_id", _yandexClientId},
                        {"client_secret", _yandexClientSecret},
                        {"refresh_token", settings.YandexRefreshToken},
                        {"grant_type", "refresh_token"}
                    };
                    var content = new FormUrlEncodedContent(dataMap.ToList());
                    var result = await client.PostAsync("https://oauth.yandex.ru/token", content)
                        .ConfigureAwait(false);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        var resultStr = await result.Content.ReadAsStringAsync();
                        var resp = JsonConverter.DeserializeObject<AccessTokenResponse>(resultStr);
                        if (resp != null)
                        {
                            _actualAccessToken = resp.access_token;
                            MonitoringLogger.InfoLogger.Info("new access token received");
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MonitoringLogger.ErrorLogger.Error($"Could not update the token for yandex, ex ={ex}");
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Performs the same refresh-token exchange as RefreshYandexToken, against Google's token
        /// endpoint with the Google credentials and refresh token.
        /// </summary>
        private async Task<bool> RefreshGoogleToken(EmailSettings settings)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var dataMap = new Dictionary<string, string>
                    {
                        {"client_id", _googleClientId},
                        {"client_secret", _googleClientSecret},
                        {"refresh_token", settings.GoogleRefreshToken},
                        {"grant_type", "refresh_token"}
                    };
                    var content = new FormUrlEncodedContent(dataMap.ToList());
                    var result = await client.PostAsync("https://www.googleapis.com/oauth2/v4/token", content)
                        .ConfigureAwait(false);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        var resultStr = await result.Content.ReadAsStringAsync();
                        var resp = JsonConverter.DeserializeObject<AccessTokenResponse>(resultStr);
                        if (resp != null)
                        {
                            _actualAccessToken = resp.access_token;
                            MonitoringLogger.InfoLogger.Info("new access token received");
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MonitoringLogger.ErrorLogger.Error($"Failed to update the token for Google, EX ={ex}");
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Splits on commas, semicolons and line breaks, drops empty pieces and trims each
        /// remaining piece. Example: "a@x; b@y,\r\nc@z" gives "a@x", "b@y" and "c@z". A piece made
        /// only of spaces survives the split and becomes an empty string after trimming.
        /// </summary>
        private string[] SplitAddresses(string addresses)
        {
            string[] substrings = addresses.Split(new[] {",", ";", "\r\n","\n"}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < substrings.Length; i++)
                substrings[i] = substrings[i].Trim();
            return substrings;
        }
    }

    /// <summary>
    /// Receives the token endpoint's JSON reply; the field name matches the access_token key, so
    /// Newtonsoft fills it without attributes.
    /// </summary>
    public class AccessTokenResponse
    {
        public string access_token;
    }
}
