/*
 * Converts content between streams, byte arrays, UTF-8 strings and Base64 text through independent
 * static methods that share no state. Null input gives an empty result instead of an exception.
 * The string-taking methods also treat whitespace-only text as empty.
 */
using System;
using System.IO;
using System.Text;

namespace Garletor.Connectors.Core.Content
{
    [CLSCompliant(true)]
    public static class ContentHelper
    {
        /// <summary>
        /// Copies the stream from its current position to its end in 16 KB chunks; the caller keeps
        /// ownership of the input, which is not disposed here.
        /// </summary>
        public static byte[] StreamToBytes(Stream content)
        {
	        if (content == null)
	        {
		        return new byte[0];
	        }

	        var buffer = new byte[16 * 1024]; // 16kb
			using (var ms = new MemoryStream())
            {
				int read;
				while ((read = content.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}

				ms.Position = 0;
				ms.Flush();

		        return ms.ToArray();
            }
        }

        public static MemoryStream BytesToStream(byte[] content)
        {
	        if (content == null)
	        {
				return new MemoryStream();
	        }

			// The stream wraps the given array rather than a growable buffer, so writes cannot
			// extend it past the array's length.
			var memoryStream = new MemoryStream(content)
	        {
		        Position = 0
	        };
			memoryStream.Flush();
	        memoryStream.Position = 0;
	        return memoryStream;
        }

        public static byte[] StringToBytes(string content)
        {
	        // Whitespace-only text counts as empty, so "  " yields zero bytes rather than two
	        // space bytes.
	        if (string.IsNullOrWhiteSpace(content))
	        {
				return new byte[0];
		    }

	        return Encoding.UTF8.GetBytes(content);
        }

        public static string BytesToString(byte[] content)
        {
	        if (content == null)
	        {
				return string.Empty;
		    }

	        return Encoding.UTF8.GetString(content);
        }

        public static string StreamToString(Stream content)
        {
	        if (content == null)
	        {
		        return string.Empty;
	        }

			using (var streamReader = new Utf8StreamReader(content))
	        {
		        return streamReader.ReadToEnd();
	        }
        }

        public static MemoryStream StringToStream(string content)
        {
	        if (string.IsNullOrWhiteSpace(content))
	        {
				return new MemoryStream();
			}

			return BytesToStream(Encoding.UTF8.GetBytes(content));
		}

        public static string StringToBase64(string content)
        {
	        if (string.IsNullOrWhiteSpace(content))
	        {
				return string.Empty;
			}

			return Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
		}

        public static string Base64ToString(string base64EncodedContent)
        {
	        if (string.IsNullOrWhiteSpace(base64EncodedContent))
	        {
				return string.Empty;
            }

			// Throws FormatException for text that is not valid Base64; the decoded bytes are read
			// as UTF-8, so "aGk=" becomes "hi".
			var base64EncodedBytes = Convert.FromBase64String(base64EncodedContent);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
