/*
 * Static helpers: TimerStart returns a running Stopwatch that the caller later passes to TimerEnd,
 * which stops it and returns the elapsed whole milliseconds as text; CreateNo builds a
 * time-stamped code.
 */
using System;
using System.Diagnostics;

namespace EvneZa.Core.Commom
{
    public class CommonHelper
    {
        public static Stopwatch TimerStart()
        {
            Stopwatch start = new Stopwatch();
            start.Reset();
            start.Start();
            return start;
        }

        public static string TimerEnd(Stopwatch watch)
        {
            watch.Stop();
            return watch.ElapsedMilliseconds.ToString();
        }

        /// <summary>
        /// 创建编码
        /// </summary>
        /// <returns></returns>
        public static string CreateNo()
        {
            Random ran = new Random();
            int RandKey = ran.Next(1000, 10000);
            // The result is 14 digits of local time followed by a random 4-digit suffix from 1000
            // to 9999, so it is 18 characters long.
            return DateTime.Now.ToString("yyyyMMddHHmmss") + RandKey;
        }
    }
}
