/*
 * Keeps the single monitoring login in memory and in the auth file. The constructor loads it from
 * that file. If no file exists, it creates the user root with an empty password. SaveAuthInfo
 * hashes a password with SHA-1, replaces the in-memory record and rewrites the file. IsUserExists
 * compares a request with the stored pair. Construction and saving share one lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MiroNex.Common;

namespace MiroNex.Settings
{
    public class AuthProvider : IAuthProvider
    {
        private readonly object _saveLocker = new object();
        
        private AuthInfo AuthInfo { get; set; }
        public AuthProvider()
        {
            lock (_saveLocker)
            {
                if (!File.Exists(MonitoringGlobals.AuthFile))
                {
                    // First run: stores root with the SHA-1 hex of an empty password and writes
                    // the file, leaving AuthInfo set.
                    SaveAuthInfo("root", string.Empty);
                    return;
                }

                try
                {
                    var fileText = File.ReadAllText(MonitoringGlobals.AuthFile);
                    AuthInfo = JsonConverter.DeserializeObject<AuthInfo>(fileText);
                }
                catch (Exception e)
                {
                    // After a failed read AuthInfo stays null, so IsUserExists rejects every
                    // request.
                    MonitoringLogger.ErrorLogger.Error( e, "can't read AuthInfo settings. no login is accepted until the file is mended or removed");
                }
            }
        }

        public bool IsUserExists(string userName, string pass,string debugInfo)
        {
            // The null-conditional is needed because AuthInfo is null after a failed read.
            var authDebugInfo = $"MONITORING username={AuthInfo?.UserName}, REQUEST username={userName}";
            
            if (AuthInfo == null || AuthInfo.UserName != userName)
            {
                MonitoringLogger.InfoLogger.Debug($"FAIL '{debugInfo}': {authDebugInfo}");
                return false;
            }

            // The stored value is a hex hash, and pass is compared with it unchanged. A login
            // succeeds only when the caller sends the same 40-character lowercase hex string.
            if (AuthInfo.PassHash != pass)
            {
                MonitoringLogger.InfoLogger.Debug($"FAIL authInfo:{authDebugInfo}");
                return false;
            }

            return true;
        }

        public void SaveAuthInfo(string userName, string pass)
        {
            lock (_saveLocker)
            {
                // A null password is treated as empty before hashing.
                pass = pass ?? string.Empty;

                var debugInfo = $"SET NEW AUTH username={userName}";

                MonitoringLogger.InfoLogger.Debug(debugInfo);

                using (var sha1 = new SHA1Managed())
                {
                    byte[] data = sha1.ComputeHash(Encoding.UTF8.GetBytes(pass));
                    // Each of the 20 hash bytes becomes two lowercase hex digits, giving 40
                    // characters.
                    pass = string.Join("", data.Select(b => b.ToString("x2")).ToArray());
                }

                // The in-memory record changes before the file write, so if the write throws, the
                // new credentials are still active in this process.
                AuthInfo = new AuthInfo(userName, pass);
                var fileText = JsonConverter.SerializeObject(AuthInfo);
                FileTransactionUtils.WriteAllBytes(MonitoringGlobals.AuthFile, Encoding.UTF8.GetBytes(fileText));
            }
        }
    }
}
