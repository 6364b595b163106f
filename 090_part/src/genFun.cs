// genFun: the namespace that 090's PartyWiseBrandWiseReport and editChildParentOrgn import (`using genFun;`).
// No part holds it, and its callers use nothing from it by name (GenClass and Export, which they call, are
// 164_DTOClass's global classes), so it holds no members.
namespace genFun
{
}
