// Stand-in for the user service of the salesmen's mobile app, an outside server that 092's
// SelsalixMiniPlusUserActivationMaster posts a company's activated and deactivated users to, at the
// SelrarenPlusApiUrl setting (api/Data/ZMPUserData) and at the SelrarenPlusOnGoApiUrl setting (the app's on-the-go
// edition, api/Data/ZMPUserDataOnGo). Each route keeps its own users in the data folder (USERDATASERVICE_DATA):
//   POST api/Data/ZMPUserData[OnGo]  { "TokenData", "CompanyAlias", "ParentId", "UserDetails": [ { "UserID", "Name",
//     "UserParentId", "LoginID", "Password", "AreaID", "IsActive" }, … ] }: each user is kept (over what was kept of
//     it) as <route>/<CompanyAlias>/<UserID>.json with the company's ParentId, and the token is answered back as
//     plain text, as the page checks it; a body without a token, a company or users, or a user without an id, is
//     refused with {"Message":"…"} and nothing is kept.
// It also stands in for the app's own (Selraren) user service at the SelrarenApiUrl setting, which 239's
// BranchWiseExecutive sends its executives to:
//   POST ActivateDeactivateUser  [ { "UserID", "Name", "LoginID", "Password", "DeviceID", "ClientID", "AreaID",
//     "IsActive" }, … ]: each user is kept (over what was kept of it) as Selraren/<ClientID>/<UserID>.json;
//   PUT ClearDeviceID  { "UserID", "ClientID", … }: the kept user's DeviceID is emptied.
//   Both answer {"data":{"strMsg","erroeMsg","statusCode"}}, erroeMsg null when done; a user without a client or an
//   id is answered with its erroeMsg and nothing is kept.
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
        if (route == "activatedeactivateuser" && context.Request.HttpMethod == "POST") body = KeepSelraren(JsonNode.Parse(reader.ReadToEnd()).AsArray(), false);
        else if (route == "cleardeviceid" && context.Request.HttpMethod == "PUT") body = KeepSelraren(new JsonArray(JsonNode.Parse(reader.ReadToEnd())), true);
        else if (context.Request.HttpMethod != "POST") { status = 405; body = "{\"Message\":\"POST only\"}"; }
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

string KeepSelraren(JsonArray users, bool clearDevice)
{
    string Field(JsonObject o, string name) => o.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString() ?? "";
    string Answer(string message, string error) => new JsonObject { ["data"] = new JsonObject { ["strMsg"] = message, ["erroeMsg"] = error, ["statusCode"] = error == null ? "200" : "400" } }.ToJsonString();
    if (users.Any(u => u is not JsonObject o || Path.GetFileName(Field(o, "ClientID").Trim()) == "" || Path.GetFileName(Field(o, "UserID").Trim()) == "")) return Answer("", "A user without a client or an id");
    lock (gate)
    {
        foreach (JsonObject user in users)
        {
            var folder = Directory.CreateDirectory(Path.Combine(data, "Selraren", Path.GetFileName(Field(user, "ClientID").Trim()))).FullName;
            var file = Path.Combine(folder, Path.GetFileName(Field(user, "UserID").Trim()) + ".json");
            var kept = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
            if (clearDevice) kept["DeviceID"] = "";
            else foreach (var (key, value) in user) kept[key] = value?.DeepClone();
            kept["LastEdit"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(file, kept.ToJsonString());
        }
    }
    return Answer(clearDevice ? "Device id cleared" : "Users updated", null);
}
