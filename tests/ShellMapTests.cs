using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using GpsPars;
using NavigatorShell;
using Shared;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    /// <summary>
    /// The shell's jobs that need a map plug-in, through NavigatorForm, with the plug-in its scan finds beside it.
    /// </summary>
    public class ShellMapTests
    {
        /// <summary>
        /// Test data is looked up beside the test assembly, so the tests do not depend on the
        /// working directory.
        /// </summary>
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        static readonly string Town = Path.Combine(Data, "town.mp");
        static readonly string TownPoints = Path.Combine(Data, "town_points.chp");

        /// <summary>Starts the shell with no saved settings.</summary>
        static NavigatorForm Shell()
        {
            // Removing the settings file 4695 keeps the shell from reopening windows saved by an
            // earlier test.
            File.Delete("4695");
            return Start();
        }

        /// <summary>Starts the shell as the program does; the port dialog gets a port that does not exist.</summary>
        static NavigatorForm Start()
        {
            // The handler is hooked before Show so that no Shown event can be missed.
            NavigatorForm form = new NavigatorForm();
            bool shown = false;
            form.Shown += delegate { shown = true; };
            // The watcher is set up before Show because the port dialog comes up while the form is
            // being shown.
            using (WhenShown<XtraSelectPortForm>(dialog => true, dialog =>
            {
                // A port name that does not exist keeps the shell off any real serial port.
                Get<LookUpEdit>(dialog, "_PortsLookUpEdit").EditValue = "none";
                dialog.Close();
            }))
            {
                try
                {
                    form.Show();
                    // Returning only after Shown means the port dialog has been dealt with and the
                    // start-up work is done.
                    Until(() => shown);
                }
                catch
                {
                    // A form that failed to show is disposed, so it cannot stay in
                    // Application.OpenForms and be found by later tests.
                    form.Dispose();
                    throw;
                }
            }
            return form;
        }

        static DockPanel MapPanel(NavigatorForm form)
        {
            // Single fails the test if there is no map panel or more than one.
            return Get<DockManager>(form, "dockManager").Panels.Single(panel => panel.Tag is WindowMapMod);
        }

        static WindowMapMod Module(NavigatorForm form)
        {
            return (WindowMapMod)MapPanel(form).Tag;
        }

        static double Zoom(WindowMapMod module)
        {
            return Get<double>(module.GetUserControl(), "meinzoom");
        }

        /// <summary>Hands the town's check points to the shell as a plug-in does through the host.</summary>
        static GroupCheckPoint[] HandPoints(NavigatorForm form)
        {
            GroupCheckPoint[] points = null;
            Assert.True(ResourceKeys.ReadCheckPoints(TownPoints, ref points));
            // The points go in through the host, the way a plug-in hands them over.
            Assert.True(Get<NaviApplicationBase>(form, "appHost").LoadNewChpArray(points));
            return points;
        }

        // ---- jobs ----

        [Fact]
        public void OpenMapDocksThePluginWithTheFormsPointsAndTracks()
        {
            using (NavigatorForm form = Shell())
            {
                GroupCheckPoint[] points = HandPoints(form);
                GroupTrackData[] tracks = null;
                ResourceKeys.ReadTrack(Path.Combine(Data, "shell_track1.ttn"), ref tracks);
                Set(form, "trackGroups", tracks);
                Get<BarCheckItem>(form, "showTrackItem").Checked = true;
                // The user picks the map in the open dialog.
                OpenFileDialog dialog = Get<OpenFileDialog>(form, "openMapDialog");
                // The open dialog's window is matched by the dialog's own inner form, so any other
                // form that shows up is left alone.
                using (WhenShown<Form>(shown => shown == Field(dialog, "form"), shown =>
                {
                    Get<ComboBox>(dialog, "fileNameComboBox").Text = Town;
                    Get<Button>(dialog, "openSaveButton").PerformClick();
                }))
                    Call(form, "OpenMapItemClick", null, null);

                DockPanel panel = MapPanel(form);
                WindowMapMod module = (WindowMapMod)panel.Tag;
                Assert.Equal("town.mp", panel.Text);
                Assert.Same(module.GetUserControl(), panel.Controls[0]);
                Assert.Equal(Town, module.GetFullMapPath());
                // Same, not Equal: the plug-in must get the form's own arrays, so later changes
                // reach it.
                Assert.Same(points, Field(module.GetUserControl(), "checkPoints"));
                Assert.Same(tracks, Field(module.GetUserControl(), "referenceTracks"));
            }
        }

        [Fact]
        public void ZoomItemsZoomTheMap()
        {
            using (NavigatorForm form = Shell())
            {
                Call(form, "OpenMapWindows", Town, null, Guid.Empty);
                WindowMapMod module = Module(form);
                double opened = Zoom(module);
                Call(form, "ZoomInItemClick", null, null);
                // One zoom-in multiplies the zoom by 1.1, e.g. 2.0 becomes 2.2.
                Assert.Equal(opened * 1.1, Zoom(module), 12);
                Call(form, "ZoomOutItemClick", null, null);
                Call(form, "ZoomOutItemClick", null, null);
                // Two zoom-outs after one zoom-in leave opened * 1.1 / 1.1 / 1.1, which is opened
                // / 1.1.
                Assert.Equal(opened / 1.1, Zoom(module), 12);
            }
        }

        [Fact]
        public void GpsFixMovesTheMapOnlyWhileConnected()
        {
            using (NavigatorForm form = Shell())
            {
                Call(form, "OpenMapWindows", Town, null, Guid.Empty);
                UserControl map = Module(form).GetUserControl();
                // Reads the offset fields the map keeps apart from Dmx and Dmy.
                Func<System.Drawing.Point> offset = () => new System.Drawing.Point(Get<int>(map, "vanillDmx"), Get<int>(map, "vanillDmy"));
                System.Drawing.Point opened = offset();
                // Node 9, the town's north-east corner (55.7600, 37.6160).
                string fix = Sentence("GPRMC,101500.00,A,5545.6000,N,03736.9600,E,10.0,90.0,010524,,");
                GPSHandler gps = Get<GPSHandler>(form, "gps");
                // While not connected, a fix must leave the map offset as it was.
                gps.ProcessSentence(fix);
                Assert.Equal(opened, offset());
                Get<BarCheckItem>(form, "connectItem").Checked = true;
                // The same fix, once connected, should bring that point to the centre of the map.
                gps.ProcessSentence(fix);
                Maler.SettingsVectorMaps view = new Maler.SettingsVectorMaps { DeltaMouseX = offset().X, DeltaMouseY = offset().Y, Zoom = Get<double>(map, "meinzoom") };
                double x = 0, y = 0;
                Get<Maler.VectorMap>(map, "oMPMapInfo").GeoToScreen(55.7600, 37.6160, ref x, ref y, view);
                // One pixel either way allows for the offset being rounded to whole pixels.
                Assert.InRange(x, map.Width / 2 - 1, map.Width / 2 + 1);
                Assert.InRange(y, map.Height / 2 - 1, map.Height / 2 + 1);
            }
        }

        /// <summary>Where the map control draws a geographic point.</summary>
        static System.Drawing.Point OnScreen(UserControl map, double lat, double lng)
        {
            // Refresh lets the control update Dmx and Dmy before they are read.
            map.Refresh();
            Maler.SettingsVectorMaps view = new Maler.SettingsVectorMaps { DeltaMouseX = Get<int>(map, "Dmx"), DeltaMouseY = Get<int>(map, "Dmy"), Zoom = Get<double>(map, "meinzoom") };
            double x = 0, y = 0;
            Get<Maler.VectorMap>(map, "oMPMapInfo").GeoToScreen(lat, lng, ref x, ref y, view);
            return new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y));
        }

        /// <summary>Turns the wheel a notch in as Mono does: at whichever control has the focus.</summary>
        static void Wheel(System.Drawing.Point at)
        {
            Func<Control, System.Collections.Generic.IEnumerable<Control>> tree = null;
            // Walks a control and all its children recursively, so focus is found at any depth.
            tree = control => new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(tree));
            // ToArray takes a snapshot, so forms opening or closing during the search do not break
            // the enumeration.
            Control focused = Application.OpenForms.Cast<Form>().ToArray().SelectMany(tree).FirstOrDefault(control => control.Focused);
            // The wheel is dropped when nothing has focus, as on Mono.
            if (focused != null)
                Call(focused, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 120));
        }

        [Fact]
        public void WheelZoomsTheMapAfterAClickAndAfterAHint()
        {
            using (NavigatorForm form = Shell())
            {
                Call(form, "OpenMapWindows", Town, null, Guid.Empty);
                UserControl map = Module(form).GetUserControl();
                System.Drawing.Point lake = OnScreen(map, 55.7525, 37.6040);
                // Focus goes to another control first, so only the click can bring it back to the
                // map.
                Get<DevExpress.XtraTreeList.TreeList>(form, "tracksTree").Focus();
                Call(map, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, lake.X, lake.Y, 0));
                Call(map, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, lake.X, lake.Y, 0));
                double opened = Get<double>(map, "meinzoom");
                // Every notch goes to the focused control, so this only zooms if the click gave
                // the map focus.
                for (int i = 0; i < 30; i++)
                    Wheel(lake);
                Assert.True(Get<double>(map, "meinzoom") > opened * 10);
                // The zoom keeps the point under the cursor (each notch rounds the offset to a pixel).
                Assert.InRange(OnScreen(map, 55.7525, 37.6040).X, lake.X - 10, lake.X + 10);

                // A double click opens a hint on the map.
                Call(map, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, lake.X, lake.Y, 0));
                Assert.NotNull(Field(map, "toolTipController1"));
                // Pumping messages lets the hint actually show before the wheel turns.
                for (int i = 0; i < 20; i++)
                    Application.DoEvents();
                double hinted = Get<double>(map, "meinzoom");
                // The hint must not take the focus away from the map.
                Wheel(lake);
                Assert.True(Get<double>(map, "meinzoom") > hinted);
            }
        }

        [Fact]
        public void RouteDialogRoutesTheMapBetweenThePickedPoints()
        {
            using (NavigatorForm form = Shell())
            {
                HandPoints(form);
                Call(form, "OpenMapWindows", Town, null, Guid.Empty);
                WindowMapMod module = Module(form);
                // The route needs the map graph, so the graph is built before the dialog opens.
                BuildGraph(module.GetUserControl());
                // The dialog is filled only once its lists have their data, or the names could not
                // be chosen.
                using (WhenShown<xfGetDirectionsChpForm>(dialog => Get<LookUpEdit>(dialog, "cmbFrom").Properties.DataSource != null, dialog =>
                {
                    Get<LookUpEdit>(dialog, "cmbFrom").EditValue = "Почта";
                    Get<LookUpEdit>(dialog, "cmbTo").EditValue = "Рынок";
                    Get<SimpleButton>(dialog, "getDirectionBtn").PerformClick();
                }))
                    Call(form, "CreateChpItemClick", null, null);
                LatLonDouble[] route = module.GetDrivingDirections();
                Assert.NotNull(route);
                // The route is compared to four decimal places, from one point to the other, e.g.
                // ending at 55.7600, 37.6160.
                Assert.Equal(new[] { 55.7550, 37.6000, 55.7600, 37.6160 }, new[] { route[0].Latitude, route[0].Longitude, route.Last().Latitude, route.Last().Longitude }.Select(v => Math.Round(v, 4)));
                // The destination name is kept on the form as well.
                Assert.Equal("Рынок", Get<string>(form, "endName"));
            }
        }

        /// <summary>The user right-clicks the map and picks the route item while it has no graph (caption 1936).</summary>
        static void BuildGraph(UserControl map)
        {
            foreach (string raise in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0) });
            ContextMenuStrip menu = Get<ContextMenuStrip>(Field(map, "popupMenu1"), "menu");
            menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "1936").PerformClick();
            // The graph is built in the background; waiting until it is finished and present keeps
            // the next step from racing it.
            Until(() => !Get<bool>(map, "buildgraf") && (bool)Call(map, "HasMapGraph"));
        }

        [Fact]
        public void ExitSavesTheMapWindowAndTheNextStartReopensIt()
        {
            // Two starts share one settings file, so the forms are handled here rather than
            // through Shell.
            NavigatorForm first = null, next = null;
            try
            {
                File.Delete("4695");
                first = Start();
                Call(first, "OpenMapWindows", Town, null, Guid.Empty);
                Call(first, "ZoomInItemClick", null, null);
                Guid panelId = MapPanel(first).ID;
                double zoom = Zoom(Module(first));
                // Exit is what writes the settings file that the next start reads.
                Call(first, "ExitItemClick", null, null);
                SettingsNavigator saved;
                using (FileStream file = File.OpenRead("4695"))
                    saved = (SettingsNavigator)new XmlSerializer(typeof(SettingsNavigator)).Deserialize(file);
                Assert.Equal(Town, saved.setwindowmap.Single().OpenMapFile);
                // The saved dock id is what ties the reopened panel to the old one.
                Assert.Equal(panelId, saved.setwindowmap.Single().dockguid);

                next = Start();
                DockPanel panel = MapPanel(next);
                Assert.Equal(panelId, panel.ID);
                Assert.Equal("town.mp", panel.Text);
                Assert.Equal(Town, Module(next).GetFullMapPath());
                // The zoom set before exit must come back exactly.
                Assert.Equal(zoom, Zoom(Module(next)));
            }
            finally
            {
                first?.Dispose();
                next?.Dispose();
                // The settings file is removed even on failure, so later tests start clean.
                File.Delete("4695");
            }
        }
    }
}
