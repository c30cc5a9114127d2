using System;

namespace ZALTELIO.Utilities.Extension
{
    public static class CoordinateExtension
    {
        public static string ToCoordinateToString(this decimal latitude)
        {

            string format = "{0}°{1}'{2}\"";
            try
            {
                decimal num = latitude / decimal.One;
                // Example: 12.5125 gives 30.75 minutes and 45.00 seconds, so 12°30'45.00".
                // A negative value keeps its sign on the degrees alone: -0.5 gives -0°30'0.00".
                decimal num2 = Math.Abs(num) % decimal.One * 60m;
                decimal num3 = num2 % decimal.One * 60m;
                format = string.Format(format, (num < 0 ? "-" : "") + Math.Abs((int)num), (int)num2, num3.ToString("#0.00"));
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
