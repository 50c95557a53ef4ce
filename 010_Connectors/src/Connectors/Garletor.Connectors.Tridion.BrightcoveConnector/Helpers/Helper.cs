using System;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Helpers
{
    /// <summary>
    /// The helper class containing methods related to Brightcove.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The EncodeBinaryReference method.
        /// </summary>
        /// <param name="binaryReferenceInfo">The provided binary reference info.</param>
        /// <returns>The string containing JSON result.</returns>
        public static string EncodeBinaryReference(BinaryReferenceInfo binaryReferenceInfo)
        {
            // A null argument fails fast rather than being serialized as the JSON literal null.
            if (binaryReferenceInfo == null)
            {
                throw new ArgumentNullException(nameof(binaryReferenceInfo));
            }

            // Properties that are null are still written out, for example
            // {"ContentType":null,"EntityType":"x"}.
            string result = JsonConvert.SerializeObject(binaryReferenceInfo);

            // The order is JSON, then UTF-8 bytes, then Base64, then URL-encoding, because Base64
            // output can contain '+', '/' and '=', which become %2B, %2F and %3D.
            // DecodeBinaryReference must undo these steps in exactly the reverse order.
            return HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(result)));
        }

        /// <summary>
        /// The DecodeBinaryReference method.
        /// </summary>
        /// <param name="encodedBinaryRefrenceInfo">The provided encoded binary reference info in Base64 format.</param>
        /// <returns>The BinaryReferenceInfo.</returns>
        public static BinaryReferenceInfo DecodeBinaryReference(string encodedBinaryRefrenceInfo)
        {
            if (encodedBinaryRefrenceInfo == null)
            {
                throw new ArgumentNullException(nameof(encodedBinaryRefrenceInfo));
            }

            // Input must be the URL-encoded form. UrlDecode turns a raw '+' into a space, which
            // makes FromBase64String throw FormatException.
            string base64String = HttpUtility.UrlDecode(encodedBinaryRefrenceInfo);
            byte[] data = Convert.FromBase64String(base64String);

            string result = Encoding.UTF8.GetString(data);

            // Returns null if the decoded JSON is the literal null.
            return JsonConvert.DeserializeObject<BinaryReferenceInfo>(result);
        }
    }
}
