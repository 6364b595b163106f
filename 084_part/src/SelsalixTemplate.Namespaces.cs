// The namespace ProductCL, which SelsalixTemplate.9.aspx.cs imports, uses nothing from, and no part declares.
// (SelsalixTemplate.2.aspx.cs's import of an undeclared namespace Application is dropped instead: a global
// namespace of that name would hide Excel's Application type from the pages that import Excel's namespace.)
namespace ProductCL { }
