using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraBars;
using GpsPars;
using NavigatorShell;
using Shared;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    /// <summary>
    /// The device line as the program joins it: NavigatorForm's GPSHandler reads a pseudo-terminal whose
    /// other end the test plays as the device. Mono opens a pty as a serial port only with
    /// stubs/device/tiocm_preload.so preloaded, which tests/run.sh does.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private readonly NavigatorForm form = new NavigatorForm();
        private readonly Line line = new Line();
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "devicetests-" + Guid.NewGuid().ToString("N"));

        public DeviceTests()
        {
            Directory.CreateDirectory(dataDirectory);
            Set(form, "dataDirectory", dataDirectory);
            IntPtr handle = form.Handle;
            Get<GPSHandler>(form, "gps").Start(line.Port, 115200);
        }

        public void Dispose()
        {
            Get<GPSHandler>(form, "gps").Dispose();
            form.Dispose();
            line.Dispose();
            Directory.Delete(dataDirectory, true);
        }

        [Fact]
        public void FixFromTheLineIsRecordedAndOfferedAsCurrentPosition()
        {
            Get<BarCheckItem>(form, "recordTrackItem").Checked = true;
            line.Send("GPRMC,101500.00,A,5545.0720,N,03737.1040,E,10.0,90.0,010524,,,A");
            List<TheTrackData> track = Get<List<TheTrackData>>(form, "recordedTrack");
            Until(() => track.Count == 1);
            Assert.Equal(new[] { 55.7512, 37.6184, 18.52 }, new[] { track[0].Lat, track[0].Lng, track[0].Speed }.Select(v => Math.Round(v, 6)));
            Assert.Equal(new DateTime(2024, 5, 1, 10, 15, 0), track[0].datatime);
            // The route dialog's current-position option is offered from this copy.
            Assert.Equal(55.7512, form.GetCurrentTrack().Lat, 6);
        }

        [Fact]
        public void MessageFromTheLineIsStoredOnceAndEachCopyAcknowledged()
        {
            line.Send("AGSMS,0_1_0_Проверка связи");
            line.Send("AGSMS,0_1_0_Проверка связи");
            Until(() => line.Received() == "50305030");
            Assert.Equal(new[] { "Проверка связи" }, StoredMessages().Select(m => m._AgMessage));
        }

        [Fact]
        public void TwoPartMessageAfterASingleOneIsJoinedAndStored()
        {
            line.Send("AGSMS,0_1_0_Проверка связи");
            Until(() => StoredMessages().Length == 1);
            // Every stored message takes one file name while the name pattern is a hidden string.
            File.Delete(Directory.GetFiles(dataDirectory).Single());
            line.Send("AGSMS,0_1_2_Груз принят. ");
            line.Send("AGSMS,0_2_2_Выезд в 10:00");
            Until(() => StoredMessages().Length == 1 && Directory.GetFiles(dataDirectory).Length == 1);
            Assert.Equal("Груз принят. Выезд в 10:00", StoredMessages().Single()._AgMessage);
        }

        [Fact]
        public void FailedDeviceCheckClosesTheProgramOnceNoDialogHoldsIt()
        {
            Set(form, "failedChecks", 3);
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    box.Close();
            };
            closer.Start();
            try
            {
                // An open modal dialog disables its owner, and Mono ignores Close on a disabled form.
                form.Enabled = false;
                Call(form, "StateTimerTick", null, EventArgs.Empty);
                Assert.False(form.IsDisposed);
                Assert.True(Get<Timer>(form, "stateTimer").Enabled);
                form.Enabled = true;
                Call(form, "StateTimerTick", null, EventArgs.Empty);
                Assert.True(form.IsDisposed);
            }
            finally
            {
                closer.Stop();
            }
        }

        private AgMessageClass[] StoredMessages()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AgMessageClass));
            List<AgMessageClass> messages = new List<AgMessageClass>();
            foreach (string file in Directory.GetFiles(dataDirectory))
            {
                using (FileStream input = File.OpenRead(file))
                    messages.Add((AgMessageClass)serializer.Deserialize(input));
            }
            return messages.Where(m => m._PartsTotal == 0).ToArray();
        }

        /// <summary>A pseudo-terminal: the program opens Port, the test is the device on the other side.</summary>
        private sealed class Line : IDisposable
        {
            [DllImport("libc")] private static extern int posix_openpt(int flags);
            [DllImport("libc")] private static extern int grantpt(int fd);
            [DllImport("libc")] private static extern int unlockpt(int fd);
            [DllImport("libc")] private static extern IntPtr ptsname(int fd);
            [DllImport("libc")] private static extern int fcntl(int fd, int command, int value);
            [DllImport("libc")] private static extern IntPtr write(int fd, byte[] data, IntPtr count);
            [DllImport("libc")] private static extern IntPtr read(int fd, byte[] data, IntPtr count);
            [DllImport("libc")] private static extern int close(int fd);

            private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
            private readonly int master = posix_openpt(0x102); // O_RDWR | O_NOCTTY
            private readonly StringBuilder received = new StringBuilder();
            internal readonly string Port;

            internal Line()
            {
                grantpt(master);
                unlockpt(master);
                fcntl(master, 4, 0x800); // F_SETFL O_NONBLOCK: Received reads what is there
                Port = Marshal.PtrToStringAnsi(ptsname(master));
            }

            /// <summary>Sends the sentence of body.</summary>
            internal void Send(string body)
            {
                byte[] sentence = Cp1251.GetBytes(TestSupport.Sentence(body) + "\r\n");
                write(master, sentence, (IntPtr)sentence.Length);
            }

            /// <summary>All the program has written so far.</summary>
            internal string Received()
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = (int)read(master, buffer, (IntPtr)buffer.Length)) > 0)
                    received.Append(Cp1251.GetString(buffer, 0, count));
                return received.ToString();
            }

            public void Dispose()
            {
                close(master);
            }
        }
    }
}
