/*
 * Plain holders that VivaWallet.Exchange fills from positional fields of the terminal's 210
 * answer. The sale and cancel types add no members and exist so that each call returns its own
 * type. The orderCode of an approved sale is the value a later refund request names.
 */
namespace Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes
{
    /// <summary>
    /// Fields of the terminal's 210 answer; "00" in respCodeResp is the only approval.
    /// </summary>
    public abstract class TxResponse
    {
        public string respCodeResp { get; set; }

        public string respMessageResp { get; set; }

        public string cardTypeResp { get; set; }

        public string accNumberResp { get; set; }

        public string refNumResp { get; set; }

        public string authCodeResp { get; set; }

        public string amountResp { get; set; }

        public string eftTidResp { get; set; }

        public string orderCode { get; set; }
    }

    public sealed class txSaleResponse : TxResponse
    {
    }

    public sealed class txCancelResponse : TxResponse
    {
    }
}
