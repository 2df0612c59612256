/*
 * Keeps payment rows and terminal exchange rows in a SQLite file through LINQ to SQL. The
 * constructor opens one connection, creates both tables when they are missing and wraps the
 * connection in a DataContext that the object keeps for its whole life. Each write queues a change
 * and at once calls Submit, so every call is committed before it returns, and any failure there
 * comes back as InvalidOperationException. InsertOrUpdate reads the matching row first, so a
 * PaymentId given twice updates its row rather than adding a second one.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;

namespace Resto.Front.Api.VivaWalletPlugin.Storage
{
    /// <summary>
    /// Payments and terminal exchanges in the SQLite file named by the database setting. Mono's
    /// LINQ to SQL speaks SQL Server's dialect, so only plain SELECT, INSERT and UPDATE are used and
    /// rows are picked in memory.
    /// </summary>
    public sealed class Storage
    {
        /// <summary>
        /// Two statements run as one command. IF NOT EXISTS makes running it against an existing
        /// file harmless. The columns and their nullability match the mapping attributes, and
        /// CardType and Responce are the only columns that may be null.
        /// </summary>
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS Payments (PaymentId GUID PRIMARY KEY NOT NULL, OrderId GUID NOT NULL, " +
            "CafeSessionId GUID NOT NULL, CashierName TEXT NOT NULL, PaymentSystemKey TEXT NOT NULL, " +
            "PaymentDate DATETIME NOT NULL, PaymentSum DECIMAL NOT NULL, CardType TEXT, IsRefund BIT NOT NULL);" +
            "CREATE TABLE IF NOT EXISTS Transactions (Id GUID PRIMARY KEY NOT NULL, PaymentId GUID NOT NULL, " +
            "Request TEXT NOT NULL, Responce TEXT, IsRefund BIT NOT NULL);";

        /// <summary>
        /// Tracks the entities it returns, so a change made to a fetched PaymentEntity is written
        /// by the next SubmitChanges.
        /// </summary>
        private readonly DataContext context;

        public Storage()
        {
            var connection = new SqliteConnection("Data Source=" + Properties.Settings.Default.database);
            // The connection must be open before the schema command can run on it.
            connection.Open();
            using (var command = new SqliteCommand(Schema, connection))
                command.ExecuteNonQuery();
            // Built only after the tables exist, so the first query through the context finds
            // them.
            context = new DataContext(connection);
        }

        internal void InsertOrUpdate(PaymentEntity payment)
        {
            var table = context.GetTable<PaymentEntity>();
            // ToList runs the filtered query before SingleOrDefault. A new id gives null, and an
            // existing id gives the tracked row, of which the primary key allows at most one.
            var stored = table.Where(p => p.PaymentId == payment.PaymentId).ToList().SingleOrDefault();
            // For example, a first call for a payment queues an insert, and a later call with the
            // same PaymentId, carrying a card type, takes the else branch and changes that row.
            if (stored == null)
                table.InsertOnSubmit(payment);
            else
            {
                // PaymentId is not copied, because it is the key the row was found by. Setting
                // fields on the tracked entity marks it changed, so Submit writes an UPDATE.
                stored.OrderId = payment.OrderId;
                stored.CafeSessionId = payment.CafeSessionId;
                stored.CashierName = payment.CashierName;
                stored.PaymentSystemKey = payment.PaymentSystemKey;
                stored.PaymentDate = payment.PaymentDate;
                stored.PaymentSum = payment.PaymentSum;
                stored.CardType = payment.CardType;
                stored.IsRefund = payment.IsRefund;
            }
            Submit();
        }

        internal void Insert(TransactionEntity transaction)
        {
            // Append only: unlike InsertOrUpdate, no existing row is looked up first.
            context.GetTable<TransactionEntity>().InsertOnSubmit(transaction);
            Submit();
        }

        private void Submit()
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception e)
            {
                // The original exception is kept as InnerException. Callers can catch one
                // exception type that carries a localized message.
                throw new InvalidOperationException(Resources.strings.DatabaseOperationFailed, e);
            }
        }

        internal List<PaymentEntity> GetPayments(Guid cafeSessionId)
        {
            // Rows of one cafe session, oldest payment first. An unknown session id gives an empty
            // list.
            return context.GetTable<PaymentEntity>().Where(p => p.CafeSessionId == cafeSessionId).OrderBy(p => p.PaymentDate).ToList();
        }

        /// <summary>
        /// All exchanges, oldest first, in the order they were stored.
        /// </summary>
        internal List<TransactionEntity> GetTransactions()
        {
            // Id is a GUID and gives no order, so SQLite's implicit rowid gives the storing order
            // instead. ExecuteQuery maps the result columns by name onto TransactionEntity.
            return context.ExecuteQuery<TransactionEntity>("SELECT * FROM Transactions ORDER BY rowid").ToList();
        }
    }
}
