using System.IO;
using System.Reflection;

namespace EmbeddedAssemblies
{
    /// <summary>
    /// The static constructor runs once, on first use of the type; if no resource carries this
    /// assembly's simple name, the field stays null.
    /// </summary>
    internal class EmbeddedAssemblyLoader
    {
        private static readonly Assembly embeddedAssembly;

        static EmbeddedAssemblyLoader()
        {
            Assembly assembly = embeddedAssembly;
            if (assembly != null)
            {
                return;
            }
            assembly = Assembly.GetExecutingAssembly();
            string name = assembly.GetName().Name;
            string[] manifestResourceNames = assembly.GetManifestResourceNames();
            for (int num = 0; num < manifestResourceNames.Length; num++)
            {
                // The name comparison is exact and case-sensitive, and only the first match is
                // loaded.
                if (name == manifestResourceNames[num])
                {
                    Stream manifestResourceStream = assembly.GetManifestResourceStream(name);
                    byte[] buffer = ResourceDecoder.gp(manifestResourceStream);
                    // A failure here surfaces as TypeInitializationException, leaving the type
                    // unusable.
                    embeddedAssembly = Assembly.Load(buffer);
                    return;
                }
            }
        }
    }

    internal class Placeholder
    {
    }
}
