// A namespace that ItemSubGroup.aspx.cs imports without using any of its types; no part holds it.
namespace Mis6.Common.EFramework { }
