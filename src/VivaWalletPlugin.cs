/*
 * Registers the payment processor and two plugin-menu buttons with the host, keeping every
 * registration the host returns so that Dispose releases them. The buttons print the daily report
 * and the last approved transaction, both read from the processor's storage. The plug-in then
 * opens and closes one test connection to the terminal, and Connected records the outcome. The
 * registrations are made before the test, so they are in place even when the terminal is
 * unreachable.
 */
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.VivaWalletPlugin.Helpers;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Resto.Front.Api.VivaWalletPlugin
{
    /// <summary>
    /// The host creates the plug-in with this parameterless constructor and disposes it on unload.
    /// </summary>
    public sealed class VivaWalletPlugin : IFrontPlugin
    {
        /// <summary>
        /// Filled in the constructor, one entry for each host registration, and disposed in the
        /// order they were added.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        /// <summary>
        /// Whether the terminal accepted a connection when the plug-in started.
        /// </summary>
        public static bool Connected { get; private set; }

        public VivaWalletPlugin()
        {
            var processor = new VivaWalletPaymentProcessor();
            subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(processor));
            PluginContext.Log.Info("Registered payment system " + processor.PaymentSystemKey);

            // The callbacks capture processor, so the reports read the same Storage that the
            // processor writes.
            subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu(Resources.strings.PrintDailyReport, x =>
                x.printer.Print(new ReceiptSlip { Doc = PluginHelpers.CreateDoc(StorageHelper.CreateDailyReport(processor.Storage)) })));
            subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu(Resources.strings.PrintReport, x =>
            {
                var doc = StorageHelper.CreateLastTransactionDoc(processor.Storage);
                // A null document means no approved transaction is stored, so only a log line is
                // written and nothing is printed.
                if (doc == null)
                    PluginContext.Log.Info("No approved transaction stored");
                else
                    x.printer.Print(new ReceiptSlip { Doc = doc });
            }));

            try
            {
                // The socket is closed as soon as Connect returns, so this only checks that the
                // terminal accepts connections.
                using (var client = new TcpClient())
                    client.Connect(Properties.Settings.Default.ip, Properties.Settings.Default.port);
                Connected = true;
            }
            catch (SocketException e)
            {
                // Only SocketException, such as a refused connection, is turned into Connected =
                // false. Any other exception leaves the constructor.
                Connected = false;
                PluginContext.Log.Error(e.Message);
            }
            PluginContext.Log.Info("Connected to the terminal: " + Connected);
        }

        public void Dispose()
        {
            subscriptions.ForEach(s => s.Dispose());
        }
    }
}
