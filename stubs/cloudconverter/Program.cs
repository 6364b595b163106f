// Stand-in for the cloud converter, an outside server that 082's CloudConverterFilesUpload posts a distributor's
// zipped files to at the CloudConverterEndPoint setting:
//   POST api/CloudConverter/UploadRawData   multipart/form-data: ConverterKey, KeyCode, IntegrationKey (the
//     distributor's keys) and FileBinary (the zip). A request with its three keys and a zip that holds files is kept
//     as the next number n in CLOUDCONVERTER_DATA (n.zip, and n.json: the keys, the zip's name and its entries) and
//     answered {"statusCode":100,"reasonPhrase":"RequestId:n"}; one without a key gets 101 (pending), one whose
//     file is no zip or an empty one 102; 500 when the request can't be read.
// Usage: dotnet cloudconverter.dll [port]   (CLOUDCONVERTER_PORT, 13095; CLOUDCONVERTER_DATA, ./cloudconverter-data)
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CLOUDCONVERTER_PORT") ?? "13095";
var data = Environment.GetEnvironmentVariable("CLOUDCONVERTER_DATA") ?? Path.GetFullPath("cloudconverter-data");
var numbering = new object();
await StandInServer.Serve(port, "cloud converter", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200, code;
    string reason;
    try
    {
        if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.Trim('/').Equals("api/CloudConverter/UploadRawData", StringComparison.OrdinalIgnoreCase))
        { status = 404; code = 404; reason = "No route " + context.Request.Url.AbsolutePath; }
        else (code, reason) = Upload(Parts(context.Request));
    }
    catch (Exception ex) { code = 500; reason = ex.Message; }
    return new Reply(status, JsonSerializer.Serialize(new { statusCode = code, reasonPhrase = reason }));
}

(int, string) Upload(Dictionary<string, (string FileName, byte[] Content)> parts)
{
    string Text(string name) => parts.TryGetValue(name, out var p) ? Encoding.UTF8.GetString(p.Content).Trim() : "";
    var keys = new[] { "ConverterKey", "KeyCode", "IntegrationKey" }.ToDictionary(k => k, Text);
    if (keys.Values.Any(string.IsNullOrEmpty)) return (101, "Pending: " + string.Join(", ", keys.Where(k => k.Value == "").Select(k => k.Key)) + " missing");
    if (!parts.TryGetValue("FileBinary", out var file)) return (102, "No FileBinary");
    string[] entries;
    try { using var zip = new ZipArchive(new MemoryStream(file.Content)); entries = zip.Entries.Select(e => e.FullName).ToArray(); }
    catch (InvalidDataException) { return (102, file.FileName + " is no zip"); }
    if (entries.Length == 0) return (102, file.FileName + " holds no files");
    lock (numbering)
    {
        Directory.CreateDirectory(data);
        var number = Directory.GetFiles(data, "*.zip").Length + 1;
        File.WriteAllBytes(Path.Combine(data, number + ".zip"), file.Content);
        File.WriteAllText(Path.Combine(data, number + ".json"), JsonSerializer.Serialize(new { keys, file.FileName, entries }));
        return (100, "RequestId:" + number);
    }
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
