using System;
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.VivaWalletPlugin.Storage
{
    /// <summary>
    /// One row per payment or refund, upserted by its id, for the reports.
    /// </summary>
    [Table(Name = "Payments")]
    public sealed class PaymentEntity
    {
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid PaymentId { get; set; }

        [Column(CanBeNull = false)]
        public Guid OrderId { get; set; }

        [Column(CanBeNull = false)]
        public Guid CafeSessionId { get; set; }

        [Column(CanBeNull = false)]
        public string CashierName { get; set; }

        [Column(CanBeNull = false)]
        public string PaymentSystemKey { get; set; }

        [Column(CanBeNull = false)]
        public DateTime PaymentDate { get; set; }

        [Column(CanBeNull = false)]
        public decimal PaymentSum { get; set; }

        /// <summary>
        /// Null when the terminal gave no answer.
        /// </summary>
        [Column(CanBeNull = true)]
        public string CardType { get; set; }

        [Column(CanBeNull = false)]
        public bool IsRefund { get; set; }
    }
}
