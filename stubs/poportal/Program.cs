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
// 404 for a distributor or order it does not hold.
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
        var route = context.Request.Url.AbsolutePath.Trim('/').Split('/').Last().ToLowerInvariant();
        var query = context.Request.QueryString;
        body = route switch
        {
            "fetchpocategorydata" => Columns(PriceList(query["SubgroupId"]), null),
            "savepo" => Save(JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).AsObject()),
            "fetchpodata" => Order(query["OrderNumber"]),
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
