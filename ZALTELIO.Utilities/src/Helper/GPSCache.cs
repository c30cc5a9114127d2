/*
 * Keeps parsed VideoData by file path in one static dictionary that every caller shares; Get gives
 * null for a path never Set, and Set replaces any earlier entry for that path.
 */
using System.Collections.Generic;
using ZALTELIO.Utilities.Model;

namespace ZALTELIO.Utilities.Helper
{
    /// <summary>
    /// The VideoData already parsed, by file path.
    /// </summary>
    public static class GPSCache
    {
        private static readonly Dictionary<string, VideoData> _Cache = new Dictionary<string, VideoData>();

        public static VideoData Get(string path)
        {
            VideoData data;
            return _Cache.TryGetValue(path, out data) ? data : null;
        }

        public static void Set(string path, VideoData data)
        {
            _Cache[path] = data;
        }
    }
}
