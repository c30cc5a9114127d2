using System;

namespace ZALTELIO.Utilities.Extension
{
    public static class CoordinateExtension
    {
        public static string ToCoordinateToString(this decimal coordinate)
        {

            string format = "{0}°{1}'{2}\"";
            try
            {
                // Example: 12.5125 gives 30.75 minutes and 45.00 seconds, so 12°30'45.00".
                // A negative value keeps its sign on the degrees alone: -0.5 gives -0°30'0.00".
                decimal minutes = Math.Abs(coordinate) % decimal.One * 60m;
                decimal seconds = minutes % decimal.One * 60m;
                format = string.Format(format, (coordinate < 0 ? "-" : "") + Math.Abs((int)coordinate), (int)minutes, seconds.ToString("#0.00"));
            }
            catch
            {
                // Reached when a value beyond int range makes a cast throw.
                format = "00°00'00.00\"";
            }
            return format;
        }
    }
}
