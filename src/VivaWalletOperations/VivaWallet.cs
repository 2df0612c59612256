/*
 * Sends one sale or refund request to the card terminal over TCP and maps its answer onto a
 * response object. Sale and Cancel only lay out the positional fields. Exchange connects, requires
 * an 810 message first, writes the length-prefixed request, skips any further 810 messages and
 * checks that the next message is a 210 answer. Read and ReadText frame each message by its
 * four-digit length, and a bad length, a missing separator or an early close raises
 * ProtocolViolationException. OnLogWrite receives every message sent or received, plus a card
 * prompt for each 810.
 */
using Resto.Front.Api.VivaWalletPlugin.VivaWalletTypes;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Resto.Front.Api.VivaWalletPlugin.VivaWalletOperations
{
    /// <summary>
    /// Client of the card terminal's ECR protocol: each call is one blocking exchange on its own
    /// connection. Cancelling the token drops the connection, and the call returns null.
    /// </summary>
    public sealed class VivaWallet
    {
        private readonly string ip;
        private readonly int port;

        public event EventHandler<string> OnLogWrite;

        public VivaWallet(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public txSaleResponse Sale(TxSaleRequest request, CancellationToken token)
        {
            // Eleven fields: sessionId, msgType 200, msgCode 00, uniqueTxnId, amount, then "0000",
            // four empty fields and the ISV amount last.
            return Exchange<txSaleResponse>(token, request.sessionId, "200", "00", request.uniqueTxnId, request.amount, "0000", "", "", "", "", request.ISV_amount);
        }

        public txCancelResponse Cancel(txCancelRequest request, CancellationToken token)
        {
            // The refund uses msgCode 04 and puts the sale's orderCode where a sale has its fixed
            // fields, giving seven fields.
            return Exchange<txCancelResponse>(token, request.sessionId, "200", "04", request.uniqueTxnId, request.amount, request.orderCode, request.ISV_amount);
        }

        private T Exchange<T>(CancellationToken token, params string[] fields) where T : TxResponse, new()
        {
            // Cancelling closes the socket, so a blocking Connect or read fails at once. The
            // registration is disposed before the client, so a cancel after the call has ended
            // closes nothing. A token that is already cancelled closes the client before Connect
            // runs.
            using (var client = new TcpClient())
            using (token.Register(client.Close))
            {
                try
                {
                    client.Connect(ip, port);
                    var stream = client.GetStream();

                    // The terminal speaks first. Its greeting carries its code in field 1, and
                    // anything other than 810 ends the call before the request is written.
                    if (Read(stream)[1] != "810")
                        throw new ProtocolViolationException(Resources.strings.ProtocolError);

                    var message = "|" + string.Join("|", fields);
                    // The length counts everything after the four digits, including the leading
                    // separator. For example, "|a|b" has 4 characters and goes out as "0004|a|b".
                    message = message.Length.ToString("0000") + message;
                    // ASCII writes one byte per character, turning any non-ASCII character into
                    // '?', so the character count in the prefix equals the byte count.
                    var bytes = Encoding.ASCII.GetBytes(message);
                    stream.Write(bytes, 0, bytes.Length);
                    OnLogWrite?.Invoke(this, "Sent: " + message);

                    string[] f;
                    // While it waits for the card, the terminal may send more 810 messages, each
                    // logged as a card prompt by Read. The loop keeps reading until some other
                    // message arrives.
                    do
                        f = Read(stream);
                    while (f[1] == "810");

                    // Parsed by position; newer terminals append more fields, and older ones end
                    // before orderCode.
                    if (f.Length < 20 || f[2] != "210")
                        throw new ProtocolViolationException(Resources.strings.ProtocolError);

                    // f[0] is the length prefix, so the answer's own fields start at f[1]. f[10]
                    // and f[12] to f[18] are not kept, and orderCode is null when exactly 20
                    // fields arrive.
                    return new T
                    {
                        respCodeResp = f[4],
                        respMessageResp = f[5],
                        cardTypeResp = f[6],
                        accNumberResp = f[7],
                        refNumResp = f[8],
                        authCodeResp = f[9],
                        amountResp = f[11],
                        eftTidResp = f[19],
                        orderCode = f.Length > 20 ? f[20] : null
                    };
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    // An exception becomes null only when the token was cancelled. Otherwise,
                    // including protocol and socket errors, it reaches the caller.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads one message by its msgLength and returns its fields, msgLength first.
        /// </summary>
        private string[] Read(Stream stream)
        {
            var length = ReadText(stream, 4);
            // A length that does not parse, or a length of zero, is rejected before any body is
            // read.
            if (!int.TryParse(length, out var count) || count == 0)
                throw new ProtocolViolationException(Resources.strings.ProtocolError);

            // The prefix stays in the message, so index 4 must be the first separator, and Split
            // puts the length at f[0].
            var message = length + ReadText(stream, count);
            OnLogWrite?.Invoke(this, "Received: " + message);
            if (message[4] != '|')
                throw new ProtocolViolationException(Resources.strings.ProtocolError);

            var f = message.Split('|');
            // For an 810 only the log differs here. Whether to skip the message is left to
            // Exchange.
            if (f[1] == "810")
                OnLogWrite?.Invoke(this, Resources.strings.PleasePresentCard);
            return f;
        }

        private static string ReadText(Stream stream, int count)
        {
            var buffer = new byte[count];
            // Stream.Read may return fewer bytes than asked for, so the loop repeats until count
            // bytes have arrived. A read of 0 means the peer closed, which is treated as a
            // protocol error.
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new ProtocolViolationException(Resources.strings.ProtocolError);
            return Encoding.ASCII.GetString(buffer);
        }
    }
}
