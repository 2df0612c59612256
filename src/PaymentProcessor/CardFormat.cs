/*
 * Card number and card type read from payment custom data JSON in PaySilently.
 */
namespace Resto.Front.Api.VivaWalletPlugin.PaymentProcessor
{
    internal class CardFormat
    {
        public string PAN { get; set; }
        public string CardType { get; set; }
    }
}
