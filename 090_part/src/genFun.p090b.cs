// genFun: a namespace that editChildParentOrgn imports and calls nothing in; no part declares it, so it is declared with no members.
namespace genFun { }
