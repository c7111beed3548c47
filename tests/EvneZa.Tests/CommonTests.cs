/*
 * Tests for CommonHelper and CommonSystem. They check an order number built from the current date,
 * a stopwatch read back as elapsed milliseconds in text form, and the development check, which
 * follows ASPNETCORE_ENVIRONMENT.
 */
using EvneZa.Core.Commom;
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace EvneZa.Tests
{
    public class CommonTests
    {
        [Fact]
        public void CreateNoIsEighteenDigitsFromNow()
        {
            string no = CommonHelper.CreateNo();
            Assert.Matches("^[0-9]{18}$", no);
            // The first eight of the 18 digits must be today's local date in yyyyMMdd form; the
            // test sets no rule for the other ten.
            Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), no);
        }

        [Fact]
        public void TimerEndGivesElapsedMilliseconds()
        {
            Stopwatch watch = CommonHelper.TimerStart();
            Thread.Sleep(100);
            // TimerEnd returns text, so it is parsed as a long. The 100 ms sleep sets the lower
            // bound, and 5000 leaves room for a slow machine.
            long elapsed = long.Parse(CommonHelper.TimerEnd(watch));
            Assert.InRange(elapsed, 100, 5000);
        }

        [Fact]
        public void IsDevelopmentFollowsTheEnvironment()
        {
            string before = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            try
            {
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Development");
                Assert.True(CommonSystem.IsDevelopment());
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Production");
                Assert.False(CommonSystem.IsDevelopment());
            }
            finally
            {
                // Restores the earlier value; a null removes the variable again, so later tests
                // see the environment as it was.
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", before);
            }
        }
    }
}
