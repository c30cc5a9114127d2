using System;
using ZALTELIO.Utilities.Enum;

namespace ZALTELIO.Utilities.Model
{
    /// <summary>
    /// One GPS fix. Latitude and Longitude are in degrees, negative for south and west, and null
    /// for a void fix; Speed is in km/h and Course in degrees.
    /// </summary>
    public class GPRMC
    {
        public DateTime UTC { get; set; }
        public bool IsValid { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public bool North { get; set; }
        public bool East { get; set; }
        public decimal Speed { get; set; }
        public decimal Course { get; set; }
        public CourseType CourseType { get; set; }
    }
}
