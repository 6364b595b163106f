// The namespace ProductCL, which SelsalixTemplate.Fields.cs imports, uses nothing from, and no part declares.
// (SelsalixTemplate.InsertForm.cs's import of an undeclared namespace Application is dropped instead: a global
// namespace of that name would hide Excel's Application type from the pages that import Excel's namespace.)
namespace ProductCL { }
