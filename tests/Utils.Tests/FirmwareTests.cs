using NALWIN;
using Xunit;

namespace Utils.Tests
{
    public class FirmwareTests
    {
        [Fact]
        public void NalwinWrapperOpensAndReleasesTheDriver()
        {
            int before = Initialization.OpenCount;
            Assert.True(NalwinWrapper.Initialize());
            Assert.Equal(before + 1, Initialization.OpenCount);
            NalwinWrapper.Exit();
            Assert.Equal(before, Initialization.OpenCount);

            Initialization.DriverLoaded = false;
            try
            {
                var ex = Assert.Throws<System.Exception>(() => NalwinWrapper.Initialize());
                Assert.Contains("not loaded", ex.Message);
            }
            finally
            {
                Initialization.DriverLoaded = true;
            }
        }
    }
}
