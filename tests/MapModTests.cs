using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ClassLibrary1;
using Shared;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    /// <summary>
    /// The map plug-in as the shell joins it: VectorMapMod over ucVectorMap over the Maler engine.
    /// </summary>
    public class MapModTests : IDisposable
    {
        static readonly string TownMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "town.mp");

        readonly Form form = new Form();
        readonly WindowMapMod module = new VectorMapMod();
        readonly UserControl control;

        public MapModTests()
        {
            control = module.GetUserControl();
            form.ClientSize = new Size(640, 480);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
        }

        public void Dispose()
        {
            module.ModClose();
            form.Dispose();
        }

        /// <summary>Paints the control and waits for the render thread; returns the finished picture.</summary>
        Bitmap Render()
        {
            module.DrawMap();
            control.Refresh();
            Until(() => !(bool)Field(control, "drawmap"));
            return (Bitmap)Field(control, "lastImage");
        }

        static int CountPixels(Bitmap image, Func<Color, bool> match)
        {
            int count = 0;
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    if (match(image.GetPixel(x, y)))
                        count++;
            return count;
        }

        string Settings()
        {
            return Encoding.UTF8.GetString(module.GetSettingsMap());
        }

        double Zoom()
        {
            string xml = Settings();
            int start = xml.IndexOf("<MeinZoom>") + 10;
            return double.Parse(xml.Substring(start, xml.IndexOf("</MeinZoom>") - start), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The user picks the route item while the map has no graph (caption 1936): the graph is built.</summary>
        void BuildGraph()
        {
            ClickMenu(new System.Drawing.Point(10, 10), "1936");
            Until(() => module.TestGraf() && !(bool)Field(control, "buildgraf"));
        }

        /// <summary>Opens the town map as the shell does and zooms in until the town fills the window.</summary>
        Bitmap Open()
        {
            Assert.True(module.LoadMap(TownMap));
            module.ChangeMapZoom(50);
            return Render();
        }

        /// <summary>Raises a mouse event of the control (OnMouseDown, OnMouseUp, OnMouseDoubleClick) at a screen point.</summary>
        void Mouse(string raise, MouseButtons button, System.Drawing.Point at)
        {
            typeof(Control).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
        }

        /// <summary>Right click on the map at a point, then the user picks an entry of its menu by its captions.</summary>
        void ClickMenu(System.Drawing.Point at, params string[] captions)
        {
            Mouse("OnMouseDown", MouseButtons.Right, at);
            Mouse("OnMouseUp", MouseButtons.Right, at);
            ToolStripItemCollection items = ((ContextMenuStrip)Field(Field(control, "popupMenu1"), "menu")).Items;
            ToolStripItem entry = null;
            foreach (string caption in captions)
            {
                foreach (ToolStripItem item in items)
                    if (item.Text == caption)
                        entry = item;
                if (entry is ToolStripMenuItem)
                    items = ((ToolStripMenuItem)entry).DropDownItems;
            }
            entry.PerformClick();
        }

        static LatLonDouble Point(double lat, double lng)
        {
            return new LatLonDouble { Latitude = lat, Longitude = lng };
        }

        // ---- jobs ----

        [Fact]
        public void LoadMapDrawsTheMap()
        {
            Bitmap image = Open();
            Assert.Equal(TownMap, module.GetFullMapPath());
            Color back = Color.FromArgb(128, 128, 128);
            Assert.True(CountPixels(image, c => c.ToArgb() != back.ToArgb()) > image.Width * image.Height / 2);
        }

        [Fact]
        public void TracksAndCheckPointsAreDrawnOverTheMap()
        {
            Bitmap before = Open();
            int red = CountPixels(before, c => c.R > 200 && c.G < 60 && c.B < 60);
            // A track across the middle of the screen and a small blue circular zone below it.
            LatLonDouble a = ScreenToGeo(100, 240), b = ScreenToGeo(540, 240), m = ScreenToGeo(320, 400);
            GroupTrackData track = new GroupTrackData();
            track.Checked = true;
            track.ArrayTrack = new[] { new TheTrackData(a.Latitude, a.Longitude), new TheTrackData(b.Latitude, b.Longitude) };
            module.LoadTrackArray(new[] { track });
            GroupCheckPoint zone = new GroupCheckPoint(1, 0, "zone", Color.FromArgb(255, 0, 0, 255));
            zone.ExternalPoint[0] = new CheckPoint(1, 30);
            zone.ExternalPoint[0].MassLatLon[0] = m;
            module.LoadChpArray(new[] { zone });
            Bitmap after = Render();
            Assert.True(CountPixels(after, c => c.R > 200 && c.G < 60 && c.B < 60) > red + 50);
            int blue = CountPixels(after, c => c.B > 200 && c.R < 60 && c.G < 60);
            Assert.True(blue > 20);

            // A zone whose centre lies just past the left edge shows the part that is on screen.
            GroupCheckPoint edge = new GroupCheckPoint(1, 0, "edge", Color.FromArgb(255, 0, 0, 255));
            edge.ExternalPoint[0] = new CheckPoint(1, 30);
            edge.ExternalPoint[0].MassLatLon[0] = ScreenToGeo(-10, 120);
            module.LoadChpArray(new[] { zone, edge });
            Assert.True(CountPixels(Render(), c => c.B > 200 && c.R < 60 && c.G < 60) > blue + 20);
        }

        [Fact]
        public void SettingsRoundTripBetweenModules()
        {
            Open();
            byte[] saved = module.GetSettingsMap();
            WindowMapMod other = new VectorMapMod();
            other.GetUserControl();
            other.LoadMap(TownMap);
            other.SetSettingsMap(saved);
            Assert.Equal(saved, other.GetSettingsMap());
            other.ModClose();
        }

        [Fact]
        public void ChangeMapZoomScalesAboutTheCentre()
        {
            Open();
            LatLonDouble before = ScreenToGeo(320, 240);
            module.ChangeMapZoom(1);
            Render();
            Assert.Equal(0.01 * Math.Pow(1.1, 51), Zoom(), 9);
            LatLonDouble after = ScreenToGeo(320, 240);
            Assert.InRange(after.Latitude - before.Latitude, -5e-5, 5e-5);
            Assert.InRange(after.Longitude - before.Longitude, -5e-5, 5e-5);
        }

        [Fact]
        public void DrawTrackCentresThePositionSnappedToTheRoad()
        {
            Open();
            LatLonDouble free = ScreenToGeo(220, 180);
            module.DrawMap(new TheTrackData(free.Latitude, free.Longitude, DateTime.Now, 30, 90));
            Render();
            LatLonDouble centre = ScreenToGeo(320, 240);
            Assert.InRange(centre.Latitude - free.Latitude, -5e-5, 5e-5);
            Assert.InRange(centre.Longitude - free.Longitude, -5e-5, 5e-5);
            // With map matching on, a fix 20 m north of Main Street (latitude 55.7550) lands on it.
            string xml = Settings().Replace("<onoffmapmatching>false", "<onoffmapmatching>true");
            module.SetSettingsMap(Encoding.UTF8.GetBytes(Regex.Replace(xml, "<devmapm>.*</devmapm>", "<devmapm>50</devmapm>")));
            module.DrawMap(new TheTrackData(55.7552, 37.6060, DateTime.Now, 30, 90));
            Render();
            Assert.InRange(ScreenToGeo(320, 240).Latitude, 55.75495, 55.75505);
        }

        [Fact]
        public void DetailLevelAnd3DMenusChangeThePicture()
        {
            Open();
            // The Town Hall block in the middle of the window.
            module.DrawMap(new TheTrackData(55.7525, 37.6120));
            Bitmap flat = new Bitmap(Render());
            ClickMenu(new System.Drawing.Point(10, 10), "Режим 3D", "Полный 3D (ГВ)");
            Assert.Contains("<EnableDisable3D>ModeIsometry</EnableDisable3D>", Settings());
            Bitmap raised = new Bitmap(Render());
            ClickMenu(new System.Drawing.Point(10, 10), "Формат информации", "Месяц (1-12)");
            Assert.Contains("<UrovenDetail>1</UrovenDetail>", Settings());
            Bitmap coarse = new Bitmap(Render());
            // The automatic level is -1 and survives a settings round trip.
            ClickMenu(new System.Drawing.Point(10, 10), "Формат информации", "Расстояние (0, 123)");
            byte[] auto = module.GetSettingsMap();
            Assert.Contains("<UrovenDetail>-1</UrovenDetail>", Encoding.UTF8.GetString(auto));
            module.SetSettingsMap(auto);
            Assert.Equal(auto, module.GetSettingsMap());
            Bitmap automatic = Render();
            Assert.True(Differences(flat, raised) > 100);
            Assert.True(Differences(raised, coarse) > 1000);
            Assert.True(Differences(coarse, automatic) > 1000);
        }

        static int Differences(Bitmap x, Bitmap y)
        {
            int count = 0;
            for (int j = 0; j < x.Height; j++)
                for (int i = 0; i < x.Width; i++)
                    if (x.GetPixel(i, j) != y.GetPixel(i, j))
                        count++;
            return count;
        }

        [Fact]
        public void RouteBetweenPointsAndThroughPoints()
        {
            Open();
            BuildGraph();
            LatLonDouble a = ScreenToGeo(200, 160), b = ScreenToGeo(440, 320), c = ScreenToGeo(440, 160);
            LatLonDouble[] route = module.GetDrivingDirections(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
            Assert.True(route.Length > 1);
            Assert.Equal(route.Length, module.GetDrivingDirections().Length);
            LatLonDouble[] through = module.GetDrivingDirections(new[] { a, c, b });
            Assert.True(through.Length > route.Length / 2);
        }

        [Fact]
        public void RightClicksOnTheMapRouteAlongTheRoads()
        {
            Open();
            BuildGraph();
            // From Main Street between nodes 5 and 6 to East Avenue between nodes 6 and 9.
            System.Drawing.Point from = GeoToScreen(55.7550, 37.6100), to = GeoToScreen(55.7565, 37.6160);
            ClickMenu(from, "1965");
            ClickMenu(to, "2016");
            Bitmap image = Render();
            LatLonDouble[] route = module.GetDrivingDirections();
            Assert.True(route.Length > 2);
            foreach (LatLonDouble p in route)
                Assert.True(Math.Abs(p.Latitude - 55.755) < 1e-5 || Math.Abs(p.Longitude - 37.616) < 1e-5);
            Assert.True(CountPixels(image, c => c.ToArgb() == Color.LawnGreen.ToArgb()) > 100);
            Assert.Equal(Color.Green.ToArgb(), image.GetPixel(from.X, from.Y).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), image.GetPixel(to.X, to.Y).ToArgb());
        }

        [Fact]
        public void DoubleClickOnARoadShowsItsNameUntilTheNextDoubleClick()
        {
            Open();
            System.Drawing.Point road = GeoToScreen(55.7550, 37.6060);
            Mouse("OnMouseDoubleClick", MouseButtons.Left, road);
            Render();
            object tip = Field(control, "toolTipController1");
            Assert.Contains("Main Street", (string)Field(Field(tip, "hint"), "text"));
            Mouse("OnMouseDoubleClick", MouseButtons.Left, road);
            Render();
            Assert.Null(Field(tip, "hint"));
        }

        [Fact]
        public void PositionPointIfNoScreenMovesTheMapOnlyForAPointOffScreen()
        {
            Open();
            LatLonDouble centre = ScreenToGeo(320, 240);
            Assert.False(module.PositionPointIfNoScreen(centre.Latitude, centre.Longitude));
            // Node 1, the town's south-west corner, lies below and left of the window.
            Assert.True(module.PositionPointIfNoScreen(55.7500, 37.6000));
            Render();
            Assert.False(module.PositionPointIfNoScreen(55.7500, 37.6000));
        }

        [Fact]
        public void ModCloseStopsTheGraphThread()
        {
            module.LoadMap(TownMap);
            ClickMenu(new System.Drawing.Point(10, 10), "1936");
            module.ModClose();
            Assert.False((bool)Field(control, "buildgraf"));
        }

        [Fact]
        public void SaveMapWritesAnAgvThatOpensAgain()
        {
            Open();
            string path = Path.Combine(Path.GetTempPath(), "mapmodtests-" + Guid.NewGuid().ToString("N") + ".agv");
            // The user names the file in the save dialog.
            SaveFileDialog dialog = (SaveFileDialog)Field(control, "saveFileDialog1");
            using (WhenShown<Form>(shown => shown == Field(dialog, "form"), shown =>
            {
                Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Get<Button>(dialog, "openSaveButton").PerformClick();
            }))
                ClickMenu(new System.Drawing.Point(10, 10), "Сохранить карту");
            try
            {
                Assert.True(module.LoadMap(path));
                Bitmap image = Render();
                Assert.True(CountPixels(image, c => c.ToArgb() != Color.FromArgb(128, 128, 128).ToArgb()) > image.Width * image.Height / 2);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // ---- rules ----

        [Fact]
        public void FailedLoadReportsFalse()
        {
            Assert.False(module.LoadMap(Path.Combine(Path.GetTempPath(), "no-such-map.mp")));
        }

        [Fact]
        public void RestoredSettingsOutOfRangeFallBackToDefaults()
        {
            module.LoadMap(TownMap);
            string xml = Settings();
            xml = Regex.Replace(xml, "<UrovenDetail>.*</UrovenDetail>", "<UrovenDetail>42</UrovenDetail>");
            xml = Regex.Replace(xml, "<devmapm>.*</devmapm>", "<devmapm>5000</devmapm>");
            module.SetSettingsMap(Encoding.UTF8.GetBytes(xml));
            Assert.Contains("<UrovenDetail>0</UrovenDetail>", Settings());
            Assert.Contains("<devmapm>10</devmapm>", Settings());
        }

        [Fact]
        public void OffsetIsClampedToTheMapAndZoomIsFloored()
        {
            module.LoadMap(TownMap);
            for (int i = 0; i < 10; i++)
                module.ChangeMapZoom(5);
            string xml = Settings();
            xml = Regex.Replace(xml, "<DeltaMouseX>.*</DeltaMouseX>", "<DeltaMouseX>100000</DeltaMouseX>");
            xml = Regex.Replace(xml, "<DeltaMouseY>.*</DeltaMouseY>", "<DeltaMouseY>-100000000</DeltaMouseY>");
            module.SetSettingsMap(Encoding.UTF8.GetBytes(xml));
            Render();
            xml = Settings();
            Assert.Contains("<DeltaMouseX>0</DeltaMouseX>", xml);
            Assert.DoesNotContain("<DeltaMouseY>-100000000</DeltaMouseY>", xml);
            for (int i = 0; i < 200; i++)
                module.ChangeMapZoom(-1);
            Assert.Equal(5e-05, Zoom());
        }

        [Fact]
        public void RouteNeedsAGraphAndPointsOnTheMap()
        {
            module.LoadMap(TownMap);
            Assert.Null(module.GetDrivingDirections(55.7500, 37.6000, 55.7600, 37.6160));
            BuildGraph();
            // 55 m south of the map's edge (latitude 55.7490), below node 1.
            Assert.Null(module.GetDrivingDirections(new[] { Point(55.7485, 37.6000), Point(55.7600, 37.6160) }));
        }

        /// <summary>The control's current view as the engine takes it.</summary>
        Maler.SettingsVectorMaps View()
        {
            Maler.SettingsVectorMaps settings = new Maler.SettingsVectorMaps();
            settings.DeltaMouseX = (int)Field(control, "Dmx");
            settings.DeltaMouseY = (int)Field(control, "Dmy");
            settings.Zoom = (double)Field(control, "meinzoom");
            return settings;
        }

        LatLonDouble ScreenToGeo(int x, int y)
        {
            GeoClasses.PointDouble geo = new GeoClasses.PointDouble();
            ((Maler.VectorMap)Field(control, "oMPMapInfo")).ScreenToGeo(geo, x, y, View());
            return Point(geo.Latitude, geo.Longitude);
        }

        System.Drawing.Point GeoToScreen(double lat, double lng)
        {
            double x = 0, y = 0;
            ((Maler.VectorMap)Field(control, "oMPMapInfo")).GeoToScreen(lat, lng, ref x, ref y, View());
            return new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y));
        }
    }
}
