// STAND-IN: the protector's decoder of the hidden embedded assembly is not in this source.
// This decodes nothing: it returns the resource's bytes exactly as read.
using System.IO;

namespace EmbeddedAssemblies
{
    internal class ResourceDecoder
    {
        internal static byte[] gp(Stream stream)
        {
            MemoryStream buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }
    }
}
