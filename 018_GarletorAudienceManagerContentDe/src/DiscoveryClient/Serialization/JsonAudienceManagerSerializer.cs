using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Garletor.AudienceManager.ContentDelivery.Serialization
{
    /// <summary>
    /// Handles serialization and deserialization for in-house defined extended detail.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal static class JsonAudienceManagerSerializer<T> where T : class
    {
        private const string DoubleQuoteEscapeString = "\\u0022";
        private const string BackslashEscapeString = "\\u005c";
        /// <summary>
        /// Dates are written without a time zone or fractional seconds, so they read back as
        /// unqualified local values.
        /// </summary>
        private const string DateTimeFormat = @"yyyy-MM-dd\THH:mm:ss";

        /// <summary>
        /// Serializes object to a string
        /// </summary>
        /// <param name="objectToSerialize">the object to serialize</param>
        /// <returns>the serialized object to string</returns>
        public static string Serialize(T objectToSerialize)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), GetSettings());

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, objectToSerialize);
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd().Replace("\\", BackslashEscapeString).Replace("\"", DoubleQuoteEscapeString);
                }
            }
        }

        /// <summary>
        /// Deserializes a serialized string to object
        /// </summary>
        /// <param name="serializedObject">the serialized object</param>
        /// <returns>the deserialized object</returns>
        public static T Deserialize(string serializedObject)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), GetSettings());

            // This undoes Serialize in the opposite order, quotes first and then backslashes. A
            // null argument throws a NullReferenceException here.
            string jsonString = serializedObject.Replace(DoubleQuoteEscapeString, "\"").Replace(BackslashEscapeString, "\\");

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }

        internal static DataContractJsonSerializerSettings GetSettings()
        {
            return new DataContractJsonSerializerSettings
            {
                DateTimeFormat = new DateTimeFormat(DateTimeFormat)
            };
        }
    }
}
