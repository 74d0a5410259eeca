using Brarolio.Service_DataAccessLayer;
using Xunit;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    public class CommonTests
    {
        [Fact]
        public void EmptyTokenIsNotValid()
        {
            Assert.False(new CommonDataAccessLayer().IsTokenValid(""));
        }
    }
}
