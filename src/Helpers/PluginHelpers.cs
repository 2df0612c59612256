/*
 * Builds the XML slips the payment processor prints and the ISV_amount text it sends with sale and
 * cancel requests. Each CreateDoc overload starts a root element and fills it through SetReceipt
 * or SetTotals, with Pair producing left/right rows. Sale and cancel slips hold a merchant and a
 * customer copy split by a cut element, while the daily report has a single copy. GetIsvAmount
 * reads its fee settings from EncrytptedParameters.Data and parses them with ParseAmount.
 */
using Resto.Front.Api.VivaWalletPlugin.Encrypt;
using Resto.Front.Api.VivaWalletPlugin.Models;
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Resto.Front.Api.VivaWalletPlugin.Helpers
{
    static internal class PluginHelpers
    {
        /// <summary>
        /// A non-empty amount setting is one fee read according to type. Otherwise fixed_amount and
        /// percent_amount are added, each treated as zero when null. Results get two decimals, with
        /// any ',' replaced by '.'.
        /// </summary>
        internal static string GetIsvAmount(decimal sum)
        {
            if (!string.IsNullOrEmpty(EncrytptedParameters.Data.amount))
            {
                var fee = ParseAmount(EncrytptedParameters.Data.amount);

                // Percent mode scales with the sale: sum 40.00 with amount "2.5" gives 40.00 * 2.5
                // / 100 = "1.00".
                if (EncrytptedParameters.Data.type == (int)EncrytptedParameters.Type.Percent)
                    return (sum * fee / 100).ToString("0.00").Replace(",", ".");

                // Fixed mode ignores the sum: amount "0.3" gives "0.30" for any sale.
                if (EncrytptedParameters.Data.type == (int)EncrytptedParameters.Type.FixedSum)
                    return fee.ToString("0.00").Replace(",", ".");
            }
            else
            {
                // Combined mode: sum 20.00 with fixed_amount "0.10" and percent_amount "1.5" gives
                // 0.10 + 0.30 = "0.40". With both settings null the result is "0.00".
                var fixed_sum = ParseAmount(EncrytptedParameters.Data.fixed_amount ?? "0.00");
                var percent_sum = sum * ParseAmount(EncrytptedParameters.Data.percent_amount ?? "0.00") / 100;

                return (fixed_sum + percent_sum).ToString("0.00").Replace(",", ".");
            }

            // Reached only when amount is set but type is neither Percent nor FixedSum.
            return ("0.00"); 
        }

        /// <summary>
        /// Both copies come from the same response, but SetReceipt reads DateTime.Now separately
        /// for each, so the printed times can differ slightly.
        /// </summary>
        internal static XElement CreateDoc(txSaleResponse response)
        {
            var doc = new XElement("center");
            doc.Add(new XElement("center", "MERCHANT RECEIPT"));
            SetReceipt(doc, response);

            doc.Add(new XElement("cut"));

            doc.Add(new XElement("center", "CUSTOMER RECEIPT"));
            SetReceipt(doc, response);

            return doc;
        }

        internal static XElement CreateDoc(txCancelResponse response)
        {
            var doc = new XElement("center");
            doc.Add(new XElement("center", "MERCHANT RECEIPT"));
            SetReceipt(doc, response);

            doc.Add(new XElement("cut"));

            doc.Add(new XElement("center", "CUSTOMER RECEIPT"));
            SetReceipt(doc, response);

            return doc;
        }

        /// <summary>
        /// The header block comes first, then one section per PaymentDetails entry in list order,
        /// then TOTAL and a single cut. PaymentDetails must not be null because the foreach
        /// enumerates it.
        /// </summary>
        internal static XElement CreateDoc(DailyReport report)
        {
            var doc = new XElement("center");
            doc.Add(new XElement("center", "DAILY REPORT"));
            doc.Add(Pair("Terminal", report.Terminal));
            doc.Add(Pair("Till shift", report.TillShift));
            doc.Add(Pair("First", report.FirstTransaction));
            doc.Add(Pair("Last", report.LastTransaction));

            foreach (var details in report.PaymentDetails)
            {
                doc.Add(new XElement("center", details.CardType));
                SetTotals(doc, details.NumberOfPayments, details.TotalPaymentsAmount, details.NumberOfRefunds, details.TotalRefundAmount);
            }

            doc.Add(new XElement("center", "TOTAL"));
            SetTotals(doc, report.NumberOfPayments, report.TotalPaymentsAmount, report.NumberOfRefunds, report.TotalRefundAmount);

            doc.Add(new XElement("cut"));

            return doc;
        }

        /// <summary>
        /// Each row reads count / amount currency: 2 payments totalling 15.5 give "2 / 15.50 " plus
        /// the configured currency. The amount keeps the current culture's decimal mark, unlike
        /// GetIsvAmount.
        /// </summary>
        private static void SetTotals(XElement doc, int payments, decimal paymentsAmount, int refunds, decimal refundAmount)
        {
            doc.Add(Pair("Payments", payments + " / " + paymentsAmount.ToString("0.00") + " " + Properties.Settings.Default.currency));
            doc.Add(Pair("Refunds", refunds + " / " + refundAmount.ToString("0.00") + " " + Properties.Settings.Default.currency));
        }

        /// <summary>
        /// A null right value becomes an empty string because XAttribute rejects a null value. For
        /// example, FirstTransaction is null when the report has no payments.
        /// </summary>
        private static XElement Pair(string left, string right)
        {
            return new XElement("pair", new XAttribute("left", left), new XAttribute("right", right ?? ""));
        }

        /// <summary>
        /// Card type is printed twice, around the SALE: label, and the amount is the response's
        /// text followed by the configured currency.
        /// </summary>
        private static void SetReceipt(XElement doc, txSaleResponse response)
        {
            doc.Add(new XElement("center", DateTime.Now.ToString()));
            doc.Add(new XElement("center", response.cardTypeResp));
            doc.Add(new XElement("center", response.accNumberResp));
            doc.Add(new XElement("center", "SALE:"));
            doc.Add(new XElement("center", response.cardTypeResp));
            doc.Add(new XElement("center", response.amountResp + " " + Properties.Settings.Default.currency));
            doc.Add(new XElement("center", "Transaction approved"));

            doc.Add(new XElement("pair",
                       new XAttribute("left", "TID"),
                       new XAttribute("right", response.eftTidResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "RRN"),
                       new XAttribute("right", response.refNumResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "AUTH"),
                       new XAttribute("right", response.authCodeResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "Order code"),
                       new XAttribute("right", response.orderCode.Trim())));
        }

        /// <summary>
        /// Mirrors the sale receipt under a RETURN: label but prints no amount line.
        /// </summary>
        private static void SetReceipt(XElement doc, txCancelResponse response)
        {
            doc.Add(new XElement("center", DateTime.Now.ToString()));
            doc.Add(new XElement("center", response.cardTypeResp));
            doc.Add(new XElement("center", response.accNumberResp));
            doc.Add(new XElement("center", "RETURN:"));
            doc.Add(new XElement("center", response.cardTypeResp));
            doc.Add(new XElement("center", "Transaction approved"));

            doc.Add(new XElement("pair",
                       new XAttribute("left", "TID"),
                       new XAttribute("right", response.eftTidResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "RRN"),
                       new XAttribute("right", response.refNumResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "AUTH"),
                       new XAttribute("right", response.authCodeResp.Trim())));
            doc.Add(new XElement("pair",
                       new XAttribute("left", "Order code"),
                       new XAttribute("right", response.orderCode.Trim())));
        }
        
        /// <summary>
        /// Both '.' and ',' become the current culture's decimal separator, so "2.5" and "2,5" both
        /// parse as 2.5. A value holding both marks, such as "1,000.50", ends with two separators,
        /// and decimal.Parse throws FormatException.
        /// </summary>
        private static decimal ParseAmount(string amount)
        {
            return decimal.Parse(
                amount.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                    .Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                );
        }
    }
}
