/*
 * Maps one row of the Transactions table through LINQ to SQL. A row holds the serialized request
 * and response of one terminal exchange and whether it was a refund. Several rows can share
 * PaymentId, and StorageHelper reads Responce to decide approval.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.VivaWalletPlugin.Storage
{
    [Table(Name = "Transactions")]
    public sealed class TransactionEntity
    {
        /// <summary>
        /// Parameterless constructor that LINQ to SQL needs to create instances when loading rows.
        /// </summary>
        public TransactionEntity() { }

        public TransactionEntity(
            Guid id, Guid paymentId, string request, string responce, bool isRefund)
        {
            Id = id;
            PaymentId = paymentId;
            Request = request;
            Responce = responce;
            IsRefund = isRefund;
        }

        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid Id { get; set; }

        /// <summary>
        /// ID платежа в RMS
        /// </summary>
        [Column(CanBeNull = false)]
        public Guid PaymentId { get; set; }

        [Column(CanBeNull = false)]
        public string Request { get; set; }

        [Column(CanBeNull = true)]
        public string Responce { get; set; }

        [Column(CanBeNull = false)]
        public bool IsRefund { get; set; }
    }
}
