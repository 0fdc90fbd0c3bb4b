using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using GpsPars;
using Maler;
using NavigatorShell;
using Shared;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    public class ShellTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        private static readonly string Chp = Path.Combine(Data, "shell_points.chp");

        private static NavigatorForm FormWithDataFolder()
        {
            NavigatorForm form = new NavigatorForm();
            // Each form gets its own new folder, so stored messages cannot leak from one test into
            // another.
            string folder = Path.Combine(Path.GetTempPath(), "shelltests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Set(form, "dataDirectory", folder);
            return form;
        }

        /// <summary>Closes the first open form of type T once it shows, handing it to look first.</summary>
        private static Timer CloseWhenShown<T>(Action<T> look) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it still runs inside a modal
            // dialog's message loop.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Until the dialog shows, each tick does nothing and waits for the next one.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null)
                    return;
                look?.Invoke(dialog);
                dialog.Close();
            };
            timer.Start();
            return timer;
        }

        // Jobs of the program, through NavigatorForm

        [Fact]
        public void StartRestoresSettingsAndExitSavesThem()
        {
            // The settings file is written before the form is built, because the form reads it at
            // start.
            SettingsNavigator saved = new SettingsNavigator { TopForm = 40, LeftForm = 30, bciDrawTrackCheck = true, bciConnectCheck = true, NameStart = "Склад", OpenChpFile = Chp };
            saved.listpathtrack.Add(Path.Combine(Data, "shell_track1.ttn"));
            saved.listpathtrack.Add(Path.Combine(Data, "shell_track2.ttm"));
            XmlSerializer serializer = new XmlSerializer(typeof(SettingsNavigator));
            using (FileStream file = File.Create("4695"))
                serializer.Serialize(file, saved);

            SettingsNavigator written;
            using (NavigatorForm form = new NavigatorForm())
            {
                bool shown = false;
                form.Shown += delegate { shown = true; };
                // The port dialog is given a port that does not exist: no real port is written to.
                Timer closer = CloseWhenShown<XtraSelectPortForm>(dialog => Get<DevExpress.XtraEditors.LookUpEdit>(dialog, "_PortsLookUpEdit").EditValue = "none");
                form.Show();
                // Messages are pumped until Shown, so the start-up restore has run and the port
                // dialog has been closed.
                while (!shown)
                    Application.DoEvents();
                // Stopping the closer keeps it from shutting forms in later steps.
                closer.Stop();
                Assert.Equal(new[] { "Склад", "Поле", "Мост" }, ((GroupCheckPoint[])Get<TreeList>(form, "checkPointsTree").DataSource).Select(g => g.NameCheckPoint));
                Assert.Equal(new[] { "shell_track1.ttn", "shell_track2.ttm" }, ((GroupTrackData[])Get<TreeList>(form, "tracksTree").DataSource).Select(g => g.NameFile));
                Assert.Equal(new[] { 40, 30 }, new[] { form.Top, form.Left });
                Assert.True(Get<BarCheckItem>(form, "showTrackItem").Checked);
                // Changing one item before closing shows that exit writes the current state rather
                // than echoing what it read.
                Get<BarCheckItem>(form, "recordTrackItem").Checked = true;
                form.Close();
                using (FileStream file = File.OpenRead("4695"))
                    written = (SettingsNavigator)serializer.Deserialize(file);
                // The file is deleted at once, so later tests start with no saved settings.
                File.Delete("4695");
            }
            Assert.Equal(Chp, written.OpenChpFile);
            Assert.Equal(saved.listpathtrack, written.listpathtrack);
            Assert.Equal(new[] { 40, 30 }, new[] { written.TopForm, written.LeftForm });
            // bciTrackMemoryCheck is true only because of the check made before closing.
            Assert.True(written.bciDrawTrackCheck && written.bciTrackMemoryCheck && written.bciConnectCheck);
            Assert.Equal("Склад", written.NameStart);
        }

        [Fact]
        public void CheckPointsAreUncheckedAndMovedWithFocus()
        {
            NavigatorForm form = new NavigatorForm();
            GroupCheckPoint[] points = null;
            Assert.True(ResourceKeys.ReadCheckPoints(Chp, ref points));
            Assert.True(Get<NaviApplicationBase>(form, "appHost").LoadNewChpArray(points));
            TreeList tree = Get<TreeList>(form, "checkPointsTree");
            RepositoryItemButtonEdit buttons = Get<RepositoryItemButtonEdit>(form, "checkPointButtonEdit");
            GroupCheckPoint first = points[0];

            // Going from checked to unchecked clears the focused point, which is the first one.
            Call(form, "CheckPointCheckChanging", tree, new ChangingEventArgs(true, false));
            Assert.False(first.Checked);
            // The first button moves the focused point down one place, from 0 to 1, and the focus
            // goes with it.
            Call(form, "CheckPointButtonClick", tree, new ButtonPressedEventArgs(buttons.Buttons[0]));
            Assert.Same(first, Get<GroupCheckPoint[]>(form, "checkPoints")[1]);
            Assert.Equal(1, tree.FocusedNode.Id);
            // The second button moves it back up to 0.
            Call(form, "CheckPointButtonClick", tree, new ButtonPressedEventArgs(buttons.Buttons[1]));
            Assert.Same(first, Get<GroupCheckPoint[]>(form, "checkPoints")[0]);
            Assert.Equal(0, tree.FocusedNode.Id);
        }

        [Fact]
        public void TracksAreUncheckedAndRemoved()
        {
            NavigatorForm form = new NavigatorForm();
            GroupTrackData[] tracks = null;
            ResourceKeys.ReadTrack(Path.Combine(Data, "shell_track1.ttn"), ref tracks);
            ResourceKeys.ReadTrack(Path.Combine(Data, "shell_track2.ttm"), ref tracks);
            Set(form, "trackGroups", tracks);
            TreeList tree = Get<TreeList>(form, "tracksTree");
            tree.DataSource = tracks;
            // Focus is on the second track, so both the uncheck and the first delete act on it.
            tree.SetFocusedNode(tree.FocusedNode.NextNode);
            EditorButton delete = Get<RepositoryItemButtonEdit>(form, "trackButtonEdit").Buttons[0];

            Call(form, "TrackCheckChanging", tree, new ChangingEventArgs(true, false));
            Assert.False(tracks[1].Checked);
            Call(form, "TrackButtonClick", tree, new ButtonPressedEventArgs(delete));
            Assert.Equal(new[] { "shell_track1.ttn" }, ((GroupTrackData[])tree.DataSource).Select(g => g.NameFile));
            // Deleting the last track leaves null, not an empty array.
            Call(form, "TrackButtonClick", tree, new ButtonPressedEventArgs(delete));
            Assert.Null(Get<GroupTrackData[]>(form, "trackGroups"));
        }

        [Fact]
        public void HelpShowsProgramNameAndVersion()
        {
            NavigatorForm form = new NavigatorForm();
            string text = null;
            Timer closer = CloseWhenShown<XtraInfoProgForm>(dialog => text = string.Join(" ", dialog.Controls.Cast<Control>().Select(c => c.Text)));
            // The closer reads the dialog's text and closes it, so this modal call can return.
            Call(form, "HelpItemClick", null, null);
            closer.Stop();
            Assert.Contains("NavigatorShell", text);
            Assert.Contains(typeof(NavigatorForm).Assembly.GetName().Version.ToString(), text);
        }

        [Fact]
        public void DeviceCheckFailsWithoutTheDeviceSecret()
        {
            // Disposed at the end: its timer, restarted by each tick, would show the closing box in a later test.
            using (NavigatorForm form = new NavigatorForm())
            {
                // Each refused tick adds one to failedChecks: 1, 2, then 3.
                for (int tick = 1; tick <= 3; tick++)
                {
                    // Even a flagged reply does not pass: the key check refuses.
                    Set(form, "sessionValid", true);
                    Call(form, "StateTimerTick", null, EventArgs.Empty);
                    Assert.Equal("4807", Get<BarStaticItem>(form, "stateLabel").Caption);
                    Assert.Equal(tick, Get<int>(form, "failedChecks"));
                }
            }
        }

        [Fact]
        public void DeviceStateFromPatgdIsHandedToPlugins()
        {
            NavigatorForm form = new NavigatorForm();
            byte[] packet = Encoding.GetEncoding(1251).GetBytes("1234,5176,101,5179,100,200,5182,7,");
            // The packet is encrypted in place with gostofb and then sent as hex in a PATGD
            // sentence.
            new GOSTAlgorithm(new uint[2], new uint[8]).gostofb(packet, 0, packet, 0, packet.Length);
            Get<GPSHandler>(form, "gps").ProcessSentence(Sentence("PATGD,1234," + BitConverter.ToString(packet).Replace("-", "")));
            NaviApplicationBase host = Get<NaviApplicationBase>(form, "appHost");
            // The field "101" gives three discrete inputs: true, false, true.
            Assert.Equal(new[] { true, false, true }, host.GetArrayDiscreteInput());
            // The analog inputs are 100 and 200, and index 1 gives the second, 200.
            Assert.Equal(200, host.GetAnalogInput(1));
            Assert.Equal(new[] { 7 }, host.GetArrayLLS());
        }

        [Fact]
        public void MessagesAreJoinedOnceAndRepeatsDropped()
        {
            NavigatorForm form = FormWithDataFolder();
            Func<string, bool> receive = text => (bool)Call(form, "ProcessIncomingMessage", text);
            // Only the call that completes a message returns true.
            Assert.False(receive("0_1_0"));
            // A part that arrives without its earlier parts is dropped.
            Assert.False(receive("1_2_3_late part without a first"));
            Assert.False(receive("1_1_3_ab"));
            // The repeat of a part already held changes nothing.
            Assert.False(receive("1_1_3_ab"));
            Assert.False(receive("1_2_3_cd"));
            // The third of three parts completes the message, which is joined in order as
            // "abcdef".
            Assert.True(receive("1_3_3_ef"));
            Assert.Equal("abcdef", Get<NaviApplicationBase>(form, "appHost").GetMessage());

            // A fresh start finds the stored message and drops its repeat.
            NavigatorForm next = new NavigatorForm();
            Set(next, "dataDirectory", Get<string>(form, "dataDirectory"));
            // The second form shares the folder, as a restart would, and sees the message as a
            // repeat.
            Assert.False((bool)Call(next, "ProcessIncomingMessage", "1_0_0_abcdef"));

            // The first part of a new message replaces an unfinished one with the same part total.
            NavigatorForm other = FormWithDataFolder();
            Assert.False((bool)Call(other, "ProcessIncomingMessage", "1_1_2_xx"));
            // This first part has the same total of 2 as the unfinished "xx" and takes its place.
            Assert.False((bool)Call(other, "ProcessIncomingMessage", "0_1_2_ab"));
            Assert.True((bool)Call(other, "ProcessIncomingMessage", "0_2_2_cd"));
            Assert.Equal("abcd", Get<NaviApplicationBase>(other, "appHost").GetMessage());
        }

        [Fact]
        public void DeviceStateParsesOnlyTheExpectedLayout()
        {
            NavigatorForm form = new NavigatorForm();
            Func<string, int, StateDeviceAG> parse = (text, serial) => (StateDeviceAG)Call(form, "ParseDeviceState", text, serial);
            // The first field 9 does not match serial 8, so nothing is parsed.
            Assert.Null(parse("9,5176,0110,5179,1", 8));
            // A field that is not a number fails the whole parse.
            Assert.Null(parse("9,5176,0110,5179,x", 9));
            // A reply cut short fails the parse.
            Assert.Null(parse("9,5176,0110", 9));
        }

        [Fact]
        public void CheckPointFileGivesZonesCentresAndColours()
        {
            GroupCheckPoint[] points = null;
            Assert.True(ResourceKeys.ReadCheckPoints(Chp, ref points));
            Assert.Equal(new[] { true, true, false }, points.Select(g => g.Checked));
            Assert.Equal(255, points[1].color.A);
            Assert.Equal(255, points[1].color.G);
            CheckPoint circle = points[0].ExternalPoint[0];
            // The first group's zone is a circle of 150 metres around the given centre.
            Assert.Equal(new[] { 150, 55.7512, 37.6184 }, new[] { circle.RadiusMtr, circle.CenterLat, circle.CenterLng });
            CheckPoint polygon = points[1].ExternalPoint[0];
            Assert.Equal(3, polygon.MassLatLon.Length);
            // Nine places are used because a third has no exact double.
            Assert.Equal(55 + 1 / 3d, polygon.CenterLat, 9);
            Assert.Equal(37 + 2 / 3d, polygon.CenterLng, 9);
            Assert.Single(points[1].InternalPoint);
            // A group with no inner points keeps null, not an empty array.
            Assert.Null(points[0].InternalPoint);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("G;1;FF0000;No zone\n")]
        [InlineData("G;1;FF0000;A\nE;10;55.1\n")]
        [InlineData("G;1;FF0000;A\nE;10;55.1 37.1\nX;1\n")]
        [InlineData("")]
        public void BadCheckPointFileLeavesPointsAsTheyWere(string text)
        {
            // When no text is given, the wildcard path cannot be opened as a file.
            string path = "*.chp";
            if (text != null)
                File.WriteAllText(path = Path.GetTempFileName(), text);
            GroupCheckPoint[] points = new GroupCheckPoint[0];
            GroupCheckPoint[] before = points;
            Assert.False(ResourceKeys.ReadCheckPoints(path, ref points));
            // A failed read must not replace the caller's array.
            Assert.Same(before, points);
        }

        [Fact]
        public void SavedTrackReadsBackAsAnAppendedGroup()
        {
            List<TheTrackData> track = new List<TheTrackData>
            {
                new TheTrackData(55.1234567, 37.7654321, new DateTime(2024, 5, 1, 10, 15, 30), 18.52, 271.5),
                new TheTrackData(55.2, 37.3) { TrackBreak = true }
            };
            string path = Path.Combine(Path.GetTempPath(), "shelltests-" + Guid.NewGuid().ToString("N") + ".ttn");
            Assert.True(ResourceKeys.WriteTrack(path, track));
            GroupTrackData[] groups = null;
            ResourceKeys.ReadTrack(Path.Combine(Data, "shell_track2.ttm"), ref groups);
            ResourceKeys.ReadTrack(path, ref groups);
            // The written track is read after another one, so it is appended as the second group.
            GroupTrackData read = groups[1];
            Assert.Equal(path, read.FullPath);
            Assert.Equal(Path.GetFileName(path), read.NameFile);
            Assert.True(read.Checked);
            Assert.Equal(new[] { 55.1234567, 37.7654321, 18.52, 271.5 }, new[] { read.ArrayTrack[0].Lat, read.ArrayTrack[0].Lng, read.ArrayTrack[0].Speed, read.ArrayTrack[0].DirectionCourse });
            Assert.Equal(track[0].datatime, read.ArrayTrack[0].datatime);
            // The track break flag survives the write and the read.
            Assert.Equal(new[] { false, true }, read.ArrayTrack.Select(p => p.TrackBreak));
        }

        [Fact]
        public void BadTrackFileAddsNothingAndUnwritablePathFails()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "55.1;37.1;2024-05-01T10:15:30;0;0;0\n55.2;37.2;yesterday;0;0;0\n");
            GroupTrackData[] groups = null;
            // One bad date in the second line rejects the whole file.
            Assert.False(ResourceKeys.ReadTrack(path, ref groups));
            Assert.Null(groups);
            // Writing into a folder that does not exist returns false.
            Assert.False(ResourceKeys.WriteTrack(Path.Combine(Data, "missing", "x.ttn"), new List<TheTrackData>()));
        }

        [Fact]
        public void GpsSentencesNeedTheirChecksum()
        {
            GPSHandler gps = new GPSHandler(null);
            List<GPSEventType> events = new List<GPSEventType>();
            gps.NewGPSFix += (sender, e) => events.Add(e.TypeOfEvent);
            string crypto = Sentence("CRYPTO,0A1B");
            // With the last two checksum characters replaced, the sentence is refused.
            Assert.False(gps.ProcessSentence(crypto.Substring(0, crypto.Length - 2) + "00"));
            // A sentence with no checksum at all is refused.
            Assert.False(gps.ProcessSentence("$CRYPTO,0A1B"));
            // A GPGGA sentence with too few fields is refused and raises no event.
            Assert.False(gps.ProcessSentence(Sentence("GPGGA,1,2,3")));
            Assert.Empty(events);
            // A trailing CR LF is accepted.
            Assert.True(gps.ProcessSentence(crypto + "\r\n"));
            Assert.True(gps.CRYPTO.DataValid);
            Assert.Equal("0A1B", gps.CRYPTO.HexStringData);
            // A body that is not hex is still taken and raises its event, but it is marked not
            // valid.
            Assert.True(gps.ProcessSentence(Sentence("CRYPTO,0G")));
            Assert.False(gps.CRYPTO.DataValid);
            Assert.Equal(new[] { GPSEventType.CRYPTO, GPSEventType.CRYPTO }, events.ToArray());
        }

        [Fact]
        public void GprmcGivesSignedDegreesAndFixOnlyWhenActive()
        {
            GPSHandler gps = new GPSHandler(null) { TimeOut = 5 };
            gps.ProcessSentence(Sentence("GPRMC,235959.50,A,3351.5000,S,15112.6000,W,0.5,,311224,,"));
            Assert.True(gps.HasGPSFix);
            // 3351.5000 S gives -(33 + 51.5/60) = -33.858333.
            Assert.Equal(-33.858333, gps.GPRMC.Position.Latitude, 6);
            // 15112.6000 W gives -(151 + 12.6/60) = -151.21.
            Assert.Equal(-151.21, gps.GPRMC.Position.Longitude, 6);
            // Time 235959.50 with date 311224 gives 23:59:59.500 on 31 December 2024.
            Assert.Equal(new DateTime(2024, 12, 31, 23, 59, 59, 500), gps.GPRMC.TimeOfFix);
            // Status V, no valid fix, clears HasGPSFix.
            gps.ProcessSentence(Sentence("GPRMC,000000.00,V,,,,,,,010125,,"));
            Assert.False(gps.HasGPSFix);
        }

        [Fact]
        public void AgsmsKeepsCommasOfTheBody()
        {
            GPSHandler gps = new GPSHandler(null);
            // The comma in the message body must not be taken as a field separator.
            gps.ProcessSentence(Sentence("AGSMS,0_1_0_Привет, мир"));
            Assert.True(gps.AGSMS.DataValid);
            Assert.Equal("0_1_0_Привет, мир", gps.AGSMS.StrSIn);
        }
    }
}
