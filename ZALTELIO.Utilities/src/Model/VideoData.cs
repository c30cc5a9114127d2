using System.Collections.Generic;

namespace ZALTELIO.Utilities.Model
{
    /// <summary>
    /// The GPS fixes and G-sensor readings read from one video file.
    /// </summary>
    public class VideoData
    {
        public List<GPRMC> GPRMCs { get; set; } = new List<GPRMC>();

        public List<GSensor> GSensors { get; } = new List<GSensor>();
    }
}
