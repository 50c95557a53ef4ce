/*
 * Turns uploaded template bytes into a string, choosing the text encoding from an integer cast to
 * TemplateEncoding. A Stream is first copied whole into a byte array, and both overloads then
 * decode through the byte-array one. For auto-detect, the Ude CharsetDetector names a charset,
 * which is mapped to a .NET Encoding only at confidence 0.99 or higher; otherwise UTF-8 is used.
 */
using System;
using System.IO;
using System.Text;
using Ude;
using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Core.Common
{
    public static class ConvertHelper
    {
        public static string UploadedFileToString(Stream contentStream, int encoding)
        {
            // Reads from the stream's current position to its end, so the whole upload is held in
            // memory before decoding.
            byte[] inputBuffer = ReadFully(contentStream);
            return UploadedFileToString(inputBuffer, encoding);
        }

        private static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static string UploadedFileToString(byte[] fileContent, int encoding)
        {
            try
            {
                Encoding enc;
                // Values outside the four named cases, such as an int with no matching
                // TemplateEncoding member, fall to the default and decode as UTF-16 little-endian
                // (Encoding.Unicode).
                switch ((TemplateEncoding)encoding)
                {
                    case TemplateEncoding.TemplateEncodingAutoDetect:
                        enc = DetectEncoding(fileContent);
                        break;
                    case TemplateEncoding.TemplateEncodingUCS2:
                        enc = Encoding.Unicode;
                        break;
                    case TemplateEncoding.TemplateEncodingUSASCII:
                        enc = Encoding.ASCII;
                        break;
                    case TemplateEncoding.TemplateEncodingUTF8:
                        enc = Encoding.UTF8;
                        break;
                    default:
                        enc = Encoding.Unicode;
                        break;
                }
                // GetString does not strip a byte-order mark, so a BOM at the start of the bytes
                // stays in the result as the character U+FEFF.
                return enc.GetString(fileContent);
            }
            catch
            {
                // Every exception here, for example the ArgumentNullException from GetString when
                // fileContent is null, is replaced by this message with no inner exception
                // attached.
                throw new Exception("Unable to determine/convert the encoding of the uploaded file");
            }
        }

        /// <summary>
        /// Never throws: any failure inside, including GetEncoding rejecting a code page, is caught
        /// and returns UTF-8.
        /// </summary>
        private static Encoding DetectEncoding(byte[] bytes)
        {
            try
            {
                CharsetDetector detector = new CharsetDetector();
                detector.Feed(bytes, 0, bytes.Length);
                detector.DataEnd();
                // Example: a detected windows-1252 at confidence 0.95 still yields UTF-8; the
                // charset name is looked up only at 0.99 or above.
                return detector.Confidence < 0.99 ?
                    Encoding.UTF8 : /* Most XML files seem to be UTF-8 or ANSI, so a safe bet is UTF-8 */
                    ConvertCharsetToEncoding(detector.Charset);
            }
            catch
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Matches the detector's charset name by exact, case-sensitive string comparison; any name
        /// not listed, or null, returns Encoding.Unicode.
        /// </summary>
        private static Encoding ConvertCharsetToEncoding(string detectedCharset)
        {
            switch (detectedCharset)
            {
                case "UTF-16BE":
                    return Encoding.BigEndianUnicode;
                case "UTF-16LE":
                    return Encoding.Unicode;
                // All these seem to have an analog in Encoding
                // They are here for the sake of completeness.
                case "ASCII":
                    return Encoding.ASCII;
                case "UTF-8":
                    return Encoding.UTF8;
                case "windows-1251":
                    return Encoding.GetEncoding(1251);
                case "Big-5":
                    return Encoding.GetEncoding(950);
                case "EUC-JP":
                    return Encoding.GetEncoding(20932);
                case "EUC-KR":
                    return Encoding.GetEncoding(51949);
                case "gb18030":
                    return Encoding.GetEncoding(54936);
                case "HZ-GB-2312":
                    return Encoding.GetEncoding(52936);
                case "IBM855":
                    return Encoding.GetEncoding(855);
                case "IBM866":
                    return Encoding.GetEncoding(866);
                case "ISO-2022-CN":
                    return Encoding.GetEncoding(50227);
                case "ISO-2022-JP":
                    return Encoding.GetEncoding(50220);
                case "ISO-2022-KR":
                    return Encoding.GetEncoding(50225);
                case "ISO-8859-2":
                    return Encoding.GetEncoding(28592);
                case "ISO-8859-5":
                    return Encoding.GetEncoding(28595);
                case "ISO-8859-8":
                    return Encoding.GetEncoding(28598);
                case "KOI8-R":
                    return Encoding.GetEncoding(20866);
                case "x-mac-cyrillic":
                    return Encoding.GetEncoding(10007);
                case "Shift-JIS":
                    return Encoding.GetEncoding(932);
                case "UTF-32BE":
                    return Encoding.GetEncoding(12001);
                case "UTF-32LE":
                    return Encoding.GetEncoding(12000);
                case "windows-1252":
                    return Encoding.GetEncoding(1252);
                case "windows-1253":
                    return Encoding.GetEncoding(1253);
                case "windows-1255":
                    return Encoding.GetEncoding(1255);
                default:
                    return Encoding.Unicode;
            }
        }
    }
}
