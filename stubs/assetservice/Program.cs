// Stand-in for the asset service, an outside server that 063's Asset360 reaches at the SelsalixApiUrl setting. It holds
// one JSON file an asset in its data folder (ASSETSERVICE_DATA), assets/<AssetId>.json, put there by the asset register:
//   {"Type":…, "Number":…, <the asset's other details, in order>,
//    "Allocations":[{"Customer":…, "CustomerId":…, "ContractId":…, "From":"yyyy-MM-dd", "To":"yyyy-MM-dd" or absent, "Attachment":true|false}],
//    "Sales":[{"Date":"yyyy-MM-dd", "Amount":n}]}   (the sales of the outlets the asset stands in)
// and answers, as JSON arrays of flat rows:
//   GET getAssetDetails?AssetId=     the asset's details, with the outlet it stands in now (the allocation with the
//                                    latest start) as "Allocated To" and "Allocated Date"
//   GET getAssetAllocationHistory?Id=  its allocations in order of start: Sr No, Allocated To, Allocated Date,
//                                    Terminated Date, Attachment, CustomerId, ContractId
//   GET getSales?AssetId=            its sales summed by month: one row a year and month, name (the year), x (Jan…), y
//   GET getAllAssetInformation?AssetNo=&AssetType=&UserId=&status=&…  the assets it holds whose number holds AssetNo, whose
//                                    Type is AssetType and whose outlet now (CustomerId) is UserId, each where given;
//                                    status 1 those allocated now, 2 those not; one row an asset: Id, Asset No, Asset
//                                    Type, Allocated To, Allocated Date (the other filters are not held here)
//   GET GenerateQRCode?Id=           the asset's QR code (its Id) as a PNG, in base64 text
// 404 for an asset it does not hold.
// It also stands in for the mail API at the SelsalixWebAPIURL setting that 204's NonObjectionCertificate posts its NOC
// mails to:
//   POST api/SendMail  [ { "MailFrom", "MailTo", "MailCC", "MailSubject", "MailBody", "MailBodyFormat", … }, … ]: each mail
//                      is handed to the mail server stand-in (stubs/smtp, at SMTP_PORT), and answered
//                      {"Message":"Pending xml write successfully"}, as the class checks it; 500 when a mail is refused.
// Usage: dotnet assetservice.dll [port]   (ASSETSERVICE_PORT, 11095; ASSETSERVICE_DATA, ./assetservice-data)
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ASSETSERVICE_PORT") ?? "11095";
var data = Environment.GetEnvironmentVariable("ASSETSERVICE_DATA") ?? Path.GetFullPath("assetservice-data");
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
await StandInServer.Serve(port, "asset service", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    string body;
    try
    {
        var route = context.Request.Url.AbsolutePath.Trim('/').Split('/').Last().ToLowerInvariant();
        var query = context.Request.QueryString;
        if (route == "sendmail" && context.Request.HttpMethod == "POST") return SendMail(context.Request);
        if (route == "getallassetinformation") return new Reply(200, All(query));
        if (route == "generateqrcode")
            return Asset(query["Id"]) == null ? new Reply(404, "") : new Reply(200, Convert.ToBase64String(new QRCoder.PngByteQRCode(new QRCoder.QRCodeGenerator().CreateQrCode(query["Id"], QRCoder.QRCodeGenerator.ECCLevel.M)).GetGraphic(4)));
        var asset = Asset(route == "getassetallocationhistory" ? query["Id"] : query["AssetId"]);
        if (asset == null) { status = 404; body = "[]"; }
        else if (route == "getassetdetails") body = Details(asset);
        else if (route == "getassetallocationhistory") body = History(asset);
        else if (route == "getsales") body = Sales(asset);
        else { status = 404; body = "[]"; }
    }
    catch (Exception ex) { status = 500; body = JsonSerializer.Serialize(new { error = ex.Message }); }
    return new Reply(status, body);
}

JsonObject Asset(string id)
{
    var file = Path.Combine(data, "assets", Path.GetFileName(id ?? "") + ".json");
    if (string.IsNullOrEmpty(id) || !File.Exists(file)) return null;
    var asset = JsonNode.Parse(File.ReadAllText(file)).AsObject();
    asset["Id"] = id;
    return asset;
}

IEnumerable<JsonObject> Allocations(JsonObject asset) =>
    (asset["Allocations"]?.AsArray() ?? []).Select(a => a.AsObject()).OrderBy(a => (string)a["From"], StringComparer.Ordinal);

string Text(JsonNode node) => node == null ? "" : node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();

string Details(JsonObject asset)
{
    var row = new JsonObject { ["Id"] = Text(asset["Id"]) };
    foreach (var (key, value) in asset)
        if (key != "Id" && key != "Allocations" && key != "Sales") row[key] = Text(value);
    var now = Allocations(asset).LastOrDefault();
    row["Allocated To"] = now == null ? "" : Text(now["Customer"]);
    row["Allocated Date"] = now == null ? "" : Text(now["From"]);
    return new JsonArray(row).ToJsonString(json);
}

string History(JsonObject asset)
{
    var rows = new JsonArray();
    foreach (var a in Allocations(asset))
        rows.Add(new JsonObject
        {
            ["Sr No"] = (rows.Count + 1).ToString(), ["Allocated To"] = Text(a["Customer"]), ["Allocated Date"] = Text(a["From"]),
            ["Terminated Date"] = Text(a["To"]), ["Attachment"] = Text(a["Attachment"]).ToLowerInvariant() == "true" ? "true" : "false",
            ["CustomerId"] = Text(a["CustomerId"]), ["ContractId"] = Text(a["ContractId"])
        });
    return rows.ToJsonString(json);
}

string All(System.Collections.Specialized.NameValueCollection query)
{
    string Q(string key) => query[key] ?? "";
    var rows = new JsonArray();
    var folder = Path.Combine(data, "assets");
    if (!Directory.Exists(folder)) return rows.ToJsonString(json);
    foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
    {
        var asset = Asset(Path.GetFileNameWithoutExtension(file));
        var now = Allocations(asset).LastOrDefault(a => a["To"] == null);
        if (Q("AssetNo") != "" && Text(asset["Number"]).IndexOf(Q("AssetNo"), StringComparison.OrdinalIgnoreCase) < 0) continue;
        if (Q("AssetType") != "" && !string.Equals(Text(asset["Type"]), Q("AssetType"), StringComparison.OrdinalIgnoreCase)) continue;
        if (Q("UserId") != "" && (now == null || Text(now["CustomerId"]) != Q("UserId"))) continue;
        if (Q("status") == "1" && now == null || Q("status") == "2" && now != null) continue;
        rows.Add(new JsonObject
        {
            ["Id"] = Text(asset["Id"]), ["Asset No"] = Text(asset["Number"]), ["Asset Type"] = Text(asset["Type"]),
            ["Allocated To"] = now == null ? "" : Text(now["Customer"]), ["Allocated Date"] = now == null ? "" : Text(now["From"])
        });
    }
    return rows.ToJsonString(json);
}

string Sales(JsonObject asset)
{
    var months = (asset["Sales"]?.AsArray() ?? [])
        .Select(s => (Date: DateTime.ParseExact(Text(s["Date"]), "yyyy-MM-dd", CultureInfo.InvariantCulture), Amount: decimal.Parse(Text(s["Amount"]), CultureInfo.InvariantCulture)))
        .GroupBy(s => (s.Date.Year, s.Date.Month)).OrderBy(g => g.Key);
    var rows = new JsonArray();
    foreach (var m in months)
        rows.Add(new JsonObject
        {
            ["name"] = m.Key.Year.ToString(), ["x"] = CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(m.Key.Month),
            ["y"] = m.Sum(s => s.Amount)
        });
    return rows.ToJsonString(json);
}

// Each mail of the posted list goes on to the mail server stand-in, as the mail API queues it for its mail server.
Reply SendMail(HttpListenerRequest request)
{
    var mails = JsonNode.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()).AsArray();
    using var smtp = new System.Net.Mail.SmtpClient("127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("SMTP_PORT") ?? "15095"));
    foreach (var mail in mails)
    {
        string Field(string name) => ((string)mail[name] ?? "").Replace(';', ',').Trim(',', ' ');
        using var message = new System.Net.Mail.MailMessage { From = new System.Net.Mail.MailAddress(Field("MailFrom")), Subject = (string)mail["MailSubject"] ?? "",
            Body = (string)mail["MailBody"] ?? "", IsBodyHtml = Field("MailBodyFormat").ToUpperInvariant() == "HTML", BodyTransferEncoding = System.Net.Mime.TransferEncoding.SevenBit };
        message.To.Add(Field("MailTo"));
        if (Field("MailCC") != "") message.CC.Add(Field("MailCC"));
        smtp.Send(message);
    }
    return new Reply(200, "{\"Message\":\"Pending xml write successfully\"}");
}
