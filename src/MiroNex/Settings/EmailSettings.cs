/*
 * Two shapes of outgoing mail configuration. EmailSettings keeps separate Google and Yandex
 * address/token pairs, and EmailSettings.Empty supplies defaults chosen from the UI culture.
 * EmailSettingsDto has a single OAuth address/token pair, differently spelled field names, and
 * writes the authorization type as a name. Both carry the SMTP server, port, password, sender and
 * recipient addresses, mail locale and three flags choosing which problem kinds are mailed.
 */
using System;
using System.Globalization;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using MiroNex.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MiroNex.Settings
{
    [Serializable]
    [GardalorSerializable]
    public class EmailSettings
    {
        public SmtpAuthorizationType SmtpAuthorizationType { get; set; }
        public string GoogleAddress { get; set; }
        public string GoogleRefreshToken { get; set; }

        public string YandexAddress { get; set; }

        public string YandexRefreshToken { get; set; }

        public string AdressTo { get; set; }

        public string AdressFrom { get; set; }

        public string SmtpServerPass { get; set; }

        public string SmtpServerAdress { get; set; }

        public int SmtpServerPort { get; set; }

        public string LanguageLocale { get; set; }

        public bool SendServerType { get; set; }
        public bool SendCameraType { get; set; }
        public bool SendOtherType { get; set; }
        /// <summary>
        /// Leaves every string null, the port 0 and all flags false, unlike Empty.
        /// </summary>
        public EmailSettings()
        {
        }

        public EmailSettings(string adressFrom, string adressTo, string smtpServerAdress,
            int smtpServerPort, string smtpServerPass, string languageLocale, bool sendServerType, bool sendCameraType, bool sendOtherType,
            SmtpAuthorizationType smtpAuthorizationType, string googleAddress, string googleRefreshToken, string yandexAddress, string yandexRefreshToken)
        {
            AdressTo = adressTo;
            SmtpServerAdress = smtpServerAdress;
            SmtpServerPass = smtpServerPass;
            LanguageLocale = languageLocale;
            SendServerType = sendServerType;
            SendCameraType = sendCameraType;
            SendOtherType = sendOtherType;
            SmtpAuthorizationType = smtpAuthorizationType;
            GoogleAddress = googleAddress;
            GoogleRefreshToken = googleRefreshToken;
            YandexAddress = yandexAddress;
            YandexRefreshToken = yandexRefreshToken;
            SmtpServerPort = smtpServerPort;
            AdressFrom = adressFrom;
        }

        /// <summary>
        /// A new instance is built on each access, so callers may change it freely.
        /// </summary>
        public static EmailSettings Empty
        {
            get
            {
                var culture = Thread.CurrentThread.CurrentUICulture;
                var ci = new CultureInfo("ru-RU");
                // CultureInfo equality needs the exact ru-RU culture. A UI culture of ru-RU gives
                // ru, while ru-BY or neutral ru gives en.
                var defaultLocale = Equals(culture, ci) ? "ru" : "en";
                // Defaults: port 25, server-type notices on, camera and other notices off,
                // authorization Other, and every address, password and token empty.
                return new EmailSettings(string.Empty, string.Empty,
                    string.Empty, 25, string.Empty,defaultLocale,true,false,false,SmtpAuthorizationType.Other, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }
    }
    
    public class EmailSettingsDto
    {
        /// <summary>
        /// With Newtonsoft.Json the enum is written and read as its member name rather than a
        /// number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SmtpAuthorizationType SmtpAuthorizationType { get; set; }
        public string OauthAddress { get; set; }
        public string OauthRefreshToken { get; set; }
        public string AddressTo { get; set; }

        public string AddressFrom { get; set; }

        public string SmtpServerPass { get; set; }

        public string SmtpServerAddress { get; set; }

        public int SmtpServerPort { get; set; }

        public string MailLocale { get; set; }

        public bool SendServerErrors { get; set; }
        
        public bool SendCameraErrors { get; set; }
        
        public bool SendOtherErrors { get; set; }
    }
}
