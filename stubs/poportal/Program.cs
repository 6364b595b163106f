// Stand-in for the purchase-order portal, an outside server that 085's PurchaseOrderEntry reaches at the POPortalApiUrl
// setting. It holds, in its data folder (POPORTAL_DATA), the price list the portal offers each distributor,
// pricelists/<DistributorId>.json: [{"ModelId":…, "Model":…, "CP":"12.40"}, …] (put there by the portal's price list
// set-up), and the orders saved to it, orders/<Id>.json. It answers:
//   GET  Distributor/FetchPOCategoryData?SubgroupId=   the distributor's price list as {"left":[rows],"right":[rows]}
//        (the first half in the left column, the rest in the right), each row ModelId, Model, CP, OrderQuantity,
//        Value and PurchaseOrderDetailsId ("0": nothing ordered yet)
//   POST Distributor/SavePO                          a PurchaseOrderMaster: kept as the next Id (a new order, Id 0,
//        gets the order number PO<Id> and its details ids) or over the order of its Id; answered {"Id":…,"OrderNumber":…}
//   GET  Distributor/FetchPOData?OrderNumber=&SubgroupId=   the order: {"master":{…},"left":[…],"right":[…]}, the
//        price list rows with the order's quantity, value and detail id
//   GET  Distributor/PurchaseOrderReport?UserId=&DistributorId=&ItemId=&OrderStatus=&FromDate=&ToDate=   the lines of the
//        orders held, one row an ordered item, as 149's PurchaseOrderReport shows them (SrNo, OrderNo, OrderDate,
//        DistributorCode, DistributorName, ModelNo, MOQ, Qty, Rate, Amount, OrderStatus, StatusDetails): of the
//        distributors and items listed (comma-separated; none: all), of the status (1 approved, 2 pending; 0: all),
//        ordered from FromDate to ToDate (either may be empty); the distributor's code and name come from
//        distributors/<DistributorId>.json ({"Code":…, "Name":…}), the model and MOQ from its price list
//   GET  Approval/ApprovalListing?loginId=&OrderNumber=&FromDate=&ToDate=&Status=   the orders held, as 265's Purchase
//        Order Approval lists them: OrderNumber, OrderDate, DistributorName, OrderValue (the sum of its details'),
//        Status (the order's IsApproved: 2 Approved, 3 Rejected, else Pending), NextApprovedId (its NextApprovarId)
//        and NextApprovedName (its NextApprovarName); of an order number holding OrderNumber (empty: all), of the status
//        (1 pending, 2 approved, 3 rejected; 0: all), ordered from FromDate to ToDate (either may be empty)
//   GET  Scheme/GetPOSchemeListing?SchemeName=&FromDate=&ToDate=   the schemes, as 286's PO Scheme Listing shows them: Id,
//        SchemeName, FromDate, ToDate (dd/MM/yyyy), SchemeRule, Benefits, Remark; of a name holding SchemeName (empty: all),
//        running on some day from FromDate to ToDate (either may be empty); deleted ones left out
//   POST Scheme/POSaveSchemeDetails   a scheme from 286's PO Scheme Details (SchemeName, FromDate, ToDate, DistributorId,
//        ItemId, SchemeRule, Benefits, Remark, SupportingDocument; CreatedBy for a new one, id and EditedBy for an edit):
//        kept, answered "Data Inserted Successfully" or "Data Updated Successfully"; a name that another scheme has:
//        "Scheme Name Already Exists"
//   GET  Scheme/POSchemeDetails?id=   the scheme, one row: its columns, dates as dd/MM/yyyy
//   POST Scheme/PODeleteSchemeDetails   {"Id":…, "DeletedBy":…, "IsDelete":true}: the scheme marked deleted, "Data Deleted Successfully"
// The schemes are the portal's PurchaseOrderSchemeMaster table, which the site reads too (the next id, under which it files
// a scheme's documents, and the documents' names): the same database, the SQL Server stand-in on 127.0.0.1:SQL_PORT (1433).
//   GET  Approval/FetchPOData?OrderNumber=   the order as 292's PurchaseOrderApproval reads it (cutting the text at its
//        brackets): {"master":[{…}],"left":[…],"right":[…]}, the master in camel case, with approvedByName and
//        approvedDateTime once the order is approved (IsApproved 2) or rejected (3)
//   POST Approval/ApprovePO, Approval/RejectPO   a PurchaseOrderApprovalDetails: the order of its DistributorOrderMasterId
//        approved (2) or rejected (3) by ApprovedBy, with its Remark, now; answered {"Id":…}
// 404 for a distributor, order or scheme it does not hold.
// Usage: dotnet poportal.dll [port]   (POPORTAL_PORT, 12095; POPORTAL_DATA, ./poportal-data)
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("POPORTAL_PORT") ?? "12095";
var data = Environment.GetEnvironmentVariable("POPORTAL_DATA") ?? Path.GetFullPath("poportal-data");
var gate = new object();
await StandInServer.Serve(port, "purchase-order portal", data, Answer);

Reply Answer(HttpListenerContext context)
{
    int status = 200;
    string body;
    try
    {
        var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        var route = path.Last().ToLowerInvariant();
        if (path.Length > 1 && path[^2].Equals("Approval", StringComparison.OrdinalIgnoreCase) && route != "approvallisting") route = "approval/" + route;
        var query = context.Request.QueryString;
        JsonObject Posted() => JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).AsObject();
        body = route switch
        {
            "fetchpocategorydata" => Columns(PriceList(query["SubgroupId"]), null),
            "savepo" => Save(Posted()),
            "fetchpodata" => Order(query["OrderNumber"]),
            "purchaseorderreport" => Report(query),
            "approvallisting" => Approvals(query),
            "getposchemelisting" => Schemes(query),
            "posaveschemedetails" => SaveScheme(Posted()),
            "poschemedetails" => Scheme(query["id"]),
            "podeleteschemedetails" => DeleteScheme(Posted()),
            "approval/fetchpodata" => ApprovalOrder(query["OrderNumber"]),
            "approval/approvepo" => Decide(Posted(), 2),
            "approval/rejectpo" => Decide(Posted(), 3),
            _ => null
        };
        if (body == null) { status = 404; body = "[]"; }
    }
    catch (Exception ex) { status = 500; body = JsonSerializer.Serialize(new { error = ex.Message }); }
    return new Reply(status, body);
}

string Text(JsonNode node) => node == null ? "" : node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();

JsonArray PriceList(string distributorId)
{
    var file = Path.Combine(data, "pricelists", Path.GetFileName(distributorId ?? "") + ".json");
    return string.IsNullOrEmpty(distributorId) || !File.Exists(file) ? null : JsonNode.Parse(File.ReadAllText(file)).AsArray();
}

// The price list's rows in two columns, with the quantity, value and detail id that the order (if any) holds for each item.
string Columns(JsonArray items, JsonObject order)
{
    if (items == null) return null;
    var details = (order?["PurchaseOrderDetails"]?.AsArray() ?? []).ToDictionary(d => Text(d["ItemId"]), d => d);
    var rows = items.Select(i =>
    {
        details.TryGetValue(Text(i["ModelId"]), out var d);
        return (JsonNode)new JsonObject
        {
            ["ModelId"] = Text(i["ModelId"]), ["Model"] = Text(i["Model"]), ["CP"] = Text(i["CP"]),
            ["OrderQuantity"] = d == null ? "0" : Text(d["OrderQuantity"]), ["Value"] = d == null ? "0" : Text(d["OrderValue"]),
            ["PurchaseOrderDetailsId"] = d == null ? "0" : Text(d["Id"])
        };
    }).ToList();
    int half = (rows.Count + 1) / 2;
    var answer = new JsonObject();
    if (order != null)
    {
        var master = order.DeepClone().AsObject();
        master.Remove("PurchaseOrderDetails");
        answer["master"] = master;
    }
    answer["left"] = new JsonArray(rows.Take(half).Select(r => r.DeepClone()).ToArray());
    answer["right"] = new JsonArray(rows.Skip(half).Select(r => r.DeepClone()).ToArray());
    return answer.ToJsonString();
}

string Save(JsonObject order)
{
    lock (gate)
    {
        var folder = Directory.CreateDirectory(Path.Combine(data, "orders")).FullName;
        int id = (int)order["Id"];
        if (id == 0)
        {
            id = Directory.GetFiles(folder, "*.json").Select(f => int.Parse(Path.GetFileNameWithoutExtension(f))).DefaultIfEmpty(0).Max() + 1;
            order["Id"] = id;
            if (string.IsNullOrEmpty(Text(order["OrderNumber"]))) order["OrderNumber"] = "PO" + id;
        }
        else if (!File.Exists(Path.Combine(folder, id + ".json"))) return null;
        int next = id * 1000;
        foreach (var detail in order["PurchaseOrderDetails"]?.AsArray() ?? [])
        {
            detail["PurchaseOrderMasterId"] = id;
            if ((int)detail["Id"] == 0) detail["Id"] = ++next;
        }
        File.WriteAllText(Path.Combine(folder, id + ".json"), order.ToJsonString());
        return new JsonObject { ["Id"] = id, ["OrderNumber"] = Text(order["OrderNumber"]) }.ToJsonString();
    }
}

string Order(string orderNumber)
{
    var folder = Path.Combine(data, "orders");
    if (!Directory.Exists(folder)) return null;
    var order = Directory.GetFiles(folder, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject())
        .FirstOrDefault(o => Text(o["OrderNumber"]) == orderNumber);
    return order == null ? null : Columns(PriceList(Text(order["DistributorId"])), order);
}

string Report(System.Collections.Specialized.NameValueCollection query)
{
    string[] List(string name) => (query[name] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    DateTime? Date(string name) => DateTime.TryParse(query[name], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null;
    string[] distributors = List("DistributorId"), items = List("ItemId");
    string status = string.IsNullOrEmpty(query["OrderStatus"]) ? "0" : query["OrderStatus"];
    DateTime? from = Date("FromDate"), to = Date("ToDate");
    var folder = Path.Combine(data, "orders");
    var rows = new JsonArray();
    var orders = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))) : Enumerable.Empty<string>();
    foreach (var order in orders.Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject()))
    {
        string dist = Text(order["DistributorId"]), approved = Text(order["IsApproved"]) == "1" ? "1" : "2";
        var date = DateTime.ParseExact(Text(order["OrderDate"]), "dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture);  // as PurchaseOrderEntry sends it
        if ((distributors.Length > 0 && !distributors.Contains(dist)) || (status != "0" && status != approved)
            || (from != null && date < from) || (to != null && date > to)) continue;
        var file = Path.Combine(data, "distributors", Path.GetFileName(dist) + ".json");
        var who = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        var prices = (PriceList(dist) ?? []).ToDictionary(i => Text(i["ModelId"]), i => i);
        foreach (var d in order["PurchaseOrderDetails"]?.AsArray() ?? [])
        {
            string item = Text(d["ItemId"]);
            if (items.Length > 0 && !items.Contains(item)) continue;
            prices.TryGetValue(item, out var price);
            rows.Add(new JsonObject
            {
                ["SrNo"] = rows.Count + 1, ["OrderNo"] = Text(order["OrderNumber"]), ["OrderDate"] = date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture),
                ["DistributorCode"] = Text(who?["Code"]), ["DistributorName"] = Text(who?["Name"]),
                ["ModelNo"] = Text(price?["Model"]), ["MOQ"] = Text(price?["MOQ"]), ["Qty"] = Text(d["OrderQuantity"]),
                ["Rate"] = Text(price?["CP"]), ["Amount"] = Text(d["OrderValue"]),
                ["OrderStatus"] = approved == "1" ? "Approved" : "Pending", ["StatusDetails"] = Text(order["NextApprovarId"])
            });
        }
    }
    return rows.ToJsonString();
}

string Approvals(System.Collections.Specialized.NameValueCollection query)
{
    DateTime? Date(string name) => DateTime.TryParse(query[name], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null;
    string number = query["OrderNumber"] ?? "", status = string.IsNullOrEmpty(query["Status"]) ? "0" : query["Status"];
    DateTime? from = Date("FromDate"), to = Date("ToDate");
    var folder = Path.Combine(data, "orders");
    var rows = new JsonArray();
    var orders = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))) : Enumerable.Empty<string>();
    foreach (var order in orders.Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject()))
    {
        string approved = Text(order["IsApproved"]), state = approved == "2" || approved == "3" ? approved : "1";
        var date = DateTime.ParseExact(Text(order["OrderDate"]), "dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture);  // as PurchaseOrderEntry sends it
        if (!Text(order["OrderNumber"]).Contains(number, StringComparison.OrdinalIgnoreCase) || (status != "0" && status != state)
            || (from != null && date < from) || (to != null && date > to)) continue;
        var file = Path.Combine(data, "distributors", Path.GetFileName(Text(order["DistributorId"])) + ".json");
        var who = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        decimal value = (order["PurchaseOrderDetails"]?.AsArray() ?? []).Sum(d => decimal.TryParse(Text(d["OrderValue"]), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0);
        rows.Add(new JsonObject
        {
            ["OrderNumber"] = Text(order["OrderNumber"]), ["OrderDate"] = date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture),
            ["DistributorName"] = Text(who?["Name"]), ["OrderValue"] = value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
            ["Status"] = state == "2" ? "Approved" : state == "3" ? "Rejected" : "Pending",
            ["NextApprovedId"] = Text(order["NextApprovarId"]), ["NextApprovedName"] = Text(order["NextApprovarName"])
        });
    }
    return rows.ToJsonString();
}

Microsoft.Data.SqlClient.SqlConnection Sql() =>
    new($"Data Source=127.0.0.1,{Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433"};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");

// The statement with its values bound, on an open connection.
Microsoft.Data.SqlClient.SqlCommand Command(string sql, (string Name, object Value)[] values)
{
    var conn = Sql();
    conn.Open();
    var cmd = new Microsoft.Data.SqlClient.SqlCommand(sql, conn);
    foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
    return cmd;
}

// The statement run; the rows it changed.
int Run(string sql, params (string Name, object Value)[] values)
{
    using var cmd = Command(sql, values);
    using var conn = cmd.Connection;
    return cmd.ExecuteNonQuery();
}

// The query's rows as a JSON array, dates as dd/MM/yyyy.
string Rows(string sql, params (string Name, object Value)[] values)
{
    using var cmd = Command(sql, values);
    using var conn = cmd.Connection;
    using var reader = cmd.ExecuteReader();
    var rows = new JsonArray();
    while (reader.Read())
    {
        var row = new JsonObject();
        for (int i = 0; i < reader.FieldCount; i++)
            row[reader.GetName(i)] = reader.IsDBNull(i) ? "" : reader.GetValue(i) is DateTime d ? d.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        rows.Add(row);
    }
    return rows.ToJsonString();
}

object Day(string text) => DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null;

string Schemes(System.Collections.Specialized.NameValueCollection query) =>
    Rows("SELECT Id, SchemeName, FromDate, ToDate, SchemeRule, Benefits, Remark FROM PurchaseOrderSchemeMaster WHERE IsDelete = 0 AND SchemeName LIKE @name " +
         "AND (@from IS NULL OR ToDate >= @from) AND (@to IS NULL OR FromDate <= @to) ORDER BY Id",
        ("@name", "%" + (query["SchemeName"] ?? "") + "%"), ("@from", Day(query["FromDate"])), ("@to", Day(query["ToDate"])));

string Scheme(string id)
{
    var rows = Rows("SELECT Id, SchemeName, FromDate, ToDate, DistributorId, ItemId, SchemeRule, Benefits, Remark, SupportingDocument FROM PurchaseOrderSchemeMaster WHERE Id = @id AND IsDelete = 0",
        ("@id", int.TryParse(id, out var n) ? n : 0));
    return rows == "[]" ? null : rows;
}

string SaveScheme(JsonObject scheme)
{
    lock (gate)
    {
        int id = scheme["id"] == null ? 0 : int.Parse(Text(scheme["id"]));
        string name = Text(scheme["SchemeName"]);
        if (Rows("SELECT Id FROM PurchaseOrderSchemeMaster WHERE SchemeName = @name AND IsDelete = 0 AND Id <> @id", ("@name", name), ("@id", id)) != "[]")
            return "Scheme Name Already Exists";
        int saved = Run(id == 0
            ? "INSERT INTO PurchaseOrderSchemeMaster (Id, SchemeName, FromDate, ToDate, DistributorId, ItemId, SchemeRule, Benefits, Remark, SupportingDocument, CreatedBy, IsDelete) " +
              "SELECT ISNULL(MAX(Id), 0) + 1, @name, @from, @to, @dist, @item, @rule, @benefits, @remark, @docs, @by, 0 FROM PurchaseOrderSchemeMaster"
            : "UPDATE PurchaseOrderSchemeMaster SET SchemeName = @name, FromDate = @from, ToDate = @to, DistributorId = @dist, ItemId = @item, SchemeRule = @rule, " +
              "Benefits = @benefits, Remark = @remark, SupportingDocument = @docs, EditedBy = @by WHERE Id = @id AND IsDelete = 0",
            ("@name", name), ("@from", Day(Text(scheme["FromDate"]))), ("@to", Day(Text(scheme["ToDate"]))),
            ("@dist", Text(scheme["DistributorId"])), ("@item", Text(scheme["ItemId"])), ("@rule", Text(scheme["SchemeRule"])), ("@benefits", Text(scheme["Benefits"])),
            ("@remark", Text(scheme["Remark"])), ("@docs", Text(scheme["SupportingDocument"])), ("@by", Text(scheme[id == 0 ? "CreatedBy" : "EditedBy"])), ("@id", id));
        if (saved == 0) return null;
        return id == 0 ? "Data Inserted Successfully" : "Data Updated Successfully";
    }
}

string DeleteScheme(JsonObject scheme) =>
    Run("UPDATE PurchaseOrderSchemeMaster SET IsDelete = 1, DeletedBy = @by WHERE Id = @id AND IsDelete = 0",
        ("@by", Text(scheme["DeletedBy"])), ("@id", int.Parse(Text(scheme["Id"])))) == 0 ? null : "Data Deleted Successfully";
string ApprovalOrder(string orderNumber)
{
    var text = Order(orderNumber);
    if (text == null) return null;
    var answer = JsonNode.Parse(text).AsObject();
    var master = new JsonObject();
    foreach (var (key, value) in answer["master"].AsObject())
        if (key != "ApprovedByName" && key != "ApprovedDateTime") master[char.ToLowerInvariant(key[0]) + key.Substring(1)] = value?.DeepClone();
    string approved = Text(master["isApproved"]);
    if (approved == "2" || approved == "3")
    {
        master["approvedByName"] = Text(answer["master"]["ApprovedByName"]);
        master["approvedDateTime"] = Text(answer["master"]["ApprovedDateTime"]);
    }
    return new JsonObject { ["master"] = new JsonArray(master), ["left"] = answer["left"].DeepClone(), ["right"] = answer["right"].DeepClone() }.ToJsonString();
}

string Decide(JsonObject decision, int approved)
{
    lock (gate)
    {
        var file = Path.Combine(data, "orders", Path.GetFileName(Text(decision["DistributorOrderMasterId"])) + ".json");
        if (!File.Exists(file)) return null;
        var order = JsonNode.Parse(File.ReadAllText(file)).AsObject();
        order["IsApproved"] = approved;
        order["Remark"] = Text(decision["Remark"]);
        order["ApprovedBy"] = Text(decision["ApprovedBy"]);
        order["ApprovedByName"] = Text(decision["ApprovedBy"]);
        order["ApprovedDateTime"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        order["NextApprovarId"] = "";
        order["NextApprovarName"] = "";
        File.WriteAllText(file, order.ToJsonString());
        return new JsonObject { ["Id"] = order["Id"]?.DeepClone() }.ToJsonString();
    }
}
