/*
 * Checks the ISV fee that PluginHelpers.GetIsvAmount gives for a sum of 50 under several
 * isv_parameters settings, and checks that the setting deserializes into
 * EncrytptedParameters.Data. Fee writes the shared static setting before each call, so each
 * assertion sees only the setting written just before it.
 */
using Resto.Front.Api.VivaWalletPlugin.Encrypt;
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.Properties;
using Xunit;

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    public class IsvTests
    {
        private static string Fee(string parameters)
        {
            Settings.Default.isv_parameters = parameters;
            return PluginHelpers.GetIsvAmount(50m);
        }

        [Fact]
        public void IsvAmountFollowsItsRules()
        {
            Setup.Host();
            // With type 1 the amount is a percentage, and 2% of 50 gives 1.00. With type 2 the
            // same amount is a fixed 2.00, and an undefined type 3 gives 0.00.
            Assert.Equal("1.00", Fee("{\"amount\":\"2\",\"type\":1}"));
            Assert.Equal("2.00", Fee("{\"amount\":\"2\",\"type\":2}"));
            Assert.Equal("0.00", Fee("{\"amount\":\"2\",\"type\":3}"));
            // Without amount and type, the expected fee is the fixed part plus the percent of the
            // sum: 0.5 + 2% of 50 = 1.50.
            Assert.Equal("1.50", Fee("{\"fixed_amount\":\"0.5\",\"percent_amount\":\"2\"}"));
            Assert.Equal("1.00", Fee("{\"percent_amount\":\"2\"}"));
            // A comma and a point as the decimal separator must give the same 1.50.
            Assert.Equal("1.50", Fee("{\"fixed_amount\":\"1,5\"}"));
            Assert.Equal("1.50", Fee("{\"fixed_amount\":\"1.5\"}"));
            Assert.Equal("0.00", Fee(""));
        }

        [Fact]
        public void SettingReachesData()
        {
            Setup.Host();
            Assert.NotNull(EncrytptedParameters.Data);
            Settings.Default.isv_parameters = "{\"amount\":\"2\",\"type\":2,\"fixed_amount\":\"0.5\",\"percent_amount\":\"3\"}";
            var data = EncrytptedParameters.Data;
            Assert.Equal("2", data.amount);
            Assert.Equal((int)EncrytptedParameters.Type.FixedSum, data.type);
            Assert.Equal("0.5", data.fixed_amount);
            Assert.Equal("3", data.percent_amount);
        }
    }
}
