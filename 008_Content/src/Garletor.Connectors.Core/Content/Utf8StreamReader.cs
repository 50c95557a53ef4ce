using System.IO;
using System.Text;

namespace Garletor.Connectors.Core.Content
{
    /// <summary>
    /// Reads a stream as UTF-8 text.
    /// </summary>
    public class Utf8StreamReader : StreamReader
    {
        public Utf8StreamReader(Stream stream) : base(stream, Encoding.UTF8)
        {
        }
    }
}
