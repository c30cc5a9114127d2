/*
 * Tests the path from the camera's video files to VideoData. It covers ParserHelper.Execute on
 * format A files and on indexed files of two models, the result cache, and the China datum shift
 * decided through the geocoding server that TrackFile starts. It also tests the helpers that path
 * uses: fix decoding, filling void fixes, course types, coordinate text and the Serializer round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALTELIO.Utilities.Enum;
using ZALTELIO.Utilities.Extension;
using ZALTELIO.Utilities.Helper;
using ZALTELIO.Utilities.Model;

// ParserHelper, GPSCache, the speed-unit setting and VlcControlExtension hold shared state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALTELIO.Tests
{
    public class ParserHelperTests
    {
        [Fact]
        public void ExecuteReadsFormatAFixesInTimeOrderAndTheGSensorOnce()
        {
            // The first box holds slots out of time order, a void fix and a zero-filled slot. The
            // second box has its own G-sensor X of -32.
            var path = TrackFile.FormatA(
                TrackFile.Box(64, TrackFile.Fix(3, 'A', -12512500, -1000000, 450), TrackFile.Fix(1, 'V', 0, 0, 0), new byte[32], TrackFile.Fix(2, 'A', 48856600, 2352200, 1234)),
                TrackFile.Box(-32, TrackFile.Fix(4, 'A', 48856600, 2352200, 0)));

            var data = ParserHelper.Execute(path);

            // The zero-filled slot yields no fix, and the fixes of both boxes come back sorted by
            // time.
            Assert.Equal(new[] { 1, 2, 3, 4 }, data.GPRMCs.Select(it => it.UTC.Second));
            Assert.Equal(new[] { false, true, true, true }, data.GPRMCs.Select(it => it.IsValid));
            var fix = data.GPRMCs[2];
            Assert.Equal(new DateTime(2015, 6, 25, 10, 0, 3), fix.UTC);
            // Fix stores -12512500 as 12512500 with 'S', which is read back as 12.5125 and
            // negated. Likewise -1000000 with 'W' gives -1.
            Assert.Equal(new decimal?[] { -12.5125m, -1m }, new[] { fix.Latitude, fix.Longitude });
            // 450 tenths of km/h reads as 45.
            Assert.Equal(45m, fix.Speed);
            // X is the box's signed byte over 64, one reading per box: 64 gives 1 and -32 gives
            // -0.5.
            Assert.Equal(new[] { 1m, -0.5m }, data.GSensors.Select(it => it.X));
            // Every box carries Y -32 and Z 16, which give -0.5 and 0.25.
            Assert.Equal(new[] { -0.5m, 0.25m }, new[] { data.GSensors[0].Y, data.GSensors[0].Z });
            // A second Execute on the same path returns the cached object itself.
            Assert.Same(data, ParserHelper.Execute(path));
            // Opening the file with FileShare.None succeeds only if Execute left no handle open on
            // it.
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Theory]
        [InlineData("ZALTELIO-IX", new[] { 2 })]
        [InlineData("ZALTELIO-CX", new[] { 1, 2 })]
        public void ExecuteFollowsTheGpsIndexAndOnlyFormatCReadsOffsetZero(string model, int[] seconds)
        {
            // The index points at boxes at offsets 0 and 4096. The expected seconds show that IX
            // skips the box at offset 0 while CX reads it.
            var path = TrackFile.Indexed(model, TrackFile.Box(64, TrackFile.Fix(1, 'A', 48856600, 2352200, 100)), TrackFile.Box(64, TrackFile.Fix(2, 'A', 48856600, 2352200, 100)));

            Assert.Equal(seconds, ParserHelper.Execute(path).GPRMCs.Select(it => it.UTC.Second));
        }

        [Theory]
        [InlineData("ZALTELIO-IX")]
        [InlineData("ZALTELIO-CX")]
        public void AFormatBOrCFileWithNoGpsBoxGivesNoFixes(string model)
        {
            var box = TrackFile.Box(64, TrackFile.Fix(1, 'A', 48856600, 2352200, 100));
            var path = TrackFile.Indexed(model, box, box);
            var file = File.ReadAllBytes(path);
            // Byte 8196 starts the "gps " tag, so zeroing it removes the index box.
            file[8196] = 0;
            File.WriteAllBytes(path, file);

            Assert.Empty(ParserHelper.Execute(path).GPRMCs);
        }

        [Fact]
        public void AFileWithNoModelStringReadAfterAFormatBFileGivesNoFixes()
        {
            var box = TrackFile.Box(64, TrackFile.Fix(1, 'A', 48856600, 2352200, 100));
            Assert.NotEmpty(ParserHelper.Execute(TrackFile.Indexed("ZALTELIO-IX", box, box)).GPRMCs);

            // Checks that the format is judged for each file, not carried over from the previous
            // Execute.
            Assert.Empty(ParserHelper.Execute(TrackFile.Indexed("", box, box)).GPRMCs);
        }

        [Fact]
        public void ExecuteShiftsATrackRecordedInChinaToGCJ02()
        {
            // This point lies in the geocoding server's China box (18-54 N, 73-135 E), so Execute
            // shifts it.
            var fix = ParserHelper.Execute(TrackFile.FormatA(TrackFile.Box(64, TrackFile.Fix(1, 'A', 39908700, 116397500, 100)))).GPRMCs[0];

            // The shift is about 0.0014 degrees north and 0.0062 east: 39.9087 becomes 39.910103
            // and 116.3975 becomes 116.403744.
            Assert.Equal(39.910103m, Math.Round(fix.Latitude.Value, 6));
            Assert.Equal(116.403744m, Math.Round(fix.Longitude.Value, 6));
        }

        [Theory]
        [InlineData(39908700, 116397500, true)]
        [InlineData(48856600, 2352200, false)]
        public void IsInChinaAsksTheGeocodingService(int lat, int lng, bool inChina)
        {
            // Take(24) passes just the bytes ToGPRMC reads from a slot.
            var fix = GPRMCHelper.ToGPRMC(TrackFile.Fix(1, 'A', lat, lng, 100).Take(24).ToList());

            Assert.Equal(inChina, ParserHelper.IsInChina(fix));
        }

        [Fact]
        public void ToGPRMCReadsTheSpeedAsUnsigned()
        {
            // 40000 is above the short range; read as unsigned, it gives 4000 km/h rather than a
            // negative speed.
            Assert.Equal(4000m, GPRMCHelper.ToGPRMC(TrackFile.Fix(1, 'A', 0, 0, 40000).Take(24).ToList()).Speed);
        }

        [Fact]
        public void CheckGPSDataCopiesTheLastValidPositionIntoVoidFixes()
        {
            // The leading void fix takes the first valid position and later ones take the last
            // valid one before them. North is copied along with Latitude.
            var fixes = new List<GPRMC> { new GPRMC(), new GPRMC { IsValid = true, Latitude = 1, North = true }, new GPRMC(), new GPRMC { IsValid = true, Latitude = -3 }, new GPRMC() };

            ParserHelper.CheckGPSData(fixes);

            Assert.Equal(new decimal?[] { 1, 1, 1, -3, -3 }, fixes.Select(it => it.Latitude));
            Assert.Equal(new[] { true, true, true, false, false }, fixes.Select(it => it.North));
        }

        [Fact]
        public void CourseHelperSetsTheCourseTypeFromTheChangeOfCourse()
        {
            // Traced through CourseHelper: 0 to 350 is -10, Forward; 350 to 80 folds to +90,
            // Right; 80 to 20 is -60, Left; 20 to 200 is 180, Back. Fix 5 has speed 0 and fix 6 is
            // void, so both get None.
            var fixes = new[] { 0, 350, 80, 20, 200, 220, 240 }.Select(it => new GPRMC { IsValid = true, Speed = 10, Course = it }).ToList();
            fixes[5].Speed = 0;
            fixes[6].IsValid = false;

            Assert.Equal(
                new[] { CourseType.None, CourseType.Forward, CourseType.Right, CourseType.Left, CourseType.Back, CourseType.None, CourseType.None },
                new CourseHelper().Parse(fixes).Select(it => it.CourseType).ToArray());
        }

        [Fact]
        public void CoordinateTextIsDegreesMinutesAndSeconds()
        {
            // 0.5125 degrees is 30.75 minutes, which is 30' and 45 seconds.
            Assert.Equal("12°30'45.00\"", 12.5125m.ToCoordinateToString());
            Assert.Equal(new[] { "-12°30'45.00\"", "-0°30'0.00\"" }, new[] { (-12.5125m).ToCoordinateToString(), (-0.5m).ToCoordinateToString() });
            Assert.Equal("00°00'00.00\"", 1e12m.ToCoordinateToString());
        }

        [Fact]
        public void SerializerRoundTripsAnObject()
        {
            var gSensor = (GSensor)Serializer.DeserializeObject<GSensor>(Serializer.SerializeObject(new GSensor { X = 1.5m, Y = -2m, Z = 0.25m }));

            Assert.Equal(new[] { 1.5m, -2m, 0.25m }, new[] { gSensor.X, gSensor.Y, gSensor.Z });
        }
    }
}
