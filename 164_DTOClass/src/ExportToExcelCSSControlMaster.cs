/*
 * Reads a CSS file, strips its comments and line breaks, and splits it on '}' into rule texts held
 * in the static parts array, which every instance shares. excelCssSession drives the flow:
 * GetStyleSheet parses the theme sheet, and GetCssClassProperty then scans parts for the id rules
 * excelHeader, excelTitle, excelTD and excelTotal. Each match overwrites ss with that rule's body,
 * so ss ends up holding the last one found.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text.RegularExpressions;

public class ExportToExcelCSSControlMaster
{
    private string selectors;
    private string ss;
    private static string[] parts;
    private List<string> styleSheets;
    #region "Sorted List
    public class Style
    {
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private SortedList<string, string> _attributes = new SortedList<string, string>();
        public SortedList<string, string> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }
    }

    private SortedList<string, Style> scc;
    public SortedList<string, Style> Styles
    {
        get
        {
            return scc;
        }
        set
        {
            scc = value;
        }
    }
    public void GetStyleSheet(string path)
    {
        styleSheets = new List<string>();
        scc = new SortedList<string, Style>();
        styleSheets.Add(path);
        ParseStyleSheet(path);
    }
    public string GetStyleSheet(int index)
    {
        return styleSheets[index];
    }
    #endregion "Sorted List
    private void ParseStyleSheet(string path)
    {
        string cssText = File.ReadAllText(path);
        string response = CleanUp(cssText);
        // Splitting "#t{a:1} #u{b:2}" gives "#t{a:1", " #u{b:2" and a trailing "", which is why
        // the loop stops at Length - 1. Remove(0, 1) drops each rule's first character, so
        // selectors becomes "t,#u,".
        parts = response.Split(new char[] { '}' });
        for (int x = 0; x < parts.Length - 1; x++)
        {
            string[] ruleParts = parts[x].Split(new char[] { '{' });
            string selector = ruleParts[0].ToString().Remove(0, 1);
            // selectors is never reset, so a second parse on the same instance appends to the
            // earlier text.
            selectors = selectors + selector + ",";
        }
        // This throws when the sheet has no rules, since selectors is then null.
        int varIndex = selectors.LastIndexOf(',');
        // For "t,#u," the last comma is at index 4, which gives "t,#u", then "t,#", and then the
        // list t and #u.
        string setNewString = selectors.Remove(varIndex);
        string setNewString1 = selectors.Remove(varIndex - 1);
        string[] argList = setNewString.Split(new Char[] { ',' });
    }

    private string CleanUp(string s)
    {
        string response = s;
        // Comments are removed while the line breaks are still present, so a // comment stops at
        // the end of its line; stripping newlines first would let it swallow the rest of the
        // sheet.
        string pattern = @"(/\*(.|[\r\n])*?\*/)|(//.*)";
        Regex regex = new Regex(pattern);
        response = regex.Replace(response, "");
        response = response.Replace("\r", "").Replace("\n", "");

        return response;
    }

    public void excelCssSession()
    {

        GetStyleSheet(HttpContext.Current.Server.MapPath("~/App_Themes/CB/espirit.css"));
        GetCssClassProperty(parts, "excelHeader", "excelHeader");
        GetCssClassProperty(parts, "excelTitle", "excelTitle");
        GetCssClassProperty(parts, "excelTD", "excelTD");
        GetCssClassProperty(parts, "excelTotal", "excelTotal");
    }

    /// <summary>
    /// Compares "#" + className with the trimmed text before '{' and, on a match, keeps the text
    /// after it. For "#excelTD {color:red" ss becomes "color:red"; when nothing matches, ss keeps
    /// its earlier value.
    /// </summary>
    private void GetCssClassProperty(string[] classArray, string className, string xlsFormat)
    {
        for (int x = 0; x < classArray.Length - 1; x++)
        {
            string[] sp = classArray[x].Split(new char[] { '{' });
            if ("#" + className == sp[0].ToString().Trim())
            {
                string z = sp[1].ToString();
                ss = z.ToString();
            }
        }
    }
}
