/*
 * Shows the password rules to the user on first load by reading PasswordPolicy.XML at the
 * application root into a DataSet and filling one label per rule. Only the first row of the first
 * table is read, and only for the column names the loop recognises. A missing file leaves every
 * label as the markup defines it. Any exception while reading or converting is written to the log
 * instead of reaching the user.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Web.UI.WebControls.Expressions;

public partial class PasswordPolicyToUser : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Each limit stays zero when its column is absent, and a zero leaves the matching label
    /// untouched.
    /// </summary>
    int minLength = 0, maxLength = 0, numsLength = 0,  upperLength = 0, LowerCaseLength = 0, specialCharLength = 0;
    string specialChars = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        // Postbacks skip reading the file altogether.
        if (!IsPostBack)
        {
            try
            {
                DataSet PassPolicy = new DataSet();
                if ((System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/PasswordPolicy.XML"))))
                {
                    PassPolicy.ReadXml(HttpContext.Current.Server.MapPath("~/PasswordPolicy.XML"));
                    // Scanning the column names first lets the XML omit any rule. A name must
                    // match exactly, case included, because Equals compares ordinally.
                    for (int counter = 0; counter < PassPolicy.Tables[0].Columns.Count; counter++)
                    {

                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("minLength"))
                        {
                            // A value that Convert.ToInt32 cannot turn into a number throws here.
                            // Because the labels are set after the loop, none of them is filled in
                            // that case.
                            minLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["minLength"]);
                        }
                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("maxLength"))
                        {
                            maxLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["maxLength"]);
                        }
                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("numsLength"))
                        {
                            numsLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["numsLength"]);
                        }

                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("upperLength"))
                        {
                            upperLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["upperLength"]);
                        }

                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("LowerCaseLength"))
                        {
                            LowerCaseLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["LowerCaseLength"]);
                        }

                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("specialChars"))
                        {
                            specialChars = PassPolicy.Tables[0].Rows[0]["specialChars"].ToString();
                        }
                        if (PassPolicy.Tables[0].Columns[counter].ColumnName.Equals("specialCharLength"))
                        {
                            specialCharLength = Convert.ToInt32(PassPolicy.Tables[0].Rows[0]["specialCharLength"]);
                        }
                    }
                    // The range label appears if either bound is set, so minLength 8 with no
                    // maxLength reads "minimum 8 and max 0".
                    if (minLength != 0 || (maxLength != 0))
                    {
                        lblMinandMaxLengh.Text = " Provide password with minimum " + minLength + " and max " + maxLength + " characters";
                    }
                    if (numsLength != 0)
                    {
                        lblforNumberLength.Text = "Password must contains  "+numsLength+" numeric character";
                    }
                    // This heading is set whenever the file was read without error, even if no
                    // rule label follows it.
                    lblFirstMessage.Text = "Which  satisfies follwing conditions mention Below";
                    if (upperLength != 0)
                    {
                        lblForUppcaseLength.Text = " Password must contains "+ upperLength+" upper case character";
                    }

                    if (LowerCaseLength != 0)
                    {
                        lblForLowcaseLength.Text = " Password must contains " + LowerCaseLength +" Lower case character";
                    }

                    // specialChars lists the allowed characters themselves and is shown as given,
                    // while specialCharLength is a count.
                    if (specialChars != "")
                    {
                        lblForSpecialCharAllowed.Text = "Special charactors allowed  that are: " + specialChars;
                    }
                    if (specialCharLength != 0)
                    {
                        lblForspecialCharLength.Text = "Password must contains "+ specialCharLength+"Special character";
                    }
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() logs the exception type and stack trace, not just the message.
                exp.WriteToLog(" PasswordPolicyToUser.aspx.cs :if (!IsPostBack)", ex.ToString());
            }
        }
        
    }
}
