// Stand-in for the card terminal, a device that can't be had here: it speaks the terminal's ECR
// protocol (shared/viva-ecr.md) on 127.0.0.1. Run: mono VivaTerminal.exe [port] [limit]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VivaTerminal
{
    public sealed class Terminal : IDisposable
    {
        private readonly TcpListener listener;
        private readonly decimal limit;
        private readonly string cardType, cardNumber;
        private readonly Random random = new Random();
        // orderCode of each approved sale, with the amount that may still be refunded.
        private readonly Dictionary<string, decimal> sales = new Dictionary<string, decimal>();
        private int counter;
        private long lastOrderCode = 109113919500000;

        public Terminal(int port, decimal limit = 1000m, string cardType = "VISA", string cardNumber = "406001******4011")
        {
            this.limit = limit;
            this.cardType = cardType;
            this.cardNumber = cardNumber;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Waits this long before answering, so a client can cancel meanwhile.</summary>
        public TimeSpan Delay { get; set; }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var limit = args.Length > 1 ? decimal.Parse(args[1], CultureInfo.InvariantCulture) : 1000m;
            using (var terminal = new Terminal(port, limit))
            {
                Console.WriteLine("Card terminal stand-in listening on 127.0.0.1:" + terminal.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => listener.Stop();

        private void Listen()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // stopped
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    Send(stream, "810", "00", Interlocked.Increment(ref counter).ToString("000000"));

                    var header = Read(stream, 4);
                    if (header == null)
                        return; // closed without a request
                    stream.ReadTimeout = 1000;
                    string body = null;
                    if (int.TryParse(header, out var length))
                        try { body = Read(stream, length); } catch (IOException) { }
                    Console.WriteLine("Received: " + header + body);

                    var f = (header + body).Split('|');
                    var answer = Answer(f, body == null || stream.DataAvailable || !body.StartsWith("|"));
                    Thread.Sleep(Delay);
                    Send(stream, answer);
                }
                catch (IOException) { } // the client dropped the connection
            }
        }

        private string[] Answer(string[] f, bool wrongLength)
        {
            var msgCode = f.Length > 3 ? f[3] : "00";
            string[] Response(string code, string message, string amount = "", string orderCode = "", string stan = "000000", string auth = "") =>
                new[] { f.Length > 1 ? f[1] : "000000", "210", msgCode, code, message, cardType, cardNumber, stan, auth, "000001", amount, "1010", "00", "00", "00", "00", "00", "00", "    16038894", orderCode };

            if (wrongLength)
                return Response("KO", "msgLength does not match the message");
            if (f[2] != "200" || !(msgCode == "00" && f.Length == 12 || msgCode == "04" && f.Length == 8))
                return Response("KO", "Unknown msgType or msgCode");
            if (!decimal.TryParse(f[5], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var sum))
                return Response("KO", "Invalid amount");

            lock (sales)
            {
                if (msgCode == "00" && sum > limit)
                    return Response("61", "Exceeds amount limit", f[5]);
                if (msgCode == "04" && !sales.ContainsKey(f[6]))
                    return Response("KO", "Unknown order code");
                if (msgCode == "04" && sales[f[6]] < sum)
                    return Response("KO", "Amount exceeds what is left of the sale");

                if (msgCode == "04")
                    sales[f[6]] -= sum;
                var orderCode = (++lastOrderCode).ToString();
                if (msgCode == "00")
                    sales[orderCode] = sum;
                return Response("00", "Contactless/None~RRN:" + random.Next(100000, 999999) + random.Next(100000, 999999), f[5], orderCode,
                    random.Next(1000000).ToString("000000"), random.Next(1000000).ToString("000000"));
            }
        }

        private static void Send(Stream stream, params string[] fields)
        {
            var message = "|" + string.Join("|", fields);
            message = message.Length.ToString("0000") + message;
            var bytes = Encoding.ASCII.GetBytes(message);
            stream.Write(bytes, 0, bytes.Length);
            Console.WriteLine("Sent: " + message);
        }

        /// <summary>Reads exactly count characters, or gives null when the client closes first.</summary>
        private static string Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return Encoding.ASCII.GetString(buffer);
        }
    }
}
