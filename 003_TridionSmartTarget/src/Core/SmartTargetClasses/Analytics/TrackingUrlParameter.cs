/*
 * Turns ExperimentDimensions into an opaque query-string token and back. Serialize XORs the
 * pipe-delimited text with the salt, then Base64-encodes its UTF-8 bytes. Deserialize undoes the
 * Base64 and applies the same XOR. A token reads back only with the salt it was made with, which
 * TrackingRedirect takes from the redirect URL.
 */
using System;
using System.Text;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Analytics
{
    public class TrackingUrlParameter
    {
        public const int MAX_SALT_LENGTH = 20;
        
        public string Salt { get; protected set; }
        public ExperimentDimensions Dimensions { get; set; }
        
        public TrackingUrlParameter(string salt)
        {
            Check.NotEmpty(salt, "salt");
            // Salts longer than 20 characters are cut, so two URLs sharing their first 20
            // characters give the same key.
            Salt = salt.Substring(0, Math.Min(salt.Length, MAX_SALT_LENGTH));
        }
        
        public string Serialize()
        {
            if (Dimensions != null)
            {
                string serialized = Dimensions.Serialize();
                return EncodeBase64(XorMessage(serialized));
            }
            return null;
        }
        
        public bool Deserialize(string serializedValue)
        {
            string decoded = DecodeBase64(serializedValue);
            // XOR with the same key undoes itself, so this call restores the pipe-delimited text.
            string encoded = XorMessage(decoded);
            
            Dimensions = ExperimentDimensions.Deserialize(encoded);
            return (Dimensions != null);
        }
        
        protected string EncodeBase64(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(bytes);
        }
        
        protected string DecodeBase64(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            // Input that is not valid Base64 throws FormatException here, which escapes
            // Deserialize.
            byte[] bytes = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(bytes);
        }
        
        protected string XorMessage(string message)
        {
            string key = Salt;
            if (message == null || key == null)
            {
                return null;
            }

            char[] keys = key.ToCharArray();
            char[] msgs = message.ToCharArray();
            char[] results = new char[msgs.Length];

            for (int i = 0; i < msgs.Length; i++)
            {
                // The key repeats: with a 20-character salt, message character 23 is combined with
                // key character 3.
                results[i] = (char)((msgs[i] ^ keys[i % keys.Length]));
            }
            return new string(results);
        }
    }
}
