/*
 * Pulls GPS fixes and G-sensor readings out of a video file into one VideoData, cached by file
 * path. Execute scans the file backwards in 528384-byte chunks for one of three signature strings
 * to choose a format. For format A it probes every 32768-byte block for "freeGPS"; for formats B
 * and C it finds the "gps " tag and follows its table of block offsets. Each GPS block goes
 * through GetGPSData and ParseGPSData, which append up to ten fixes and one G-sensor sample. The
 * fixes then pass through IsInChina, an optional GPRMCHelper.ConvertToChinaGPS, gap filling by
 * CheckGPSData and CourseHelper. The format flags, the China result and the boundary buffers of
 * find_String_format are static, so all calls share them.
 */
using ZALTELIO.Utilities.Enum;
using ZALTELIO.Utilities.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ZALTELIO.Utilities.Helper
{
    public static class ParserHelper
    {
        public static string GPS_TXT;

        // The geocoding service that IsInChina asks; {0} and {1} take the latitude and longitude.
        public static string GeocodeUrl = "https://www.google.cn/maps/api/geocode/json?latlng={0},{1}&sensor=false&key=YOUR_GOOGLE_API_KEY";

        #region fields

        private static bool _hasCheckChina = false;
        /// <summary>
        /// Holds the result of the most recent IsInChina call made by Execute.
        /// </summary>
        private static bool _inChina = false;

        /// <summary>
        /// Which signature the backward scan matched last; they are static, so Execute clears them
        /// before each file.
        /// </summary>
        private static bool formatA = false;
        private static bool formatB = false;
        private static bool formatC = false;

        /// <summary>
        /// Results of find_String_format for the latest chunk: -1 when that signature was not
        /// found, any other value when it was.
        /// </summary>
        private static int formatA_index = 0;
        private static int formatB_index = 0;
        private static int formatC_index = 0;

        /// <summary>
        /// Last search result of find_String_format; it keeps its value between calls.
        /// </summary>
        public static int find_String_format_value;
        /// <summary>
        /// Twelve-byte window: the last six bytes of the current chunk, then the first six bytes of
        /// the chunk read before it, which follows it in the file.
        /// </summary>
        public static byte[] find_String_Register = new byte[12];
        /// <summary>
        /// First six bytes of the chunk searched most recently, kept for the next chunk's window.
        /// </summary>
        public static byte[] find_String_Register_1 = new byte[6];
        /// <summary>
        /// The chunk searched last; find_String_format compares references to tell a new chunk from
        /// a second search of the same one.
        /// </summary>
        private static byte[] find_String_Input;
        #endregion fields

        #region methods

        /// <summary>
        /// A cached result for the same path string is returned without opening the file; otherwise
        /// the file is read once, processed, cached and returned.
        /// </summary>
        public static VideoData Execute(string filePath)
        {
            var data = new VideoData();

            if (GPSCache.Get(filePath) != null)
                return GPSCache.Get(filePath);

            // If no signature is found, all three flags stay false, no branch below runs and the
            // returned data holds no fixes.
            formatA = formatB = formatC = false;

            byte[] compareRule_format_A = Encoding.ASCII.GetBytes("TIO-IM");
            byte[] compareRule_format_B = Encoding.ASCII.GetBytes("ZALTELIO-IX");
            byte[] compareRule_format_C = Encoding.ASCII.GetBytes("ZALTELIO-CX");
            StreamReader sReader = new StreamReader(filePath);
            BinaryReader bReader = new BinaryReader(sReader.BaseStream);
            // 528384 bytes is the chunk size for every backward scan in this method.
            byte[] chunk = new byte[528384];
            // Walks from the end towards the start. Example with a length of 1,200,000: it reads
            // 671,616 to 1,200,000, then 143,232 to 671,616, then the 143,232 bytes from 0; i then
            // turns negative and the loop ends.
            for (long i = bReader.BaseStream.Length; i >= 0; i = i - 528384)
            {
                if (i - 528384 > 0)
                {
                    bReader.BaseStream.Position = i - 528384;
                    chunk = bReader.ReadBytes(528384);
                }
                else
                {
                    bReader.BaseStream.Position = 0;
                    // Only the first, shorter chunk of the file is read here; i is at most 528384,
                    // so the conversion fits an int.
                    chunk = bReader.ReadBytes(Convert.ToInt32(i));
                    bReader.BaseStream.Position = 0;
                }

                // 讀取DAT檔格式
                formatA_index = find_String_format(chunk, compareRule_format_A, 6);
                // All three signatures are searched in every chunk, and a later match overwrites
                // the flags an earlier one set, so C wins over B and B over A within a chunk.
                // Setting i to 0 makes the next step leave the loop.
                if (formatA_index != -1) { formatA = true; formatB = false; formatC = false; i = 0; }
                formatB_index = find_String_format(chunk, compareRule_format_B, 6);
                if (formatB_index != -1) { formatA = false; formatB = true; formatC = false; i = 0; }
                formatC_index = find_String_format(chunk, compareRule_format_C, 6);
                if (formatC_index != -1) { formatA = false; formatB = false; formatC = true; i = 0; }
            }

            // 依檔案格式不同解析data內容
            if (formatA == true)
            {
                // Probes offsets 0, 32768, 65536 and so on, reading 500 bytes at each; the text
                // decode only serves the marker search.
                for (int i = 0; i <= bReader.BaseStream.Length; i = i + 32768)
                {
                    bReader.BaseStream.Position = i;
                    var block = bReader.ReadBytes(500);
                    string block_text = Encoding.Default.GetString(block);
                    if (block_text.Contains("freeGPS"))//判斷是否為gps資訊
                    {
                        // Blocks whose 500 bytes would reach the end of the stream are skipped, so
                        // GetGPSData always gets a full block.
                        if (i + 500 < bReader.BaseStream.Length)
                        {
                            GetGPSData(ref data, block, 4);
                        }
                    }
                }
            }
            else if (formatB == true)
            {
                // File offset of the "gps " tag, or -1 when no chunk holds it.
                long total_sum_gps = 0;
                int gps_count = 0;
                // The tag is four bytes, the trailing space included.
                byte[] FullBoxGPS = Encoding.ASCII.GetBytes("gps ");

                // Same backward walk as the format scan; it stops at the chunk nearest the end of
                // the file that contains the tag, using the first match in that chunk.
                for (long i = bReader.BaseStream.Length; i >= 0; i = i - 528384)
                {
                    if (i - 528384 > 0)
                    {
                        bReader.BaseStream.Position = i - 528384;
                        chunk = bReader.ReadBytes(528384);
                    }
                    else
                    {
                        bReader.BaseStream.Position = 0;
                        chunk = bReader.ReadBytes(Convert.ToInt32(i));
                        bReader.BaseStream.Position = 0;
                    }

                    // 讀取DAT檔格式
                    total_sum_gps = byteArrayIndexOf_Long(chunk, FullBoxGPS, 0);
                    // Turns the index within the chunk into a file offset by adding the chunk
                    // start. Example: a match at 1000 in the chunk starting at 671,616 gives
                    // 672,616. The first chunk of the file starts at 0, hence Math.Max.
                    if (total_sum_gps != -1) { total_sum_gps = Math.Max(i - 528384, 0) + total_sum_gps; i = 0; }
                }

                // A file with no "gps " box has no index, and so no fixes.
                if (total_sum_gps != -1)
                {
                    // The 16-byte header is read from four bytes before the tag; its bytes 12 to
                    // 15 hold the entry count.
                    bReader.BaseStream.Position = total_sum_gps - 4;
                    byte[] gps_header = bReader.ReadBytes(16);
                    // Each pair of nibble terms equals one byte times a power of 256, so this is a
                    // big-endian 32-bit value: bytes 00 00 01 2C give 1*256 + 2*16 + 12 = 300. A
                    // first byte of 0x80 or more makes the int negative, which ClampEntryCount
                    // turns into 0.
                    gps_count = gps_header[12] / 16 * 268435456 + gps_header[12] % 16 * 16777216 + gps_header[13] / 16 * 1048576 + gps_header[13] % 16 * 65536 + gps_header[14] / 16 * 4096 + gps_header[14] % 16 * 256 + gps_header[15] / 16 * 16 + gps_header[15] % 16;
                    // The offset table starts right after the header, at the tag offset plus 12.
                    bReader.BaseStream.Position = total_sum_gps - 4 + 16;
                    // Cuts the count to the 8-byte entries that the rest of the file can hold
                    // before reading them.
                    gps_count = ClampEntryCount(gps_count, bReader.BaseStream);
                    byte[] gps_content = bReader.ReadBytes(gps_count * 8);
                    // ReadBytes can return fewer bytes than requested, so the count is taken again
                    // from what was read, and a trailing partial entry is dropped.
                    gps_count = gps_content.Length / 8;
                    long[] gps_positions = new long[gps_count];
                    for (int j = 0; j < gps_count * 8; j = j + 8)
                    {
                        // The first four bytes of each 8-byte entry are decoded as a big-endian
                        // offset in the same way; the other four bytes are not read.
                        gps_positions[j / 8] = gps_content[j] / 16 * 268435456 + gps_content[j] % 16 * 16777216 + gps_content[j + 1] / 16 * 1048576 + gps_content[j + 1] % 16 * 65536 + gps_content[j + 2] / 16 * 4096 + gps_content[j + 2] % 16 * 256 + gps_content[j + 3] / 16 * 16 + gps_content[j + 3] % 16;

                    }

                    // Zero offsets are skipped. Each other offset is read as a 500-byte block and
                    // parsed as in format A.
                    foreach (var item in gps_positions.Where(it => it != 0))
                    {
                        bReader.BaseStream.Position = item;
                        var block = bReader.ReadBytes(500);

                        GetGPSData(ref data, block, 4);
                    }
                }
            }
            else if (formatC == true)
            {
                // Format C finds and decodes the "gps " offset table exactly as format B does;
                // only the final loop differs.
                long total_sum_gps = 0;
                int gps_count = 0;
                byte[] FullBoxGPS = Encoding.ASCII.GetBytes("gps ");

                for (long i = bReader.BaseStream.Length; i >= 0; i = i - 528384)
                {
                    if (i - 528384 > 0)
                    {
                        bReader.BaseStream.Position = i - 528384;
                        chunk = bReader.ReadBytes(528384);
                    }
                    else
                    {
                        bReader.BaseStream.Position = 0;
                        chunk = bReader.ReadBytes(Convert.ToInt32(i));
                        bReader.BaseStream.Position = 0;
                    }

                    // 讀取DAT檔格式
                    total_sum_gps = byteArrayIndexOf_Long(chunk, FullBoxGPS, 0);
                    if (total_sum_gps != -1) { total_sum_gps = Math.Max(i - 528384, 0) + total_sum_gps; i = 0; }
                }

                // A file with no "gps " box has no index, and so no fixes.
                if (total_sum_gps != -1)
                {
                    bReader.BaseStream.Position = total_sum_gps - 4;
                    byte[] gps_header = bReader.ReadBytes(16);
                    gps_count = gps_header[12] / 16 * 268435456 + gps_header[12] % 16 * 16777216 + gps_header[13] / 16 * 1048576 + gps_header[13] % 16 * 65536 + gps_header[14] / 16 * 4096 + gps_header[14] % 16 * 256 + gps_header[15] / 16 * 16 + gps_header[15] % 16;
                    bReader.BaseStream.Position = total_sum_gps - 4 + 16;
                    gps_count = ClampEntryCount(gps_count, bReader.BaseStream);
                    byte[] gps_content = bReader.ReadBytes(gps_count * 8);
                    gps_count = gps_content.Length / 8;
                    long[] gps_positions = new long[gps_count];
                    for (int j = 0; j < gps_count * 8; j = j + 8)
                    {
                        gps_positions[j / 8] = gps_content[j] / 16 * 268435456 + gps_content[j] % 16 * 16777216 + gps_content[j + 1] / 16 * 1048576 + gps_content[j + 1] % 16 * 65536 + gps_content[j + 2] / 16 * 4096 + gps_content[j + 2] % 16 * 256 + gps_content[j + 3] / 16 * 16 + gps_content[j + 3] % 16;

                    }

                    // Unlike format B, zero offsets are not skipped, so a zero entry reads its
                    // block from the start of the file.
                    for (int i = 0; i < gps_count ; i++)
                    {
                        bReader.BaseStream.Position = gps_positions[i];
                        var block = bReader.ReadBytes(500);

                        GetGPSData(ref data, block, 4);
                    }
                }
            }


            // Closing the StreamReader also closes the stream that bReader reads from.
            sReader.Close();

            // Uses the first fix that has both coordinates; when there is none the argument is
            // null and IsInChina returns false.
            _inChina = IsInChina(data.GPRMCs.Where(it => it.Latitude != null && it.Longitude != null).FirstOrDefault());
            if (_inChina)
                GPRMCHelper.ConvertToChinaGPS(data.GPRMCs);

            // Gap filling runs after any China conversion and before CourseHelper, so course
            // parsing receives the filled-in positions.
            data.GPRMCs = CheckGPSData(data.GPRMCs);

            var course = new CourseHelper();
            data.GPRMCs = course.Parse(data.GPRMCs);

            GPSCache.Set(filePath, data);
            return data;
        }

        /// <summary>
        /// Copies the 374 bytes starting at locate into a new array and parses them. The buffer
        /// must hold at least locate + 374 bytes, or BlockCopy throws ArgumentException. The same
        /// data object is returned.
        /// </summary>
        public static VideoData GetGPSData(ref VideoData data, byte[] buffer, int locate)
        {
            byte[] gpsByte = new byte[374];
            Buffer.BlockCopy(buffer, locate, gpsByte, 0, 374);

            ParseGPSData(ref data, gpsByte, 0);

            return data;
        }

        /// <summary>
        /// Reads ten 24-byte fix records, at 44, 76, 108 … 332 past locate (a 32-byte stride), and
        /// then one G-sensor sample. Records for which ToGPRMC returns null are dropped.
        /// </summary>
        public static VideoData ParseGPSData(ref VideoData data, byte[] buffer, int locate)
        {
            List<GPRMC> GPRMCs = new List<GPRMC>();
            for (int i = 0; i < 10; i++)
            {
                var gPRMC = GPRMCHelper.ToGPRMC(buffer.Skip(locate + 44 + i * 32).Take(24).ToList());
                if (gPRMC != null)
                    GPRMCs.Add(gPRMC);
            }
            // Fixes are sorted by UTC within this block only; across blocks they keep the order in
            // which the blocks were read.
            data.GPRMCs.AddRange(GPRMCs.OrderBy(it => it.UTC));

            // The axes are signed bytes at offsets 364, 368 and 372, each divided by 64: 0x20
            // gives 0.5 and 0xC0 gives -1. Offset 372 still lies inside the 374-byte block.
            var gSensor = new GSensor
            {
                X = (sbyte)buffer[locate + 44 + 320] / 64m,
                Y = (sbyte)buffer[locate + 44 + 320 + 4] / 64m,
                Z = (sbyte)buffer[locate + 44 + 320 + 8] / 64m
            };
            data.GSensors.Add(gSensor);

            return data;
        }

        /// <summary>
        /// Shapes the geocoding JSON reply; the property names match its keys, so Json.NET binds
        /// them by name.
        /// </summary>
        public class RootObject
        {
            public List<Result> results { get; set; }
            public string status { get; set; }
        }
        public class Result
        {
            public List<AddressComponents> address_components { get; set; }
            public string formatted_address { get; set; }
            public Geometry geometry { get; set; }
            public string place_id { get; set; }
            public List<object> types { get; set; }
        }
        public class AddressComponents
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public List<object> types { get; set; }
        }
        /// <summary>
        /// Has no members, so the geometry object in the reply is accepted and none of its fields
        /// are kept.
        /// </summary>
        public class Geometry
        {
        }

        /// <summary>
        /// Sends the fix's coordinates to GeocodeUrl and blocks until the reply arrives. It returns
        /// true when the status is OK and any short_name in the last result contains "CN". A null
        /// fix, a missing coordinate, a network error, unparsable JSON or an empty result list all
        /// throw inside the try, and each gives false.
        /// </summary>
        public static bool IsInChina(GPRMC data)
        {
            bool isInChinaTF = false;
            try
            {
                // 透由影片檔GPS座標抓取google api response
                string google_url = string.Format(GeocodeUrl, data.Latitude.Value.ToString(), data.Longitude.Value.ToString());
                WebRequest google_wReq = WebRequest.Create(google_url);
                google_wReq.Credentials = CredentialCache.DefaultCredentials;
                using (HttpWebResponse google_resp = (HttpWebResponse)google_wReq.GetResponse())
                {
                    // Only a reply whose HTTP status description is OK is read; any other reply
                    // leaves the result false.
                    if (google_resp.StatusDescription == "OK")
                    {
                        Stream google_dataStream = google_resp.GetResponseStream();
                        StreamReader google_reader = new StreamReader(google_dataStream);
                        var responseFromServer = google_reader.ReadToEnd();

                        var geocode = JsonConvert.DeserializeObject<RootObject>(responseFromServer);

                        if (geocode.status == "OK")
                        {
                            isInChinaTF = geocode.results.Last().address_components.Any(it => it.short_name.Contains("CN"));
                        }

                        google_reader.Close();
                        google_dataStream.Close();
                    }
                    google_resp.Close();
                }
            }
            catch (Exception ex)
            {

            }

            return isInChinaTF;
        }

        /// <summary>
        /// Fills each invalid fix in place with the position and hemisphere fields of the closest
        /// valid fix before it, and fixes before the first valid one take that first valid fix.
        /// Example: valid A, invalid, valid B, invalid becomes A, A, B, B. With no valid fix,
        /// lastGPRMC is null, each copy throws and is caught, and the list comes back unchanged.
        /// </summary>
        public static List<GPRMC> CheckGPSData(List<GPRMC> data)
        {
            var lastGPRMC = data.Where(it => it.IsValid).FirstOrDefault();
            foreach (var item in data)
            {
                try
                {
                    if (item.IsValid)
                    {
                        lastGPRMC = item;
                        continue;
                    }

                    item.Latitude = lastGPRMC.Latitude;
                    item.Longitude = lastGPRMC.Longitude;
                    item.North = lastGPRMC.North;
                    item.East = lastGPRMC.East;
                }
                catch
                { }

            }

            return data;
        }

        #region bytearray

        /// <summary>
        /// Byte-by-byte search that returns the index of the first match at or after offset, or -1.
        /// When input is shorter than byte_match the loop does not run, so the result is -1.
        /// </summary>
        private static int byteArrayIndexOf(byte[] input, byte[] byte_match, int offset)
        {
            for (int i = offset, k = input.Length - byte_match.Length + 1; i < k; i++)
            {
                bool match = true;
                for (int j = 0; j < byte_match.Length; j++)
                {
                    if (input[i + j] != byte_match[j])
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search with long indexes; the result is an offset within input, not within the
        /// file.
        /// </summary>
        private static long byteArrayIndexOf_Long(byte[] input, byte[] byte_match, long offset)
        {
            for (long i = offset, k = input.Length - byte_match.Length + 1; i < k; i++)
            {
                bool match = true;
                for (long j = 0; j < byte_match.Length; j++)
                {
                    if (input[i + j] != byte_match[j])
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Limits an 8-byte entry count to what the bytes after the stream position can hold, and
        /// to int.MaxValue / 8 so that count * 8 cannot overflow; a negative count gives 0.
        /// Example: length 1000, position 900 and count 50 give 100 / 8 = 12.
        /// </summary>
        private static int ClampEntryCount(int count, Stream stream)
        {
            long available = Math.Max(0L, (stream.Length - stream.Position) / 8);
            available = Math.Min(available, int.MaxValue / 8);
            if (count < 0)
                return 0;
            return (int)Math.Min(count, available);
        }

        /// <summary>
        /// Overwrites a fixed text file with GPSdata encoded with Encoding.Default.
        /// </summary>
        private static void Write_TXT(string GPSdata)
        {
            FileStream fs = new FileStream(@"D:\\GPS1.txt", FileMode.Create);
            byte[] data = System.Text.Encoding.Default.GetBytes(GPSdata);
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        #endregion

        /// <summary>
        /// Same 374-byte copy as GetGPSData, but it parses with ParseGPSData_formatB.
        /// </summary>
        public static VideoData GetGPSData_formatB(ref VideoData data, byte[] buffer, int locate)
        {
            byte[] gpsByte = new byte[374];
            Buffer.BlockCopy(buffer, locate, gpsByte, 0, 374);

            ParseGPSData_formatB(ref data, gpsByte, 0);

            return data;
        }

        /// <summary>
        /// Same record layout as ParseGPSData, but each fix is appended as soon as it is read, with
        /// no UTC sort.
        /// </summary>
        public static VideoData ParseGPSData_formatB(ref VideoData data, byte[] buffer, int locate)
        {
            for (int i = 0; i < 10; i++)
            {
                var gPRMC = GPRMCHelper.ToGPRMC(buffer.Skip(locate + 44 + i * 32).Take(24).ToList());
                if (gPRMC != null)
                    data.GPRMCs.Add(gPRMC);
            }

            var gSensor = new GSensor
            {
                X = (sbyte)buffer[locate + 44 + 320] / 64m,
                Y = (sbyte)buffer[locate + 44 + 320 + 4] / 64m,
                Z = (sbyte)buffer[locate + 44 + 320 + 8] / 64m
            };
            data.GSensors.Add(gSensor);

            return data;
        }

        /// <summary>
        /// Checks the boundary window first and then the whole chunk. Chunks must be passed in the
        /// order they are read, because the start of the previous chunk is kept in static fields
        /// between calls.
        /// </summary>
        private static int find_String_format(byte[] input, byte[] byte_match, int locate)
        {
            // 延續資料，將總長度反查六個位置結合方式搜尋
            try
            {
                // For a chunk of fewer than six bytes this indexing throws; the catch skips the
                // rest of the window step, and the check below sees whatever
                // find_String_format_value held from the last call.
                find_String_Register[0] = input[input.Length - 6];
                find_String_Register[1] = input[input.Length - 5];
                find_String_Register[2] = input[input.Length - 4];
                find_String_Register[3] = input[input.Length - 3];
                find_String_Register[4] = input[input.Length - 2];
                find_String_Register[5] = input[input.Length - 1];

                // A chunk is searched once for each format. The start of the chunk read before it
                // is copied in at its first search only; after that find_String_Register_1 holds
                // this chunk's own start.
                if (input != find_String_Input)
                {
                    find_String_Input = input;
                    find_String_Register[6] = find_String_Register_1[0];
                    find_String_Register[7] = find_String_Register_1[1];
                    find_String_Register[8] = find_String_Register_1[2];
                    find_String_Register[9] = find_String_Register_1[3];
                    find_String_Register[10] = find_String_Register_1[4];
                    find_String_Register[11] = find_String_Register_1[5];
                }

                // A signature is found here only when it lies wholly within these twelve bytes.
                find_String_format_value = byteArrayIndexOf(find_String_Register, byte_match, 0);

                // Saved after the search, so the next chunk, which lies before this one in the
                // file, has this chunk's start at the end of its window.
                find_String_Register_1[0] = input[0];
                find_String_Register_1[1] = input[1];
                find_String_Register_1[2] = input[2];
                find_String_Register_1[3] = input[3];
                find_String_Register_1[4] = input[4];
                find_String_Register_1[5] = input[5];
            }
            catch (Exception ex)
            {

            }
            // A window match returns 2 rather than a position; Execute only compares the result
            // with -1.
            if (find_String_format_value != -1)
                return 2;

            
            // Otherwise the whole chunk is searched from its start, and the index or -1 is
            // returned.
            find_String_format_value = byteArrayIndexOf(input, byte_match, 0);
            return find_String_format_value;
        }

        #endregion
    }
}
