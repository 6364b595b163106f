// Stand-in for AjaxControlToolkit's ToolkitScriptManager: the ScriptManager of the pages that use the
// toolkit, which here needs nothing of its own.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : ScriptManager
    {
    }
}
