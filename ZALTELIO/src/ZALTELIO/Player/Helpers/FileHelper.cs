/*
 * Finds a back video for a front video name by trying up to 12 candidate names. IsBackVideoExist
 * splits the name and calls combineBackName for each of 4 folder offsets and 3 z offsets.
 * combineBackName returns a candidate only if that file exists.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace ZALTELIO.Player.Helpers
{
    class FileHelper
    {
        private const int FolderCount = 4;
        private const int ZPosCount = 3;

        /// <summary>
        /// Splitting on '_', '|', 'F' and '.' turns 20150625150016_B_000000_000F.mp4 into
        /// 20150625150016, B, 000000, 000, an empty part and mp4.
        /// </summary>
        internal string IsBackVideoExist(string front)
        {
            string backVideo = string.Empty;

            // 20150625150016_B_000000_000F.mp4
            var names = Regex.Split(front, @"[_|F\.]");

            var prefix = names[3];

            for (int i = 0; i < FolderCount; i++)
            {
                var removeXPos = names[4];

                // 循環 4 (FOLDER Number) X 3（Pos z Number, ex: 000N different height) 次檢查有無 Back file
                for (int j = 0; j < ZPosCount; j++)
                {
                    var backFile = combineBackName(names, i, j);

                    if (backFile != string.Empty)
                    {
                        // Later matches overwrite earlier ones, so the last match in loop order
                        // wins. With no match, the result stays empty.
                        backVideo = backFile;
                    }
                }
            }

            return backVideo;
        }

        private string combineBackName(string[] list, int folder, int zPos)
        {
            try
            {
                int intOfFolder = Convert.ToInt32(list[2]) + folder;
                            
                int intOfZPos = Convert.ToInt32(list[3]) + zPos;

                // 20150625150016_B_000008_000R.mp4
                string backFileName = string.Format("{0}_{1}_{2}_{3}{4}R.{5}", list[0], list[1], intOfFolder.ToString("D6"), intOfZPos.ToString("D3"), list[4], list[5]);

                if (File.Exists(backFileName))
                {
                    return backFileName;
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
