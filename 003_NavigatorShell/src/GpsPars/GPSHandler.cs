// Reader of the GPS/device line, written for NavigatorForm from its calls. The device sends
// NMEA-style sentences "$NAME,field,...*hh" (hh: XOR of the Windows-1251 bytes between '$' and '*',
// two hex digits), one per line:
//   $GPRMC,hhmmss.ss,A,ddmm.mmmm,N,dddmm.mmmm,E,<speed kn>,<course>,ddmmyy,...*hh   position fix
//   $CRYPTO,<hex>*hh                           answer to the CRYPTO request
//   $PATGD,<serial>,<hex packet>*hh            device state (encrypted packet)
//   $AGSMS,<type>_<part>_<total>_<body>*hh     incoming message
// Lines are read on a thread of their own (Mono never raises SerialPort.DataReceived); each one is
// parsed and NewGPSFix raised on the thread of the control given to the constructor.
using System;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GpsPars
{
	public enum GPSEventType
	{
		GPRMC,
		CRYPTO,
		PATGD,
		AGSMS
	}

	public class Coordinate
	{
		public double Latitude;
		public double Longitude;
	}

	public class GPRMC
	{
		public Coordinate Position = new Coordinate();
		public DateTime TimeOfFix;
		/// <summary>Speed over ground in knots.</summary>
		public double Speed;
		public double Course;
		/// <summary>Status 'A': the receiver has a fix.</summary>
		public bool Valid;
	}

	public class CRYPTO
	{
		public bool DataValid;
		public string HexStringData;
	}

	public class PATGD
	{
		public bool DataValid;
		public int DeviceSerialNumber;
		public byte[] ByteArrayData;
	}

	public class AGSMS
	{
		public bool DataValid;
		public string StrSIn;
	}

	public class GPSHandler : IDisposable
	{
		public delegate void NewGPSFixHandler(object sender, GPSEventArgs e);

		public class GPSEventArgs : EventArgs
		{
			public GPSEventType TypeOfEvent;
		}

		public event NewGPSFixHandler NewGPSFix;

		/// <summary>Seconds a fix stays current without a new valid GPRMC.</summary>
		public int TimeOut;
		public GPRMC GPRMC = new GPRMC();
		public CRYPTO CRYPTO = new CRYPTO();
		public PATGD PATGD = new PATGD();
		public AGSMS AGSMS = new AGSMS();

		private static readonly Encoding LineEncoding = Encoding.GetEncoding(1251);
		private Control parent;
		private SerialPort port;
		private Thread reader;
		private volatile bool running;
		private DateTime lastFix = DateTime.MinValue;

		public GPSHandler(Control parent)
		{
			this.parent = parent;
		}

		public bool IsPortOpen
		{
			get { return port != null && port.IsOpen; }
		}

		public bool HasGPSFix
		{
			get { return GPRMC.Valid && DateTime.Now.Subtract(lastFix).TotalSeconds <= TimeOut; }
		}

		/// <summary>
		/// Opens the port and starts reading; a port that does not open throws to the caller.
		/// </summary>
		public void Start(string portName, int baudRate)
		{
			Dispose();
			port = new SerialPort(portName, baudRate);
			port.Encoding = LineEncoding;
			port.NewLine = "\n";
			port.ReadTimeout = 500;
			port.Open();
			running = true;
			reader = new Thread(ReadLines);
			reader.IsBackground = true;
			reader.Start();
		}

		public void WriteToGPS(byte[] data)
		{
			if (!IsPortOpen)
				return;
			try
			{
				port.Write(data, 0, data.Length);
			}
			catch
			{
				// A lost line takes nothing down; the device check reports it.
			}
		}

		public void Dispose()
		{
			running = false;
			if (port != null && port.IsOpen)
				port.Close();
			if (reader != null)
				reader.Join(1000);
			reader = null;
		}

		private void ReadLines()
		{
			while (running)
			{
				string line;
				try
				{
					line = port.ReadLine();
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch
				{
					return;
				}
				try
				{
					parent.BeginInvoke(new Func<string, bool>(ProcessSentence), line);
				}
				catch
				{
					// The window is not there (yet or any more): the sentence is lost.
				}
			}
		}

		/// <summary>
		/// Parses one sentence and raises NewGPSFix for a known one with a right checksum; returns
		/// whether it did.
		/// </summary>
		internal bool ProcessSentence(string line)
		{
			line = line.Trim();
			int star = line.LastIndexOf('*');
			if (!line.StartsWith("$") || star < 0 || star + 3 != line.Length)
				return false;
			string body = line.Substring(1, star - 1);
			int checksum = 0;
			foreach (byte b in LineEncoding.GetBytes(body))
				checksum ^= b;
			int sent;
			if (!int.TryParse(line.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out sent) || sent != checksum)
				return false;
			string[] fields = body.Split(',');
			GPSEventType type;
			switch (fields[0])
			{
				case "GPRMC":
					type = GPSEventType.GPRMC;
					ParseGPRMC(fields);
					break;
				case "CRYPTO":
					type = GPSEventType.CRYPTO;
					CRYPTO.HexStringData = fields.Length == 2 ? fields[1] : "";
					CRYPTO.DataValid = HexToBytes(CRYPTO.HexStringData) != null;
					break;
				case "PATGD":
					type = GPSEventType.PATGD;
					PATGD.ByteArrayData = fields.Length == 3 ? HexToBytes(fields[2]) : null;
					PATGD.DataValid = PATGD.ByteArrayData != null && int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out PATGD.DeviceSerialNumber);
					break;
				case "AGSMS":
					type = GPSEventType.AGSMS;
					AGSMS.StrSIn = body.Substring(Math.Min(body.Length, 6));
					AGSMS.DataValid = fields.Length > 1 && AGSMS.StrSIn.Length > 0;
					break;
				default:
					return false;
			}
			if (NewGPSFix != null)
			{
				GPSEventArgs e = new GPSEventArgs();
				e.TypeOfEvent = type;
				NewGPSFix(this, e);
			}
			return true;
		}

		private void ParseGPRMC(string[] fields)
		{
			GPRMC.Valid = false;
			try
			{
				if (fields.Length < 10 || fields[2] != "A")
					return;
				CultureInfo invariant = CultureInfo.InvariantCulture;
				GPRMC.Position.Latitude = DegreesMinutes(fields[3], 2) * (fields[4] == "S" ? -1 : 1);
				GPRMC.Position.Longitude = DegreesMinutes(fields[5], 3) * (fields[6] == "W" ? -1 : 1);
				GPRMC.Speed = fields[7].Length > 0 ? double.Parse(fields[7], invariant) : 0;
				GPRMC.Course = fields[8].Length > 0 ? double.Parse(fields[8], invariant) : 0;
				GPRMC.TimeOfFix = DateTime.ParseExact(fields[9] + fields[1].Substring(0, 6), "ddMMyyHHmmss", invariant, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
				if (fields[1].Length > 7)
					GPRMC.TimeOfFix = GPRMC.TimeOfFix.AddSeconds(double.Parse("0" + fields[1].Substring(6), invariant));
				GPRMC.Valid = true;
				lastFix = DateTime.Now;
			}
			catch
			{
				GPRMC.Valid = false;
			}
		}

		/// <summary>"5545.0720" with 2 degree digits is 55° 45.072' = 55.7512°.</summary>
		private static double DegreesMinutes(string value, int degreeDigits)
		{
			return int.Parse(value.Substring(0, degreeDigits), CultureInfo.InvariantCulture)
				+ double.Parse(value.Substring(degreeDigits), CultureInfo.InvariantCulture) / 60d;
		}

		private static byte[] HexToBytes(string hex)
		{
			if (hex.Length == 0 || hex.Length % 2 != 0)
				return null;
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
					return null;
			}
			return bytes;
		}
	}
}
