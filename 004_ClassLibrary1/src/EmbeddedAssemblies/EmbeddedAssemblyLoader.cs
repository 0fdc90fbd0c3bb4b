using System;
using System.IO;
using System.Reflection;

namespace EmbeddedAssemblies
{
    /// <summary>
    /// The static constructor runs once, on first use of the type; if no resource carries this
    /// assembly's simple name, the field stays null.
    /// </summary>
    internal class EmbeddedAssemblyLoader
    {
        private static readonly Assembly embeddedAssembly;

        static EmbeddedAssemblyLoader()
        {
            Assembly assembly = embeddedAssembly;
            if (assembly != null)
            {
                return;
            }
            assembly = Assembly.GetExecutingAssembly();
            string name = assembly.GetName().Name;
            string[] manifestResourceNames = assembly.GetManifestResourceNames();
            for (int num = 0; num < manifestResourceNames.Length; num++)
            {
                // The name comparison is exact and case-sensitive, and only the first match is
                // loaded.
                if (name == manifestResourceNames[num])
                {
                    Stream manifestResourceStream = assembly.GetManifestResourceStream(name);
                    byte[] buffer = ResourceDecoder.gp(manifestResourceStream);
                    // A failure here surfaces as TypeInitializationException, leaving the type
                    // unusable.
                    embeddedAssembly = Assembly.Load(buffer);
                    return;
                }
            }
        }
    }

    internal class GreatCircle
    {
        /// <summary>
        /// The point the given distance in metres away along the bearing (radians), on a sphere of
        /// the WGS84 major axis; the same maths as VectorMap.BackVincenty.
        /// </summary>
        internal static GeoClasses.PointDouble PointAtDistance(Shared.LatLonDouble center, double distance, double azimuth)
        {
            double lat1 = center.Latitude * Math.PI / 180.0;
            double lon1 = center.Longitude * Math.PI / 180.0;
            double d = distance / 6378137.0;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(azimuth));
            double lon2 = lon1 + Math.Atan2(Math.Sin(azimuth) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            GeoClasses.PointDouble result = new GeoClasses.PointDouble();
            result.Latitude = lat2 * 180.0 / Math.PI;
            result.Longitude = lon2 * 180.0 / Math.PI;
            return result;
        }
    }
}
