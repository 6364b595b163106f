// Stand-in for the order service of the mobile ordering app (Torrarix), an outside server that 051's TorrarixUtilities
// reaches at the TorrarixApiUrl setting. It keeps what it is sent in its data folder (ORDERSERVICE_DATA), one XML file
// an entry, numbered in its kind's folder:
//   POST areas/addarea/xml            an area:   kept as areas/<n>.xml,   answered <area_id>n</area_id>
//   POST outlets/addNewOutlet/xml     an outlet: kept as outlets/<n>.xml, answered <outletid>n</outletid>
//   POST payments/addmultiplesales    a sale:    kept as sales/<n>.xml,   answered <payment_id>n</payment_id>
//   GET  orders/listordersapi/{from}/{to}/{count}/{page}  the orders held in orders/*.xml (one <order> a file,
//     put there by the app's users) whose fordate lies from..to (yyyy-MM-dd), <count> a page: <orders>…</orders>
// Usage: dotnet orderservice.dll [port]   (ORDERSERVICE_PORT, 10095; ORDERSERVICE_DATA, ./orderservice-data)
using System.Net;
using System.Text;
using System.Xml.Linq;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ORDERSERVICE_PORT") ?? "10095";
var data = Environment.GetEnvironmentVariable("ORDERSERVICE_DATA") ?? Path.GetFullPath("orderservice-data");
var numbering = new object();
await StandInServer.Serve(port, "order service", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    string body;
    try
    {
        var route = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant().Split('/');
        var input = new StreamReader(context.Request.InputStream).ReadToEnd();
        var post = context.Request.HttpMethod == "POST";
        if (post && route[0] == "areas" && route[1] == "addarea") body = Keep("areas", input, "area_id");
        else if (post && route[0] == "outlets" && route[1] == "addnewoutlet") body = Keep("outlets", input, "outletid");
        else if (post && route[0] == "payments" && route[1] == "addmultiplesales") body = Keep("sales", input, "payment_id");
        else if (!post && route.Length == 6 && route[0] == "orders" && route[1] == "listordersapi") body = Orders(route[2], route[3], int.Parse(route[4]), int.Parse(route[5]));
        else { status = 404; body = "<error>No route " + context.Request.Url.AbsolutePath + "</error>"; }
    }
    catch (Exception ex) { status = 500; body = new XElement("error", ex.Message).ToString(); }
    return new Reply(status, body, "application/xml; charset=utf-8");
}

// The entry must be XML; it is kept as the next number of its kind, which is its id.
string Keep(string kind, string xml, string idTag)
{
    var entry = XDocument.Parse(xml);
    int number;
    lock (numbering)
    {
        var folder = Path.Combine(data, kind);
        Directory.CreateDirectory(folder);
        number = Directory.GetFiles(folder, "*.xml").Length + 1;
        entry.Save(Path.Combine(folder, number + ".xml"));
    }
    return $"<response><{idTag}>{number}</{idTag}></response>";
}

string Orders(string from, string to, int count, int page)
{
    var folder = Path.Combine(data, "orders");
    var orders = (Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : [])
        .Select(f => XElement.Load(f))
        .Where(o => string.CompareOrdinal((string)o.Element("fordate") ?? "", from) >= 0 && string.CompareOrdinal(((string)o.Element("fordate") ?? "").Split(' ')[0], to) <= 0)
        .OrderBy(o => (long)o.Element("id"))
        .Skip((page - 1) * count).Take(count);
    return new XElement("orders", orders).ToString();
}
