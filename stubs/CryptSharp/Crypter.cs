// Stand-in for CryptSharp, which no package registry serves: only the Blowfish (bcrypt) crypter that
// FENROBEX.Security's Encryption calls (GenerateSalt, Crypt), handing the work on to BCrypt.Net-Next.

namespace CryptSharp
{
    public static class Crypter
    {
        private static readonly BlowfishCrypter _Blowfish = new BlowfishCrypter();

        public static BlowfishCrypter Blowfish
        {
            get { return _Blowfish; }
        }
    }

    public class BlowfishCrypter
    {
        /// <summary>
        /// A new random bcrypt salt ("$2a$NN$" and 22 salt characters) with 2^rounds iterations.
        /// </summary>
        public string GenerateSalt(int rounds)
        {
            return BCrypt.Net.BCrypt.GenerateSalt(rounds);
        }

        /// <summary>
        /// The bcrypt hash of the password with the given salt.
        /// </summary>
        public string Crypt(string password, string salt)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, salt);
        }
    }
}
