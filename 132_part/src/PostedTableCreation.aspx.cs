/*
 * Lets a user pick a table listed in PostedTableScript and run that table's stored script as a
 * stored procedure to recreate it. Page_Load first checks the page URL against CONTROLMASTER and
 * CONTROLACCESSRIGHTS for the logged-in user, and redirects to the menu when access is missing.
 * When that happens it sets isAccessDenied, which the event handlers check before doing anything.
 * On first load the dropdown is filled and its rows, scripts included, are cached in ViewState.
 * The create button later reads its script from that cache. For PDATE, a from/to date range is
 * shown and passed as procedure parameters.
 */
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class PostedTableCreation : System.Web.UI.Page
{
    private OdbcConnection con;
    private OdbcCommand cmd;
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;
    string strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
    /// <summary>
    /// Replaced by the ViewState table in btnCreateTable_Click before it is read.
    /// </summary>
    DataTable dt = new DataTable();
    GenClass genObj = new GenClass();
    Export exp = new Export(); public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Set only in Page_Load's redirect branch. Postback handlers run after Page_Load in the same
    /// request, so they test this flag and return early.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string strUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == 0)
            {
                conUrl.Open();
            }
            // Returns a row only when the user has an access-rights entry for the control whose
            // Url matches this page.
            string strUrlAccessCon = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strUrlAccessCon, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Every slash is removed from the request path, so "/PostedTableCreation.aspx" becomes
            // "PostedTableCreation.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            // Access is refused only when the page is registered in CONTROLMASTER and the user has
            // no right to it. Pages that are not registered stay open.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false keeps the thread from aborting. CompleteRequest then skips the
                // rest of the pipeline, but page events still fire, hence the flag.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("PostedTableCreation.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the access check sends the user to a login page; which page depends
            // on the IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("PostedTableCreation.aspx.cs :Page Load ", ex.ToString());
        }
        if (!IsPostBack)
        {

            DataSet dsCombo = new DataSet();
            // ROW_NUMBER ordered by TableName supplies the ID column. The script column is kept
            // for the create button.
            dsCombo = genObj.FillCombo(strConn, "", "Select   ROW_NUMBER()   OVER (ORDER BY TableName) AS ID,TableName,script from PostedTableScript");
            ddlTableName.DataSource = dsCombo.Tables[0];
            ddlTableName.DataTextField = "TableName";
            ddlTableName.DataValueField = "TableName";
            ddlTableName.DataBind();
            // The placeholder takes index 0, which is why btnCreateTable_Click requires an index
            // above zero.
            ddlTableName.Items.Insert(0, "Select Table ");
            // The whole table is stored in ViewState, so postbacks find the scripts without
            // querying again.
            ViewState["PostedTableScript"] = dsCombo.Tables[0];
        }



    }
    protected void ddlTableName_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The match is case-insensitive. Only PDATE shows the date boxes, prefilled with the min
        // and max of Pdate.date in dd-MMM-yyyy form, such as 05-Jan-2020.
        if (ddlTableName.SelectedItem.Text.ToUpper() == "PDATE")
        {
            displayTd.Attributes.Add("style", "display:normal");
            DataSet dsCombo = new DataSet();
            dsCombo = genObj.FillCombo(strConn, "", "select  FORMAT ( min(date), 'dd-MMM-yyyy', 'en-US' ) as FromDate ,FORMAT ( max(date), 'dd-MMM-yyyy', 'en-US' ) as ToDate  from Pdate");
            // An aggregate query always returns one row. If Pdate is empty, both values are DBNull
            // and the boxes become empty.
            txtFromDt.Text = dsCombo.Tables[0].Rows[0]["FromDate"].ToString();
            txtToDt.Text = dsCombo.Tables[0].Rows[0]["ToDate"].ToString();
        }
        else
        {
            displayTd.Attributes.Add("style", "display:none");
        }
        lblErrortMessage.Text = "";
    }
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {

    }
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {

    }
    protected void btnCreateTable_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        int index = -1;
        string strTblName = string.Empty; string strtTableName = string.Empty; string strproc = string.Empty; string strDateStr = string.Empty; string datestr1 = string.Empty; string datestr2 = string.Empty;

        index = this.ddlTableName.SelectedIndex;
        con = new OdbcConnection(strConn);
        try
        {
            if (index > 0)
            {
                dt = (DataTable)ViewState["PostedTableScript"];
                foreach (DataRow dr in dt.Rows)
                {
                    strTblName = dr["TableName"].ToString();
                    strtTableName = ddlTableName.SelectedItem.Text;
                    // Exact, case-sensitive match between the cached name and the selected text.
                    if (strTblName.Equals(strtTableName))
                    {
                        strproc = dr["Script"].ToString();
                        // For PDATE, everything from the first '@' onward is replaced by two ODBC
                        // placeholders. For example, "Proc @a, @b" becomes "Proc ?,?", and the
                        // placeholders are bound to the from and to boxes.
                        if (strproc.Contains('@') && strtTableName.ToUpper() == "PDATE") //// for Date Re-Creation
                        {
                            int Index = strproc.IndexOf('@');
                            datestr1 = txtFromDt.Text;
                            datestr2 = txtToDt.Text;
                            strDateStr = "?,?";
                            strproc = strproc.Substring(0, Index);
                            strproc += strDateStr;
                        }
                        cmd = new OdbcCommand(strproc, con);
                        // strDateStr is non-empty only after the PDATE rewrite. The parameters are
                        // added in placeholder order, FromDate first.
                        if (strDateStr.Length > 0)
                        {
                            cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = datestr1;
                            cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = datestr2;
                        }
                        try
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            // A timeout of zero lets the procedure run without a time limit.
                            cmd.CommandTimeout = 0;
                            con.Open();
                            cmd.ExecuteNonQuery();
                            exp.WriteToLog("PostedTableCreation.aspx.cs :In btnCreateTable_Click  befor ExecuteNonQuery ", " " + strtTableName + " Table Recreated  by " + Session["UserID"].ToString() + " ");
                            lblErrortMessage.Text = strtTableName + " Table Recreated ";
                            lblErrortMessage.ForeColor = System.Drawing.Color.Green;
                        }
                        finally
                        {
                            // The connection is closed for each matching row, so it can be
                            // reopened if another cached row has the same name.
                            cmd.Dispose();
                            con.Close();
                        }
                    }
                }
            }
            else
            {
                lblErrortMessage.Text = "Please select Table Name";
            }
        }
        catch (Exception ex)
        {
            // Any failure lands here, including one from the procedure. The message replaces any
            // earlier success text.
            lblErrortMessage.Text = "Error while creating table";
            exp.WriteToLog("PostedTableCreation.aspx.cs :btnCreateTable_Click ", ex.ToString());
        }


    }
}
