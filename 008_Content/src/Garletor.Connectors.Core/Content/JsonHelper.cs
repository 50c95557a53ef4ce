/*
 * Extension helpers wrap Newtonsoft.Json and use one shared settings object that leaves out
 * null-valued members, unless the caller passes ignoreSerializerSettings to get the library
 * defaults. Blank input returns before Json.NET is called.
 */
using System;
using Newtonsoft.Json;

namespace Garletor.Connectors.Core.Content
{
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
			NullValueHandling = NullValueHandling.Ignore
		};

        public static string Serialize(this object obj, bool ignoreSerializerSettings = false)
        {
	        // An object whose ToString is empty, such as an empty string, yields an empty result
	        // instead of a quoted JSON string.
	        if (obj == null || obj.ToString() == string.Empty)
	        {
		        return string.Empty;
	        }

	        return !ignoreSerializerSettings ? JsonConvert.SerializeObject(obj, SerializerSettings) : JsonConvert.SerializeObject(obj);
        }

        public static object Deserialize(string value, Type type, bool ignoreSerializerSettings = false)
        {
	        if (string.IsNullOrWhiteSpace(value))
	        {
				// Blank input returns an empty string object whatever type was requested, not
				// null.
				return string.Empty;
			}
			return !ignoreSerializerSettings ? JsonConvert.DeserializeObject(value, type, SerializerSettings) : JsonConvert.DeserializeObject(value, type);
        }

        public static T Deserialize<T>(this string value, bool ignoreSerializerSettings = false)
        {
	        if (string.IsNullOrWhiteSpace(value))
	        {
				// default(T) is null for reference types and zero for numeric types.
				return default(T);
	        }
	        return !ignoreSerializerSettings ? JsonConvert.DeserializeObject<T>(value, SerializerSettings) : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
