// Example host of the map plug-in: does what NavigatorForm.AttachMapPanel does for one map window.
// Start: mono MapHost.exe <map file (.mp, .agv, .gpx)>
using System;
using System.IO;
using System.Windows.Forms;
using Shared;

namespace MapHost
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			WindowMapMod module = new ClassLibrary1.VectorMapMod();
			UserControl control = module.GetUserControl();
			Form form = new Form();
			form.ClientSize = new System.Drawing.Size(800, 600);
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			if (args.Length > 0 && module.LoadMap(args[0]))
				form.Text = Path.GetFileName(module.GetFullMapPath());
			else
				form.Text = "Map not loaded";
			form.FormClosing += delegate { module.ModClose(); };
			module.DrawMap();
			Application.Run(form);
		}
	}
}
