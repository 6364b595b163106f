// Stand-in for the Internet Explorer Web Controls (Microsoft.Web.UI.WebControls), which no registry
// serves. Part 059 names their namespace in using directives and uses no control of it, so the
// namespace holds one internal type that only makes it exist.
namespace Microsoft.Web.UI.WebControls { class Named { } }
