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
        }
    }
}
