using Galrador;
using Xunit;

namespace PelteDex.Tests
{
    public class GalradorTests
    {
        [Fact]
        public void ImplodeUsesLastSeparatorBeforeLastItem()
        {
            Assert.Equal("eggs, milk and flour", Utils.Implode(new[] { " eggs", "milk ", "flour" }, ", ", true, " and "));
        }
    }
}
