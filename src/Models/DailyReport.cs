/*
 * Data holders for the daily report: StorageHelper.CreateDailyReport fills them from stored
 * approved payments and PluginHelpers.CreateDoc prints them. The four report totals equal the sums
 * of the matching fields over PaymentDetails, which holds one entry per card type.
 */
using Resto.Front.Api.Exceptions;
using System.Collections.Generic;

namespace Resto.Front.Api.VivaWalletPlugin.Models
{
    internal class DailyReport
    {
        public DailyReport()
        {
        }

        public string Terminal { get; set; }

        public string TillShift { get; set; }

        /// <summary>
        /// Formatted payment date text, or null when there are no payments.
        /// </summary>
        public string FirstTransaction { get; set; }

        public string LastTransaction { get; set; }

        public List<PaymentDetails> PaymentDetails { get; set; }

        public int NumberOfPayments { get; set; }

        public decimal TotalPaymentsAmount { get; set; }

        public int NumberOfRefunds { get; set; }

        public decimal TotalRefundAmount { get; set; }
    }

    internal class PaymentDetails
    {
        public string CardType { get; set; }

        public int NumberOfPayments { get; set; }

        public decimal TotalPaymentsAmount { get; set; }

        public int NumberOfRefunds { get; set; }

        public decimal TotalRefundAmount { get; set; }
    }
}
