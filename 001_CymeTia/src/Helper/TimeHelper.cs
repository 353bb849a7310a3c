/*
 * Formats counts of seconds as clock-style strings.
 */
using NAudio.SoundFont;
using System;

namespace CymeTia.Helper
{
    class TimeHelper
    {
        public static string Second2MinuteSecond(int sec)
        {
            // Minutes are not capped at 59: 125 gives "02:05" and 3725 gives "62:05".
            return string.Format("{0:00}:{1:00}", sec / 60, sec % 60);
        }

        private string Second2hms(long duration)
        {

            // Convert.ToInt32 throws OverflowException for durations beyond the int range.
            TimeSpan tp = new TimeSpan(0, 0, System.Convert.ToInt32(duration));

            string time = "";

            // Exactly one of the three branches applies to a non-negative duration: 3725 seconds
            // gives "01:02:05" and 65 gives "00:01:05".
            if (tp.Hours > 0)
            {

                time = string.Format("{0:00}", tp.Hours) + ":" + string.Format("{0:00}", tp.Minutes) + ":" + string.Format("{0:00}", tp.Seconds);

            }

            if (tp.Hours == 0 && tp.Minutes > 0)
            {

                time = "00:" + string.Format("{0:00}", tp.Minutes) + ":" + string.Format("{0:00}", tp.Seconds);

            }

            if (tp.Hours == 0 && tp.Minutes == 0)
            {

                time = "00:00:" + string.Format("{0:00}", tp.Seconds);

            }

            return time;

        }
    }
}
