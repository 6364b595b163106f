// Stand-in for the data exchange API, an outside server that 102's Selsalix80APIClass (189's APIDataExchange) reaches
// at the GetUrl and PostUrl of each call identifier in UploadPath.ini (the folder that the Selsalix80EXEPath setting
// names): it reads each identifier's rows from one and posts them, as a pipe-separated file, to the other.
// It holds one JSON file a route in its data folder (DATAEXCHANGE_DATA), <route>.json: an array of flat rows
// (customers.json, products.json, invoices.json …), put there by the system that owns them; and answers
//   GET <route>                                  its rows: a JSON array, sent as a JSON string (as the class reads it)
//   GET <route>?DistErpCode=&FromDate=&ToDate=   the rows of that distributor (Stockistcode) whose Date (yyyy-MM-dd)
//                                                lies from FromDate to ToDate (dd/MMM/yyyy), both days in
//   POST <route>   multipart/form-data: DeveloperID, UserID, Password and uplTheFile (the file). A post with its three
//                  fields and a file is kept in posted/<route>/<the file's name> (the last of that name wins) and answered
//                  "Uploaded <name>: <n> lines"; 401 when a field is missing, 400 without a file.
// 404 for a route it holds no rows of.
// Usage: dotnet dataexchange.dll [port]   (DATAEXCHANGE_PORT, 16095; DATAEXCHANGE_DATA, ./dataexchange-data)
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DATAEXCHANGE_PORT") ?? "16095";
var data = Environment.GetEnvironmentVariable("DATAEXCHANGE_DATA") ?? Path.GetFullPath("dataexchange-data");
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
await StandInServer.Serve(port, "data exchange API", data, Answer);

Reply Answer(HttpListenerContext context)
{
    try
    {
        var route = Path.GetFileName(context.Request.Url.AbsolutePath.TrimEnd('/')).ToLowerInvariant();
        if (context.Request.HttpMethod == "POST") return Post(route, Parts(context.Request));
        var file = Path.Combine(data, route + ".json");
        if (route == "" || !File.Exists(file)) return new Reply(404, "\"[]\"");
        var rows = JsonNode.Parse(File.ReadAllText(file)).AsArray().Select(r => r.AsObject());
        var query = context.Request.QueryString;
        if (query["DistErpCode"] != null)
        {
            DateTime Day(string text) => DateTime.ParseExact(text, ["dd/MMM/yyyy", "yyyy-MM-dd"], CultureInfo.InvariantCulture, DateTimeStyles.None);
            DateTime from = Day(query["FromDate"]), to = Day(query["ToDate"]);
            rows = rows.Where(r => (string)r["Stockistcode"] == query["DistErpCode"] && Day((string)r["Date"]) >= from && Day((string)r["Date"]) <= to);
        }
        return new Reply(200, JsonSerializer.Serialize(new JsonArray(rows.Select(r => r.DeepClone()).ToArray()).ToJsonString(json), json));
    }
    catch (Exception ex) { return new Reply(500, JsonSerializer.Serialize(new { error = ex.Message })); }
}

Reply Post(string route, Dictionary<string, (string FileName, byte[] Content)> parts)
{
    string Text(string name) => parts.TryGetValue(name, out var p) ? Encoding.UTF8.GetString(p.Content).Trim() : "";
    var missing = new[] { "DeveloperID", "UserID", "Password" }.Where(k => Text(k) == "").ToArray();
    if (missing.Length > 0) return new Reply(401, "Missing " + string.Join(", ", missing), "text/plain");
    if (!parts.TryGetValue("uplTheFile", out var file) || file.FileName == null) return new Reply(400, "No uplTheFile", "text/plain");
    var name = file.FileName.Split('\\', '/').Last();  // the class sends its whole local path as the file's name
    var folder = Path.Combine(data, "posted", route);
    Directory.CreateDirectory(folder);
    File.WriteAllBytes(Path.Combine(folder, name), file.Content);
    var lines = Encoding.UTF8.GetString(file.Content).Split('\n', StringSplitOptions.RemoveEmptyEntries).Count(l => l.Trim() != "");
    return new Reply(200, $"Uploaded {name}: {lines} lines", "text/plain");
}

// The multipart body's parts by name: each part's file name (or null) and its bytes.
Dictionary<string, (string FileName, byte[] Content)> Parts(HttpListenerRequest request)
{
    var boundary = request.ContentType.Split("boundary=")[1].Trim('"');
    using var buffer = new MemoryStream();
    buffer.Write("\r\n"u8);
    request.InputStream.CopyTo(buffer);
    var body = buffer.ToArray();
    var delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
    var parts = new Dictionary<string, (string, byte[])>();
    for (int at = body.AsSpan().IndexOf(delimiter); at >= 0;)
    {
        int start = at + delimiter.Length, next = body.AsSpan(start).IndexOf(delimiter);
        if (next < 0 || body.AsSpan(start).StartsWith("--"u8)) break;
        var part = body.AsSpan(start, next).ToArray();
        int headEnd = part.AsSpan().IndexOf("\r\n\r\n"u8);
        var head = Encoding.UTF8.GetString(part, 0, headEnd);
        string Attr(string name) { var m = System.Text.RegularExpressions.Regex.Match(head, name + "=\"([^\"]*)\""); return m.Success ? m.Groups[1].Value : null; }
        parts[Attr(" name")] = (Attr("filename"), part[(headEnd + 4)..]);
        at = start + next;
    }
    return parts;
}
