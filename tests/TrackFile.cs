using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZALTELIO.Utilities.Helper;

namespace ZALTELIO.Tests
{
    /// <summary>
    /// Builds small video files in the camera's layouts. Its first use starts the geocoding
    /// stand-in on a free port and points ParserHelper at it.
    /// </summary>
    static class TrackFile
    {
        public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private static int _Count;

        static TrackFile()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            GeocodeServer.Program.Start(port);
            ParserHelper.GeocodeUrl = "http://127.0.0.1:" + port + "/maps/api/geocode/json?latlng={0},{1}";
        }

        /// <summary>
        /// A 32-byte slot holding a fix at 2015-06-25 10:00:second UTC; lat and lng in millionths
        /// of a degree, speed and course in tenths.
        /// </summary>
        public static byte[] Fix(int second, char status, int lat, int lng, int speed, int course = 0)
        {
            var slot = new byte[32];
            new byte[] { 10, 0, (byte)second, 15, 6, 25, (byte)status, (byte)(lat < 0 ? 'S' : 'N'), (byte)(lng < 0 ? 'W' : 'E') }.CopyTo(slot, 0);
            Put(slot, 10, Math.Abs(lat), 4);
            Put(slot, 14, Math.Abs(lng), 4);
            Put(slot, 18, speed, 2);
            Put(slot, 20, course, 2);
            return slot;
        }

        /// <summary>
        /// A GPS box with the given slots and the G-sensor reading (x, -32, 16) in 64ths of a g.
        /// </summary>
        public static byte[] Box(sbyte x, params byte[][] slots)
        {
            var box = new byte[400];
            Put(box, 0, box.Length, 4);
            Encoding.ASCII.GetBytes("freeGPS").CopyTo(box, 4);
            for (int i = 0; i < slots.Length; i++)
                slots[i].CopyTo(box, 48 + i * 32);
            box[368] = (byte)x;
            box[372] = unchecked((byte)-32);
            box[376] = 16;
            return box;
        }

        /// <summary>
        /// Format A: the model string near the start and a box on each following 32 KiB boundary.
        /// </summary>
        public static string FormatA(params byte[][] boxes)
        {
            var file = new byte[(boxes.Length + 1) * 32768];
            Encoding.ASCII.GetBytes("TIO-IM").CopyTo(file, 16);
            for (int i = 0; i < boxes.Length; i++)
                boxes[i].CopyTo(file, (i + 1) * 32768);
            return Write(file);
        }

        /// <summary>
        /// Formats B and C: one box at the file's start, one at 4096, and at 8192 a "gps " index
        /// box whose entries point at both (offsets 0 and 4096).
        /// </summary>
        public static string Indexed(string model, byte[] first, byte[] second)
        {
            var file = new byte[16384];
            first.CopyTo(file, 0);
            second.CopyTo(file, 4096);
            Encoding.ASCII.GetBytes(model).CopyTo(file, 2048);
            Put(file, 8192, 32, 4);
            Encoding.ASCII.GetBytes("gps ").CopyTo(file, 8196);
            Put(file, 8204, 2, 4);
            Put(file, 8212, 400, 4);
            Put(file, 8216, 4096, 4);
            Put(file, 8220, 400, 4);
            return Write(file);
        }

        private static string Write(byte[] file)
        {
            var path = Path.Combine(Folder, string.Format("20150625150016_B_{0:D6}_000F.mp4", ++_Count * 10));
            File.WriteAllBytes(path, file);
            return path;
        }

        private static void Put(byte[] bytes, int index, int value, int length)
        {
            for (int i = 0; i < length; i++)
                bytes[index + i] = (byte)(value >> (8 * (length - 1 - i)));
        }
    }
}
