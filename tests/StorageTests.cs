/*
 * Checks that payment records written by the payment processor can be read back through a separate
 * Storage instance on the database file that Setup.Host set. Also checks that no payment entity is
 * built when the host has no cafe session.
 */
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor;
using System;
using Xunit;

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    public class StorageTests
    {
        [Fact]
        public void StoredPaymentIsReadBackAndUpdatedByItsId()
        {
            var host = Setup.Host();
            var processor = new VivaWalletPaymentProcessor();
            Guid paymentId = Guid.NewGuid(), orderId = Guid.NewGuid();
            processor.CreateEntities(paymentId, orderId, new Cashier(), 12.5m, null, "{\"amount\":\"12.50\"}", "null", false);
            // This is the second write for the same payment id. The payment row is updated in
            // place, leaving one payment with card type VISA, while each call adds its own
            // transaction row.
            processor.CreateEntities(paymentId, orderId, new Cashier(), 12.5m, "VISA", "{\"amount\":\"12.50\"}", "{\"respCodeResp\":\"00\"}", false);

            var storage = new Storage.Storage();
            var payment = Assert.Single(storage.GetPayments(host.CafeSessions[0].Id));
            Assert.Equal(paymentId, payment.PaymentId);
            Assert.Equal(orderId, payment.OrderId);
            Assert.Equal("Anna", payment.CashierName);
            Assert.Equal("VivaWalletPlugin", payment.PaymentSystemKey);
            Assert.Equal(12.5m, payment.PaymentSum);
            Assert.Equal("VISA", payment.CardType);
            Assert.False(payment.IsRefund);
            Assert.True((DateTime.Now - payment.PaymentDate).TotalMinutes < 1);

            var transactions = storage.GetTransactions();
            // Transactions come back in write order, and the first one holds the literal response
            // text null.
            Assert.Equal(new[] { "null", "{\"respCodeResp\":\"00\"}" }, transactions.ConvertAll(t => t.Responce));
            Assert.All(transactions, t => Assert.Equal(paymentId, t.PaymentId));
        }

        [Fact]
        public void WithoutCafeSessionNoPaymentEntityIsBuilt()
        {
            var host = Setup.Host();
            // With the session list emptied, CreatePaymentEntity returns null instead of building
            // an entity.
            host.CafeSessions.Clear();
            Assert.Null(StorageHelper.CreatePaymentEntity(Guid.NewGuid(), Guid.NewGuid(), new Cashier(), "VivaWalletPlugin", 1m, "VISA", false));
        }
    }
}
