// GenLib: the namespace that 201's TopNOutletReport imports (`using GenLib;`). No part holds it, and the page uses
// nothing from it by name (GenClass and Export, which it calls, are 164_DTOClass's global classes), so it holds no members.
namespace GenLib
{
}
