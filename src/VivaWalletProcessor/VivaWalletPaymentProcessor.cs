/*
 * Connects the point-of-sale payment calls to the card terminal. Pay and ReturnPayment build a
 * client from the ip and port settings, build the request and show a wait window on the UI thread
 * whose closing cancels the call. They then send the request synchronously, record the exchange
 * into Storage through CreateEntities, close the window, and print receipts or throw on a
 * non-approved answer. Pay saves the terminal's order code as rollback data, which ReturnPayment,
 * and EmergencyCancelPayment through it, sends back. Errors in both are logged and surface as
 * PaymentActionFailedException.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.Storage;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletOperations;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor
{
    public sealed class VivaWalletPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {

        /// <summary>
        /// Shared by every payment and return on this instance; CreateEntities writes both record
        /// kinds into it.
        /// </summary>
        public readonly Storage.Storage Storage = new Storage.Storage();

        /// <summary>
        /// Silent payment is offered only when the context carries custom data, which PaySilently
        /// then reads as card details.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)       
        {
            if (!string.IsNullOrEmpty(context.GetCustomData()))
                return true;

            return false;
        }

        /// <summary>
        /// Only checks the connection flag and collects nothing; a disconnected plugin fails here
        /// with the NotConnected message.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            if (!VivaWalletPlugin.Connected)
                throw new PaymentActionFailedException(Resources.strings.NotConnected, false);
        }

        /// <summary>
        /// Runs the full return path, so it depends on the rollback data Pay stored.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                PluginContext.Log.Info("Pay " + sum.ToString());

                if (!VivaWalletPlugin.Connected)
                    throw new PaymentActionFailedException(Resources.strings.NotConnected, false);

                var wallet = new VivaWallet(Properties.Settings.Default.ip, Properties.Settings.Default.port);
                wallet.OnLogWrite += VivaWallet_OnLogWrite;
                var tokenSource = new CancellationTokenSource();
                // sessionId is the first six characters of the order GUID text, and uniqueTxnId is
                // six hex characters of a fresh GUID. amount has two decimals with a dot, so 12.5
                // becomes "12.50".
                var request = new TxSaleRequest
                {
                    sessionId = order.Id.ToString().Substring(0, 6),
                    uniqueTxnId = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 6),
                    amount = sum.ToString("0.00").Replace(",", "."),
                    ISV_amount = PluginHelpers.GetIsvAmount(sum)
                };

                txSaleResponse response = null;
                WaitWindow wait_window = null;
                var exit = false;
                // Invoke runs on the UI thread and waits, so the window is showing before Sale
                // starts. Closing it while exit is false cancels the token passed to Sale.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    wait_window?.Close();
                    wait_window = new WaitWindow(Resources.strings.PleaseWait);
                    wait_window.Closing += (object o, CancelEventArgs e) =>
                    {
                        if (!exit)
                            tokenSource.Cancel();
                    };
                    wait_window.Show();
                }));
                
                try
                {
                    // Blocks this thread until Sale returns; if it throws, nothing is recorded and
                    // the outer catch wraps the error.
                    response = wallet.Sale(request, tokenSource.Token);

                    // Every exchange that returns is recorded, declined ones included; reports
                    // later count only approved ones.
                    CreateEntities(paymentItem.Id, order.Id, cashier, sum, response?.cardTypeResp, JsonConvert.SerializeObject(request), JsonConvert.SerializeObject(response), false);
                }
                finally
                {
                    // Runs even when Sale throws, and a failure to close the window is only logged
                    // so it cannot replace the payment result.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try { wait_window?.Close(); }
                        catch (Exception ex) 
                        { 
                            PluginContext.Log.Error(ex.ToString()); 
                        }
                    }));
                    exit = true;
                }

                // Same approval test as StorageHelper.IsApproved. The order code saved as rollback
                // data is what ReturnPayment later sends as orderCode. Without a response, the
                // thrown message falls back to the Cancelled text.
                if (response?.respCodeResp == "00")
                {
                    context.SetRollbackData(response.orderCode);
                    context.SetInfoForReports(response.accNumberResp, response.cardTypeResp);

                    if (Properties.Settings.Default.print_receipt)
                        printer.Print(new ReceiptSlip() { Doc = PluginHelpers.CreateDoc(response) });
                }
                else
                    throw new PaymentActionFailedException(response?.respMessageResp ?? Resources.strings.Cancelled, false);

            }
            catch (PaymentActionFailedException pe)
            {
                // Already the expected exception type, so it is logged and rethrown unchanged.
                PluginContext.Log.Error(pe.ToString());
                throw;
            }
            catch (Exception e)
            {
                // Any other error becomes a PaymentActionFailedException carrying the original
                // message.
                PluginContext.Log.Error(e.ToString());
                throw new PaymentActionFailedException(e.Message, false);
            }
            finally
            {
                PluginContext.Log.Info("Pay finish");
            }
        }

        /// <summary>
        /// Makes no terminal call and stores no record. It only copies card details from custom
        /// data shaped like {"PAN": ..., "CardType": ...} into the report info.
        /// </summary>
        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            PluginContext.Log.Info("PaySilently");

            string card_type_json = context.GetCustomData();

            PluginContext.Log.Info("Context get custom data" + card_type_json);

            if (card_type_json != null)
            {
                var custom_data = JsonConvert.DeserializeObject<PaymentProcessor.CardFormat>(card_type_json);
                // If the JSON deserializes to null, both report fields are passed as null.
                context.SetInfoForReports(custom_data?.PAN, custom_data?.CardType);
            }
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                PluginContext.Log.Info("ReturnPayment start :: " + sum.ToString());
                var wallet = new VivaWallet(Properties.Settings.Default.ip, Properties.Settings.Default.port);
                wallet.OnLogWrite += VivaWallet_OnLogWrite;

                var tokenSource = new CancellationTokenSource();

                // Unlike Pay, uniqueTxnId keeps all 32 hex characters, and orderCode is the
                // rollback data Pay saved. A null orderId formats as an empty string, so Substring
                // throws and the caller gets a PaymentActionFailedException.
                var request = new txCancelRequest
                {
                    sessionId = orderId.ToString().Substring(0, 6),
                    uniqueTxnId = Guid.NewGuid().ToString().Replace("-", ""),
                    amount = sum.ToString("0.00").Replace(",", "."),
                    orderCode = context.GetRollbackData(),
                    ISV_amount = PluginHelpers.GetIsvAmount(sum)
                };

                txCancelResponse response = null;
                WaitWindow wait_window = null;
                var exit = false;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    wait_window?.Close();
                    wait_window = new WaitWindow(Resources.strings.PleaseWait);
                    wait_window.Closing += (object o, CancelEventArgs e) =>
                    {
                        if (!exit)
                            tokenSource.Cancel();
                    };
                    wait_window.Show();
                }));
                
                try
                {
                    response = wallet.Cancel(request, tokenSource.Token);
                
                    // The record is keyed by transactionId rather than a payment item id and
                    // marked as a refund, so reports count it on the refund side.
                    CreateEntities(transactionId, orderId.Value, cashier, sum, response?.cardTypeResp, JsonConvert.SerializeObject(request), JsonConvert.SerializeObject(response), true);
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => 
                    {
                        try { wait_window?.Close(); }
                        catch (Exception ex) 
                        {
                            PluginContext.Log.Error(ex.ToString());
                        }
                    }));
                    exit = true;
                }

                // On approval a return only prints; unlike Pay, it sets no rollback data or report
                // info.
                if (response?.respCodeResp == "00")
                {
                    if (Properties.Settings.Default.print_receipt)
                        printer.Print(new ReceiptSlip() { Doc = PluginHelpers.CreateDoc(response) });
                }
                else
                    throw new PaymentActionFailedException(response?.respMessageResp ?? Resources.strings.Cancelled, false);
            }
            catch (PaymentActionFailedException pe)
            {
                PluginContext.Log.Error(pe.ToString());
                throw;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.ToString());
                throw new PaymentActionFailedException(e.Message, false);
            }
            finally
            {
                PluginContext.Log.Info("Return payment finish");
            }
        }

        /// <summary>
        /// Saved in every PaymentEntity this processor creates.
        /// </summary>
        public string PaymentSystemKey { 
            get { return "VivaWalletPlugin"; } 
        }

        public string PaymentSystemName { 
            get { return "VivaWalletPlugin"; } 
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {

        }

        /// <summary>
        /// Returning null gives this remoting object an infinite lease, so lease expiry does not
        /// disconnect it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

        public bool OnPreliminaryPaymentEditing(
            IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {

        }

        public void ReturnPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        public void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Forwards the terminal client's log lines to the plugin log; Pay and ReturnPayment each
        /// subscribe their own client.
        /// </summary>
        private void VivaWallet_OnLogWrite(object sender, string e)
        {
            PluginContext.Log.Info(e);
        }

        /// <summary>
        /// Both records are built, but they are stored only when the payment entity was created. If
        /// CreatePaymentEntity failed, for example with no cafe session, the transaction is dropped
        /// too. The payment goes in with InsertOrUpdate and the transaction with Insert.
        /// </summary>
        internal void CreateEntities(Guid paymentItemId, Guid orderId, IUser cashier, decimal sum, string cardTypeResp, string request, string response, bool isRefund)
        {
            var payment = StorageHelper.CreatePaymentEntity(paymentItemId, orderId, cashier, PaymentSystemKey, sum, cardTypeResp, isRefund);
            var transaction = StorageHelper.CreateTransactionEntity(paymentItemId, request, response, isRefund);

            if (payment != null)
            {
                Storage.InsertOrUpdate(payment);
                Storage.Insert(transaction);
            }
        }
    }
}
