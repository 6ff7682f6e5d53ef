/*
 * Checks a supplied HMAC against one computed from a message and a secret key. The key and message
 * are UTF-8 encoded and hashed with the named algorithm (HMACSHA256 by default), and the hash is
 * Base64 encoded before a constant-time comparison. Any exception, including an unknown algorithm
 * name, is written to standard error and gives false.
 */
using System.Security.Cryptography;
using System.Text;

namespace BlazorApp4.Helpers
{
    public class HMACHelper
    {
        public static bool ValidateHmac(string message, string secretKey, string hmacCode, string algorithm = "HMACSHA256")
        {
            try
            {
                using (var hmac = HMAC.Create(algorithm))
                {
                    if (hmac == null)
                    {
                        throw new CryptographicException($"Algorithm '{algorithm}' not found.");
                    }

                    hmac.Key = Encoding.UTF8.GetBytes(secretKey);
                    var computedHashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));

                    // Compare the computed hash with the provided hash
                    var computedCode = Encoding.UTF8.GetBytes(Convert.ToBase64String(computedHashBytes));
                    var providedCode = Encoding.UTF8.GetBytes(hmacCode);
                    // Because the UTF-8 bytes of Base64 text are compared, hmacCode must match the
                    // Base64 string exactly, padding included.
                    return CryptographicOperations.FixedTimeEquals(computedCode, providedCode);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Error validating HMAC: {ex.Message}");
                return false;
            }
        }
    }
}
