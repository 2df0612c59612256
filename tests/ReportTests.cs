/*
 * Tests the plug-in's two printed reports against an in-memory host. The daily report test writes
 * payment records straight through the payment processor and checks the report's totals, per card
 * type and overall, and the printed slip. The last-transaction test runs real sales against a
 * simulated terminal on a local port, stores them the same way, and checks what the report button
 * prints before and after a sale. Each test calls Setup.Host first, because it rewrites the shared
 * settings for terminal port and database file.
 */
using Newtonsoft.Json;
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.Resources;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletOperations;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.Linq;
using System.Threading;
using VivaTerminal;
using Xunit;

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    public class ReportTests
    {
        [Fact]
        public void DailyReportTotalsApprovedPaymentsByCardType()
        {
            var host = Setup.Host();
            using (new VivaWalletPlugin())
            {
                var processor = (VivaWalletPaymentProcessor)host.PaymentSystems[0];
                // Stores one payment whose response JSON carries only the response code and card
                // type, with an empty request object, so the report is built from just these
                // fields, the sum and the refund flag.
                void Store(string code, string cardType, decimal sum, bool isRefund) =>
                    processor.CreateEntities(Guid.NewGuid(), Guid.NewGuid(), new Cashier(), sum, cardType, "{}",
                        JsonConvert.SerializeObject(new txSaleResponse { respCodeResp = code, cardTypeResp = cardType }), isRefund);
                Store("00", "VISA", 10m, false);
                Store("00", "MASTERCARD", 20m, false);
                Store("00", "VISA", 4m, true);
                // Code 51 is not the approval code 00, so this 99 VISA sale must show up in no
                // total: VISA stays at one payment of 10.
                Store("51", "VISA", 99m, false);

                var report = StorageHelper.CreateDailyReport(processor.Storage);
                Assert.Equal("1", report.TillShift);
                var visa = report.PaymentDetails.Single(d => d.CardType == "VISA");
                // The VISA sale of 10 and refund of 4 are counted apart; the refund is not
                // subtracted from the payment total.
                Assert.Equal((1, 10m, 1, 4m), (visa.NumberOfPayments, visa.TotalPaymentsAmount, visa.NumberOfRefunds, visa.TotalRefundAmount));
                var mastercard = report.PaymentDetails.Single(d => d.CardType == "MASTERCARD");
                Assert.Equal((1, 20m, 0, 0m), (mastercard.NumberOfPayments, mastercard.TotalPaymentsAmount, mastercard.NumberOfRefunds, mastercard.TotalRefundAmount));
                // Overall: 10 + 20 = 30 over two payments, with the refund of 4 counted only on
                // the refund side.
                Assert.Equal((2, 30m, 1, 4m), (report.NumberOfPayments, report.TotalPaymentsAmount, report.NumberOfRefunds, report.TotalRefundAmount));

                // The callback takes a tuple whose second item is the printer; the printed slip is
                // then read from host.Printer.Last.
                host.Buttons.Single(b => b.caption == strings.PrintDailyReport).callback((null, host.Printer));
                var slip = host.Printer.Last.Doc.ToString();
                // The rendered document quotes each value, and count and sum print as count /
                // amount with two decimals and EUR.
                Assert.Contains("\"2 / 30.00 EUR\"", slip);
                Assert.Contains("\"1 / 4.00 EUR\"", slip);
            }
        }

        [Fact]
        public void LastTransactionReportReprintsTheSale()
        {
            using (var terminal = new Terminal(0))
            {
                var host = Setup.Host(terminal.Port);
                using (new VivaWalletPlugin())
                {
                    // The same callback is kept and run twice: before any sale and after two.
                    var print = host.Buttons.Single(b => b.caption == strings.PrintReport).callback;
                    print((null, host.Printer));
                    // With no stored transaction, nothing is printed at all.
                    Assert.Null(host.Printer.Last);

                    // Runs a real sale on the simulated terminal and stores its request and
                    // response through the processor, always with a sum of 7 whatever amount was
                    // asked.
                    txSaleResponse Sale(string amount)
                    {
                        var request = new TxSaleRequest { sessionId = "002690", uniqueTxnId = "a1b2c3", amount = amount, ISV_amount = "0.00" };
                        var response = new VivaWallet("127.0.0.1", terminal.Port).Sale(request, CancellationToken.None);
                        ((VivaWalletPaymentProcessor)host.PaymentSystems[0]).CreateEntities(Guid.NewGuid(), Guid.NewGuid(), new Cashier(), 7m,
                            response.cardTypeResp, JsonConvert.SerializeObject(request), JsonConvert.SerializeObject(response), false);
                        return response;
                    }
                    var sale = Sale("7.00");
                    Sale("5000.00"); // declined: it has no receipt
                    // The slip must show the approved sale even though the declined one was stored
                    // after it.
                    print((null, host.Printer));
                    var slip = host.Printer.Last.Doc.ToString();
                    Assert.Contains("SALE:", slip);
                    Assert.Contains(sale.orderCode, slip);
                }
            }
        }
    }
}
