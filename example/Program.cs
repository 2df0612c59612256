using Resto.Front.Api;
using Resto.Front.Api.Host;
using Resto.Front.Api.VivaWalletPlugin;

namespace Example
{
    /// <summary>
    /// Does the host's part and no more: starts the plug-in in the in-memory host, presses each of
    /// its plugin-menu buttons once and disposes it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var host = new InMemoryHost();
            using (new VivaWalletPlugin())
            {
                PluginContext.Log.Info("Plug-in connected: " + VivaWalletPlugin.Connected);
                host.PressButtons();
            }
        }
    }
}
