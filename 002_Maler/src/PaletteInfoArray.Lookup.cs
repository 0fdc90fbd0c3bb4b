using System;

namespace Maler
{
    public partial class PaletteInfoArray
    {
        /// <summary>
        /// Returns the great-circle distance between two lat/lng points given in degrees: the
        /// central angle times MainAxis, so in metres. The numerator and denominator are the sine
        /// and cosine parts of the angle, combined through Math.Atan2.
        /// </summary>
        internal static double Vincenty(double lat1, double lng1, double lat2, double lng2)
        {
            double result = 0;
            // Identical points return 0 right away, without any trigonometry.
            if (lat1 == lat2 && lng1 == lng2)
            {
                return result;
            }
            else
            {
                // The inputs are degrees and are converted to radians before Math.Sin and
                // Math.Cos, which take radians.
                lng1 *= VectorMapAbstract.PiDev180;
                lat1 *= VectorMapAbstract.PiDev180;
                lng2 *= VectorMapAbstract.PiDev180;
                lat2 *= VectorMapAbstract.PiDev180;

                double cosLat1 = Math.Cos(lat1);
                double cosLat2 = Math.Cos(lat2);
                double sinLat1 = Math.Sin(lat1);
                double sinLat2 = Math.Sin(lat2);
                double deltaLng = lng2 - lng1;
                double cosDelta = Math.Cos(deltaLng);
                double sinDelta = Math.Sin(deltaLng);
                double termA = (cosLat2 * sinDelta) * (cosLat2 * sinDelta);
                double termB = ((cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDelta) * (cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDelta));
                double numerator = Math.Sqrt(termA + termB);
                double denominator = sinLat1 * sinLat2 + cosLat1 * cosLat2 * cosDelta;
                result = Math.Atan2(numerator, denominator) * MainAxis;

                return result;
            }
        }


        /// <summary>
        /// Index of the palette entry with this type code in the whole array, or -1.
        /// </summary>
        internal static int TypeFind(PaletteInfo[] array, int code)
        {
            int index;
            return BinarySearchCode(array, array.Length, code, out index) ? index : -1;
        }

        /// <summary>
        /// Searches the first count entries, which are assumed to be sorted ascending by Code. It
        /// probes the last entry first and makes at most count probes. With count 0 it returns
        /// false, leaves index at -1 and never reads the array.
        /// </summary>
        internal static bool BinarySearchCode(PaletteInfo[] array, int count, int code, out int index)
        {
            int iteration = 0;
            int low = 0;
            int high;
            for (index = high = count - 1; iteration < count; iteration++)
            {
                if (array[index].Code == code)
                {
                    return true;
                }
                index = (high + low) / 2;
                if (array[index].Code > code)
                {
                    high = index;
                }
                else
                {
                    low = index;
                }
            }

            return false;
        }



    }
}
