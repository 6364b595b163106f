// Stand-in for the service-request desk (the Smile service), an outside server that 058's ServiceRequest
// page reaches at the SmileServiceApiURL setting. It keeps what it is sent in its data folder (SMILESERVICE_DATA):
//   POST ServiceRequest  { "clientAlias", "distributorERPCode", "request" }: takes the request as the next
//     number, kept as <number>.json, and answers [{"Status":"true","RequestId":"<number>"}]; a request
//     without a client or a text is refused: [{"Status":"false","RequestId":""}].
//   POST api/UploadFiles  a multipart body with one file, the request's number in the header requestId and
//     the file's name in FileName: kept as <number>/<FileName>; 404 for a request it does not hold.
// Usage: dotnet smileservice.dll [port]   (SMILESERVICE_PORT, 9095; SMILESERVICE_DATA, ./smileservice-data)
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SMILESERVICE_PORT") ?? "9095";
var data = Environment.GetEnvironmentVariable("SMILESERVICE_DATA") ?? Path.GetFullPath("smileservice-data");
Directory.CreateDirectory(data);
var numbering = new object();
await StandInServer.Serve(port, "service-request desk", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    string body;
    try
    {
        var route = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
        using var input = new MemoryStream();
        context.Request.InputStream.CopyTo(input);
        if (context.Request.HttpMethod != "POST") { status = 405; body = "\"POST only\""; }
        else if (route.EndsWith("api/uploadfiles")) { status = Upload(context.Request, input.ToArray()); body = status == 200 ? "true" : "false"; }
        else if (route.EndsWith("servicerequest")) body = Take(JsonNode.Parse(input.ToArray()).AsObject());
        else { status = 404; body = "\"No route " + context.Request.Url.AbsolutePath + "\""; }
    }
    catch (Exception ex) { status = 500; body = JsonSerializer.Serialize(ex.Message); }
    return new Reply(status, body);
}

string Take(JsonObject request)
{
    string Field(string name) => request.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString() ?? "";
    if (Field("clientAlias").Trim() == "" || Field("request").Trim() == "")
        return "[{\"Status\":\"false\",\"RequestId\":\"\"}]";
    int number;
    lock (numbering)
    {
        number = Directory.GetFiles(data, "*.json").Length + 1;
        File.WriteAllText(Path.Combine(data, number + ".json"), new JsonObject
        {
            ["RequestId"] = number, ["ClientAlias"] = Field("clientAlias"),
            ["DistributorERPCode"] = Field("distributorERPCode"), ["Request"] = Field("request")
        }.ToJsonString());
    }
    return $"[{{\"Status\":\"true\",\"RequestId\":\"{number}\"}}]";
}

// The body's one file: the bytes between the first part's headers and the next boundary.
int Upload(HttpListenerRequest request, byte[] body)
{
    var number = request.Headers["requestId"] ?? "";
    var name = Path.GetFileName(request.Headers["FileName"] ?? "");
    if (!int.TryParse(number, out _) || !File.Exists(Path.Combine(data, number + ".json")) || name == "") return 404;
    var boundary = Encoding.ASCII.GetBytes("\r\n--" + request.ContentType.Split("boundary=")[1].Trim('"'));
    int start = body.AsSpan().IndexOf("\r\n\r\n"u8) + 4;
    int end = body.AsSpan(start).IndexOf(boundary);
    if (start < 4 || end < 0) return 400;
    Directory.CreateDirectory(Path.Combine(data, number));
    File.WriteAllBytes(Path.Combine(data, number, name), body[start..(start + end)]);
    return 200;
}
