/*
 * Provides string and number helpers as public controller methods: title-casing words, testing for
 * a numeric-looking string, and turning a 1-based column index into spreadsheet letters.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using System;
using System.Web;
using System.Web.Mvc;

namespace JALTELIO.Controllers
{
    public class CommonController : Controller
    {
        /// <summary>
        /// Upper-cases the first letter of each space-separated word and lower-cases the rest,
        /// putting a space before each word. For example, "hello  WORLD" becomes " Hello World".
        /// </summary>
        public string ConvertToCamelCase(string value)
        {
            string newValue = "";
            string prefix = "";
            string postfix = "";
            foreach (string newval in value.Split(' '))
            {
                if (!string.IsNullOrEmpty(newval))
                {
                    prefix = newval.Substring(0, 1).ToUpper();
                    postfix = newval.Substring(1, newval.Length - 1).ToLower();
                    newValue = newValue + " " + prefix + postfix;
                }       
            }
            return newValue;

        }

        public bool IsNumber(string strValue)
        {
            // Allows leading hyphens, then any mix of digits, commas and dots. For example,
            // "1,234.5" and "1.2.3" pass, while "" and "1e5" fail.
            if (System.Text.RegularExpressions.Regex.Match(strValue, "^-*[0-9,\\.]+$").Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string ColumnIndexToColumnLetter(int colIndex)
        {
            int div = colIndex;
            string colLetter = String.Empty;
            int mod = 0;

            // Converts to base 26 with digits A to Z. For 28, mod is 1 giving B and div is 1; then
            // mod is 0 giving A, so the result is "AB". An index of 0 or less gives "".
            while (div > 0)
            {
                mod = (div - 1) % 26;
                colLetter = (char)(65 + mod) + colLetter;
                div = (int)((div - mod) / 26);
            }
            return colLetter;
        }
    }
}
