// Utility: the namespace that 193's AssetDetails imports (`using Utility;`). No part holds it, and the page uses
// nothing from it by name (GenClass, CustomerClass and Export, which it calls, are 164_DTOClass's global classes),
// so it holds no members.
namespace Utility
{
}
