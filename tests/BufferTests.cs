using GallaVia;
using Xunit;

namespace GallaVia.Tests
{
    public class BufferTests
    {
        [Fact]
        public void Smoke()
        {
            var ba = new ByteList().Append(5).Append("hé").ToByteArray();
            Assert.Equal(5, ba.GetInt());
            Assert.Equal("hé", ba.GetString());
        }
    }
}
