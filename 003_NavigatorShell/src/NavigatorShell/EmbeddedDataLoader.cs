// Stand-in. The program's own strings sit in a hidden, encoded resource that is not in this source.
// Nothing is decoded here and none of the plain text is held: bw returns the key's number as text
// (invariant culture), so a caption, file name or pattern read through it is that number.
using System.Globalization;

namespace NavigatorShell
{
	internal static class EmbeddedDataLoader
	{
		internal static string bw(int key)
		{
			return key.ToString(CultureInfo.InvariantCulture);
		}
	}
}
