using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ClassLibrary1;
using Shared;
using Xunit;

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

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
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
            for (int y = 0; y < image.Height; y += 2)
                for (int x = 0; x < image.Width; x += 2)
                    if (match(image.GetPixel(x, y)))
                        count++;
            return count;
        }

        string Settings()
        {
            return Encoding.UTF8.GetString(module.GetSettingsMap());
        }

        void BuildGraph()
        {
            control.GetType().GetMethod("BeginRouteCalculation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, null);
            Until(() => module.TestGraf() && !(bool)Field(control, "buildgraf"));
        }

        static LatLonDouble Point(double lat, double lng)
        {
            return new LatLonDouble { Latitude = lat, Longitude = lng };
        }

        // ---- jobs ----

        [Fact]
        public void LoadMapDrawsTheMap()
        {
            Assert.True(module.LoadMap(TownMap));
            Assert.Equal(TownMap, module.GetFullMapPath());
            Bitmap image = Render();
            Color back = Color.FromArgb(128, 128, 128);
            Assert.True(CountPixels(image, c => c.ToArgb() != back.ToArgb()) > image.Width * image.Height / 8);
        }

        [Fact]
        public void TracksAndCheckPointsAreDrawnOverTheMap()
        {
            module.LoadMap(TownMap);
            Bitmap before = Render();
            int red = CountPixels(before, c => c.R > 240 && c.G < 20 && c.B < 20);
            // A track across the middle of the screen and a blue circular zone at its centre.
            LatLonDouble a = ScreenToGeo(100, 240), b = ScreenToGeo(540, 240), m = ScreenToGeo(320, 240);
            GroupTrackData track = new GroupTrackData();
            track.Checked = true;
            track.ArrayTrack = new[] { new TheTrackData(a.Latitude, a.Longitude), new TheTrackData(b.Latitude, b.Longitude) };
            module.LoadTrackArray(new[] { track });
            GroupCheckPoint zone = new GroupCheckPoint(1, 0, "zone", Color.FromArgb(255, 0, 0, 255));
            zone.ExternalPoint[0] = new CheckPoint(1, 200);
            zone.ExternalPoint[0].MassLatLon[0] = m;
            module.LoadChpArray(new[] { zone });
            Bitmap after = Render();
            Assert.True(CountPixels(after, c => c.R > 240 && c.G < 20 && c.B < 20) > red + 50);
            Assert.True(CountPixels(after, c => c.B > 240 && c.R < 20 && c.G < 20) > 20);
        }

        [Fact]
        public void SettingsRoundTripBetweenModules()
        {
            module.LoadMap(TownMap);
            module.ChangeMapZoom(1);
            Render();
            byte[] saved = module.GetSettingsMap();
            WindowMapMod other = new VectorMapMod();
            other.GetUserControl();
            other.LoadMap(TownMap);
            other.SetSettingsMap(saved);
            Assert.Equal(saved, other.GetSettingsMap());
            other.ModClose();
        }

        [Fact]
        public void ZoomChangesScaleAndDrawTrackCentresThePosition()
        {
            module.LoadMap(TownMap);
            Render();
            module.ChangeMapZoom(1);
            Assert.Contains("<MeinZoom>0.011", Settings());
            LatLonDouble corner = ScreenToGeo(60, 60);
            module.DrawMap(new TheTrackData(corner.Latitude, corner.Longitude, DateTime.Now, 30, 90));
            Render();
            LatLonDouble centre = ScreenToGeo(320, 240);
            Assert.InRange(centre.Latitude, corner.Latitude - 1e-4, corner.Latitude + 1e-4);
            Assert.InRange(centre.Longitude, corner.Longitude - 1e-4, corner.Longitude + 1e-4);
        }

        [Fact]
        public void RouteBetweenPointsAndThroughPoints()
        {
            module.LoadMap(TownMap);
            Render();
            BuildGraph();
            LatLonDouble a = ScreenToGeo(200, 160), b = ScreenToGeo(440, 320), c = ScreenToGeo(440, 160);
            LatLonDouble[] route = module.GetDrivingDirections(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
            Assert.True(route.Length > 1);
            Assert.Equal(route.Length, module.GetDrivingDirections().Length);
            LatLonDouble[] through = module.GetDrivingDirections(new[] { a, c, b });
            Assert.True(through.Length > route.Length / 2);
        }

        [Fact]
        public void ModCloseStopsTheGraphThread()
        {
            module.LoadMap(TownMap);
            control.GetType().GetMethod("BeginRouteCalculation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, null);
            module.ModClose();
            Assert.False((bool)Field(control, "buildgraf"));
        }

        // ---- rules ----

        [Fact]
        public void FailedLoadsReportFalse()
        {
            Assert.False(module.LoadMap(Path.Combine(Path.GetTempPath(), "no-such-map.mp")));
            Assert.False(module.LoadMap(TownMap + ".unknown"));
        }

        [Fact]
        public void RestoredSettingsOutOfRangeFallBackToDefaults()
        {
            module.LoadMap(TownMap);
            string xml = Settings();
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "<UrovenDetail>.*</UrovenDetail>", "<UrovenDetail>42</UrovenDetail>");
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "<devmapm>.*</devmapm>", "<devmapm>5000</devmapm>");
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
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "<DeltaMouseX>.*</DeltaMouseX>", "<DeltaMouseX>100000</DeltaMouseX>");
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "<DeltaMouseY>.*</DeltaMouseY>", "<DeltaMouseY>-100000000</DeltaMouseY>");
            module.SetSettingsMap(Encoding.UTF8.GetBytes(xml));
            Render();
            xml = Settings();
            Assert.Contains("<DeltaMouseX>0</DeltaMouseX>", xml);
            Assert.DoesNotContain("<DeltaMouseY>-100000000</DeltaMouseY>", xml);
            for (int i = 0; i < 200; i++)
                module.ChangeMapZoom(-1);
            Assert.Contains("<MeinZoom>5E-05</MeinZoom>", Settings());
        }

        [Fact]
        public void RouteNeedsAGraphAndPointsOnTheMap()
        {
            module.LoadMap(TownMap);
            LatLonDouble a = Point(0, 0), b = Point(1, 1);
            Assert.Null(module.GetDrivingDirections(new[] { a, b }));
            Assert.Null(module.GetDrivingDirections(0, 0, 1, 1));
            Assert.Null(module.GetDrivingDirections());
        }

        LatLonDouble ScreenToGeo(int x, int y)
        {
            Maler.VectorMap map = (Maler.VectorMap)Field(control, "oMPMapInfo");
            Maler.SettingsVectorMaps settings = new Maler.SettingsVectorMaps();
            settings.DeltaMouseX = (int)Field(control, "Dmx");
            settings.DeltaMouseY = (int)Field(control, "Dmy");
            settings.Zoom = (double)Field(control, "meinzoom");
            GeoClasses.PointDouble geo = new GeoClasses.PointDouble();
            map.ScreenToGeo(geo, x, y, settings);
            return Point(geo.Latitude, geo.Longitude);
        }
    }
}
