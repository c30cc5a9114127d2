/*
 * Wraps VLC player controls so that their exceptions do not escape. The WPF subclass ignores any
 * exception thrown while its hosted window is destroyed. The Forms extensions read the playing
 * state, time and length and set the time and volume; where they catch, they fall back to false or
 * zero or do nothing. The time getter keeps two static fields shared by every control.
 */
using Vlc.DotNet.Wpf;
using System.Runtime.InteropServices;
using System;
using Vlc.DotNet.Forms;

namespace ZALTELIO.Player.Extensions
{
    public class VlcControl : Vlc.DotNet.Wpf.VlcControl
    {
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            try
            {
                base.DestroyWindowCore(hwnd);
            }
            catch
            { }
        }
    }

    public static class VlcControlExtension
    {
        private static long lastControlTime = 0, lastTimeValue = 0;

        public static bool IsPlaying(this Vlc.DotNet.Forms.VlcControl control)
        {
            try
            {
                return control.IsPlaying;
            }
            catch
            {
                return false;
            }
        }

        public static TimeSpan Time(this Vlc.DotNet.Forms.VlcControl control)
        {
            try
            {
                if (control.Time != lastControlTime)
                {
                    lastControlTime = control.Time;
                    lastTimeValue = lastControlTime;
                }
                else
                {
                    // Repeated identical readings are extrapolated by 10 ms per call, so two reads
                    // while the player reports 5000 return 5010 and then 5020 ms.
                    lastTimeValue += 10;
                }
                return new TimeSpan(lastTimeValue * TimeSpan.TicksPerMillisecond);
            }
            catch
            {
                return new TimeSpan(0);
            }
        }

        public static void Time(this Vlc.DotNet.Forms.VlcControl control, TimeSpan ts)
        {
            try
            {
                // Integer division truncates to whole milliseconds, so 15,000 ticks become 1 ms.
                control.Time = ts.Ticks / TimeSpan.TicksPerMillisecond;
            }
            catch (Exception ex)
            {
            }

        }

        public static TimeSpan Length(this Vlc.DotNet.Forms.VlcControl control)
        {
            return new TimeSpan(control.Length * TimeSpan.TicksPerMillisecond);
        }

        public static void Volume(this Vlc.DotNet.Forms.VlcControl control, int v)
        {
            try
            {
                if (control != null && control.Audio != null)
                {
                    control.Audio.Volume = v;
                }
            }
            catch
            { }
        }
    }
}
