using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NavigatorShell
{
	/// <summary>
	/// Settings kept between runs; NavigatorForm writes them with XmlSerializer at close and reads
	/// them back at start.
	/// </summary>
	public class SettingsNavigator
	{
		public string NameStart;
		public string NameEnd;
		public FormWindowState formws;
		public int TopForm;
		public int LeftForm;
		public bool bciDrawTrackCheck;
		public bool bciTrackMemoryCheck;
		public bool bciConnectCheck;
		public string LastNamePort = "";
		public string OpenChpFile = "";
		public List<string> listpathtrack;
		public byte[] SettingsDockMan;
		public List<SetWindowMap> setwindowmap;
		public List<SetMessageMod> setmessagemod;

		public SettingsNavigator()
		{
			listpathtrack = new List<string>();
			setwindowmap = new List<SetWindowMap>();
			setmessagemod = new List<SetMessageMod>();
		}
	}

	/// <summary>
	/// One map window: its map file, the map module's own settings and its dock panel.
	/// </summary>
	public class SetWindowMap
	{
		public string OpenMapFile;
		public byte[] SettingsMaps;
		public Guid dockguid;
	}

	/// <summary>
	/// One message window: the message module's own settings and its dock panel.
	/// </summary>
	public class SetMessageMod
	{
		public byte[] SettingsMods;
		public Guid dockguid;
	}
}
