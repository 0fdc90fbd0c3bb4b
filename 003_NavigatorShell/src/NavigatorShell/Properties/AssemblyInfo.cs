using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("NavigatorShell")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Tests")]
