using System;
using System.Windows.Forms;

namespace NavigatorShell
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// This must come before any window is created, or it throws.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new NavigatorForm());
		}
	}
}
