// Stand-in for the mail server (SMTP) that 174's ReportIssue sends its mails to through System.Web.Mail, at the
// SMTPSERVER setting and the SMTPPORTNO port: HELO/EHLO, AUTH LOGIN (any user with a password), MAIL FROM, RCPT TO,
// DATA, RSET, QUIT, one line an answer. Each mail is kept as the next number n in SMTP_DATA, n.eml: X-Sender and
// X-Receiver lines (the envelope), then the message as it was sent.
// Usage: dotnet smtp.dll [port]   (SMTP_PORT, 15095; SMTP_DATA, ./smtp-data)
using System.Net;
using System.Net.Sockets;
using System.Text;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SMTP_PORT") ?? "15095";
var data = Environment.GetEnvironmentVariable("SMTP_DATA") ?? Path.GetFullPath("smtp-data");
var numbering = new object();
var listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
listener.Start();
Console.WriteLine($"mail server stand-in on 127.0.0.1:{port}, data in {data}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => { try { Session(client); } catch (Exception ex) { Console.WriteLine(ex.Message); } finally { client.Dispose(); } });
}

void Session(TcpClient client)
{
    var stream = client.GetStream();
    var reader = new StreamReader(stream, Encoding.Latin1);
    var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
    string from = null, user = null;
    var to = new List<string>();
    writer.WriteLine("220 127.0.0.1 mail stand-in ready");
    for (string line; (line = reader.ReadLine()) != null;)
    {
        var verb = line.Split(' ')[0].ToUpperInvariant();
        if (verb is "HELO" or "EHLO") writer.WriteLine("250 127.0.0.1");
        else if (line.StartsWith("AUTH LOGIN", StringComparison.OrdinalIgnoreCase))
        {
            writer.WriteLine("334 VXNlcm5hbWU6");
            user = reader.ReadLine();
            writer.WriteLine("334 UGFzc3dvcmQ6");
            var password = reader.ReadLine();
            writer.WriteLine(string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password) ? "535 Authentication failed" : "235 Authenticated");
        }
        else if (line.StartsWith("MAIL FROM:", StringComparison.OrdinalIgnoreCase)) { from = Address(line); to.Clear(); writer.WriteLine("250 OK"); }
        else if (line.StartsWith("RCPT TO:", StringComparison.OrdinalIgnoreCase))
        {
            if (from == null) { writer.WriteLine("503 MAIL FROM first"); continue; }
            to.Add(Address(line)); writer.WriteLine("250 OK");
        }
        else if (verb == "DATA")
        {
            if (to.Count == 0) { writer.WriteLine("503 RCPT TO first"); continue; }
            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
            var message = new StringBuilder();
            for (string text; (text = reader.ReadLine()) != null && text != ".";)
                message.Append(text.StartsWith("..") ? text[1..] : text).Append("\r\n");
            var number = Keep(from, to, message.ToString());
            from = null; to.Clear();
            writer.WriteLine($"250 OK queued as {number}");
        }
        else if (verb == "RSET") { from = null; to.Clear(); writer.WriteLine("250 OK"); }
        else if (verb == "NOOP") writer.WriteLine("250 OK");
        else if (verb == "QUIT") { writer.WriteLine("221 Bye"); return; }
        else writer.WriteLine("502 Command not implemented");
    }
}

static string Address(string line) => line[(line.IndexOf(':') + 1)..].Trim().Trim('<', '>').Trim();

int Keep(string from, List<string> to, string message)
{
    lock (numbering)
    {
        Directory.CreateDirectory(data);
        var number = Directory.GetFiles(data, "*.eml").Length + 1;
        var envelope = "X-Sender: " + from + "\r\n" + string.Concat(to.Select(t => "X-Receiver: " + t + "\r\n"));
        File.WriteAllText(Path.Combine(data, number + ".eml"), envelope + message, Encoding.Latin1);
        return number;
    }
}
