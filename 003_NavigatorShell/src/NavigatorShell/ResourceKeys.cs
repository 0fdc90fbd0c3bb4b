// Readers and writer of the check-point (.chp) and track (.ttn, .ttm) files. Both are UTF-8 text,
// one record per line, fields separated by ';', numbers and times in the invariant culture; blank
// lines and lines starting with '#' are skipped.
//
// .chp: a group line, then its zones:
//   G;<shown 1|0>;<colour RRGGBB>;<name>
//   E;<radius m>;<lat> <lon>[;<lat> <lon>...]    outer zone (ExternalPoint), at least one per group
//   I;<radius m>;<lat> <lon>[;<lat> <lon>...]    inner zone cut out of the outer ones (InternalPoint)
// A zone with a radius above 0 is a circle round its first vertex; otherwise the vertices are a
// polygon. The zone's centre is its first vertex for a circle and the mean of the vertices for a
// polygon.
//   G;1;FF0000;Склад
//   E;150;55.7512 37.6184
//
// .ttn / .ttm: one track point per line:
//   <lat>;<lon>;<time yyyy-MM-ddTHH:mm:ss>;<speed km/h>;<course deg>;<break 1|0>
//   55.7512;37.6184;2024-05-01T10:15:00;18.52;90;0
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Shared;

namespace NavigatorShell
{
	internal static class ResourceKeys
	{
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		/// <summary>
		/// Replaces the check points with those of the file. On any failure it returns false and
		/// leaves the array as it was; it never throws.
		/// </summary>
		internal static bool ReadCheckPoints(string path, ref GroupCheckPoint[] groups)
		{
			try
			{
				List<GroupCheckPoint> read = new List<GroupCheckPoint>();
				List<CheckPoint> external = null;
				List<CheckPoint> inner = null;
				foreach (string line in ReadRecords(path))
				{
					string[] fields = line.Split(new char[] { ';' }, line[0] == 'G' ? 4 : int.MaxValue);
					if (fields[0] == "G" && fields.Length == 4)
					{
						if (read.Count > 0 && !CloseGroup(read[read.Count - 1], external, inner))
							return false;
						int rgb = int.Parse(fields[2].TrimStart('#'), NumberStyles.HexNumber, Invariant);
						GroupCheckPoint group = new GroupCheckPoint(0, 0, fields[3], Color.FromArgb(255, Color.FromArgb(rgb)));
						group.Checked = fields[1] == "1";
						read.Add(group);
						external = new List<CheckPoint>();
						inner = new List<CheckPoint>();
					}
					else if ((fields[0] == "E" || fields[0] == "I") && fields.Length > 2 && read.Count > 0)
					{
						CheckPoint zone = new CheckPoint(fields.Length - 2, double.Parse(fields[1], Invariant));
						for (int i = 2; i < fields.Length; i++)
						{
							string[] latLon = fields[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							if (latLon.Length != 2)
								return false;
							zone.MassLatLon[i - 2].Latitude = double.Parse(latLon[0], Invariant);
							zone.MassLatLon[i - 2].Longitude = double.Parse(latLon[1], Invariant);
						}
						bool circle = zone.RadiusMtr > 0;
						zone.CenterLat = circle ? zone.MassLatLon[0].Latitude : zone.MassLatLon.Average(point => point.Latitude);
						zone.CenterLng = circle ? zone.MassLatLon[0].Longitude : zone.MassLatLon.Average(point => point.Longitude);
						(fields[0] == "E" ? external : inner).Add(zone);
					}
					else
						return false;
				}
				if (read.Count == 0 || !CloseGroup(read[read.Count - 1], external, inner))
					return false;
				groups = read.ToArray();
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static bool CloseGroup(GroupCheckPoint group, List<CheckPoint> external, List<CheckPoint> inner)
		{
			if (external.Count == 0)
				return false;
			group.ExternalPoint = external.ToArray();
			group.InternalPoint = inner.Count > 0 ? inner.ToArray() : null;
			return true;
		}

		/// <summary>
		/// Adds the track of the file as one more shown group. A file that cannot be read adds
		/// nothing and returns false.
		/// </summary>
		internal static bool ReadTrack(string path, ref GroupTrackData[] groups)
		{
			try
			{
				List<TheTrackData> points = new List<TheTrackData>();
				foreach (string line in ReadRecords(path))
				{
					string[] fields = line.Split(';');
					if (fields.Length != 6)
						return false;
					TheTrackData point = new TheTrackData(double.Parse(fields[0], Invariant), double.Parse(fields[1], Invariant),
						DateTime.ParseExact(fields[2], "s", Invariant), double.Parse(fields[3], Invariant), double.Parse(fields[4], Invariant));
					point.TrackBreak = fields[5] == "1";
					points.Add(point);
				}
				GroupTrackData group = new GroupTrackData();
				group.FullPath = path;
				group.NameFile = Path.GetFileName(path);
				group.ArrayTrack = points.ToArray();
				group.Checked = true;
				List<GroupTrackData> all = groups == null ? new List<GroupTrackData>() : new List<GroupTrackData>(groups);
				all.Add(group);
				groups = all.ToArray();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the recorded track in the form ReadTrack reads; false when the file cannot be written.
		/// </summary>
		internal static bool WriteTrack(string path, List<TheTrackData> track)
		{
			try
			{
				File.WriteAllLines(path, track.Select(point => string.Join(";",
					point.Lat.ToString("R", Invariant), point.Lng.ToString("R", Invariant), point.datatime.ToString("s", Invariant),
					point.Speed.ToString("R", Invariant), point.DirectionCourse.ToString("R", Invariant), point.TrackBreak ? "1" : "0")));
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static IEnumerable<string> ReadRecords(string path)
		{
			return File.ReadAllLines(path, Encoding.UTF8).Select(line => line.Trim()).Where(line => line.Length > 0 && line[0] != '#');
		}
	}
}
