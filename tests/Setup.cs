using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Host;
using Resto.Front.Api.VivaWalletPlugin.Properties;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.VivaWalletPlugin.Tests
{
    internal static class Setup
    {
        /// <summary>
        /// A new in-memory host, with the plug-in set to the terminal at the given port, a new
        /// database file and no ISV parameters.
        /// </summary>
        public static InMemoryHost Host(int port = 0)
        {
            Settings.Default.port = port;
            Settings.Default.database = Path.GetTempFileName();
            Settings.Default.isv_parameters = "";
            return new InMemoryHost();
        }
    }

    internal sealed class Cashier : IUser
    {
        public string Name => "Anna";
    }
}
