using talnenia.Controller;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class SmokeTests
    {
        [Fact]
        public void EntitlementsInitialize()
        {
            Assert.False(EntitlementController.Initialize());
            Assert.Same(EntitlementController.Performance, EntitlementController.ActiveCategory);
        }
    }
}
