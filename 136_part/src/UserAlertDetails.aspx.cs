/*
 * Lets a user view and change alert contact values, with one text box for each alert type found in
 * SubgroupMaster. Page_Load rebuilds the form through CreateDynamicControl on every request, which
 * stores the type list in Session["dtControlName"], then fills the boxes from UserAlertDetails for
 * the query-string Id. The generated Save/Update button calls AddUpadteUser, which deletes the
 * user's alert rows and inserts one row for each accepted value. It then writes the same values as
 * columns of Puser, PDistributor or PCustomer, chosen by the query-string Page value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Text.RegularExpressions;

public partial class UserAlertDetails : System.Web.UI.Page
{
    #region Class Level Variable Declaration
    bool loginStatus;
    string strLoginId;
    string type;
    bool IsActive;
    Export exp = new Export();
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    OdbcCommand cm = new OdbcCommand();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    string strApplyPasswordPolicy = "";
    DataTable dtMasterInfo = new DataTable();
    DataTable dtControlName = new DataTable();
    DataTable dtAlertDetails = new DataTable();
    DataSet dsAleartDetails = new DataSet();
    string msg = "";
    string MailMessage = "";
    string USERid = "";
    string strIsMultiClient = "";
    /// <summary>
    /// Shared by Page_Load and CreateDynamicControl; CreateDynamicControl overwrites strQuery
    /// before Page_Load sets its own.
    /// </summary>
    string strConn=string.Empty;
    string strQuery=string.Empty;
    static string uid = "";
    #endregion 
    /// <summary>
    /// Runs for every request, including postbacks, so the generated controls exist again before
    /// their click events are raised.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection con = new OdbcConnection(strConn);
        try
        {
            CreateDynamicControl();
            // A missing Id reads as null, which is also not equal to "", so only an explicitly
            // empty Id skips this block.
            if (Request.QueryString["Id"] != "")
            {
                USERid = Request.QueryString["Id"];
                // The same id is stored under all three keys; AddUpadteUser reads back the one
                // that matches the Page value when no Id is given.
                Session["IdOfUserMaster"] = USERid;
                Session["UserIdOfDistributor"] = USERid;
                Session["UserIdOfCustomer"] = USERid;
                strQuery = string.Empty;
                strQuery = "Select * from UserAlertDetails where UserId = '" + EscapeSql(USERid) + "'";
                dsAleartDetails = umGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], "UserAlertDetails", strQuery);               
                if (dsAleartDetails.Tables[0].Rows.Count > 0)
                {
                    dtAlertDetails = dsAleartDetails.Tables[0];
                    // Compares each alert alias with the value in column 1 of each stored row,
                    // ignoring case, and copies column 2 into the matching box. The columns are
                    // read by position from the SELECT * result.
                    for (int i = 0; i < dtControlName.Rows.Count; i++)
                    {
                        for (int j = 0; j < dtAlertDetails.Rows.Count; j++)
                        {
                            TextBox TextControlId = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dtControlName.Rows[i][0]));
                            if (TextControlId != null && dtControlName.Rows[i][0].ToString().ToUpper() == dtAlertDetails.Rows[j][1].ToString().ToUpper())
                            {
                                TextControlId.Text = dtAlertDetails.Rows[j][2].ToString();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserAlertDetails.aspx.cs :Page_Load() ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Doubles each single quote for use inside a quoted SQL literal; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Builds a table with a label and a text box for each alert type, followed by Save/Update and
    /// Cancel buttons. If the type query returns no rows, no table or buttons are created.
    /// </summary>
    private void CreateDynamicControl()
    {
        strQuery = "Select Alias,Name from SubgroupMaster where GroupId = 'AlertType'";
        DataSet dsItems = umGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "",strQuery);
        if (dsItems.Tables[0].Rows.Count > 0)
        {
            dtControlName = dsItems.Tables[0];
            // Saved so the save handler can see the same alias list this request used to name the
            // boxes.
            Session["dtControlName"] = dtControlName;
            dynamicTable.ID = "tblUserAlerts";
            dynamicTable.CellPadding = 1;
            dynamicTable.CellSpacing = 1;
            dynamicTable.Border = 0;
            // Adding the table to the form puts the generated controls in the page tree, which is
            // needed for their posted values and events to be processed.
            Page.Form.Controls.Add(dynamicTable);
            Literal lit;
            HtmlTableRow htr1 = new HtmlTableRow();
            HtmlTableCell htc1 = new HtmlTableCell();
            Label headingLabel = new Label();
            headingLabel.ID = "lblMode";
            headingLabel.CssClass = "gridhead";
            htc1.Controls.Add(headingLabel);
            htr1.Cells.Add(htc1);
            dynamicTable.Rows.Add(htr1);
            for (int i = 0; i < dtControlName.Rows.Count; i++)
            {
                HtmlTableRow htr = new HtmlTableRow();
                HtmlTableCell htc = new HtmlTableCell();
                htc.Attributes.Add("align", "right");
                lit = new Literal() { Text = "<br/>" };
                Label lbl = new Label();
                // Column 1 (Name) is the label text; column 0 (Alias) names the box, so alias
                // "SMS" gives the ID "txtSMS".
                lbl.Text = dtControlName.Rows[i][1].ToString() + " : ";
                lbl.Width = 150;
                lbl.CssClass = "tblLabel";
                htc.Controls.Add(lbl);
                htr.Cells.Add(htc);
                htc = new HtmlTableCell();
                htc.Attributes.Add("align", "left");
                TextBox tb = new TextBox();
                tb.ID = "txt" + dtControlName.Rows[i][0].ToString();
                tb.Text = "";
                tb.Width = 420;
                tb.CssClass = "txtbox";
                tb.EnableViewState = true;
                tb.Attributes.Add("runat", "server");
                string sUpperCase;
                sUpperCase = tb.ID.ToString().ToUpper();
                // Every type except Telegram is limited to 10 characters and validated as exactly
                // ten digits. Telegram takes free text in the token|chat form that AddUpadteUser
                // checks.
                if (sUpperCase != "TXTTELEGRAM")
                {
                    tb.MaxLength = 10;
                }
                htc.Controls.Add(tb);
                htr.Cells.Add(htc);
                dynamicTable.Rows.Add(htr);
                if (sUpperCase != "TXTTELEGRAM")
                {
                    System.Web.UI.WebControls.RegularExpressionValidator _revPhone = new RegularExpressionValidator();
                    _revPhone.ID = "revPhone" + i;
                    _revPhone.ControlToValidate = "txt" + dtControlName.Rows[i][0].ToString();
                    _revPhone.ForeColor = System.Drawing.Color.Red;
                    _revPhone.Display = ValidatorDisplay.Dynamic;
                    _revPhone.ValidationExpression = "^([0-9]{10})$";
                    _revPhone.ErrorMessage = " Invalid Phone Number.";
                    htc.Controls.Add(_revPhone);
                    htr.Cells.Add(htc);
                    dynamicTable.Rows.Add(htr);
                }

            }
            htr1 = new HtmlTableRow();
            htc1 = new HtmlTableCell();
            htr1.Cells.Add(htc1);
            dynamicTable.Rows.Add(htr1);

            HtmlTableRow htr2 = new HtmlTableRow();
            HtmlTableCell htc2 = new HtmlTableCell();
            htc2.Attributes.Add("align", "right");
            Button btnSave = new Button();
            // The caption mirrors the Id test in Page_Load, so a missing Id also shows "Update".
            if (Request.QueryString["Id"] != "")
            {
                btnSave.Text = "Update";
            }
            else
            {
                btnSave.Text = "Save";
            }
            btnSave.CssClass = "MasterButton";
            htc2.Controls.Add(btnSave);
            htr2.Cells.Add(htc2);
            HtmlTableCell htc3 = new HtmlTableCell();
            htc3.Attributes.Add("align", "center");
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.CssClass = "MasterButton";
            htc3.Controls.Add(btnCancel);
            htr2.Cells.Add(htc3);
            dynamicTable.Rows.Add(htr2);
            // Handlers are attached each time the buttons are recreated; without this, the
            // postback click would reach no method.
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);
        }
    }

    private static readonly Regex _regex = new Regex("[^0-9.-]+");
    /// <summary>
    /// Returns true when the text has no character other than digits, '.' and '-'. For example,
    /// "12-3.4" and "" give true, and "12a" gives false.
    /// </summary>
    private static bool IsTextAllowed(string text)
    {
        return !_regex.IsMatch(text);
    }


    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
    }
    #endregion


    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Writes a script that closes the browser window.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        AddUpadteUser();
    }
    /// <summary>
    /// Saves the alert values. It first deletes the user's stored rows, then inserts one row for
    /// each accepted value. Finally it updates the user table named by the Page value, using the
    /// aliases as column names. Errors are only logged.
    /// </summary>
    public void AddUpadteUser()
    {
        lblError.Text = "";
        lblMsg.Text = "";
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"]);
        string strValues = string.Empty;
        string strColumnNames = string.Empty;
        string strcolumnNameValues = string.Empty;
        string strUserId = string.Empty;
        string conStr = string.Empty;
        string strconValues = string.Empty;
        // The list comes from session rather than the local field, matching the boxes built for
        // this form.
        dtControlName = (DataTable)Session["dtControlName"];
        try
        {
            // Page=User, Distributor or Customer selects the table Puser, PDistributor or
            // PCustomer; any other value leaves the table name empty.
            strconValues = Request.QueryString["Page"];
            if (strconValues == "User")
            {
                strUserId = "Puser";
            }
            else if (strconValues == "Distributor")
            {
                strUserId = "PDistributor";
            }
            else if (strconValues == "Customer")
            {
                strUserId = "PCustomer";
            }
            con.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            if (Request.QueryString["Id"] != "")
            {
                conStr = Request.QueryString["Id"];
                // The ODBC placeholder is positional, so the parameter name added below has no
                // effect on matching.
                string strDeleteQuery = "DELETE FROM UserAlertDetails where userid=?";
                for (int k = 0; k < dtControlName.Rows.Count; k++)
                {
                    // If the new Telegram value lacks '|', it will be rejected below, so the
                    // existing Telegram row is kept out of the delete and the stored value
                    // survives.
                    if ((dtControlName.Rows[k][0].ToString()).ToUpper().Equals("TELEGRAM"))
                    {
                        TextBox TelegramControl = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dtControlName.Rows[k][0]));
                        if (TelegramControl != null && !TelegramControl.Text.Contains("|"))
                        {
                            strDeleteQuery += " and UPPER(GroupId)<>'TELEGRAM'";
                        }
                    }
                }
                cm = new OdbcCommand(strDeleteQuery, con);
                cm.Parameters.AddWithValue("@userid", conStr ?? string.Empty);
                cm.ExecuteNonQuery();
            }
            else
            {
                Session["ErrorLocation"] = "UserAlertDetails ASPX.CS, btnSave_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                // Without an Id, the user id comes from the session key that Page_Load set for
                // this page type.
                if (strconValues == "User")
                {
                    conStr = (string)Session["IdOfUserMaster"];
                }
                else if (strconValues == "Distributor")
                {
                    conStr = (string)Session["UserIdOfDistributor"];
                }
                else if (strconValues == "Customer")
                {
                    conStr = (string)Session["UserIdOfCustomer"];
                }
                             
            }
            if (!string.IsNullOrEmpty(conStr))
            {
                // The open connection carries only the delete; the inserts and this update go
                // through umGen with their own connection string.
                string strquery = "Update " + strUserId + " set ";
                string strconval = string.Empty;
                string strColumnnameValues = string.Empty;
                bool sFlag = false;
                if (dtControlName.Rows.Count > 0)
                {
                    for (int i = 0; i < dtControlName.Rows.Count; i++)
                    {

                        strconval = string.Empty;
                        strColumnNames = string.Empty;

                        TextBox TextControlId = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dtControlName.Rows[i][0]));
                        // A Telegram value without '|' is skipped and an error is shown, but the
                        // other types are still saved.
                        if ((dtControlName.Rows[i][0].ToString()).ToUpper().Equals("TELEGRAM"))
                        {
                            if (TextControlId.Text.Contains("|"))
                            {
                                sFlag = true;
                            }
                            else
                            {
                                sFlag = false;
                                lblError.Text = "TELEGRAM not Saved, Enter TELEGRAM like TOKENID + '|' + CHATID";
                            }
                        }
                        else
                            sFlag = true;

                            
                        if (sFlag == true)
                        {
                            strColumnNames = "Insert into UserAlertDetails(UserId,GroupId,Value) Values(";
                            if (TextControlId != null)
                            {
                                strValues = TextControlId.Text;
                            }
                            // Inserts one row with the user id, the alert alias and the entered
                            // value.
                            strconval = "'" + EscapeSql(conStr) + "','" + dtControlName.Rows[i][0].ToString() + "','" + EscapeSql(strValues) + "')";
                            strColumnNames = strColumnNames + strconval;
                            umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strColumnNames);
                            // Collects the SET list, for example "Email='a@b',SMS='9876543210',".
                            strColumnnameValues = strColumnnameValues + dtControlName.Rows[i][0].ToString() + "='" + EscapeSql(strValues) + "',";
                            lblMsg.Text += "Saved " + dtControlName.Rows[i][0].ToString() + ", ";
                        }

                    }
                    if (strColumnnameValues != "")
                    {
                        // Removes the trailing comma, giving for example "Update Puser set
                        // Email='a@b',SMS='9876543210' where Userid = '...'".
                        strColumnnameValues = strColumnnameValues.Remove(strColumnnameValues.Length - 1, 1);
                        strquery += strColumnnameValues + " where Userid = '" + EscapeSql(conStr) + "'";
                        // If the update fails, the success messages are replaced by an error, but
                        // rows already inserted stay in UserAlertDetails.
                        if (!umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strquery))
                        {
                            lblMsg.Text = "";
                            lblError.Text = "Alert details could not be saved.";
                        }
                    }
                }
                
            }
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            Session["ErrorPosition"] = "After ExecuteScalar";
            // Only the user-master id is cleared; the distributor and customer keys stay in
            // session.
            Session.Remove("IdOfUserMaster");
        }
        catch (Exception ex)
        {
            // Any failure is logged with no message shown on the page, and the finally block
            // closes the connection if it is still open.
            exp.WriteToLog("UserAlertDetails.aspx.cs :Add Update Operation ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}
