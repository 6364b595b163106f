/*
 * Shows the site's password rules to the user on the first, non-postback load of the page.
 * Page_Load reads PasswordPolicy.XML from the application root into a DataSet and copies each
 * recognised column of the first row into the policy fields below. It then fills one label per
 * rule that has a value. Any exception is logged rather than shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class PasswordPolicyToUser : System.Web.UI.Page
{
    private Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            try
            {
                DataSet ds = new DataSet();
                // If the policy file is absent, every label keeps its markup text and the fields
                // keep their defaults.
                if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/PasswordPolicy.XML")))
                {
                    ds.ReadXml(HttpContext.Current.Server.MapPath("~/PasswordPolicy.XML"));
                    // Only columns that actually exist are read, so a file without, say,
                    // numsLength leaves numsLength at 0. Values always come from the first row; a
                    // file with no rows makes Rows[0] throw, which the catch logs.
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("minLength"))
                        {
                            minLength = Convert.ToInt32(ds.Tables[0].Rows[0]["minLength"]);
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("maxLength"))
                        {
                            maxLength = Convert.ToInt32(ds.Tables[0].Rows[0]["maxLength"]);
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("numsLength"))
                        {
                            numsLength = Convert.ToInt32(ds.Tables[0].Rows[0]["numsLength"]);
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("upperLength"))
                        {
                            upperLength = Convert.ToInt32(ds.Tables[0].Rows[0]["upperLength"]);
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("LowerCaseLength"))
                        {
                            LowerCaseLength = Convert.ToInt32(ds.Tables[0].Rows[0]["LowerCaseLength"]);
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("specialChars"))
                        {
                            specialChars = ds.Tables[0].Rows[0]["specialChars"].ToString();
                        }
                        if (ds.Tables[0].Columns[i].ColumnName.Equals("specialCharLength"))
                        {
                            specialCharLength = Convert.ToInt32(ds.Tables[0].Rows[0]["specialCharLength"]);
                        }
                    }
                    // The range label appears when either bound is set. For example, minLength 8
                    // with no maxLength column gives "minimum 8 and max 0".
                    if ((minLength != 0) || (maxLength != 0))
                    {
                        lblMinandMaxLengh.Text = " Provide password with minimum " + minLength + " and max " + maxLength + " characters";
                    }

                    if (numsLength != 0)
                    {
                        lblforNumberLength.Text = "Password must contains  " + numsLength + " numeric character";
                    }
                    // This heading is set whenever the file exists, even if no rule label below
                    // receives text.
                    lblFirstMessage.Text = "Which  satisfies follwing conditions mention Below";
                    if (upperLength != 0)
                    {
                        lblForUppcaseLength.Text = " Password must contains " + upperLength + " upper case character";
                    }
                    if (LowerCaseLength != 0)
                    {
                        lblForLowcaseLength.Text = " Password must contains " + LowerCaseLength + " Lower case character";
                    }
                    // specialChars starts as "" and is replaced only when the column exists, so
                    // this label stays empty without that column.
                    if (specialChars != "")
                    {
                        lblForSpecialCharAllowed.Text = "Special charactors allowed  that are: " + specialChars;
                    }
                    if (specialCharLength != 0)
                    {
                        lblForspecialCharLength.Text = "Password must contains " + specialCharLength + "Special character";
                    }

                }
            }
            catch (Exception exc)
            {
                // The failure is written to the log through Export and the page still renders with
                // whatever labels were set before the exception.
                exp.WriteToLog(" PasswordPolicyToUser.aspx.cs :if (!IsPostBack)", exc.ToString());
            }
        }
    }

    /// <summary>
    /// The policy values live in instance fields, so they are rebuilt on each request and only
    /// filled during the first load.
    /// </summary>
    private string specialChars = "";
    private int minLength;
    private int maxLength;
    private int numsLength;
    private int upperLength;
    private int LowerCaseLength;
    private int specialCharLength;
}
