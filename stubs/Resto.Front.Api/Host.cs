// Stand-in for the host program: the smallest in-memory host that the example and the tests
// share. It logs to the console, holds the current cafe session, the registered payment systems
// and menu buttons, prints slips to the console and keeps payment data in memory.
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Resto.Front.Api.Host
{
    public sealed class InMemoryHost : IOperationService
    {
        public readonly List<ICafeSession> CafeSessions = new List<ICafeSession> { new CafeSession(Guid.NewGuid(), 1) };
        public readonly List<IPaymentProcessor> PaymentSystems = new List<IPaymentProcessor>();
        public readonly List<(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)> Buttons = new List<(string, Action<(IViewManager, IReceiptPrinter)>)>();
        public readonly ConsolePrinter Printer = new ConsolePrinter();

        /// <summary>Makes this host the one the plug-in reaches through PluginContext.</summary>
        public InMemoryHost()
        {
            PluginContext.Operations = this;
            PluginContext.Log = new ConsoleLog();
        }

        public IDisposable RegisterPaymentSystem(IPaymentProcessor processor)
        {
            PaymentSystems.Add(processor);
            return new Registration(() => PaymentSystems.Remove(processor));
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)
        {
            var button = (caption, callback);
            Buttons.Add(button);
            return new Registration(() => Buttons.Remove(button));
        }

        public IReadOnlyList<ICafeSession> GetCafeSessions() => CafeSessions;

        public void PressButtons()
        {
            foreach (var button in Buttons.ToList())
            {
                PluginContext.Log.Info("Button: " + button.caption);
                // Each callback gets null as its view manager, where the host program hands it a
                // working one, so any button that uses the view manager fails here.
                button.callback((null, Printer));
            }
        }

        private sealed class Registration : IDisposable
        {
            private readonly Action release;
            public Registration(Action release) { this.release = release; }
            public void Dispose() => release();
        }
    }

    public sealed class CafeSession : ICafeSession
    {
        public CafeSession(Guid id, int number) { Id = id; Number = number; }
        public Guid Id { get; }
        public int Number { get; }
    }

    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
    }

    public sealed class ConsolePrinter : IReceiptPrinter
    {
        public ReceiptSlip Last { get; private set; }

        public void Print(ReceiptSlip slip)
        {
            Console.WriteLine(slip.Doc);
            Last = slip;
        }
    }

    public sealed class PaymentDataContext : IPaymentDataContext
    {
        public string CustomData, RollbackData, ReportPan, ReportCardType;

        public string GetCustomData() => CustomData;
        public string GetRollbackData() => RollbackData;
        public void SetRollbackData(string data) => RollbackData = data;
        public void SetInfoForReports(string pan, string cardType) { ReportPan = pan; ReportCardType = cardType; }
    }
}
