using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.VivaWalletPlugin.Storage;
using System;
using System.Linq;

namespace Resto.Front.Api.VivaWalletPlugin.Helpers
{
    public static class StorageHelper
    {
        internal static PaymentEntity CreatePaymentEntity(Guid paymentItemId, Guid orderId, IUser cashier, string paymentSystemKey, decimal sum, string cardTypeResp, bool isRefund)
        {
            // Uses the first cafe session returned; if there is none, session.Id throws inside the
            // try below.
            var session = PluginContext.Operations.GetCafeSessions().FirstOrDefault();

            var payment = new PaymentEntity();

            #region Reports

            // Any failure is only logged and the empty entity created above is returned, so the
            // caller's null check never skips storing it.
            try
            {
                payment = new PaymentEntity
                {
                    PaymentId = paymentItemId,
                    OrderId = orderId,
                    CafeSessionId = session.Id,
                    CashierName = cashier.Name,
                    PaymentSystemKey = paymentSystemKey,
                    PaymentDate = DateTime.Now,
                    PaymentSum = sum,
                    CardType = cardTypeResp,
                    IsRefund = isRefund
                };
            }
            catch (Exception e)
            {
                PluginContext.Log.Info(string.Format("CreatePaymentEntity error: {0}", e));
            }

            #endregion

            return payment;
        }

        internal static TransactionEntity CreateTransactionEntity(Guid paymentItemId, string request, string response, bool isRefund)
        {
            return new TransactionEntity(Guid.NewGuid(), paymentItemId, request, response, isRefund);
        }
    }
}
