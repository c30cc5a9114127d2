/*
 * Takes a front video path, builds a playlist of it and its rear video when one exists, and parses
 * the front file's GPS track. For each fix it sets the view-model's speed (scaled by the settings
 * factor), latitude and longitude, then prints the labels and image paths the model derives from
 * them. It then prints each G-sensor reading and the 0-max label from the highest speed. Last, it
 * moves the playing mark to the next playlist item.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using ZALTELIO.Player.Extensions;
using ZALTELIO.Player.Helpers;
using ZALTELIO.Player.ViewModel;
using ZALTELIO.Utilities.Helper;

namespace ZALTELIO
{
    /// <summary>
    /// Runs a front video's GPS track through the player's view-model and prints what the player
    /// shows for each fix.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: ZALTELIO.exe FRONT_VIDEO");
                return;
            }

            var geocodeUrl = ConfigurationManager.AppSettings["GeocodeUrl"];
            if (!string.IsNullOrEmpty(geocodeUrl))
            {
                ParserHelper.GeocodeUrl = geocodeUrl;
            }

            var front = args[0];
            var back = new FileHelper().IsBackVideoExist(front);
            IPlayerModel model = new PlayerModel();
            // The tests expect IsBackVideoExist to give an empty string when no rear file exists,
            // and this filter then leaves the front file alone in the list.
            foreach (var file in new[] { front, back }.Where(it => it != string.Empty))
            {
                model.VideoItemList.Add(new VideoItem { guid = Guid.NewGuid().ToString(), Name = Path.GetFileName(file), FileFullname = file });
            }
            var playing = model.VideoItemList[0];
            playing.IsPlaying = true;

            var data = ParserHelper.Execute(front);
            var unit = SettingHelper.GetSettingSpeedUnit();
            // Only the exact factor 1 counts as km/h, so the mph factor 0.621371 gives false.
            model.SpeedUnitIsKM = unit == 1m;
            foreach (var gprmc in data.GPRMCs)
            {
                model.NowSpeed = Math.Round(gprmc.Speed * unit);
                // A fix with null coordinates shows as 0.
                model.Latitude = gprmc.Latitude.GetValueOrDefault();
                model.Longitude = gprmc.Longitude.GetValueOrDefault();
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} {2} {3} {4} {5} [{6}|{7}|{8}] {9}",
                    gprmc.UTC, model.LatitudeLabel, model.LongitudeLabel, model.NowSpeed, model.TimeLabel, model.SpeedometerPath,
                    model.NowSpeedImagePath2, model.NowSpeedImagePath1, model.NowSpeedImagePath0, gprmc.CourseType);
            }
            foreach (var gSensor in data.GSensors)
            {
                Console.WriteLine("G-sensor X {0} Y {1} Z {2}", gSensor.X, gSensor.Y, gSensor.Z);
            }

            // DefaultIfEmpty makes an empty track give 0 where Max would throw, so a file with no
            // fixes prints 0-0. The speed stays in km/h here, not multiplied by unit.
            model.MaxSpeed = data.GPRMCs.Select(it => it.Speed).DefaultIfEmpty().Max();
            Console.WriteLine(model.MaxSpeedLabel);

            // NextOf wraps past the end, so with only the front file in the list, next is that
            // same item.
            var next = model.VideoItemList.NextOf(playing);
            playing.IsPlaying = false;
            next.IsPlaying = true;
            Console.WriteLine("Next: " + next.Name);
        }
    }
}
