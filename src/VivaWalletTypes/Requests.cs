namespace Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes
{
    /// <summary>
    /// Fields the cash register fills in a request to the terminal.
    /// </summary>
    public abstract class TxRequest
    {
        public string sessionId { get; set; }

        public string uniqueTxnId { get; set; }

        public string amount { get; set; }

        public string ISV_amount { get; set; }
    }

    public sealed class TxSaleRequest : TxRequest
    {
    }

    /// <summary>
    /// Refunds an earlier approved sale, fully or in part, named by its orderCode.
    /// </summary>
    public sealed class txCancelRequest : TxRequest
    {
        public string orderCode { get; set; }
    }
}
