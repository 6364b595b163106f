// Stand-in for the user service of the salesmen's mobile app, an outside server that 092's
// SelsalixMiniPlusUserActivationMaster posts a company's activated and deactivated users to, at the
// SelrarenPlusApiUrl setting (api/Data/ZMPUserData) and at the SelrarenPlusOnGoApiUrl setting (the app's on-the-go
// edition, api/Data/ZMPUserDataOnGo). Each route keeps its own users in the data folder (USERDATASERVICE_DATA):
//   POST api/Data/ZMPUserData[OnGo]  { "TokenData", "CompanyAlias", "ParentId", "UserDetails": [ { "UserID", "Name",
//     "UserParentId", "LoginID", "Password", "AreaID", "IsActive" }, … ] }: each user is kept (over what was kept of
//     it) as <route>/<CompanyAlias>/<UserID>.json with the company's ParentId, and the token is answered back as
//     plain text, as the page checks it; a body without a token, a company or users, or a user without an id, is
//     refused with {"Message":"…"} and nothing is kept.
// Usage: dotnet userdataservice.dll [port]   (USERDATASERVICE_PORT, 14095; USERDATASERVICE_DATA, ./userdataservice-data)
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("USERDATASERVICE_PORT") ?? "14095";
var data = Environment.GetEnvironmentVariable("USERDATASERVICE_DATA") ?? Path.GetFullPath("userdataservice-data");
Directory.CreateDirectory(data);
var gate = new object();
await StandInServer.Serve(port, "mobile app user service", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    string body;
    try
    {
        var route = context.Request.Url.AbsolutePath.Trim('/').Split('/').Last().ToLowerInvariant();
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        if (context.Request.HttpMethod != "POST") { status = 405; body = "{\"Message\":\"POST only\"}"; }
        else if (route == "zmpuserdata" || route == "zmpuserdataongo") body = Keep(route == "zmpuserdata" ? "ZMPUserData" : "ZMPUserDataOnGo", JsonNode.Parse(reader.ReadToEnd()).AsObject());
        else { status = 404; body = "{\"Message\":\"No route " + context.Request.Url.AbsolutePath + "\"}"; }
    }
    catch (Exception ex) { status = 500; body = JsonSerializer.Serialize(new { Message = ex.Message }); }
    return new Reply(status, body, status == 200 && !body.StartsWith("{") ? "text/plain; charset=utf-8" : "application/json; charset=utf-8");
}

string Keep(string app, JsonObject request)
{
    string Field(JsonObject o, string name) => o.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString() ?? "";
    string token = Field(request, "TokenData"), company = Path.GetFileName(Field(request, "CompanyAlias").Trim());
    var users = request.FirstOrDefault(p => p.Key.Equals("UserDetails", StringComparison.OrdinalIgnoreCase)).Value as JsonArray;
    if (token == "") return "{\"Message\":\"No token\"}";
    if (company == "") return "{\"Message\":\"No company\"}";
    if (users == null || users.Count == 0) return "{\"Message\":\"No users\"}";
    if (users.Any(u => u is not JsonObject o || Path.GetFileName(Field(o, "UserID").Trim()) == "")) return "{\"Message\":\"A user without an id\"}";
    lock (gate)
    {
        var folder = Directory.CreateDirectory(Path.Combine(data, app, company)).FullName;
        foreach (JsonObject user in users)
        {
            var file = Path.Combine(folder, Path.GetFileName(Field(user, "UserID").Trim()) + ".json");
            var kept = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
            foreach (var (key, value) in user) kept[key] = value?.DeepClone();
            kept["ParentId"] = Field(request, "ParentId");
            kept["LastEdit"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(file, kept.ToJsonString());
        }
    }
    return token;
}
