/*
 * Hashes a password to 64 lowercase hex characters: SHA-256 over its UTF-8 bytes, two hex digits
 * per byte. Login compares this value with USER.PASSWORD.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IUMS.Manager
{
    public class Applicationpassword
    {
        public string password_gen(string password)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
            }
        }
    }
}
