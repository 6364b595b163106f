/*
 * Keeps one login id in a static field shared across the whole application.
 */
using System.Web;
public static class StaticCommonClass
{
    private static string loginId;
    public static string strLoginId
    {
        get { return loginId; }
        set { loginId = value; }
    }
}
