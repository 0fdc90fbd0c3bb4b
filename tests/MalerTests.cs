using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GeoClasses;
using Maler;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The map engine as the map control uses it, on tests/data/town.mp: a town of three streets
	/// (South Lane 1-2-3, slow; Main Street 4-5-6, fast; North Street 7-8-9) by three avenues (West
	/// 1-4-7 with a bend west between 4 and 7, Centre 2-5-8 one-way northward, East 3-6-9). The
	/// turn 4-5-8 is banned. Node n sits at row (n-1)/3 (lat 55.750, 55.755, 55.760) and column
	/// (n-1)%3 (lon 37.600, 37.608, 37.616). Atlas/town/suburb.mp beside it adds Suburb Road from
	/// node 6 eastward to 37.630 and a shop; town.db3 holds the info of the lake, Main Street and
	/// the cafe.
	/// </summary>
	public class MalerTests
	{
		static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		static readonly string Town = Path.Combine(Data, "town.mp");

		static double NodeLat(int n) { return new[] { 55.750, 55.755, 55.760 }[(n - 1) / 3]; }
		static double NodeLng(int n) { return new[] { 37.600, 37.608, 37.616 }[(n - 1) % 3]; }

		static VectorMap Open(string path)
		{
			return BaseLoader.LoaderByFileName(path).CreateMap(path, true);
		}

		/// <summary>A view of level 0 where the latitudes 55.749..55.761 take pix pixels, 20 pixels in from the corner.</summary>
		static SettingsVectorMaps View(VectorMap map, int pix)
		{
			SettingsVectorMaps view = new SettingsVectorMaps();
			view.Zoom = map.ZoomConverter(55.749, 55.761, pix);
			view.levelOfDetail = 0;
			view.DeltaMouseX = 20;
			view.DeltaMouseY = 20;
			return view;
		}

		static Point Screen(VectorMap map, double lat, double lng, SettingsVectorMaps view)
		{
			double x = 0, y = 0;
			Assert.True(map.GeoToScreen(lat, lng, ref x, ref y, view));
			return new Point((int)Math.Round(x), (int)Math.Round(y));
		}

		/// <summary>Draws as the map control does (SetParameters, then DrawMap) and keeps a PNG in the temp folder.</summary>
		static Bitmap Draw(VectorMap map, SettingsVectorMaps view, string png)
		{
			Bitmap bmp = new Bitmap(700, 560);
			using (Graphics g = Graphics.FromImage(bmp))
				g.Clear(Color.White);
			map.SetParameters(view);
			Assert.True(map.DrawMap(bmp, 0, 0, view));
			bmp.Save(Path.Combine(Path.GetTempPath(), png), ImageFormat.Png);
			return bmp;
		}

		static Color Pixel(Bitmap bmp, Point p) { return bmp.GetPixel(p.X, p.Y); }

		static string Pick(VectorMap map, double lat, double lng)
		{
			SettingsVectorMaps view = View(map, 480);
			Point p = Screen(map, lat, lng, view);
			string info;
			map.FunctionSelectingObjects(1000, 600, p.X, p.Y, out info, view);
			return info;
		}

		static PointDouble[] Route(VectorMap map, Graph graph, int from, int to)
		{
			return map.RoutingOnTheMapDrawPath(graph, NodeLng(from), NodeLat(from), NodeLng(to), NodeLat(to));
		}

		static bool Passes(PointDouble[] path, double lat, double lng)
		{
			return path.Any(p => Math.Abs(p.Latitude - lat) < 1e-6 && Math.Abs(p.Longitude - lng) < 1e-6);
		}

		static double Length(PointDouble[] path)
		{
			double sum = 0;
			for (int i = 1; i < path.Length; i++)
				sum += PaletteInfoArray.Vincenty(path[i - 1].Latitude, path[i - 1].Longitude, path[i].Latitude, path[i].Longitude);
			return sum;
		}

		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "maler-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// ---- the jobs ----

		[Fact]
		public void OpensPolishMapWithItsAtlas()
		{
			VectorMap map = Open(Town);

			Assert.Equal("Town", map.lpMapName);
			Assert.Equal(new[] { "Town" }, map.AllInfCity);
			Assert.Equal(0, map.MinMpZoom);
			Assert.Equal(1, map.MaxMpZoom);
			Assert.Equal(55.749, map.MinLat, 6);
			Assert.Equal(55.761, map.MaxLat, 6);
			Assert.Equal(37.596, map.MinLng, 6);
			// The Atlas tile reaches 37.630; the town alone ends at 37.617.
			Assert.Equal(37.630, map.MaxLng, 6);
			Assert.Contains("Farm Shop", Pick(map, 55.7565, 37.6290));

			// A coordinate that does not parse drops its point, and the roads after it still read.
			string broken = Path.Combine(TempDir(), "broken.mp");
			File.WriteAllText(broken, File.ReadAllText(Town).Replace("(55.7500,37.6000),(55.7500,37.6080),(55.7500,37.6160)", "(55.7500,37.6000),(55.7500,x),(55.7500,37.6160)"));
			Assert.Contains("Main Street", Pick(Open(broken), 55.755, 37.604));
		}

		[Fact]
		public void DrawsAtTwoScalesAndIn3D()
		{
			VectorMap map = Open(Town);

			// Close up, level 0: the lake, Main Street's inner stroke and South Lane are drawn.
			SettingsVectorMaps near = View(map, 480);
			Bitmap close = Draw(map, near, "maler-town-near.png");
			Assert.Equal(Color.FromArgb(unchecked((int)0xFFA8C8F0)), Pixel(close, Screen(map, 55.7525, 37.6040, near)));
			Assert.Equal(Color.FromArgb(unchecked((int)0xFFFFE880)), Pixel(close, Screen(map, 55.755, 37.612, near)));
			Assert.NotEqual(Color.FromArgb(unchecked((int)0xFFF2E6D2)), Pixel(close, Screen(map, 55.750, 37.612, near)));

			// Far out, the level is chosen from the scale: level 1 holds Main Street but no lane.
			SettingsVectorMaps far = View(map, 60);
			far.levelOfDetail = -1;
			far.MeterPerCentimeter = 1332.0 / 60 / 0.026041666666666668;
			Bitmap wide = Draw(map, far, "maler-town-far.png");
			Assert.Equal(1, far.levelOfDetail);
			Assert.NotEqual(Color.FromArgb(unchecked((int)0xFFF2E6D2)), Pixel(wide, Screen(map, 55.755, 37.612, far)));
			Assert.Equal(Color.FromArgb(unchecked((int)0xFFF2E6D2)), Pixel(wide, Screen(map, 55.750, 37.612, far)));

			// In 3D the Town Hall rises: its walls cover pixels north of its roof outline.
			SettingsVectorMaps flat = View(map, 2400);
			Point hall = Screen(map, 55.7525, 37.6120, flat);
			flat.DeltaMouseX += 350 - hall.X;
			flat.DeltaMouseY += 280 - hall.Y;
			Bitmap plan = Draw(map, flat, "maler-town-hall.png");
			SettingsVectorMaps high = (SettingsVectorMaps)flat.Clone();
			high.typeMode3D = TypeMode3D.ModeIsometry;
			Bitmap raised = Draw(map, high, "maler-town-3d.png");
			high.typeMode3D = TypeMode3D.ModePerspective;
			Draw(map, high, "maler-town-3d-perspective.png");
			int changed = 0;
			for (int y = 0; y < 560; y++)
				for (int x = 0; x < 700; x++)
					if (raised.GetPixel(x, y) != plan.GetPixel(x, y)) changed++;
			Assert.True(changed > 200, changed.ToString());
		}

		[Fact]
		public void DrawsTheTileOverTheTown()
		{
			VectorMap map = Open(Town);
			int zoom = 15, n = 1 << zoom;
			double lat = 55.755 * Math.PI / 180;
			int x = (int)((37.608 + 180) / 360 * n);
			int y = (int)((1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * n);

			Bitmap tile = new Bitmap(256, 256);
			Assert.True(map.DrawTileMap(x, y, zoom, tile, new SettingsVectorMaps()));
			tile.Save(Path.Combine(Path.GetTempPath(), "maler-tile.png"), ImageFormat.Png);
			Assert.NotEqual(Color.FromArgb(255, 255, 255), tile.GetPixel(128, 128));
			Assert.False(map.DrawTileMap(0, 0, zoom, new Bitmap(256, 256), new SettingsVectorMaps()));
		}

		[Fact]
		public void ScreenAndGeoRoundTrip()
		{
			VectorMap map = Open(Town);
			SettingsVectorMaps view = View(map, 480);
			Point nw = Screen(map, 55.761, 37.596, view);
			Assert.Equal(new Point(20, 20), nw);

			PointDouble back = new PointDouble();
			Point p = Screen(map, 55.7553, 37.6120, view);
			Assert.True(map.ScreenToGeo(back, p.X, p.Y, view));
			// One pixel is about 2.5 m here.
			Assert.Equal(55.7553, back.Latitude, 4);
			Assert.Equal(37.6120, back.Longitude, 4);
		}

		[Fact]
		public void PicksPoiRoadAndAreaWithTheirBaseInfo()
		{
			VectorMap map = Open(Town);

			string cafe = Pick(map, 55.7553, 37.6120);
			Assert.Contains("Restaurant", cafe);
			Assert.Contains("Cafe Central", cafe);
			Assert.Contains("Cafe Central, open 8-22", cafe);

			string road = Pick(map, 55.755, 37.604);
			Assert.Contains("Arterial road", road);
			Assert.Contains("Main Street, paved 1998", road);

			string lake = Pick(map, 55.7525, 37.6040);
			Assert.Contains("Blue Lake", lake);
			Assert.Contains("Lake, depth 4 m", lake);
		}

		[Fact]
		public void RoutesByDistanceAndByTime()
		{
			VectorMap map = Open(Town);
			SettingsVectorMaps view = View(map, 480);
			Graph byDistance = map.RoutingOnTheMapGetGraf(view, false);
			Graph byTime = map.RoutingOnTheMapGetGraf(view, true);

			// South Lane is the short way from 1 to 3, Main Street the fast one.
			PointDouble[] shortWay = Route(map, byDistance, 1, 3);
			Assert.All(shortWay, p => Assert.Equal(55.750, p.Latitude, 6));
			PointDouble[] fastWay = Route(map, byTime, 1, 3);
			Assert.True(Passes(fastWay, 55.755, 37.608));
			Assert.True(Length(fastWay) > Length(shortWay) + 1000);

			// Northward Centre Avenue is taken; southward it is one-way against, so the route goes round.
			PointDouble[] north = Route(map, byDistance, 2, 8);
			Assert.All(north, p => Assert.Equal(37.608, p.Longitude, 6));
			PointDouble[] south = Route(map, byDistance, 8, 2);
			Assert.False(Passes(south, 55.755, 37.608));
			Assert.InRange(Length(south), 2050, 2180);
		}

		[Fact]
		public void MatchesTrackOntoRoads()
		{
			VectorMap map = Open(Town);
			PointDouble[] track = {
				new PointDouble { Latitude = 55.7502, Longitude = 37.6030 },  // 22 m north of South Lane
				new PointDouble { Latitude = 55.7548, Longitude = 37.6100 },  // 22 m south of Main Street
				new PointDouble { Latitude = 55.7525, Longitude = 37.6040 },  // in the lake, 250 m from any road
			};

			Assert.True(map.MapMatchingAlgorithm(track, 50, View(map, 480)));

			Assert.Equal(55.750, track[0].Latitude, 5);
			Assert.Equal(37.603, track[0].Longitude, 5);
			Assert.Equal(55.755, track[1].Latitude, 5);
			Assert.Equal(37.610, track[1].Longitude, 5);
			Assert.Equal(55.7525, track[2].Latitude, 6);
			Assert.Equal(37.6040, track[2].Longitude, 6);
		}

		[Fact]
		public void SavesAsAgvAndReopens()
		{
			VectorMap map = Open(Town);
			SettingsVectorMaps view = View(map, 480);
			Graph graph = map.RoutingOnTheMapGetGraf(view, false);
			string agv = Path.Combine(TempDir(), "town.agv");

			Assert.True(BaseLoader.LoaderByFileName(Town).SaveMap(map, agv, graph, "", false));
			VectorMap again = Open(agv);

			Assert.Equal(map.lpMapName, again.lpMapName);
			Assert.Equal(map.MaxLng, again.MaxLng, 6);
			Assert.Contains("Cafe Central", Pick(again, 55.7553, 37.6120));
			Bitmap drawn = Draw(map, View(map, 480), "maler-town-mp.png");
			Bitmap redrawn = Draw(again, View(again, 480), "maler-town-agv.png");
			int changed = 0;
			for (int y = 0; y < 560; y++)
				for (int x = 0; x < 700; x++)
					if (drawn.GetPixel(x, y) != redrawn.GetPixel(x, y)) changed++;
			Assert.Equal(0, changed);
			Assert.NotNull(again.InsideMapGraph);
			PointDouble[] before = Route(map, graph, 8, 2);
			PointDouble[] after = Route(again, again.InsideMapGraph, 8, 2);
			Assert.Equal(before.Select(p => Math.Round(p.Latitude, 6)), after.Select(p => Math.Round(p.Latitude, 6)));
			Assert.Equal(before.Select(p => Math.Round(p.Longitude, 6)), after.Select(p => Math.Round(p.Longitude, 6)));
		}

		[Fact]
		public void OpensGpxAsMapOfItsWaypoints()
		{
			string gpx = Path.Combine(Data, "points.gpx");
			VectorMap map = Open(gpx);

			// The waypoint without a description is left out.
			Assert.Equal(55.7512, map.MinLat, 6);
			Assert.Equal(55.7588, map.MaxLat, 6);
			Assert.Contains("Boats by the hour", Pick(map, 55.7512, 37.6021));
			Draw(map, View(map, 480), "maler-points-gpx.png");
		}

		// ---- the rules they rest on ----

		[Fact]
		public void ChoosesLoaderByExtensionAndMagicNumber()
		{
			string dir = TempDir();
			Func<int, string> agv = magic =>
			{
				string path = Path.Combine(dir, magic + ".agv");
				File.WriteAllBytes(path, BitConverter.GetBytes(magic).Concat(new byte[8]).ToArray());
				return path;
			};

			Assert.IsType<MPLoader>(BaseLoader.LoaderByFileName("TOWN.MP"));
			Assert.IsType<GPXLoader>(BaseLoader.LoaderByFileName("a.gpx"));
			Assert.Null(BaseLoader.LoaderByFileName("a.txt"));
			Assert.IsType<AGVLoader1>(BaseLoader.LoaderByFileName(agv(62891)));
			Assert.IsType<AGVLoader2>(BaseLoader.LoaderByFileName(agv(62892)));
			Assert.IsType<AGVLoader3>(BaseLoader.LoaderByFileName(agv(62925)));
			Assert.IsType<AGVLoader4>(BaseLoader.LoaderByFileName(agv(24233)));
			Assert.Null(BaseLoader.LoaderByFileName(agv(12345)));
			string tiny = Path.Combine(dir, "tiny.agv");
			File.WriteAllBytes(tiny, BitConverter.GetBytes(24233));
			Assert.Null(BaseLoader.LoaderByFileName(tiny));
		}

		[Fact]
		public void PaletteFindsEveryTypeAndFallsBackToTheLastEntry()
		{
			foreach (PaletteInfo[] table in new[] { PaletteInfoArray.PolylinePalItems, PaletteInfoArray.PolygonePalItems, PaletteInfoArray.PointPalItems })
			{
				for (int i = 0; i < table.Length; i++)
					Assert.Equal(i, PaletteInfoArray.TypeFind(table, table[i].Code));
				Assert.Equal(-1, PaletteInfoArray.TypeFind(table, 0x7777));
			}
			// Roads (0x01-0x0c) make the routing graph; other lines do not.
			Assert.All(PaletteInfoArray.PolylinePalItems, p => Assert.Equal(p.Code >= 0x01 && p.Code <= 0x0c, p.YesNo));
		}

		[Fact]
		public void ProjectionsRoundTripAndTheEllipsoidShowsInMercator()
		{
			VectorMap map = Open(Town);
			double[] northing = new double[3];
			foreach (MapProjection projection in new[] { MapProjection.LatLonProjection, MapProjection.SphericalProjection, MapProjection.EllipticProjection })
			{
				Assert.True(map.ChangeProjection(projection));
				SettingsVectorMaps view = View(map, 480);
				double x = 0, y = 0, lat = 0, lng = 0;
				Assert.True(map.GeoToScreen(55.7553, 37.6120, ref x, ref y, view));
				Assert.True(map.ScreenToGeo(ref lat, ref lng, x, y, view));
				Assert.Equal(55.7553, lat, 7);
				Assert.Equal(37.6120, lng, 7);
				northing[(int)projection] = y;
			}
			Assert.NotEqual(northing[1], northing[2]);
		}

		[Fact]
		public void RoutingHonoursTurnBanAndRunsWithoutRestrictSection()
		{
			VectorMap map = Open(Town);
			Graph graph = map.RoutingOnTheMapGetGraf(View(map, 480), false);
			// 4-5-8 is 1056 m but banned; 4-7-8 round the bend is 1171 m.
			PointDouble[] banned = Route(map, graph, 4, 8);
			Assert.False(Passes(banned, 55.755, 37.608));
			Assert.True(Passes(banned, 55.7575, 37.5970));

			string dir = TempDir();
			string plain = Path.Combine(dir, "plain.mp");
			File.WriteAllLines(plain, File.ReadAllLines(Town).Where(l => !l.StartsWith("TraffPoints=")));
			VectorMap free = Open(plain);
			PointDouble[] turn = Route(free, free.RoutingOnTheMapGetGraf(View(free, 480), false), 4, 8);
			Assert.True(Passes(turn, 55.755, 37.608));
		}

		[Fact]
		public void MatchingKeepsToItsTolerance()
		{
			VectorMap map = Open(Town);
			// 22 m from South Lane: beyond a 15 m tolerance it stays, within 30 m it moves.
			PointDouble[] strict = { new PointDouble { Latitude = 55.7502, Longitude = 37.6030 } };
			Assert.False(map.MapMatchingAlgorithm(strict, 15, View(map, 480)));
			Assert.Equal(55.7502, strict[0].Latitude, 6);
			PointDouble[] loose = { new PointDouble { Latitude = 55.7502, Longitude = 37.6030 } };
			Assert.True(map.MapMatchingAlgorithm(loose, 30, View(map, 480)));
			Assert.Equal(55.750, loose[0].Latitude, 6);
		}
	}
}
