using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Host;
using Resto.Front.Api.VivaWalletPlugin.Resources;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor;
using System;
using VivaTerminal;
using Xunit;

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StartRegistersTheProcessorAndConnectsToTheTerminal()
        {
            // Port 0 lets the operating system pick a free port, and terminal.Port reads back the
            // one it chose.
            using (var terminal = new Terminal(0))
            {
                var host = Setup.Host(terminal.Port);
                using (new VivaWalletPlugin())
                {
                    Assert.Equal("VivaWalletPlugin", Assert.Single(host.PaymentSystems).PaymentSystemKey);
                    Assert.Equal(2, host.Buttons.Count);
                    Assert.True(VivaWalletPlugin.Connected);
                }
                // Disposing the plug-in has disposed every registration, and each registration
                // removes its own entry from the host's lists.
                Assert.Empty(host.PaymentSystems);
                Assert.Empty(host.Buttons);
            }
        }

        [Fact]
        public void WithoutTerminalCollectDataFails()
        {
            int port;
            // Disposing the terminal stops its listener, so the plug-in's test connection to this
            // port is refused.
            using (var terminal = new Terminal(0))
                port = terminal.Port;
            var host = Setup.Host(port);
            using (new VivaWalletPlugin())
            {
                Assert.False(VivaWalletPlugin.Connected);
                var e = Assert.Throws<PaymentActionFailedException>(() =>
                    host.PaymentSystems[0].CollectData(Guid.NewGuid(), Guid.NewGuid(), new Cashier(), host.Printer, null, new PaymentDataContext()));
                Assert.Equal(strings.NotConnected, e.Message);
            }
        }

        [Fact]
        public void PaySilentlyHandsCustomDataToReports()
        {
            Setup.Host();
            var processor = new VivaWalletPaymentProcessor();
            var context = new PaymentDataContext();
            Assert.False(processor.CanPaySilently(10m, null, Guid.Empty, context));

            context.CustomData = "{\"PAN\":\"406001******4011\",\"CardType\":\"VISA\"}";
            Assert.True(processor.CanPaySilently(10m, null, Guid.Empty, context));
            // The order, payment item and printer are null here, and the call must still put the
            // card data from the custom data into the report info.
            processor.PaySilently(10m, null, null, Guid.Empty, null, new Cashier(), null, context);
            Assert.Equal("406001******4011", context.ReportPan);
            Assert.Equal("VISA", context.ReportCardType);
        }
    }
}
