using System;
using System.Collections.Generic;
using ZALTELIO.Utilities.Enum;
using ZALTELIO.Utilities.Model;

namespace ZALTELIO.Utilities.Helper
{
    public class CourseHelper
    {
        /// <summary>
        /// Sets each fix's CourseType from the change of course since the fix before it: under 20
        /// degrees either way Forward, 135 or more Back, else Right where the course grew and Left
        /// where it shrank. The first fix, a void one and one at speed 0 get None.
        /// </summary>
        public List<GPRMC> Parse(List<GPRMC> gprmcs)
        {
            for (int i = 0; i < gprmcs.Count; i++)
            {
                var gprmc = gprmcs[i];
                if (i == 0 || !gprmc.IsValid || gprmc.Speed == 0)
                {
                    gprmc.CourseType = CourseType.None;
                    continue;
                }

                // Folded into (-180, 180], so 350 to 10 is a change of 20.
                var change = (gprmc.Course - gprmcs[i - 1].Course) % 360;
                if (change > 180)
                    change -= 360;
                else if (change <= -180)
                    change += 360;

                if (Math.Abs(change) < 20)
                    gprmc.CourseType = CourseType.Forward;
                else if (Math.Abs(change) >= 135)
                    gprmc.CourseType = CourseType.Back;
                else
                    gprmc.CourseType = change > 0 ? CourseType.Right : CourseType.Left;
            }
            return gprmcs;
        }
    }
}
