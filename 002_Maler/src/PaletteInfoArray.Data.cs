using System;
using System.Drawing;
using System.Drawing.Drawing2D;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Maler
{
    /// <summary>
    /// The palettes of the Polish-format (.mp) object types and the constants of the WGS84
    /// ellipsoid. The static constructor fills them before any member of the class is read, so
    /// every loader and renderer sees them. Each table stays sorted by Code (TypeFind searches it
    /// by halves) and ends with the entry used for types it does not hold.
    /// Zoom columns are the drawing zoom indices of DrawMap (1 = whole country, 13 = streets close
    /// up): an object is drawn from ZoomType on, its label above ZoomText.
    /// </summary>
    public partial class PaletteInfoArray
    {
        /// <summary>
        /// Runs once, before the first use of any static member. If any line here throws, every
        /// later use of PaletteInfoArray throws TypeInitializationException instead.
        /// </summary>
        static PaletteInfoArray()
        {
            // Roads (last argument true) are codes 0x01 to 0x0c, with a casing wider than the
            // inner stroke: 7 over 5 for a major highway. Other lines repeat colour and width in
            // both pairs. Layer falls with road class, from 15 for a major highway to 9 for an
            // alley. A new code goes in its sorted place; 0xFFFF is the largest code, so the
            // fallback stays last.
            PolylinePalItems = new PaletteInfo[] {
                //   Code  Name                         Colour      Width  Inner colour Inner  Zoom Text Layer Road
                Line(0x01, "Major highway",             0xFFC05000, 7, 0xFFFF9A40, 5,   1,  5, 15, true),
                Line(0x02, "Principal highway",         0xFFC07000, 6, 0xFFFFB050, 4,   1,  5, 14, true),
                Line(0x03, "Other highway",             0xFFB08000, 6, 0xFFFFD060, 4,   2,  6, 13, true),
                Line(0x04, "Arterial road",             0xFFA09000, 5, 0xFFFFE880, 3,   3,  6, 12, true),
                Line(0x05, "Collector road",            0xFF909090, 5, 0xFFFFF0A0, 3,   4,  7, 11, true),
                Line(0x06, "Residential street",        0xFF909090, 4, 0xFFFFFFFF, 2,   6,  7, 10, true),
                Line(0x07, "Alley or private road",     0xFFA0A0A0, 3, 0xFFFFFFFF, 1,   7,  8,  9, true),
                Line(0x08, "Ramp, low speed",           0xFFB08000, 4, 0xFFFFD060, 2,   5,  8, 12, true),
                Line(0x09, "Ramp, high speed",          0xFFC07000, 4, 0xFFFFB050, 2,   5,  8, 13, true),
                Line(0x0a, "Unpaved road",              0xFFA08060, 3, 0xFFF0E0C0, 1,   6,  8,  8, true),
                Line(0x0b, "Major highway connector",   0xFFC05000, 5, 0xFFFF9A40, 3,   4,  7, 14, true),
                Line(0x0c, "Roundabout",                0xFF909090, 4, 0xFFFFFFFF, 2,   6,  8, 10, true),
                Line(0x14, "Railroad",                  0xFF505050, 3, 0xFFFFFFFF, 1,   4,  8,  7, false, DashStyle.Solid, DashStyle.Custom),
                Line(0x15, "Shoreline",                 0xFF5080C0, 1, 0xFF5080C0, 1,   4, 13,  3, false),
                Line(0x16, "Trail",                     0xFF806040, 1, 0xFF806040, 1,   7,  9,  5, false, DashStyle.Dot),
                Line(0x18, "Stream",                    0xFF60A0E0, 2, 0xFF60A0E0, 2,   6,  8,  3, false),
                Line(0x19, "Time zone",                 0xFF808080, 1, 0xFF808080, 1,  13, 13,  1, false, DashStyle.DashDotDot),
                Line(0x1a, "Ferry",                     0xFF4060C0, 2, 0xFF4060C0, 2,   4,  7,  4, false, DashStyle.Dash),
                Line(0x1b, "Water or rail ferry",       0xFF4060C0, 2, 0xFF4060C0, 2,   4,  7,  4, false, DashStyle.Dash),
                Line(0x1c, "State or province border",  0xFF9040A0, 2, 0xFF9040A0, 2,   2,  5,  2, false, DashStyle.DashDot),
                Line(0x1d, "County or parish border",   0xFF9060A0, 1, 0xFF9060A0, 1,   4,  7,  2, false, DashStyle.DashDot),
                Line(0x1e, "International border",      0xFF800080, 3, 0xFF800080, 3,   1,  4,  2, false, DashStyle.DashDotDot),
                Line(0x1f, "River",                     0xFF4080D0, 3, 0xFF4080D0, 3,   3,  6,  3, false),
                Line(0x20, "Minor land contour",        0xFFC0A080, 1, 0xFFC0A080, 1,   8, 10,  1, false),
                Line(0x21, "Intermediate land contour", 0xFFB09070, 1, 0xFFB09070, 1,   7,  9,  1, false),
                Line(0x22, "Major land contour",        0xFFA08060, 1, 0xFFA08060, 1,   6,  8,  1, false),
                Line(0x23, "Minor depth contour",       0xFF80A0E0, 1, 0xFF80A0E0, 1,   8, 10,  1, false),
                Line(0x24, "Intermediate depth contour",0xFF7090D0, 1, 0xFF7090D0, 1,   7,  9,  1, false),
                Line(0x25, "Major depth contour",       0xFF6080C0, 1, 0xFF6080C0, 1,   6,  8,  1, false),
                Line(0x26, "Intermittent river",        0xFF60A0E0, 2, 0xFF60A0E0, 2,   6,  8,  3, false, DashStyle.Dash),
                Line(0x27, "Airport runway",            0xFF707070, 5, 0xFFA0A0A0, 3,   6,  9,  6, false),
                Line(0x28, "Pipeline",                  0xFF606060, 1, 0xFF606060, 1,   7, 10,  4, false, DashStyle.Dash),
                Line(0x29, "Power line",                0xFF404040, 1, 0xFF404040, 1,   7, 10,  4, false, DashStyle.Dot),
                Line(0x2a, "Marine boundary",           0xFF4060A0, 1, 0xFF4060A0, 1,   5,  8,  2, false, DashStyle.Dash),
                Line(0x2b, "Hazard boundary",           0xFFC04040, 1, 0xFFC04040, 1,   5,  8,  2, false, DashStyle.Dash),
                Line(0xFFFF, "Line",                    0xFF707070, 1, 0xFF707070, 1,   7, 10,  4, false),
            };
            // Layer 0 is the map background alone, 1 is urban areas, 2 is land use and parks, 3 is
            // water, and 4 is parking, buildings and runways. Several codes share one look, such
            // as 0x14 to 0x16 for national park. Only Building, 0x13, passes house as true.
            PolygonePalItems = new PaletteInfo[] {
                //   Code  Name                         Fill        Outline     Zoom Text Layer House
                Area(0x01, "Large urban area",          0xFFF2E6D2, 0xFFE0D0B8,   1,  5,  1),
                Area(0x02, "Small urban area",          0xFFF2E6D2, 0xFFE0D0B8,   2,  6,  1),
                Area(0x03, "Rural housing area",        0xFFF0EAD8, 0xFFE0D8C0,   4,  7,  1),
                Area(0x04, "Military base",             0xFFE0C8C8, 0xFFC0A0A0,   5,  8,  2),
                Area(0x05, "Parking lot",               0xFFE8E8E8, 0xFFB0B0B0,   8, 10,  4),
                Area(0x06, "Parking garage",            0xFFD8D8D8, 0xFFA0A0A0,   8, 10,  4),
                Area(0x07, "Airport",                   0xFFE0E0E8, 0xFFB0B0C0,   4,  7,  2),
                Area(0x08, "Shopping centre",           0xFFF0D8D8, 0xFFC8A8A8,   7,  9,  2),
                Area(0x09, "Marina",                    0xFFC8DCF0, 0xFFA0B8D8,   6,  7,  2),
                Area(0x0a, "University or college",     0xFFF0E8C8, 0xFFD0C8A0,   6,  7,  2),
                Area(0x0b, "Hospital",                  0xFFF0D0D0, 0xFFD0A0A0,   6,  7,  2),
                Area(0x0c, "Industrial complex",        0xFFE0D8E0, 0xFFC0B0C0,   5,  8,  2),
                Area(0x0d, "Reservation",               0xFFE0E8C8, 0xFFC0C8A0,   4,  7,  2),
                Area(0x0e, "Airport runway",            0xFFB0B0B0, 0xFF909090,   6,  9,  4),
                Area(0x13, "Building",                  0xFFD8C0A8, 0xFFA08060,   8, 10,  4, true),
                Area(0x14, "National park",             0xFFC8E0B0, 0xFFA0C088,   3,  6,  2),
                Area(0x15, "National park",             0xFFC8E0B0, 0xFFA0C088,   3,  6,  2),
                Area(0x16, "National park",             0xFFC8E0B0, 0xFFA0C088,   3,  6,  2),
                Area(0x17, "City park",                 0xFFC8E8B0, 0xFFA0C890,   6,  7,  2),
                Area(0x18, "Golf course",               0xFFC0E8A8, 0xFFA0C888,   6,  7,  2),
                Area(0x19, "Sports complex",            0xFFD0E8C0, 0xFFA8C898,   6,  7,  2),
                Area(0x1a, "Cemetery",                  0xFFD0DCC8, 0xFFA8B8A0,   6,  7,  2),
                Area(0x1e, "State park",                0xFFC8E0B0, 0xFFA0C088,   4,  7,  2),
                Area(0x1f, "State park",                0xFFC8E0B0, 0xFFA0C088,   4,  7,  2),
                Area(0x20, "State park",                0xFFC8E0B0, 0xFFA0C088,   4,  7,  2),
                Area(0x28, "Ocean",                     0xFFA8C8F0, 0xFFA8C8F0,   1,  4,  3),
                Area(0x29, "Water",                     0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x32, "Sea",                       0xFFA8C8F0, 0xFFA8C8F0,   1,  4,  3),
                Area(0x3b, "Water",                     0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x3c, "Large lake",                0xFFA8C8F0, 0xFF80A8D8,   2,  5,  3),
                Area(0x3d, "Large lake",                0xFFA8C8F0, 0xFF80A8D8,   2,  5,  3),
                Area(0x3e, "Medium lake",               0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x3f, "Medium lake",               0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x40, "Small lake",                0xFFA8C8F0, 0xFF80A8D8,   4,  7,  3),
                Area(0x41, "Small lake",                0xFFA8C8F0, 0xFF80A8D8,   4,  7,  3),
                Area(0x42, "Major lake",                0xFFA8C8F0, 0xFF80A8D8,   1,  4,  3),
                Area(0x43, "Major lake",                0xFFA8C8F0, 0xFF80A8D8,   1,  4,  3),
                Area(0x44, "Large lake",                0xFFA8C8F0, 0xFF80A8D8,   2,  5,  3),
                Area(0x45, "Water",                     0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x46, "Major river",               0xFFA8C8F0, 0xFF80A8D8,   2,  5,  3),
                Area(0x47, "Large river",               0xFFA8C8F0, 0xFF80A8D8,   3,  6,  3),
                Area(0x48, "Medium river",              0xFFA8C8F0, 0xFF80A8D8,   4,  7,  3),
                Area(0x49, "Small river",               0xFFA8C8F0, 0xFF80A8D8,   5,  8,  3),
                Area(0x4b, "Map background",            0xFFF8F4E8, 0xFFF8F4E8,   1, 13,  0),
                Area(0x4c, "Intermittent water",        0xFFC8DCF0, 0xFFA0B8D8,   4,  7,  3),
                Area(0x4d, "Glacier",                   0xFFF0F8FF, 0xFFC8D8E8,   3,  6,  2),
                Area(0x4e, "Orchard or plantation",     0xFFD8E8B8, 0xFFB8C898,   5,  8,  2),
                Area(0x4f, "Scrub",                     0xFFD8E0C0, 0xFFB8C0A0,   5,  8,  2),
                Area(0x50, "Woods",                     0xFFB8D8A0, 0xFF98B880,   4,  7,  2),
                Area(0x51, "Wetland",                   0xFFC8E0D8, 0xFFA0C0B8,   4,  7,  2),
                Area(0x52, "Tundra",                    0xFFE0E8D8, 0xFFC0C8B8,   4,  7,  2),
                Area(0x53, "Sand or tidal flat",        0xFFF0E8C0, 0xFFD0C8A0,   4,  7,  2),
                Area(0xFFFF, "Area",                    0xFFE8E0D0, 0xFFC0B8A8,   6,  7,  2),
            };
            // Point codes run from 0x0100 upward, and the fallback 0xFFFE is still the largest.
            // Place and region names (0x0100 to 0x1e00) and Island and Lake are labels with no
            // icon. Their font shrinks from 12 to 8 as they appear at closer zooms. Zoom and Text
            // match for most points. Fuel station, Bus or train station, Hospital, Waterfall,
            // Island, Lake and Summit appear one or two zooms before their label.
            PointPalItems = new PaletteInfo[] {
                //  Code    Name                      Colour      Zoom Text Icon   Font
                Poi(0x0100, "Megapolis",              0xFF000000,   1,  1, false, 12),
                Poi(0x0200, "Metropolis",             0xFF000000,   1,  1, false, 12),
                Poi(0x0300, "Large city",             0xFF000000,   2,  2, false, 11),
                Poi(0x0400, "Large city",             0xFF000000,   2,  2, false, 11),
                Poi(0x0500, "City",                   0xFF000000,   3,  3, false, 10),
                Poi(0x0600, "City",                   0xFF000000,   3,  3, false, 10),
                Poi(0x0700, "City",                   0xFF000000,   4,  4, false, 10),
                Poi(0x0800, "Town",                   0xFF000000,   4,  4, false,  9),
                Poi(0x0900, "Town",                   0xFF000000,   5,  5, false,  9),
                Poi(0x0a00, "Town",                   0xFF000000,   5,  5, false,  9),
                Poi(0x0b00, "Small town",             0xFF000000,   5,  5, false,  9),
                Poi(0x0c00, "Small town",             0xFF000000,   6,  6, false,  8),
                Poi(0x0d00, "Settlement",             0xFF000000,   6,  6, false,  8),
                Poi(0x0e00, "Village",                0xFF000000,   6,  6, false,  8),
                Poi(0x0f00, "Village",                0xFF000000,   7,  7, false,  8),
                Poi(0x1000, "Hamlet",                 0xFF000000,   7,  7, false,  8),
                Poi(0x1100, "Hamlet",                 0xFF000000,   7,  7, false,  8),
                Poi(0x1400, "Country name",           0xFF404040,   1,  1, false, 12),
                Poi(0x1e00, "Region name",            0xFF404040,   2,  2, false, 11),
                Poi(0x2a00, "Restaurant",             0xFFD04040,   7,  7, true,   8),
                Poi(0x2a05, "Deli or bakery",         0xFFD04040,   7,  7, true,   8),
                Poi(0x2a07, "Fast food",              0xFFD04040,   7,  7, true,   8),
                Poi(0x2a0e, "Cafe",                   0xFFD04040,   7,  7, true,   8),
                Poi(0x2b00, "Lodging",                0xFF4040D0,   7,  7, true,   8),
                Poi(0x2b01, "Hotel or motel",         0xFF4040D0,   7,  7, true,   8),
                Poi(0x2b03, "Campground",             0xFF40A040,   7,  7, true,   8),
                Poi(0x2c00, "Attraction",             0xFFA040A0,   7,  7, true,   8),
                Poi(0x2c02, "Museum",                 0xFFA040A0,   7,  7, true,   8),
                Poi(0x2c03, "Library",                0xFFA040A0,   7,  7, true,   8),
                Poi(0x2c04, "Landmark",               0xFFA040A0,   7,  7, true,   8),
                Poi(0x2c05, "School",                 0xFFA08040,   7,  7, true,   8),
                Poi(0x2c06, "Park or garden",         0xFF40A040,   7,  7, true,   8),
                Poi(0x2c07, "Zoo",                    0xFF40A040,   7,  7, true,   8),
                Poi(0x2c0b, "Place of worship",       0xFF806040,   7,  7, true,   8),
                Poi(0x2d00, "Entertainment",          0xFFA040A0,   7,  7, true,   8),
                Poi(0x2d01, "Theatre",                0xFFA040A0,   7,  7, true,   8),
                Poi(0x2d02, "Bar or nightclub",       0xFFA040A0,   7,  7, true,   8),
                Poi(0x2d03, "Cinema",                 0xFFA040A0,   7,  7, true,   8),
                Poi(0x2e00, "Shopping",               0xFFD08020,   7,  7, true,   8),
                Poi(0x2e02, "Grocery store",          0xFFD08020,   7,  7, true,   8),
                Poi(0x2f00, "Services",               0xFF2080D0,   7,  7, true,   8),
                Poi(0x2f01, "Fuel station",           0xFF2080D0,   6,  7, true,   8),
                Poi(0x2f03, "Car repair",             0xFF2080D0,   7,  7, true,   8),
                Poi(0x2f05, "Post office",            0xFF2080D0,   7,  7, true,   8),
                Poi(0x2f06, "Bank or ATM",            0xFF2080D0,   7,  7, true,   8),
                Poi(0x2f08, "Bus or train station",   0xFF2080D0,   6,  7, true,   8),
                Poi(0x2f0b, "Parking",                0xFF2080D0,   7,  7, true,   8),
                Poi(0x3000, "Emergency or government",0xFFD02020,   7,  7, true,   8),
                Poi(0x3001, "Police station",         0xFFD02020,   7,  7, true,   8),
                Poi(0x3002, "Hospital",               0xFFD02020,   6,  7, true,   8),
                Poi(0x3003, "City hall",              0xFFD02020,   7,  7, true,   8),
                Poi(0x3008, "Fire department",        0xFFD02020,   7,  7, true,   8),
                Poi(0x5000, "Drinking water",         0xFF4080D0,   8,  8, true,   8),
                Poi(0x6401, "Bridge",                 0xFF606060,   8,  8, true,   8),
                Poi(0x6402, "Building",               0xFF806040,   8,  8, true,   8),
                Poi(0x6403, "Cemetery",               0xFF606060,   8,  8, true,   8),
                Poi(0x6404, "Church",                 0xFF806040,   8,  8, true,   8),
                Poi(0x6411, "Tower",                  0xFF606060,   8,  8, true,   8),
                Poi(0x6508, "Waterfall",              0xFF4080D0,   6,  7, true,   8),
                Poi(0x650c, "Island",                 0xFF406040,   6,  8, false,  8),
                Poi(0x650d, "Lake",                   0xFF2060B0,   5,  7, false,  8),
                Poi(0x6616, "Summit",                 0xFF804020,   6,  8, true,   8),
                Poi(0xFFFE, "Waypoint",               0xFF208020,   1,  1, true,   8),
            };

            // Speed of each RouteParam speed class 0..7 (5, 20, 40, 60, 80, 90, 110 and 128 km/h)
            // in metres per second: a time graph weighs each edge in seconds.
            ArraySpeedLimit = new double[] { 5 / 3.6, 20 / 3.6, 40 / 3.6, 60 / 3.6, 80 / 3.6, 90 / 3.6, 110 / 3.6, 128 / 3.6 };

            // An mp level of 2^bits units round the equator suits a view of about one unit per
            // pixel, so each value is that many metres per centimetre of screen (0.026041(6) cm
            // a pixel, as the map control counts). Coarser levels get larger values.
            ArrayLayersMp = new int[27];
            // Dividing by 0.0260416667 is the same as multiplying by 38.4 pixels per centimetre.
            // At bits 0: 40 075 016.686 m × 38.4 = 1 538 880 640, still under int.MaxValue. At
            // bits 26: 0.5972 m × 38.4 = 22.93, truncated to 22. 1 << bits stays exact up to bits
            // 30, and the table stops at 26.
            for (int bits = 0; bits < ArrayLayersMp.Length; bits++)
                ArrayLayersMp[bits] = (int)(2 * Math.PI * 6378137.0 / (1 << bits) / 0.026041666666666668);

            // The same measure for the tiles of DrawTileMap, 2^zoom tiles of 256 pixels round the
            // equator, indexed by 20 - zoom (zoom 20 first).
            PointIndices = new int[20];
            // At i = 0 (zoom 20): 40 075 016.686 / 268 435 456 = 0.1493 m a pixel, × 38.4 = 5.73,
            // stored as 5. At i = 19 (zoom 1): / 512 = 78 271.5 m, stored as 3 005 626. Zoom 0 has
            // no entry. 256 << 20 is 2^28, well inside int.
            for (int i = 0; i < PointIndices.Length; i++)
                PointIndices[i] = (int)(2 * Math.PI * 6378137.0 / (256 << (20 - i)) / 0.026041666666666668);

            // WGS84: semi-major axis in metres, first eccentricity, and the series that turns the
            // conformal latitude of the elliptic Mercator back into geodetic latitude.
            MainAxis = 6378137.0;
            // This is sqrt(2f − f²) for the WGS84 flattening f = 1/298.257223563, so e² ≈
            // 0.00669438. It must be set before the next line, which derives the whole series from
            // it.
            eccentricity = 0.0818191908426215;
            double e2 = eccentricity * eccentricity, e4 = e2 * e2, e6 = e4 * e2, e8 = e4 * e4;
            // These are the coefficients of the sin 2χ, sin 4χ, sin 6χ and sin 8χ terms of that
            // series, where χ is the conformal latitude. Their values are N2 ≈ 0.0033566, N4 ≈
            // 6.57e-6, N6 ≈ 1.76e-8 and N8 ≈ 5.33e-11. Each is two to three thousandths of the one
            // before.
            N2 = e2 / 2 + 5 * e4 / 24 + e6 / 12 + 13 * e8 / 360;
            N4 = 7 * e4 / 48 + 29 * e6 / 240 + 811 * e8 / 11520;
            N6 = 7 * e6 / 120 + 81 * e8 / 1120;
            N8 = 4279 * e8 / 161280;

        }

        /// <summary>A line drawn with a casing of Width and, for roads, an inner stroke of WidthToo.</summary>
        static PaletteInfo Line(int code, string name, uint color, int width, uint innerColor, int innerWidth, int zoom, int zoomText, byte layer, bool road, DashStyle dash = DashStyle.Solid, DashStyle innerDash = DashStyle.Solid)
        {
            // PaletteInfo takes zoomText before zoom, the reverse of this method's parameters, so
            // the table's Zoom and Text columns map here in swapped order. The road flag goes in
            // the slot where Area passes house. Every line gets font 8 and label colour
            // 0xFF303030.
            return new PaletteInfo(code, color, innerColor, zoomText, zoom, dash, innerDash, width, road, layer, true, innerWidth, 8, false, false, false, 0xFF303030, 0, null, name);
        }

        /// <summary>A filled area with a one-pixel outline; a house is raised in the 3D modes.</summary>
        static PaletteInfo Area(int code, string name, uint fill, uint outline, int zoom, int zoomText, byte layer, bool house = false)
        {
            // Fill goes where Line passes its colour, and outline where Line passes the inner
            // colour. Both widths are 1, and the slot Line sets to true is false here.
            return new PaletteInfo(code, fill, outline, zoomText, zoom, DashStyle.Solid, DashStyle.Solid, 1, house, layer, false, 1, 8, false, false, false, 0xFF404040, 0, null, name);
        }

        /// <summary>A point drawn as a round icon of its colour with the label under it, or as the label alone.</summary>
        static PaletteInfo Poi(int code, string name, uint color, int zoom, int zoomText, bool icon, int fontSize)
        {
            // The image stays null for label-only points and is passed that way to PaletteInfo.
            Bitmap image = null;
            if (icon)
            {
                // The 8-pixel circle starts at 1,1. Its 1-pixel white rim is centred on the edge,
                // so it spans 0.5 to 9.5 and stays inside the 10 × 10 bitmap.
                image = new Bitmap(10, 10);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    // In the default unchecked context the cast keeps all 32 bits. 0xFFD04040
                    // becomes a negative int, which Color.FromArgb still reads as alpha 0xFF, red
                    // 0xD0, green 0x40, blue 0x40.
                    g.FillEllipse(new SolidBrush(Color.FromArgb((int)color)), 1, 1, 8, 8);
                    g.DrawEllipse(Pens.White, 1, 1, 8, 8);
                }
            }
            // The one colour fills both colour slots and the label colour. fontSize > 8 is true
            // only for the named places with fonts 9 to 12: 0x0100 to 0x0b00, 0x1400 and 0x1e00.
            return new PaletteInfo(code, color, color, zoomText, zoom, DashStyle.Solid, DashStyle.Solid, 1, false, 0, icon, 1, fontSize, false, false, fontSize > 8, color, 0, image, name);
        }
    }
}
