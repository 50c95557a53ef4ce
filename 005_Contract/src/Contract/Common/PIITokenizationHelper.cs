using System.Security.Cryptography;
using System.Text;

namespace Garletor.Connectors.Common.Contract.Common
{
    /// <summary>
    /// Class for PII tokenization
    /// </summary>
    public static class PIITokenizationHelper
    {
        /// <summary>
        /// Get a tokenized value with a SHA-256 hash.
        /// 
        /// SHA-256 hashes are deterministic and is a one way hashing algorithm that is collision-resistant.
        /// https://en.wikipedia.org/wiki/SHA-2
        /// 
        /// We don't want to include or store real tenant id and login user id in the debug log and locale log files. 
        /// To use tokenized values in logging, we use the SHA-256 hash for sensitive values to analyze by tooling.
        /// </summary>
        /// <param name="piiValue">The pii value.</param>
        /// <returns>The SHA-256 hash of the value.</returns>
        public static string Sha256(string piiValue)
        {
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                var hash = new StringBuilder();

                // The value must be non-null; callers here check for blank values before calling.
                // Equal inputs give equal hashes, so logged values can be correlated.
                foreach (var b in sha256.ComputeHash((Encoding.UTF8.GetBytes(piiValue))))
                {
                    // Two lowercase hex digits per byte give a 64-character result.
                    hash.Append(b.ToString("x2"));
                }

                return hash.ToString();

            }
        }
    }
}
