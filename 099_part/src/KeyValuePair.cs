// The namespace KeyValuePair, which 099's DepotStockReport and JALTELIOInventoryReorder import, use nothing from,
// and no part declares. Declaring it lets the imports bind (the framework's generic KeyValuePair<,> is still found:
// a name with type arguments never binds to a namespace).
namespace KeyValuePair { }
