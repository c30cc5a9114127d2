using System;
using System.Collections.Generic;
using ZALTELIO.Utilities.Extension;
using ZALTELIO.Utilities.Model;

namespace ZALTELIO.Utilities.Helper
{
    public static class GPRMCHelper
    {
        private const double A = 6378245.0;
        private const double EE = 0.00669342162296594323;

        /// <summary>
        /// Reads one fix from the first 24 bytes of a GPS slot: hour, minute, second, year - 2000,
        /// month, day (UTC), status ('A' valid, 'V' void), 'N'/'S', 'E'/'W', one unused byte, then
        /// big-endian latitude and longitude in millionths of a degree, speed in tenths of km/h and
        /// course in tenths of a degree. A slot whose date and time are not valid (a zero-filled
        /// one) gives null.
        /// </summary>
        public static GPRMC ToGPRMC(List<byte> record)
        {
            var bytes = record.ToArray();
            DateTime utc;
            try
            {
                utc = new DateTime(2000 + bytes[3], bytes[4], bytes[5], bytes[0], bytes[1], bytes[2], DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }

            var gprmc = new GPRMC
            {
                UTC = utc,
                IsValid = bytes[6] == 'A',
                North = bytes[7] == 'N',
                East = bytes[8] == 'E',
                Speed = bytes.ToUShort(18) / 10m,
                Course = bytes.ToShort(20) / 10m
            };
            if (gprmc.IsValid)
            {
                gprmc.Latitude = bytes.ToInt(10) / 1000000m * (gprmc.North ? 1 : -1);
                gprmc.Longitude = bytes.ToInt(14) / 1000000m * (gprmc.East ? 1 : -1);
            }
            return gprmc;
        }

        /// <summary>
        /// Shifts each fix that has coordinates from WGS-84 to GCJ-02, the datum of maps in China.
        /// </summary>
        public static void ConvertToChinaGPS(List<GPRMC> gprmcs)
        {
            foreach (var gprmc in gprmcs)
            {
                if (gprmc.Latitude == null || gprmc.Longitude == null)
                    continue;

                double lat = (double)gprmc.Latitude.Value, lng = (double)gprmc.Longitude.Value;
                double dLat = TransformLatitude(lng - 105.0, lat - 35.0);
                double dLng = TransformLongitude(lng - 105.0, lat - 35.0);
                double radLat = lat / 180.0 * Math.PI;
                double magic = 1 - EE * Math.Sin(radLat) * Math.Sin(radLat);
                double sqrtMagic = Math.Sqrt(magic);
                dLat = dLat * 180.0 / (A * (1 - EE) / (magic * sqrtMagic) * Math.PI);
                dLng = dLng * 180.0 / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
                gprmc.Latitude = (decimal)(lat + dLat);
                gprmc.Longitude = (decimal)(lng + dLng);
            }
        }

        private static double TransformLatitude(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320.0 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLongitude(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
