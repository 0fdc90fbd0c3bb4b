/*
 * Runs a GPS navigator window: on first show it restores saved settings, loads module types from
 * assemblies next to the executable, opens a serial port and starts a periodic session check. When
 * the form closes, it writes the same state back as XML. Sentences from the receiver arrive in
 * GpsNewFix, which updates the current position, draws and records it, sets the session flag and
 * stores incoming messages in the data directory. Map and message modules live in dock panels;
 * mapWindows and messageWindows are rebuilt from the dock manager after each open or close. Check
 * points and track groups are shared arrays bound to two tree lists, where a node Id is used as
 * the array index.
 */
using App.Support;
using GpsPars;
using Shared;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Nodes;

namespace NavigatorShell
{
	public partial class NavigatorForm : Form
	{
		/// <summary>
		/// Executable folder; the data directory is built under it in NavigatorFormShown.
		/// </summary>
		private static string appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		/// <summary>
		/// Names picked as first and second in the directions dialog; restored from settings and
		/// saved on close, so the dialog reopens with the same choice.
		/// </summary>
		private string startName;
		private string endName;
		/// <summary>
		/// Latest fixed position, replaced on each GPRMC with a fix; null until the first one.
		/// Other code gets only copies of it.
		/// </summary>
		private TheTrackData currentTrack;
		private string dataDirectory;
		/// <summary>
		/// Last message or merged part accepted by ProcessIncomingMessage; it is compared with new
		/// input to drop repeats.
		/// </summary>
		private AgMessageClass lastMessage;
		/// <summary>
		/// Set on each valid PATGD sentence; null when parsing fails.
		/// </summary>
		private StateDeviceAG deviceState;
		private CryptoSession cryptoSession;
		private GPSHandler gps;
		/// <summary>
		/// Set by CRYPTO and PATGD sentences and reset to false by every timer tick, so each
		/// interval needs a fresh valid sentence.
		/// </summary>
		private bool sessionValid;
		/// <summary>
		/// Consecutive failing ticks; reset to 0 on any passing tick.
		/// </summary>
		private int failedChecks;
		/// <summary>
		/// Exported subclasses of WindowMapMod and WindowMessageMod found at startup; one module of
		/// each type is created per opened window.
		/// </summary>
		private Type[] mapModuleTypes;
		private Type[] messageModuleTypes;
		/// <summary>
		/// Bound to the check point tree; a node Id indexes this array directly.
		/// </summary>
		private GroupCheckPoint[] checkPoints;
		/// <summary>
		/// Bound to the tracks tree; becomes null, not empty, when the last track is removed.
		/// </summary>
		private GroupTrackData[] trackGroups;
		private NaviApplicationBase appHost;
		/// <summary>
		/// Passed to cryptoSession.jp, CryptoHelper.il and CryptoHelper.im.
		/// </summary>
		private uint[] sessionKey = new uint[8];
		private uint[] packetKey = new uint[] { 0u, 0u };
		private string portName = "";
		/// <summary>
		/// Start empty so every loop over the windows runs zero times before any window opens.
		/// </summary>
		private WindowMapping[] mapWindows = new WindowMapping[0];
		private WindowMessageBinding[] messageWindows = new WindowMessageBinding[0];
		/// <summary>
		/// Positions appended while the record item is checked; written by SaveTrackItemClick and
		/// emptied only by ClearTrackItemClick.
		/// </summary>
		private List<TheTrackData> recordedTrack = new List<TheTrackData>();

		internal NavigatorForm()
		{
			// Skips building the GPS handler and host when running in the designer.
			if (DesignMode)
				return;
			InitializeComponent();
			gps = new GPSHandler(this);
			gps.TimeOut = 5;
			// The handler is hooked here, but the port is opened only in NavigatorFormShown.
			gps.NewGPSFix += new GPSHandler.NewGPSFixHandler(GpsNewFix);
			appHost = new NaviAppHost(this);
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		internal StateDeviceAG DeviceState
		{
			get { return deviceState; }
		}

		internal string DataDirectory
		{
			get { return dataDirectory; }
		}

		/// <summary>
		/// Gives the dialog the check points, the previous selection and a copy of the current
		/// position. The selection is kept only if the dialog is confirmed; route points, when
		/// present, go to every map window.
		/// </summary>
		private void CreateChpItemClick(object sender, ItemClickEventArgs e)
		{
			xfGetDirectionsChpForm form = new xfGetDirectionsChpForm();
			form.groupCheckPoints = checkPoints;
			form.firstSelectedName = startName;
			form.secondSelectedName = endName;
			if (currentTrack != null)
				form.trackData = new TheTrackData(currentTrack);
			form.ShowDialog(this);
			if (!form.confirmed)
				return;
			startName = form.firstSelectedName;
			endName = form.secondSelectedName;
			if (form.routePoints == null)
				return;
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.GetDrivingDirections(form.routePoints);
		}

		private void NavigatorFormShown(object sender, EventArgs e)
		{
			if (DesignMode)
				return;
			// Incoming messages are stored in this directory, which is created if absent.
			dataDirectory = appDirectory + EmbeddedDataLoader.bw(4678);
			DirectoryInfo directory = new DirectoryInfo(dataDirectory);
			if (!directory.Exists)
				directory.Create();
			// LoadSettings falls back to a new SettingsNavigator on any read or parse error.
			SettingsNavigator settings = LoadSettings(EmbeddedDataLoader.bw(4695));
			startName = settings.NameStart;
			endName = settings.NameEnd;

			// assemblies is a lazy query, so Assembly.LoadFrom runs for each file in both ToArray
			// calls below.
			string[] moduleFiles = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), EmbeddedDataLoader.bw(4710));
			IEnumerable<Assembly> assemblies = moduleFiles.Select(file => Assembly.LoadFrom(file));
			mapModuleTypes = assemblies.SelectMany(assembly => assembly.GetExportedTypes().Where(type => type.IsSubclassOf(typeof(WindowMapMod)))).ToArray();
			messageModuleTypes = assemblies.SelectMany(assembly => assembly.GetExportedTypes().Where(type => type.IsSubclassOf(typeof(WindowMessageMod)))).ToArray();

			WindowState = settings.formws;
			Top = settings.TopForm;
			Left = settings.LeftForm;
			showTrackItem.Checked = settings.bciDrawTrackCheck;
			recordTrackItem.Checked = settings.bciTrackMemoryCheck;
			connectItem.Checked = settings.bciConnectCheck;

			// The port dialog is modal; its chosen name is kept even when no port was found.
			XtraSelectPortForm portForm = new XtraSelectPortForm();
			portForm.PortName = settings.LastNamePort;
			portForm.ShowDialog(this);
			portName = portForm.PortName;
			if (portForm.CountFindProt > 0)
			{
				try
				{
					// Start can return before the port is open, so this polls every 5 ms for at
					// most 500 ms. After that the label is set anyway; IsPortOpen decides below
					// whether the CRYPTO sentence is sent.
					gps.Start(portName, 115200);
					DateTime started = DateTime.Now;
					while (!gps.IsPortOpen)
					{
						Thread.Sleep(5);
						if (DateTime.Now.Subtract(started).TotalMilliseconds > 500d)
							break;
					}
					portLabel.Caption = EmbeddedDataLoader.bw(4721) + portName;
				}
				catch
				{
					portLabel.Caption = EmbeddedDataLoader.bw(4734);
				}
			}
			else
			{
				portLabel.Caption = EmbeddedDataLoader.bw(4763);
			}

			// A new session per start; its jj value goes out in a CRYPTO sentence (code page
			// 1251), and the reply handled in GpsNewFix sets sessionValid.
			cryptoSession = new CryptoSession();
			CryptoHelper.io();
			if (gps.IsPortOpen)
			{
				gps.WriteToGPS(Encoding.GetEncoding(1251).GetBytes(string.Concat(
					EmbeddedDataLoader.bw(4798),
					GPSEventType.CRYPTO.ToString(),
					EmbeddedDataLoader.bw(4801),
					cryptoSession.jj,
					EmbeddedDataLoader.bw(4804))));
			}
			// Started even when no port opened; then nothing can set sessionValid and every tick
			// fails.
			stateTimer.Enabled = true;

			// Check points are read before map windows open, so AttachMapPanel can hand them to
			// each module.
			if (settings.OpenChpFile.Length > 0)
			{
				openChpDialog.FileName = settings.OpenChpFile;
				openChpDialog.InitialDirectory = Path.GetDirectoryName(settings.OpenChpFile);
				ResourceKeys.ReadCheckPoints(settings.OpenChpFile, ref checkPoints);
				checkPointsTree.DataSource = checkPoints;
			}

			// ReadTrack appends each saved path to trackGroups; the dialog ends up pointing at the
			// last file.
			for (int i = 0; i < settings.listpathtrack.Count; i++)
			{
				ResourceKeys.ReadTrack(settings.listpathtrack[i], ref trackGroups);
				openTrackDialog.FileName = settings.listpathtrack[i];
				openTrackDialog.InitialDirectory = Path.GetDirectoryName(settings.listpathtrack[i]);
			}
			tracksTree.DataSource = trackGroups;

			// The dock layout is restored before the windows are attached, because they look up
			// their panels by the saved dock GUIDs.
			if (settings.SettingsDockMan != null)
			{
				MemoryStream layout = new MemoryStream(settings.SettingsDockMan);
				dockManager.RestoreLayoutFromStream(layout);
			}

			// Each saved map window is reopened with its file, module settings and panel GUID.
			for (int i = 0; i < settings.setwindowmap.Count; i++)
			{
				string mapFile = settings.setwindowmap[i].OpenMapFile;
				if (!string.IsNullOrEmpty(mapFile))
				{
					openMapDialog.FileName = mapFile;
					openMapDialog.InitialDirectory = Path.GetDirectoryName(mapFile);
				}
				OpenMapWindows(mapFile, settings.setwindowmap[i].SettingsMaps, settings.setwindowmap[i].dockguid);
			}

			for (int i = 0; i < settings.setmessagemod.Count; i++)
				OpenMessageWindows(settings.setmessagemod[i].SettingsMods, settings.setmessagemod[i].dockguid);
		}

		private void PortItemClick(object sender, ItemClickEventArgs e)
		{
			// Guid.Empty matches no panel, so each message module type gets a new panel.
			OpenMessageWindows(null, Guid.Empty);
		}

		private void OpenMapItemClick(object sender, ItemClickEventArgs e)
		{
			// A new map panel per module type, with no saved settings.
			if (openMapDialog.ShowDialog() == DialogResult.OK)
				OpenMapWindows(openMapDialog.FileName, null, Guid.Empty);
		}

		private void OpenChpItemClick(object sender, ItemClickEventArgs e)
		{
			if (openChpDialog.ShowDialog() != DialogResult.OK)
				return;
			// Nothing changes when ReadCheckPoints reports failure; otherwise every map reloads
			// and redraws before the tree is rebound.
			if (!ResourceKeys.ReadCheckPoints(openChpDialog.FileName, ref checkPoints))
				return;
			for (int i = 0; i < mapWindows.Length; i++)
			{
				mapWindows[i].Mapper.LoadChpArray(checkPoints);
				mapWindows[i].Mapper.DrawMap();
			}
			checkPointsTree.DataSource = checkPoints;
		}

		private void CheckPointCheckChanging(object sender, ChangingEventArgs e)
		{
			// Runs while the value is still changing, so the flag is set from NewValue before the
			// maps redraw; the focused node Id is the array index.
			GroupCheckPoint group = checkPoints[checkPointsTree.FocusedNode.Id];
			group.Checked = (bool)e.NewValue;
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.DrawMap();
		}

		private void NavigatorFormClosing(object sender, FormClosingEventArgs e)
		{
			if (DesignMode)
				return;
			// Settings are built from scratch from the current state. The port name is kept only
			// while the port is open.
			SettingsNavigator settings = new SettingsNavigator();
			if (gps.IsPortOpen)
				settings.LastNamePort = portName;
			gps.Dispose();
			settings.OpenChpFile = openChpDialog.FileName;
			if (trackGroups != null)
			{
				for (int i = 0; i < trackGroups.Length; i++)
					settings.listpathtrack.Add(trackGroups[i].FullPath);
			}

			// Each map window saves its file path, module settings and panel GUID, then its module
			// is closed.
			for (int i = 0; i < mapWindows.Length; i++)
			{
				WindowMapMod mapper = mapWindows[i].Mapper;
				SetWindowMap windowMap = new SetWindowMap();
				windowMap.OpenMapFile = mapper.GetFullMapPath();
				windowMap.SettingsMaps = mapper.GetSettingsMap();
				windowMap.dockguid = mapWindows[i].Identifier;
				settings.setwindowmap.Add(windowMap);
				mapper.ModClose();
			}

			// Message windows save their module settings and panel GUID the same way.
			for (int i = 0; i < messageWindows.Length; i++)
			{
				SetMessageMod messageMod = new SetMessageMod();
				messageMod.SettingsMods = messageWindows[i].MessageMapper.GetSettingsMod();
				messageMod.dockguid = messageWindows[i].Identifier;
				settings.setmessagemod.Add(messageMod);
				messageWindows[i].MessageMapper.ModClose();
			}

			// Window state is saved first; the form is then set to Normal so Top and Left record
			// the restored position, not the maximized one.
			settings.formws = WindowState;
			WindowState = FormWindowState.Normal;
			settings.TopForm = Top;
			settings.LeftForm = Left;
			settings.bciDrawTrackCheck = showTrackItem.Checked;
			settings.bciTrackMemoryCheck = recordTrackItem.Checked;
			settings.bciConnectCheck = connectItem.Checked;
			// The dock layout is saved as bytes and restored in NavigatorFormShown.
			MemoryStream layout = new MemoryStream();
			dockManager.SaveLayoutToStream(layout);
			settings.SettingsDockMan = layout.ToArray();
			settings.NameStart = startName;
			settings.NameEnd = endName;
			// Written to the same path that NavigatorFormShown reads.
			SaveSettings(settings, EmbeddedDataLoader.bw(4695));
		}

		private void OpenTrackItemClick(object sender, ItemClickEventArgs e)
		{
			if (openTrackDialog.ShowDialog() != DialogResult.OK)
				return;
			// SafeFileNames holds only names, so each is joined with the folder of FileName; all
			// chosen files share that folder.
			string folder = Path.GetDirectoryName(openTrackDialog.FileName);
			for (int i = 0; i < openTrackDialog.SafeFileNames.Length; i++)
				ResourceKeys.ReadTrack(Path.Combine(folder, openTrackDialog.SafeFileNames[i]), ref trackGroups);
			tracksTree.DataSource = trackGroups;
			// Maps get the tracks only while show-track is checked; the tree is updated either
			// way.
			if (!showTrackItem.Checked)
				return;
			for (int i = 0; i < mapWindows.Length; i++)
			{
				mapWindows[i].Mapper.LoadTrackArray(trackGroups);
				mapWindows[i].Mapper.DrawMap();
			}
		}

		private void TrackCheckChanging(object sender, ChangingEventArgs e)
		{
			// Same pattern as CheckPointCheckChanging: the focused node Id indexes trackGroups.
			GroupTrackData group = trackGroups[tracksTree.FocusedNode.Id];
			group.Checked = (bool)e.NewValue;
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.DrawMap();
		}

		private void ClearTrackItemClick(object sender, ItemClickEventArgs e)
		{
			recordedTrack.Clear();
		}

		private void SaveTrackItemClick(object sender, ItemClickEventArgs e)
		{
			// Does nothing when no points are recorded; the list is kept after saving.
			if (recordedTrack.Count <= 0)
				return;
			if (saveTrackDialog.ShowDialog() == DialogResult.OK)
				ResourceKeys.WriteTrack(saveTrackDialog.FileName, recordedTrack);
		}

		private void ShowTrackItemCheckedChanged(object sender, ItemClickEventArgs e)
		{
			// Checking reloads trackGroups, which may itself be null; unchecking passes null so
			// each map drops its tracks.
			if ((e.Item as BarCheckItem).Checked)
			{
				for (int i = 0; i < mapWindows.Length; i++)
				{
					mapWindows[i].Mapper.LoadTrackArray(trackGroups);
					mapWindows[i].Mapper.DrawMap();
				}
				return;
			}
			for (int i = 0; i < mapWindows.Length; i++)
			{
				mapWindows[i].Mapper.LoadTrackArray((GroupTrackData[])null);
				mapWindows[i].Mapper.DrawMap();
			}
		}

		private void TrackButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// Only button 0 removes the focused track; its node Id is the index in trackGroups.
			if (e.Button.Index != 0)
				return;
			List<GroupTrackData> remaining = new List<GroupTrackData>(trackGroups);
			remaining.RemoveAt(tracksTree.FocusedNode.Id);
			// When the last track goes, trackGroups becomes null, which NavigatorFormClosing
			// checks for.
			if (remaining.Count > 0)
				trackGroups = remaining.ToArray();
			else
				trackGroups = null;
			tracksTree.DataSource = trackGroups;
			if (!showTrackItem.Checked)
				return;
			for (int i = 0; i < mapWindows.Length; i++)
			{
				mapWindows[i].Mapper.LoadTrackArray(trackGroups);
				mapWindows[i].Mapper.DrawMap();
			}
		}

		private void CheckPointButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// Button 1 moves the point up, button 0 moves it down. Any other case, either button 2
			// or a move past an end, centres the maps on the first external point. With three
			// points, button 0 at index 2 cannot move down, so it falls into the centring branch.
			int index = checkPointsTree.FocusedNode.Id;
			int shift = 0;
			if (e.Button.Index == 1 && index > 0)
			{
				shift = -1;
			}
			else if (e.Button.Index == 0 && index < checkPoints.Length - 1)
			{
				shift = 1;
			}
			else
			{
				GroupCheckPoint group = checkPoints[index];
				if (group.ExternalPoint != null && group.ExternalPoint.Length > 0)
				{
					for (int i = 0; i < mapWindows.Length; i++)
					{
						// A map redraws only when PositionPointIfNoScreen returns true.
						if (mapWindows[i].Mapper.PositionPointIfNoScreen(group.ExternalPoint[0].CenterLat, group.ExternalPoint[0].CenterLng))
							mapWindows[i].Mapper.DrawMap();
					}
				}
			}
			if (shift == 0)
				return;
			// Swaps the two entries, refreshes the tree, then moves focus to the point's new row,
			// so repeated clicks keep moving the same point.
			GroupCheckPoint swapped = checkPoints[index + shift];
			checkPoints[index + shift] = checkPoints[index];
			checkPoints[index] = swapped;
			checkPointsTree.RefreshDataSource();
			TreeListNode node;
			if (shift > 0)
				node = checkPointsTree.FocusedNode.NextNode;
			else
				node = checkPointsTree.FocusedNode.PrevNode;
			checkPointsTree.SetFocusedNode(node);
		}

		private void HelpItemClick(object sender, ItemClickEventArgs e)
		{
			XtraInfoProgForm form = new XtraInfoProgForm();
			form.ShowDialog(this);
		}

		private void StateTimerTick(object sender, EventArgs e)
		{
			// The timer stops during the tick so a MessageBox cannot let ticks pile up.
			stateTimer.Enabled = false;
			// The check passes only if a sentence since the last tick set sessionValid and
			// CryptoHelper.il accepts sessionKey.
			if (sessionValid && CryptoHelper.il(sessionKey))
			{
				stateLabel.Caption = EmbeddedDataLoader.bw(4976);
				if (deviceState != null)
					stateLabel.Caption = stateLabel.Caption + string.Format(EmbeddedDataLoader.bw(5013), deviceState.SerialDevice);
				failedChecks = 0;
			}
			else
			{
				stateLabel.Caption = EmbeddedDataLoader.bw(4807);
				// With a 3000 ms interval, the fourth failing tick in a row, about 12 s, closes
				// the form. The timer restarts only if the form is still there.
				if (failedChecks > 2)
				{
					MessageBox.Show(this, EmbeddedDataLoader.bw(4850), EmbeddedDataLoader.bw(4963), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Close();
					// Mono ignores Close while a modal dialog disables the form: the next tick tries again.
					stateTimer.Enabled = !IsDisposed;
					return;
				}
				failedChecks++;
			}
			// Cleared every tick, so the next tick needs a new valid sentence.
			sessionValid = false;
			stateTimer.Enabled = true;
		}

		private void ExitItemClick(object sender, ItemClickEventArgs e)
		{
			Close();
		}

		private void NavigatorFormResize(object sender, EventArgs e)
		{
			// Passes the form's window state to every map and message module.
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.ChangeStatusForm(WindowState);
			for (int i = 0; i < messageWindows.Length; i++)
				messageWindows[i].MessageMapper.ChangeStatusForm(WindowState);
		}

		private void ZoomOutItemClick(object sender, ItemClickEventArgs e)
		{
			// Each click changes the zoom of every map window by one step.
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.ChangeMapZoom(-1);
		}

		private void ZoomInItemClick(object sender, ItemClickEventArgs e)
		{
			for (int i = 0; i < mapWindows.Length; i++)
				mapWindows[i].Mapper.ChangeMapZoom(1);
		}

		private void GpsNewFix(object sender, GPSHandler.GPSEventArgs e)
		{
			switch (e.TypeOfEvent)
			{
				case GPSEventType.GPRMC:
					// Sentences without a fix are dropped and currentTrack keeps its last value.
					if (!gps.HasGPSFix)
						return;
					try
					{
						// RMC speed is in knots; multiplying by 1.852 gives km/h. Any exception
						// while building, drawing or recording is swallowed so later fixes still
						// go through.
						currentTrack = new TheTrackData(gps.GPRMC.Position.Latitude, gps.GPRMC.Position.Longitude, gps.GPRMC.TimeOfFix, gps.GPRMC.Speed * 1.852, gps.GPRMC.Course);
						// Live drawing depends on the connect item, and recording depends on the
						// record item; the two are independent.
						if (connectItem.Checked)
						{
							for (int i = 0; i < mapWindows.Length; i++)
								mapWindows[i].Mapper.DrawMap(currentTrack);
						}
						if (recordTrackItem.Checked)
							recordedTrack.Add(currentTrack);
					}
					catch
					{
					}
					break;
				case GPSEventType.CRYPTO:
					// sessionValid takes the result of cryptoSession.jp on the hex data, filling
					// sessionKey.
					if (gps.CRYPTO.DataValid)
						sessionValid = cryptoSession.jp(gps.CRYPTO.HexStringData, sessionKey);
					break;
				case GPSEventType.PATGD:
					if (gps.PATGD.DataValid)
					{
						// The result of CryptoHelper.im over the packet bytes is parsed; a serial
						// mismatch or bad format gives null and fails the session.
						string stateData = CryptoHelper.im(gps.PATGD.ByteArrayData, packetKey, sessionKey);
						deviceState = ParseDeviceState(stateData, gps.PATGD.DeviceSerialNumber);
						sessionValid = deviceState != null;
					}
					break;
				case GPSEventType.AGSMS:
					if (!gps.AGSMS.DataValid)
						return;
					// A fixed reply is written back for every valid message before it is
					// processed; message windows are told only when ProcessIncomingMessage reports
					// a complete stored message.
					gps.WriteToGPS(Encoding.GetEncoding(1251).GetBytes(EmbeddedDataLoader.bw(5030)));
					if (ProcessIncomingMessage(gps.AGSMS.StrSIn))
					{
						for (int i = 0; i < messageWindows.Length; i++)
							messageWindows[i].MessageMapper.eventNewMessage();
					}
					break;
			}
		}

		private void SaveSettings(SettingsNavigator settings, string path)
		{
			if (settings == null)
				return;
			// Serialization runs into memory first, so a serializer error throws before the file
			// is truncated; write errors are swallowed.
			XmlSerializer serializer = new XmlSerializer(typeof(SettingsNavigator));
			MemoryStream buffer = new MemoryStream();
			serializer.Serialize(buffer, settings);
			byte[] data = buffer.ToArray();
			try
			{
				FileStream file = new FileStream(path, FileMode.Create);
				file.Write(data, 0, data.Length);
				file.Close();
			}
			catch
			{
			}
		}

		private SettingsNavigator LoadSettings(string path)
		{
			// A missing file or invalid XML returns default settings instead of throwing.
			try
			{
				FileStream file = new FileStream(path, FileMode.Open);
				byte[] data = new byte[file.Length];
				file.Read(data, 0, data.Length);
				file.Close();
				XmlSerializer serializer = new XmlSerializer(typeof(SettingsNavigator));
				MemoryStream buffer = new MemoryStream(data);
				return (SettingsNavigator)serializer.Deserialize(buffer);
			}
			catch
			{
				return new SettingsNavigator();
			}
		}

		/// <summary>
		/// With a panelId, the first module type whose control is not null attaches to the matching
		/// panel and the loop stops. If no panel matches, that type gets a new right-docked panel
		/// and the search goes on with the next type. With two types and a GUID that no longer
		/// exists, both get new panels. Without an id, each type gets a new panel.
		/// </summary>
		private void OpenMapWindows(string mapFile, byte[] mapSettings, Guid panelId)
		{
			if (mapModuleTypes == null)
			{
				mapWindows = new WindowMapping[0];
				return;
			}
			for (int i = 0; i < mapModuleTypes.Length; i++)
			{
				WindowMapMod module = Activator.CreateInstance(mapModuleTypes[i]) as WindowMapMod;
				UserControl control = module.GetUserControl();
				bool createPanel = true;
				// A module with no control gets no window.
				if (control == null)
					continue;
				if (panelId != Guid.Empty)
				{
					for (int j = 0; j < dockManager.Panels.Count; j++)
					{
						if (dockManager.Panels[j].ID == panelId)
						{
							createPanel = false;
							AttachMapPanel(dockManager.Panels[j], control, mapFile, mapSettings, module);
							break;
						}
					}
				}
				if (!createPanel)
					break;
				AttachMapPanel(dockManager.AddPanel(DockingStyle.Right), control, mapFile, mapSettings, module);
			}
			// Rebuilt from every panel tagged with a WindowMapMod. Controls[0] is the module
			// control added by AttachMapPanel.
			mapWindows = dockManager.Panels.Cast<DockPanel>()
				.Where(panel => panel.Tag is WindowMapMod)
				.Select(panel => new WindowMapping { Mapper = panel.Tag as WindowMapMod, TargetControl = panel.Controls[0], Identifier = panel.ID })
				.ToArray();
		}

		private void AttachMapPanel(DockPanel panel, UserControl control, string mapFile, byte[] mapSettings, WindowMapMod module)
		{
			if (panel == null)
				return;
			// The Tag marks the panel as a map window for the rebuild and for MapPanelClosed.
			panel.ClosedPanel += new DockPanelEventHandler(MapPanelClosed);
			panel.Tag = module;
			control.Dock = DockStyle.Fill;
			panel.Controls.Add(control);
			// When LoadMap fails, the panel keeps the control but gets a fixed title, with no
			// check points, tracks or settings loaded.
			if (!module.LoadMap(mapFile))
			{
				panel.Text = EmbeddedDataLoader.bw(5112);
				return;
			}
			panel.Text = Path.GetFileName(module.GetFullMapPath());
			if (mapSettings != null)
			{
				try
				{
					module.SetSettingsMap(mapSettings);
				}
				catch
				{
					// Bad settings only add a marker to the title; the map is still loaded and
					// drawn.
					panel.Text += EmbeddedDataLoader.bw(5053);
				}
			}
			module.LoadChpArray(checkPoints);
			if (showTrackItem.Checked)
				module.LoadTrackArray(trackGroups);
			module.DrawMap();
		}

		/// <summary>
		/// Same lookup and rebuild rules as OpenMapWindows, for message modules, which also receive
		/// appHost.
		/// </summary>
		private void OpenMessageWindows(byte[] modSettings, Guid panelId)
		{
			if (messageModuleTypes == null)
			{
				messageWindows = new WindowMessageBinding[0];
				return;
			}
			for (int i = 0; i < messageModuleTypes.Length; i++)
			{
				WindowMessageMod module = Activator.CreateInstance(messageModuleTypes[i]) as WindowMessageMod;
				UserControl control = module.GetUserControl(appHost);
				bool createPanel = true;
				if (control == null)
					continue;
				if (panelId != Guid.Empty)
				{
					for (int j = 0; j < dockManager.Panels.Count; j++)
					{
						if (dockManager.Panels[j].ID == panelId)
						{
							createPanel = false;
							AttachMessagePanel(dockManager.Panels[j], control, modSettings, module);
							break;
						}
					}
				}
				if (!createPanel)
					break;
				AttachMessagePanel(dockManager.AddPanel(DockingStyle.Right), control, modSettings, module);
			}
			messageWindows = dockManager.Panels.Cast<DockPanel>()
				.Where(panel => panel.Tag is WindowMessageMod)
				.Select(panel => new WindowMessageBinding { MessageMapper = panel.Tag as WindowMessageMod, TargetControl = panel.Controls[0], Identifier = panel.ID })
				.ToArray();
		}

		private void AttachMessagePanel(DockPanel panel, UserControl control, byte[] modSettings, WindowMessageMod module)
		{
			if (panel == null)
				return;
			panel.ClosedPanel += new DockPanelEventHandler(MessagePanelClosed);
			panel.Tag = module;
			control.Dock = DockStyle.Fill;
			panel.Controls.Add(control);
			// Message panels always get the same fixed title; bad settings append the same marker
			// used for maps.
			panel.Text = EmbeddedDataLoader.bw(5133);
			if (modSettings == null)
				return;
			try
			{
				module.SetSettingsMod(modSettings);
			}
			catch
			{
				panel.Text += EmbeddedDataLoader.bw(5053);
			}
		}

		/// <summary>
		/// Fields are comma separated. Field 0 must equal the sentence's serial, fields 1 and 3
		/// must equal fixed markers, and each character index of field 2 goes through
		/// IsDiscreteInputOn. From field 4, integers up to an empty field or a separator marker
		/// become AnalogInputs, and the integers after that separator become LLSLevel. Parts
		/// [serial, m1, "0101", m3, 12, 40, sep, 7] give four discrete inputs, analog {12, 40} and
		/// level {7}. Any parse error returns null.
		/// </summary>
		private StateDeviceAG ParseDeviceState(string stateData, int serialNumber)
		{
			StateDeviceAG state = null;
			try
			{
				StateFields fields = new StateFields();
				fields.Parts = stateData.Split(new char[] { ',' });
				if (fields.Parts.Length > 3)
				{
					int serial = int.Parse(fields.Parts[0]);
					if (serialNumber == serial
						&& fields.Parts[1] == EmbeddedDataLoader.bw(5176)
						&& fields.Parts[3] == EmbeddedDataLoader.bw(5179))
					{
						state = new StateDeviceAG();
						state.SerialDevice = serial;
						state.DiscreteInputs = Enumerable.Range(0, fields.Parts[2].Length).Select(new Func<int, bool>(fields.IsDiscreteInputOn)).ToArray();
						List<int> values = new List<int>();
						int index = 4;
						for (; index < fields.Parts.Length; index++)
						{
							if (string.IsNullOrEmpty(fields.Parts[index]) || fields.Parts[index] == EmbeddedDataLoader.bw(5182))
								break;
							values.Add(int.Parse(fields.Parts[index]));
						}
						state.AnalogInputs = values.ToArray();
						values.Clear();
						// Skips the separator; if the first loop reached the end, the second loop
						// does not run.
						index++;
						for (; index < fields.Parts.Length; index++)
						{
							if (string.IsNullOrEmpty(fields.Parts[index]))
								break;
							values.Add(int.Parse(fields.Parts[index]));
						}
						state.LLSLevel = values.ToArray();
					}
				}
			}
			catch
			{
				state = null;
			}
			return state;
		}

		private bool ProcessIncomingMessage(string text)
		{
			bool result = false;
			XmlSerializer serializer = new XmlSerializer(typeof(AgMessageClass));
			// Input is type_part_total_body. A body holding '_' gives more than four fields and
			// the message is ignored. Returns true only when a complete message is written as a
			// new file.
			string[] fields = text.Split(new char[] { '_' });
			if (fields.Length != 4)
				return result;
			try
			{
				AgMessageClass message = new AgMessageClass();
				message._mtype = (AgMessageType)int.Parse(fields[0]);
				message._PartNumber = int.Parse(fields[1]);
				message._PartsTotal = int.Parse(fields[2]);
				message._AgMessage = fields[3];
				// A total of 0 marks a single message. An exact repeat of the last one is dropped.
				if (message._PartsTotal == 0)
				{
					if (lastMessage != null)
					{
						if (lastMessage._PartsTotal == 0 && lastMessage._mtype == message._mtype && lastMessage._AgMessage == message._AgMessage)
							return result;
					}
					else
					{
						// With no lastMessage, as on the first message since start, stored files
						// (except names with a fixed prefix) are scanned for the same type and
						// text, so a repeat after restart is not stored twice.
						DirectoryInfo directory = new DirectoryInfo(dataDirectory);
						FileInfo[] files = directory.GetFiles();
						for (int i = 0; i < files.Length; i++)
						{
							FileInfo file = files[i];
							if (file.Name.StartsWith(EmbeddedDataLoader.bw(5185)))
								continue;
							FileStream input = new FileStream(Path.Combine(dataDirectory, file.Name), FileMode.Open, FileAccess.Read, FileShare.Read);
							AgMessageClass stored = (AgMessageClass)serializer.Deserialize(input);
							input.Close();
							if (stored._mtype == message._mtype && stored._AgMessage == message._AgMessage)
							{
								lastMessage = message;
								return result;
							}
						}
					}
					// The file is named from _Arrived; CreateNew throws if that name exists, and
					// the outer catch then returns false.
					FileStream output = new FileStream(Path.Combine(dataDirectory, message._Arrived.ToString(EmbeddedDataLoader.bw(5196)) + EmbeddedDataLoader.bw(5227)), FileMode.CreateNew);
					serializer.Serialize(output, message);
					output.Close();
					result = true;
				}
				else
				{
					// Parts build up in one file per parts total. Part 1 or a missing file starts
					// it; when the file is missing, part 2 or later is dropped.
					string partPath = Path.Combine(dataDirectory, string.Format(EmbeddedDataLoader.bw(5236), message._PartsTotal));
					AgMessageClass pending;
					try
					{
						FileStream input = new FileStream(partPath, FileMode.Open, FileAccess.Read, FileShare.Read);
						pending = (AgMessageClass)serializer.Deserialize(input);
						input.Close();
					}
					catch
					{
						pending = null;
						if (message._PartNumber > 1)
							return result;
					}
					if (lastMessage != null)
					{
						// Only after a part of a split message (parts total not 0) is a part number
						// at or below that one for the same type treated as a repeat and ignored;
						// after a single message (part 1, total 0) nothing is.
						if (lastMessage._PartsTotal != 0 && lastMessage._PartNumber >= message._PartNumber && lastMessage._mtype == message._mtype)
							return result;
					}
					else if (pending != null && pending._PartNumber >= message._PartNumber && pending._mtype == message._mtype)
					{
						lastMessage = pending;
						return result;
					}

					// For total 3: part 1 writes the file; part 2 appends its text and saves; part
					// 3 appends, sets both counters to 0, deletes the part file and stores the
					// whole message, returning true.
					if (message._PartNumber == 1 || pending == null)
					{
						FileStream output = new FileStream(partPath, FileMode.Create);
						serializer.Serialize(output, message);
						output.Close();
					}
					else
					{
						pending._AgMessage += message._AgMessage;
						pending._PartNumber = message._PartNumber;
						pending._Arrived = message._Arrived;
						if (message._PartsTotal == message._PartNumber)
						{
							pending._PartNumber = pending._PartsTotal = 0;
							File.Delete(partPath);
							FileStream output = new FileStream(Path.Combine(dataDirectory, pending._Arrived.ToString(EmbeddedDataLoader.bw(5196)) + EmbeddedDataLoader.bw(5227)), FileMode.CreateNew);
							serializer.Serialize(output, pending);
							output.Close();
							result = true;
						}
						else
						{
							FileStream output = new FileStream(partPath, FileMode.Create);
							serializer.Serialize(output, pending);
							output.Close();
						}
						// lastMessage then holds the merged state, so the next part is compared
						// with the latest part number.
						message = pending;
					}
				}
				lastMessage = message;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Replaces the shared array, then reloads and redraws every map and rebinds the tree, the
		/// same steps as opening a chp file.
		/// </summary>
		internal void SetCheckPoints(GroupCheckPoint[] points)
		{
			checkPoints = points;
			for (int i = 0; i < mapWindows.Length; i++)
			{
				mapWindows[i].Mapper.LoadChpArray(checkPoints);
				mapWindows[i].Mapper.DrawMap();
			}
			checkPointsTree.DataSource = checkPoints;
		}

		internal TheTrackData GetCurrentTrack()
		{
			// Returns a copy, or null before the first fix.
			TheTrackData track = null;
			if (currentTrack != null)
				track = new TheTrackData(currentTrack);
			return track;
		}

		private void MapPanelClosed(object sender, DockPanelEventArgs e)
		{
			(e.Panel.Tag as WindowMapMod).ModClose();
			dockManager.RemovePanel(e.Panel);
			mapWindows = dockManager.Panels.Cast<DockPanel>()
				.Where(panel => panel.Tag is WindowMapMod)
				.Select(panel => new WindowMapping { Mapper = panel.Tag as WindowMapMod, TargetControl = panel.Controls[0], Identifier = panel.ID })
				.ToArray();
		}

		private void MessagePanelClosed(object sender, DockPanelEventArgs e)
		{
			(e.Panel.Tag as WindowMessageMod).ModClose();
			dockManager.RemovePanel(e.Panel);
			messageWindows = dockManager.Panels.Cast<DockPanel>()
				.Where(panel => panel.Tag is WindowMessageMod)
				.Select(panel => new WindowMessageBinding { MessageMapper = panel.Tag as WindowMessageMod, TargetControl = panel.Controls[0], Identifier = panel.ID })
				.ToArray();
		}

		private sealed partial class StateFields
		{
			/// <summary>
			/// Fields of the comma-separated state string, set by ParseDeviceState before
			/// IsDiscreteInputOn is used.
			/// </summary>
			public string[] Parts;
		}
	}
}
