// Stand-in for the claims service (ProClaimz), an outside server that the pages reach through
// 164_DTOClass's ProClaimzAPI at the ProClaimzApiUrl setting. It answers the routes the built pages
// call, from the schemes it holds: one JSON file a scheme in its data folder (PROCLAIMZ_DATA),
//   { "SchemeId": 1, "SchemeName": "…",
//     "Beneficiaries": [ { "BeneficiaryId": "…", "BeneficiaryName": "…", "ParentId": "…" } ],
//     "Targets": [ { "BeneficiaryId": "…", "Date": "2026-01-31", "Target": 100, "Achievement": 80 } ] }
// and the proofs of delivery it holds, one JSON file each in the data folder's pod/ (POD/GetPODData):
//   { "UniqueKey": "…", "Type": 1 (invoice) or 2 (claim), "DistributorId": "…", "UploadedType": 1 (yet to be uploaded),
//     2 (uploaded) or 3 (already uploaded), "VoucherNumber": "…", "VoucherDate": "…" (an invoice's), "Distributor": "…",
//     "ClaimFromDate": "…" (a claim's), "Customerid": "…", "CustomerName": "…" }
// and its single sign-on users, one JSON file each in the data folder's users/ ({ "LoginEmailId": "…", "Password": "…" }):
// menu/CheckLoginExistsInProclaimz answers the user (an empty body when there is none), Login/UserLogin a token for the
// mail and password (empty when they do not match), and its site (Reports?ProclaimToken=) whose reports the token opens.
// Its own menus and roles, for the single-sign-on users that ControlAccessRights gives them to: menu/menus.json
// ([ { "MenuId": 1, "MenuName": "…" } ]) and menu/roles.json ([ { "Id": 1, "Role Name": "…" } ]) in the data folder;
// each single-sign-on user it keeps as sso/<its id>.json (the program's user id, ClientUserId, its RoleId and MenuIds).
// The schemes that the dashboard shows (Scheme/GetSchemesForDashboard, Scheme/UpdateDashboardSchemes) it keeps in
// dashboard/schemes.json ({ "<SchemeId>": true }).
// Usage: dotnet proclaimz.dll [port]   (PROCLAIMZ_PORT, 8095; PROCLAIMZ_DATA, ./proclaimz-data)
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PROCLAIMZ_PORT") ?? "8095";
var data = Environment.GetEnvironmentVariable("PROCLAIMZ_DATA") ?? Path.GetFullPath("proclaimz-data");
Directory.CreateDirectory(data);
var tokens = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
var dashboardLock = new object();
await StandInServer.Serve(port, "claims service", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    JsonNode body;
    try
    {
        var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        var route = string.Join("/", path.Skip(Math.Max(0, path.Length - 2))).ToLowerInvariant();
        var last = path[^1];
        if (route == "claimreport/getcontrolfortargetonaidreport")
            body = Controls();
        else if (route == "claimreport/getcontrolforchampionshipreport")
            body = ChampionshipControls();
        else if (path.Length >= 3 && path[^3].Equals("ClaimReport", StringComparison.OrdinalIgnoreCase)
                 && path[^2].Equals("GetBeneficiaryForScheme", StringComparison.OrdinalIgnoreCase))
            body = Beneficiaries(last);
        else if (route == "claimreport/targetonaidreport" && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = TargetOnAID(JsonNode.Parse(reader.ReadToEnd()).AsObject());
            if (body.AsArray().Count == 0) status = 404;
        }
        else if (route == "claimreport/areawisechampionshipreport" && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = Championship(JsonNode.Parse(reader.ReadToEnd()).AsObject());
            if (body.AsArray().Count == 0) status = 404;
        }
        else if (route == "schemereport/schemeimpactanalysisreport" && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = SchemeImpact(JsonNode.Parse(reader.ReadToEnd()).AsObject());
            if (body.AsArray().Count == 0) status = 404;
        }
        else if ((route == "menu/checkloginexistsinproclaimz" || route == "login/userlogin") && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            return SignOn(route, JsonNode.Parse(reader.ReadToEnd()).AsObject());
        }
        else if (route == "reports")
            return Reports(context.Request.QueryString["ProclaimToken"] ?? "");
        else if (route == "pod/getpoddata" && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = PODs(JsonNode.Parse(reader.ReadToEnd()).AsObject());
        }
        else if (route == "menu/getsinglesignonuserdetails")
            body = SingleSignOnUser(context.Request.QueryString["clientUserId"]);
        else if (path.Length >= 3 && path[^3].Equals("menu", StringComparison.OrdinalIgnoreCase)
                 && path[^2].Equals("GetMenuAccessRightDetails", StringComparison.OrdinalIgnoreCase))
            body = MenuAccessRights(last);
        else if (route == "role/searchrole" && context.Request.HttpMethod == "POST")
            body = new JsonObject { ["Table"] = new JsonArray(), ["Table1"] = Load("roles.json") };
        else if ((route == "menu/createsinglesignonuser" || route == "menu/addmenu" || route == "menu/updatemenu") && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var ask = JsonNode.Parse(reader.ReadToEnd()).AsObject();
            body = route == "menu/createsinglesignonuser" ? CreateSingleSignOnUser(ask) : GiveMenus(ask);
        }
        else if (route == "scheme/getschemesfordashboard")
            body = DashboardSchemes();
        else if (route == "scheme/updatedashboardschemes" && context.Request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = UpdateDashboardSchemes(JsonNode.Parse(reader.ReadToEnd()).AsArray());
        }
        else { status = 404; body = new JsonObject { ["Message"] = "No route " + context.Request.Url.AbsolutePath }; }
    }
    catch (FormatException ex) { status = 400; body = new JsonObject { ["Message"] = ex.Message }; }
    catch (Exception ex) { status = 500; body = new JsonObject { ["Message"] = ex.Message }; }
    return new Reply(status, body.ToJsonString());
}

IEnumerable<JsonObject> Schemes() =>
    Directory.GetFiles(data, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject());

static string Text(JsonNode node) => node?.ToString() ?? "";

// The report's filters, as a form of the claims service describes them; the scheme list is what it holds.
JsonArray Controls()
{
    var schemes = new JsonArray(Schemes().OrderBy(s => Text(s["SchemeName"]))
        .Select(s => (JsonNode)new JsonObject { ["SchemeId"] = s["SchemeId"].DeepClone(), ["SchemeName"] = Text(s["SchemeName"]) }).ToArray());
    JsonObject Control(string label, string type, string value, string display, JsonArray values) => new JsonObject
    {
        ["TableName"] = "TargetOnAIDReport", ["LabelName"] = label, ["DataType"] = type, ["DefaultValues"] = values,
        ["DisplayExpr"] = display, ["ValueExpr"] = value, ["DataValues"] = "", ["Validations"] = new JsonArray()
    };
    return new JsonArray(
        Control("Scheme", "dropdown", "SchemeId", "SchemeName", schemes),
        Control("Beneficiary", "dropdown", "BeneficiaryId", "BeneficiaryName", new JsonArray()),
        Control("From Date", "date", "FromDate", "", new JsonArray()),
        Control("To Date", "date", "ToDate", "", new JsonArray()),
        Control("Include Child", "checkbox", "IsChild", "", new JsonArray()));
}

JsonArray Beneficiaries(string schemeId)
{
    var scheme = Schemes().FirstOrDefault(s => Text(s["SchemeId"]) == schemeId);
    if (scheme == null) return new JsonArray();
    return new JsonArray(scheme["Beneficiaries"].AsArray().OrderBy(b => Text(b["BeneficiaryName"]))
        .Select(b => (JsonNode)new JsonObject { ["BeneficiaryId"] = Text(b["BeneficiaryId"]), ["BeneficiaryName"] = Text(b["BeneficiaryName"]) }).ToArray());
}

// Two decimals always (50.00), so that every row of a column reads as the same type.
static decimal Amount(double value) => decimal.Parse(value.ToString("0.00", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

static DateTime? Day(JsonNode node)
{
    var text = Text(node).Trim();
    if (text == "") return null;
    if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)) return day.Date;
    throw new FormatException("Not a date: " + text);
}

// Each beneficiary's target and achievement over the dates, for the schemes asked for (by id or name; none:
// all) and the beneficiaries asked for (none: all), with those below them when IsChild is set.
JsonArray TargetOnAID(JsonObject ask)
{
    var schemesAsked = ask["SchemeId"]?.AsArray().Select(Text).ToList() ?? new List<string>();
    var asked = ask["BeneficiaryId"]?.AsArray().Select(Text).ToList() ?? new List<string>();
    DateTime? from = Day(ask["FromDate"]), to = Day(ask["ToDate"]);
    bool withChildren = ask["IsChild"]?.GetValue<bool>() ?? false;
    var rows = new JsonArray();
    foreach (var scheme in Schemes().Where(s => schemesAsked.Count == 0 || schemesAsked.Contains(Text(s["SchemeId"]))
                                              || schemesAsked.Contains(Text(s["SchemeName"]), StringComparer.OrdinalIgnoreCase))
                                    .OrderBy(s => Text(s["SchemeName"])))
    {
        var people = scheme["Beneficiaries"].AsArray().Select(b => b.AsObject()).ToList();
        var chosen = new HashSet<string>(asked.Count == 0 ? people.Select(b => Text(b["BeneficiaryId"])) : asked);
        for (bool grew = withChildren; grew;)
        {
            var below = people.Where(b => chosen.Contains(Text(b["ParentId"])) && !chosen.Contains(Text(b["BeneficiaryId"]))).ToList();
            foreach (var b in below) chosen.Add(Text(b["BeneficiaryId"]));
            grew = below.Count > 0;
        }
        var targets = scheme["Targets"].AsArray().Where(t => { var d = Day(t["Date"]); return (from == null || d >= from) && (to == null || d <= to); }).ToList();
        foreach (var b in people.Where(b => chosen.Contains(Text(b["BeneficiaryId"]))).OrderBy(b => Text(b["BeneficiaryName"])))
        {
            var own = targets.Where(t => Text(t["BeneficiaryId"]) == Text(b["BeneficiaryId"])).ToList();
            if (own.Count == 0) continue;
            double target = own.Sum(t => t["Target"].GetValue<double>()), achieved = own.Sum(t => t["Achievement"].GetValue<double>());
            rows.Add(new JsonObject
            {
                ["Scheme"] = Text(scheme["SchemeName"]), ["Beneficiary"] = Text(b["BeneficiaryName"]),
                ["Target"] = Amount(target), ["Achievement"] = Amount(achieved),
                ["Achievement %"] = Amount(target == 0 ? 0 : achieved * 100 / target)
            });
        }
    }
    return rows;
}

// The championship report's filter: the schemes, as Name and SchemeId.
JsonArray ChampionshipControls() => new JsonArray(new JsonObject
{
    ["TableName"] = "ChampionshipReport", ["LabelName"] = "Scheme", ["DataType"] = "dropdown", ["DisplayExpr"] = "Name", ["ValueExpr"] = "SchemeId",
    ["DataValues"] = "", ["Validations"] = new JsonArray(),
    ["DefaultValues"] = new JsonArray(Schemes().OrderBy(s => Text(s["SchemeName"]))
        .Select(s => (JsonNode)new JsonObject { ["SchemeId"] = s["SchemeId"].DeepClone(), ["Name"] = Text(s["SchemeName"]) }).ToArray())
});

// The championship: each beneficiary (area) of the schemes asked for, ranked by its achievement % over the dates.
JsonArray Championship(JsonObject ask)
{
    var rows = TargetOnAID(new JsonObject { ["SchemeId"] = ask["SchemeId"]?.DeepClone(), ["FromDate"] = ask["FromDate"]?.DeepClone(), ["ToDate"] = ask["ToDate"]?.DeepClone() })
        .Select(r => r.AsObject()).OrderByDescending(r => r["Achievement %"].GetValue<decimal>()).ToList();
    var ranked = new JsonArray();
    for (int i = 0; i < rows.Count; i++)
        ranked.Add(new JsonObject { ["Rank"] = i + 1, ["Scheme"] = Text(rows[i]["Scheme"]), ["Area"] = Text(rows[i]["Beneficiary"]),
            ["Target"] = rows[i]["Target"].DeepClone(), ["Achievement"] = rows[i]["Achievement"].DeepClone(), ["Achievement %"] = rows[i]["Achievement %"].DeepClone() });
    return ranked;
}

// The proofs of delivery of the distributor, of the type and upload state asked for, dated (an invoice by its date, a
// claim by its from date) within the dates asked for.
JsonArray PODs(JsonObject ask)
{
    var folder = Path.Combine(data, "pod");
    DateTime? from = Day(ask["FromDate"]), to = Day(ask["ToDate"]);
    var rows = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject()) : Enumerable.Empty<JsonObject>();
    return new JsonArray(rows.Where(p => Text(p["Type"]) == Text(ask["Type"]) && Text(p["DistributorId"]) == Text(ask["DistributorId"])
                                         && Text(p["UploadedType"]) == Text(ask["UploadedType"]))
        .Select(p => (p, day: Day(Text(p["Type"]) == "1" ? p["VoucherDate"] : p["ClaimFromDate"])))
        .Where(x => (from == null || x.day >= from) && (to == null || x.day <= to)).OrderBy(x => x.day)
        .Select(x => (JsonNode)new JsonObject
        {
            ["UniqueKey"] = Text(x.p["UniqueKey"]), ["Customerid"] = Text(x.p["Customerid"]), ["CustomerName"] = Text(x.p["CustomerName"]),
            ["VoucherNumber"] = Text(x.p["VoucherNumber"]), ["VoucherDate"] = Text(x.p["VoucherDate"]),
            ["Distributor"] = Text(x.p["Distributor"]), ["ClaimFromDate"] = Text(x.p["ClaimFromDate"])
        }).ToArray());
}

// The scheme impact over the months asked for (FromMonthYear to ToMonthYear, "01-Apr-2026" to "30-Jun-2026"): each
// scheme's beneficiaries with a target in those months, their target and achievement, and the achievement %.
JsonArray SchemeImpact(JsonObject ask)
{
    var rows = TargetOnAID(new JsonObject { ["FromDate"] = ask["FromMonthYear"]?.DeepClone(), ["ToDate"] = ask["ToMonthYear"]?.DeepClone() })
        .Select(r => r.AsObject()).GroupBy(r => Text(r["Scheme"]));
    return new JsonArray(rows.Select(g =>
    {
        double target = g.Sum(r => (double)r["Target"].GetValue<decimal>()), achieved = g.Sum(r => (double)r["Achievement"].GetValue<decimal>());
        return (JsonNode)new JsonObject { ["Scheme"] = g.Key, ["Beneficiaries"] = g.Count(), ["Target"] = Amount(target),
            ["Achievement"] = Amount(achieved), ["Achievement %"] = Amount(target == 0 ? 0 : achieved * 100 / target) };
    }).ToArray());
}

// The single sign-on user of the mail asked for; the log in gives a token (kept while the stand-in runs) when the
// password matches. Either answers an empty body when there is no such user, as the service does.
Reply SignOn(string route, JsonObject ask)
{
    var file = Path.Combine(data, "users", Text(ask["LoginEmailId"]).Trim().ToLowerInvariant() + ".json");
    var user = Text(ask["LoginEmailId"]).Trim() != "" && File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : null;
    if (user == null) return new Reply(200, "", "text/plain; charset=utf-8");
    if (route == "menu/checkloginexistsinproclaimz")
        return new Reply(200, new JsonObject { ["LoginEmailId"] = Text(user["LoginEmailId"]) }.ToJsonString());
    if (Text(user["Password"]) != Text(ask["Password"])) return new Reply(200, "", "text/plain; charset=utf-8");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = Text(user["LoginEmailId"]);
    return new Reply(200, token, "text/plain; charset=utf-8");
}

// The service's site, opened with a token: the reports of the user it was given to.
Reply Reports(string token) => tokens.TryGetValue(token, out var mail)
    ? new Reply(200, $"<html><body><h1>ProClaimz reports</h1><p>Signed in as {WebUtility.HtmlEncode(mail)}</p></body></html>", "text/html; charset=utf-8")
    : new Reply(401, "<html><body><p>Not signed in</p></body></html>", "text/html; charset=utf-8");

JsonArray Load(string name) =>
    File.Exists(Path.Combine(data, "menu", name)) ? JsonNode.Parse(File.ReadAllText(Path.Combine(data, "menu", name))).AsArray() : new JsonArray();

string SsoFolder() => Directory.CreateDirectory(Path.Combine(data, "sso")).FullName;

IEnumerable<JsonObject> SsoUsers() => Directory.GetFiles(SsoFolder(), "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject());

static long Number(JsonNode node) => long.TryParse(Text(node), out var n) ? n : 0;

// The single-sign-on user made for the program's user (UserId 0 and RoleId 0 when there is none).
JsonObject SingleSignOnUser(string clientUserId)
{
    var user = SsoUsers().FirstOrDefault(u => Number(u["ClientUserId"]) == Number(clientUserId));
    return new JsonObject { ["UserId"] = user == null ? 0 : Number(user["UserId"]), ["RoleId"] = user == null ? 0 : Number(user["RoleId"]) };
}

// Its menus, as a form whose MenuId control offers them, each marked IsSelected when the user has it.
JsonObject MenuAccessRights(string userId)
{
    var file = Path.Combine(SsoFolder(), Number(userId) + ".json");
    var given = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))["MenuIds"].AsArray().Select(Number).ToList() : new List<long>();
    var menus = new JsonArray(Load("menus.json").Select(m => (JsonNode)new JsonObject
        { ["MenuId"] = Number(m["MenuId"]), ["MenuName"] = Text(m["MenuName"]), ["IsSelected"] = given.Contains(Number(m["MenuId"])) }).ToArray());
    return new JsonObject { ["Controls"] = new JsonArray(new JsonObject
    {
        ["TableName"] = "Menu", ["LabelName"] = "Menu", ["DataType"] = "checkbox", ["DefaultValues"] = menus,
        ["DisplayExpr"] = "MenuName", ["ValueExpr"] = "MenuId", ["DataValues"] = "", ["Validations"] = new JsonArray()
    }) };
}

// Makes the program's user (its UserMaster row, UserId the program's id) a single-sign-on user with the role given.
JsonObject CreateSingleSignOnUser(JsonObject ask)
{
    long id = SsoUsers().Select(u => Number(u["UserId"])).DefaultIfEmpty(0).Max() + 1;
    var user = new JsonObject { ["UserId"] = id, ["ClientUserId"] = Number(ask["UserId"]), ["UserName"] = Text(ask["UserName"]),
        ["RoleId"] = Number(ask["RoleId"]), ["MenuIds"] = new JsonArray() };
    File.WriteAllText(Path.Combine(SsoFolder(), id + ".json"), user.ToJsonString());
    return new JsonObject { ["UserId"] = id, ["RoleId"] = user["RoleId"].DeepClone() };
}

// The schemes that the dashboard shows, as they are marked in the data folder's dashboard/schemes.json ({ "<SchemeId>": true }).
string DashboardFile() => Path.Combine(Directory.CreateDirectory(Path.Combine(data, "dashboard")).FullName, "schemes.json");

JsonObject Dashboard() => File.Exists(DashboardFile()) ? JsonNode.Parse(File.ReadAllText(DashboardFile())).AsObject() : new JsonObject();

// Every scheme it holds, each with whether the dashboard shows it, as a form's control (Scheme/GetSchemesForDashboard).
JsonObject DashboardSchemes()
{
    JsonObject shown;
    lock (dashboardLock) shown = Dashboard();
    var schemes = new JsonArray(Schemes().OrderBy(s => Text(s["SchemeName"])).Select(s => (JsonNode)new JsonObject
        { ["SchemeId"] = Text(s["SchemeId"]), ["SchemeName"] = Text(s["SchemeName"]), ["IsDashboardScheme"] = shown[Text(s["SchemeId"])]?.GetValue<bool>() ?? false }).ToArray());
    return new JsonObject { ["ValueExpr"] = "SchemeId", ["DisplayExpr"] = "SchemeName", ["DefaultValues"] = schemes };
}

// Marks each scheme posted ([ { "SchemeId": "…", "IsDashboardScheme": true } ]) shown on the dashboard or not.
JsonObject UpdateDashboardSchemes(JsonArray schemes)
{
    lock (dashboardLock)
    {
        var shown = Dashboard();
        foreach (var scheme in schemes) shown[Text(scheme["SchemeId"])] = scheme["IsDashboardScheme"]?.GetValue<bool>() ?? false;
        File.WriteAllText(DashboardFile(), shown.ToJsonString());
    }
    return new JsonObject { ["Updated"] = schemes.Count };
}

// Gives the single-sign-on user the menus named ("1,3"), in place of those it had.
JsonObject GiveMenus(JsonObject ask)
{
    var file = Path.Combine(SsoFolder(), Number(ask["UserId"]) + ".json");
    if (!File.Exists(file)) throw new FormatException("No user " + Text(ask["UserId"]));
    var user = JsonNode.Parse(File.ReadAllText(file)).AsObject();
    user["MenuIds"] = new JsonArray(Text(ask["MenuId"]).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(m => (JsonNode)long.Parse(m.Trim())).ToArray());
    File.WriteAllText(file, user.ToJsonString());
    return new JsonObject { ["UserId"] = user["UserId"].DeepClone(), ["MenuId"] = Text(ask["MenuId"]) };
}
