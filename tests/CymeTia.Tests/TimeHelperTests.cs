/*
 * Checks that 65 s shows as 01:05, and that minutes do not wrap at an hour, so 5400 s shows as
 * 90:00.
 */
using CymeTia.Helper;
using Xunit;

namespace CymeTia.Tests
{
    public class TimeHelperTests
    {
        [Fact]
        public void SecondsShowAsMinutesAndSeconds()
        {
            Assert.Equal("01:05", TimeHelper.Second2MinuteSecond(65));
            Assert.Equal("90:00", TimeHelper.Second2MinuteSecond(5400));
        }
    }
}
