// The namespaces of the program's class libraries CLCommon and CLDbUtility, which Header1 and BrandLaunching import
// and call nothing in; no part holds them.
namespace CLCommon { }
namespace CLDbUtility { }
