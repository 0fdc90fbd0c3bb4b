// STAND-IN: the program's own strings sit in a hidden, encoded resource that is not in this source.
// This decodes nothing and holds none of the text: GetString returns the key's number as text.
using System.Globalization;

namespace EmbeddedAssemblies
{
    internal class ResourceStrings
    {
        internal static string GetString(int key)
        {
            return key.ToString(CultureInfo.InvariantCulture);
        }
    }
}
