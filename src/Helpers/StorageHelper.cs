/*
 * Turns each terminal exchange into storage records and reads them back for reports. The payment
 * processor's CreateEntities calls CreatePaymentEntity and CreateTransactionEntity after each sale
 * or cancel call that returns. CreateDailyReport and CreateLastTransactionDoc read the stored
 * rows, letting IsApproved decide from the saved response JSON which ones count. They hand the
 * result to PluginHelpers.CreateDoc for printing.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.VivaWalletPlugin.Models;
using Resto.Front.Api.VivaWalletPlugin.Storage;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Resto.Front.Api.VivaWalletPlugin.Helpers
{
    public static class StorageHelper
    {
        internal static PaymentEntity CreatePaymentEntity(Guid paymentItemId, Guid orderId, IUser cashier, string paymentSystemKey, decimal sum, string cardTypeResp, bool isRefund)
        {
            // With no cafe session, session is null and session.Id below throws inside the try, so
            // the method returns null.
            var session = PluginContext.Operations.GetCafeSessions().FirstOrDefault();

            PaymentEntity payment = null;

            #region Reports

            // Any failure is only logged and null is returned, so the caller stores nothing.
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
            // Each exchange gets a fresh random Id, so repeated attempts for one payment item
            // become separate rows sharing PaymentId, which CreateDailyReport groups on.
            return new TransactionEntity(Guid.NewGuid(), paymentItemId, request, response, isRefund);
        }

        /// <summary>
        /// Totals of the current cafe session's payments whose newest stored terminal response was
        /// approved; declined and cancelled attempts don't count.
        /// </summary>
        internal static DailyReport CreateDailyReport(Storage.Storage storage)
        {
            // Needs an open cafe session: with none, session.Id below throws a
            // NullReferenceException.
            var session = PluginContext.Operations.GetCafeSessions().FirstOrDefault();
            // Order within a group is the order GetTransactions returns. A declined try followed
            // by an approved one counts the payment, but an approved row followed by a declined
            // one does not.
            var approved = storage.GetTransactions().GroupBy(t => t.PaymentId).Where(g => IsApproved(g.Last())).Select(g => g.Key).ToList();
            var payments = storage.GetPayments(session.Id).Where(p => approved.Contains(p.PaymentId)).ToList();
            // Refunds are kept apart per card type. Two sales of 10.00 and 5.00 and one refund of
            // 3.00 on the same card type give 2 / 15.00 and 1 / 3.00. The report totals then add
            // up these per-card figures.
            var details = payments.GroupBy(p => p.CardType).Select(g => new PaymentDetails
            {
                CardType = g.Key,
                NumberOfPayments = g.Count(p => !p.IsRefund),
                TotalPaymentsAmount = g.Where(p => !p.IsRefund).Sum(p => p.PaymentSum),
                NumberOfRefunds = g.Count(p => p.IsRefund),
                TotalRefundAmount = g.Where(p => p.IsRefund).Sum(p => p.PaymentSum)
            }).ToList();

            return new DailyReport
            {
                Terminal = Properties.Settings.Default.ip + ":" + Properties.Settings.Default.port,
                TillShift = session.Number.ToString(),
                FirstTransaction = payments.FirstOrDefault()?.PaymentDate.ToString(),
                LastTransaction = payments.LastOrDefault()?.PaymentDate.ToString(),
                PaymentDetails = details,
                NumberOfPayments = details.Sum(d => d.NumberOfPayments),
                TotalPaymentsAmount = details.Sum(d => d.TotalPaymentsAmount),
                NumberOfRefunds = details.Sum(d => d.NumberOfRefunds),
                TotalRefundAmount = details.Sum(d => d.TotalRefundAmount)
            };
        }

        /// <summary>
        /// The receipt of the newest approved exchange, the only kind that gets one, or null when
        /// there is none.
        /// </summary>
        internal static XElement CreateLastTransactionDoc(Storage.Storage storage)
        {
            var last = storage.GetTransactions().LastOrDefault(IsApproved);
            if (last == null)
                return null;

            return last.IsRefund
                ? PluginHelpers.CreateDoc(JsonConvert.DeserializeObject<txCancelResponse>(last.Responce))
                : PluginHelpers.CreateDoc(JsonConvert.DeserializeObject<txSaleResponse>(last.Responce));
        }

        private static bool IsApproved(TransactionEntity transaction)
        {
            // A response saved as the JSON text null deserializes to null, and the
            // null-conditional access then makes the row count as not approved. Refund rows are
            // parsed as txSaleResponse here too, and only respCodeResp is read.
            return JsonConvert.DeserializeObject<txSaleResponse>(transaction.Responce)?.respCodeResp == "00";
        }
    }
}
