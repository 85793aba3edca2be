/*
 * Contract that checks a hash and password under an integer encryption type, outputting a salt
 * alongside a boolean result.
 */
namespace Authentication
{
    public interface ICredentialProvider
    {
        public bool TryGetCredentials(string hash, string password, int encryptionType, out string salt);
    }
}
