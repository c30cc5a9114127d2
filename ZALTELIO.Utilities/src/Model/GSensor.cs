namespace ZALTELIO.Utilities.Model
{
    /// <summary>
    /// One G-sensor reading, in g.
    /// </summary>
    public class GSensor
    {
        public decimal X { get; set; }
        public decimal Y { get; set; }
        public decimal Z { get; set; }
    }
}
