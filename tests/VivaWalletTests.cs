/*
 * Tests the terminal client against the simulated Terminal and against a raw TCP listener. It
 * covers an approved sale with its receipt and its cancellation by order code, a decline over the
 * terminal's amount limit, a wait abandoned through cancellation, and a reply that breaks the
 * protocol. Each listener is opened on port 0 so the system picks a free port, which the client
 * then reads back.
 */
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.Resources;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletOperations;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VivaTerminal;
using Xunit;

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    public class VivaWalletTests
    {
        /// <summary>
        /// Session and transaction ids are fixed; only the amount varies, given as a string with
        /// two decimals.
        /// </summary>
        private static TxSaleRequest Sale(string amount) =>
            new TxSaleRequest { sessionId = "002690", uniqueTxnId = "a1b2c3", amount = amount, ISV_amount = "0.00" };

        /// <summary>
        /// The cancel amount is fixed at 12.50, the same amount as the sale in the approval test.
        /// </summary>
        private static txCancelRequest Cancel(string orderCode) =>
            new txCancelRequest { sessionId = "002690", uniqueTxnId = "d4e5f6", amount = "12.50", orderCode = orderCode, ISV_amount = "0.00" };

        [Fact]
        public void SaleIsApprovedAndCancelledByItsOrderCode()
        {
            // This terminal has a limit of 100 and a fixed card type and masked account number,
            // which it echoes back in the sale response.
            using (var terminal = new Terminal(0, 100m, "MASTERCARD", "535142******7137"))
            {
                var wallet = new VivaWallet("127.0.0.1", terminal.Port);
                var log = new List<string>();
                // Log messages are collected to check that the client asked for the card to be
                // presented.
                wallet.OnLogWrite += (o, message) => log.Add(message);

                var sale = wallet.Sale(Sale("12.50"), CancellationToken.None);
                Assert.Equal("00", sale.respCodeResp);
                Assert.Equal("MASTERCARD", sale.cardTypeResp);
                Assert.Equal("535142******7137", sale.accNumberResp);
                Assert.Equal("12.50", sale.amountResp);
                Assert.Contains(strings.PleasePresentCard, log);
                Setup.Host();
                var receipt = PluginHelpers.CreateDoc(sale).ToString();
                // The terminal id is matched after trimming surrounding spaces, and the amount
                // must appear with its currency.
                foreach (var field in new[] { sale.eftTidResp.Trim(), sale.refNumResp, sale.authCodeResp, sale.orderCode, "12.50 EUR" })
                    Assert.Contains(field, receipt);

                Assert.Equal("00", wallet.Cancel(Cancel(sale.orderCode), CancellationToken.None).respCodeResp);
                // An order code the terminal never issued must not be approved.
                Assert.NotEqual("00", wallet.Cancel(Cancel("123456789012345"), CancellationToken.None).respCodeResp);
            }
        }

        [Fact]
        public void SaleOverTheLimitIsDeclinedWithItsMessage()
        {
            using (var terminal = new Terminal(0, 100m))
            {
                // 100.01 is one cent over the limit of 100.
                var response = new VivaWallet("127.0.0.1", terminal.Port).Sale(Sale("100.01"), CancellationToken.None);
                Assert.NotEqual("00", response.respCodeResp);
                Assert.Equal("Exceeds amount limit", response.respMessageResp);
            }
        }

        [Fact]
        public void CancelledWaitReturnsNull()
        {
            using (var terminal = new Terminal(0) { Delay = TimeSpan.FromSeconds(10) })
            using (var source = new CancellationTokenSource(TimeSpan.FromMilliseconds(300)))
                Assert.Null(new VivaWallet("127.0.0.1", terminal.Port).Sale(Sale("1.00"), source.Token));
        }

        [Fact]
        public void MessageBreakingTheProtocolThrows()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // In place of a real terminal, the listener answers the first connection with one
            // fixed raw reply and nothing more.
            listener.AcceptTcpClientAsync().ContinueWith(t =>
            {
                var reply = Encoding.ASCII.GetBytes("0014|810|00|0000010009|210|00|00");
                t.Result.GetStream().Write(reply, 0, reply.Length);
            });
            // The client raises ProtocolViolationException carrying the ProtocolError resource
            // text.
            var e = Assert.Throws<ProtocolViolationException>(() => new VivaWallet("127.0.0.1", port).Sale(Sale("1.00"), CancellationToken.None));
            Assert.Equal(strings.ProtocolError, e.Message);
            listener.Stop();
        }
    }
}
