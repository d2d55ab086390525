using Xunit;

namespace BravaTro.Tests
{
    // Программа устройства BravaTro (002): задания, которые запускает MainClass
    public class DeviceStartTests
    {
        [Fact]
        public void FormulaOfValueKeepsArithmeticPrecedence()
        {
            Assert.True(Values.Expression_Value("[double]T(2)+T(3)*T(4)", null, null, null, out string result, "F", false));
            Assert.Equal("14", result);
        }
    }
}
