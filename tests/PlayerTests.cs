/*
 * Tests the player's view-model, helpers and entry point. It covers the digit images and gauge
 * frame picked from NowSpeed, the unit image and label, the 0-max label in the Setting.xml unit,
 * the timing labels and the change notifications. It also tests list wrap-around, the rear-video
 * lookup, the VLC control extension, and what Program.Main prints for a track and for an empty
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALTELIO.Player.Extensions;
using ZALTELIO.Player.Helpers;
using ZALTELIO.Player.ViewModel;
using ZALTELIO.Utilities.Helper;

namespace ZALTELIO.Tests
{
    public class PlayerTests
    {
        [Theory]
        [InlineData(123, "1", "2", "3", 61)]
        [InlineData(7, "", "", "7", 3)]
        [InlineData(250, "2", "5", "0", 111)]
        public void NowSpeedPicksTheDigitImagesAndGaugeFrame(int speed, string hundreds, string tens, string ones, int frame)
        {
            // A blank digit means no image, so a speed of 7 shows nothing in the hundreds and tens
            // places.
            Func<string, string> image = digit => digit == "" ? "" : "images/speed-num-" + digit + ".png";

            var model = new PlayerModel { NowSpeed = speed };

            Assert.Equal(new[] { image(hundreds), image(tens), image(ones) }, new[] { model.NowSpeedImagePath2, model.NowSpeedImagePath1, model.NowSpeedImagePath0 });
            Assert.Equal("images/Speedometer/Speedometer-on-" + frame + ".png", model.SpeedometerPath);
        }

        [Theory]
        [InlineData(true, "images/KM-H.png", "KMH")]
        [InlineData(false, "images/MH.png", "mph")]
        public void SpeedUnitPicksTheUnitImageAndLabel(bool km, string image, string label)
        {
            var model = new PlayerModel { SpeedUnitIsKM = km };

            // TimeLabel holds the unit text, KMH or mph.
            Assert.Equal(new[] { image, label }, new[] { model.SpeedometerUnitPath, model.TimeLabel });
        }

        [Theory]
        [InlineData(true, "0-100")]
        [InlineData(false, "0-63")]
        public void MaxSpeedLabelRoundsUpInTheSettingsUnit(bool km, string label)
        {
            // MaxSpeedLabel takes its unit from Setting.xml, so the test rewrites that file and
            // restores the shipped text in finally, even when the assertion fails.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.xml");
            var shipped = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, Serializer.SerializeObject(new Setting { SpeedUnitIsKM = km }));

                // In mph, 100 km/h is 62.14, rounded up to 63; in km/h it stays 100.
                Assert.Equal(label, new PlayerModel { MaxSpeed = 100 }.MaxSpeedLabel);
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }

        [Fact]
        public void TimeLabelsShowNAForNoTimeAndForOneHour()
        {
            // One hour shows N/A, as does null, and 7.34 seconds shows one decimal, 7.3.
            var model = new PlayerModel { ZeroToMaxSpeedTime = new TimeSpan(1, 0, 0), ZeroTo100Time = TimeSpan.FromSeconds(7.34) };
            Assert.Equal(new[] { "N/A", "7.3" }, new[] { model.ZeroToMaxSpeedTimeLabel, model.ZeroTo100TimeLabel });

            model.ZeroToMaxSpeedTime = TimeSpan.FromSeconds(7.34);
            model.ZeroTo100Time = null;
            Assert.Equal(new[] { "7.3", "N/A" }, new[] { model.ZeroToMaxSpeedTimeLabel, model.ZeroTo100TimeLabel });
        }

        [Fact]
        public void NowSpeedAnnouncesTheDigitImagesAndTheGauge()
        {
            var model = new PlayerModel();
            var names = new List<string>();
            model.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            // Setting NowSpeed raises a change for itself, then for the three digit images, then
            // for the gauge, in that order.
            model.NowSpeed = 88;

            Assert.Equal(new[] { "NowSpeed", "NowSpeedImagePath0", "NowSpeedImagePath1", "NowSpeedImagePath2", "SpeedometerPath" }, names);
        }

        [Fact]
        public void NextOfGivesTheNextItemAndTheFirstAfterTheLast()
        {
            var list = new List<string> { "a", "b", "c" };

            // After the last item, NextOf wraps to the first.
            Assert.Equal(new[] { "b", "a" }, new[] { list.NextOf("a"), list.NextOf("c") });
        }

        [Fact]
        public void IsBackVideoExistFindsTheRearFileOfAFrontFile()
        {
            // The rear name shares the front's leading fields but has its own counter and ends in
            // R. Until that file exists, the lookup gives an empty string.
            var front = Path.Combine(TrackFile.Folder, "20160101000000_B_000100_000F.mp4");
            Assert.Equal("", new FileHelper().IsBackVideoExist(front));

            var back = Path.Combine(TrackFile.Folder, "20160101000000_B_000102_001R.mp4");
            File.WriteAllText(back, "");
            Assert.Equal(back, new FileHelper().IsBackVideoExist(front));
        }

        [Fact]
        public void VlcControlExtensionConvertsMillisecondsAndStepsAStillTime()
        {
            var control = new Vlc.DotNet.Forms.VlcControl { Time = 5000, Length = 2000 };

            // While Time is unchanged, each read adds 10 ms to the previous result (5000, 5010,
            // 5020). A new Time of 7000 comes back as is.
            Assert.Equal(new[] { 5000.0, 5010.0, 5020.0 }, Enumerable.Range(0, 3).Select(it => VlcControlExtension.Time(control).TotalMilliseconds));
            control.Time = 7000;
            Assert.Equal(7000.0, VlcControlExtension.Time(control).TotalMilliseconds);

            // The setters write Time in milliseconds and Audio.Volume, and Length() turns 2000 ms
            // into 2 seconds.
            VlcControlExtension.Time(control, TimeSpan.FromSeconds(1.5));
            control.Volume(40);
            Assert.Equal(new[] { 1500L, 40L }, new[] { control.Time, control.Audio.Volume });
            Assert.Equal(TimeSpan.FromSeconds(2), control.Length());
        }

        [Fact]
        public void MainPrintsEachFixTheMaxLabelAndTheRearVideoAsNext()
        {
            // Speed 1234 tenths is 123.4 km/h, which prints as 123, and the max label rounds it up
            // to 124. The point lies outside the China box, so it is not shifted.
            var front = TrackFile.FormatA(TrackFile.Box(64, TrackFile.Fix(1, 'A', 48856600, 2352200, 1234)));
            // The rear file makes a two-item playlist, so Next names it.
            var back = front.Replace("_000F.", "_000R.");
            File.WriteAllText(back, "");
            var output = new StringWriter();
            Console.SetOut(output);

            Program.Main(new[] { front });

            // 48.8566 degrees prints as 48°51'23.76": 0.8566 × 60 = 51.396 minutes, and 0.396 × 60
            // = 23.76 seconds. The only fix has no previous fix, so its course type is None.
            Assert.Contains("2015-06-25 10:00:01 48°51'23.76\" 2°21'7.92\" 123 KMH images/Speedometer/Speedometer-on-61.png [images/speed-num-1.png|images/speed-num-2.png|images/speed-num-3.png] None", output.ToString());
            Assert.Contains("G-sensor X 1 Y -0.5 Z 0.25", output.ToString());
            Assert.EndsWith("0-124" + Environment.NewLine + "Next: " + Path.GetFileName(back) + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void MainEndsNormallyOnAFileWithNoTrack()
        {
            var front = TrackFile.FormatA();
            var output = new StringWriter();
            Console.SetOut(output);

            Program.Main(new[] { front });

            // With no boxes there are no fix or G-sensor lines, the max is 0, and the lone
            // playlist item wraps to itself as Next.
            Assert.Equal("0-0" + Environment.NewLine + "Next: " + Path.GetFileName(front) + Environment.NewLine, output.ToString());
        }
    }
}
