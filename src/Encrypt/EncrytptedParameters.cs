using Newtonsoft.Json;

namespace Resto.Front.Api.VivaWalletPlugin.Encrypt
{
    /// <summary>
    /// ISV fee parameters, read as JSON from the isv_parameters setting as it is. An empty setting
    /// gives empty parameters, and so a fee of "0.00".
    /// </summary>
    internal static class EncrytptedParameters
    {
        internal enum Type
        {
            Percent = 1,
            FixedSum = 2
        }

        internal static Parameters Data
        {
            get { return JsonConvert.DeserializeObject<Parameters>(Properties.Settings.Default.isv_parameters) ?? new Parameters(); }
        }

        internal sealed class Parameters
        {
            public string amount { get; set; }

            public int type { get; set; }

            public string fixed_amount { get; set; }

            public string percent_amount { get; set; }
        }
    }
}
