/*
 * Lets a user pick a distributor and date, shows per-item stock from a stored procedure in a grid,
 * and records entered opening stock as rows in COMPANYOPENINGSTOCK. Page_Load checks the user's
 * right to this page, sets isAccessDenied and redirects when it is missing. Both button handlers
 * stop at once when that flag is set. Otherwise they use the ODBC connection that Page_Load leaves
 * open in con, and OnUnload disposes it. After saving, btnUpdate_Click reruns btnOk_Click so the
 * grid shows the stored figures.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

public class CompanyOpeningStockEntry : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager Scriptmanager1;
    protected Label lblHeading;
    protected Label lblMessage;
    protected Label Label3;
    protected DropDownList ddlDistributor;
    protected Label lblQuarter;
    protected TextBox txtOpeningDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderO;
    protected UpdatePanel UpdatePanel2;
    protected Button btnOk;
    protected Button btnUpdate;
    protected Label lblSaveMessage;
    protected DataGrid dgDistItemOpeningStock;
    protected HtmlForm Form1;

    /// <summary>
    /// Opened in Page_Load and shared by both button handlers. ODBC commands here use positional ?
    /// markers, so parameters must be added in the order they appear in the SQL.
    /// </summary>
    private OdbcConnection con;
    private DataTable dtCr;
    private DataTable dtYear;
    private string query;
    private DataSet dsCriteria;
    private DataSet dsYear;
    private int FirstMonth;
    private int NextMonth;
    private DataTable DataGrid1;
    GenClass genObj = new GenClass();
    Export exp = new Export();
    private string connection;
    private string strLoginId = "";
    private string LFromDate;
    private string LToDate;
    private string CFromDate;
    private string CToDate;
    private string strAreaId = "";
    OdbcCommand  cm;
    OdbcCommand cmdUrl;
    /// <summary>
    /// Read once per page instance. Convert.ToBoolean returns false for a missing setting, so the
    /// error path then goes to the non-Okta login page.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Runs during the control's init, before Page_Load and its access check.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Only Page_Load sets this. Click handlers run after Page_Load in the page lifecycle, so the
    /// flag is already decided when they test it.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string strUserAccess;
            string url = HttpContext.Current.Request.FilePath;
            if (con.State == ConnectionState.Closed) con.Open();
            // Returns a row only when the user holds a right on the CONTROLMASTER entry whose Url
            // matches this page's path with slashes removed. For example,
            // "/CompanyOpeningStockEntry.aspx" becomes "CompanyOpeningStockEntry.aspx".
            strUserAccess = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strUserAccess, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            // Access is refused only when the page is registered in CONTROLMASTER and the user has
            // no right to it. A page with no CONTROLMASTER entry is let through.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false and then calling CompleteRequest avoids a ThreadAbortException,
                // and the return below skips the rest of Page_Load.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                con.Close();
                return;
            }
            con.Close();
            exp.WriteToLog("CompanyOpeningStockEntry.aspx.cs :Page Load ", "");           
        }
        catch (Exception ex)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");

            }
            exp.WriteToLog("CompanyOpeningStockEntry.aspx.cs :Page Load ", ex.ToString());       
        }


        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // A new connection is opened for the event handlers. A timeout of zero makes the open wait
        // without limit.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.ConnectionTimeout = 0;
        con.Open();
        NextMonth = FirstMonth + 2; 
        // The distributor list is bound only on the first request. On postbacks the dropdown keeps
        // its items and selection through view state.
        if (!Page.IsPostBack)
        {
            lblHeading.Text = genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
            query = "";
            // Lists distributors in any area whose AreaParentId contains one of the user's mapped
            // area ids as a substring.
            query = query + "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            query = query + " order by Distributor";
            OdbcCommand cmdDistributor = new OdbcCommand(query, con);
            cmdDistributor.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (object)strLoginId ?? DBNull.Value;
            dsCriteria = new DataSet();
            new OdbcDataAdapter(cmdDistributor).Fill(dsCriteria, "Distributor");
            dtCr = dsCriteria.Tables["Distributor"];
            Session["dtCra"] = dtCr;
            ddlDistributor.DataSource = dtCr;
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();
        }
    }
    protected void btnOk_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        DataSet ds = new DataSet();
        
        // Parameters go in order, distributor first and then the date text exactly as typed.
        OdbcCommand cmd = new OdbcCommand("EXEC prPostedDailyStockAndSalesDistItemCompanyPurchases @DistributorId=?,@AsOnDate=?", con);
        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtOpeningDate.Text;

        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds);
        // With no rows, binding null clears the grid so the previous distributor's items are not
        // left on screen.
        if (ds.Tables[0].Rows.Count > 0)
        {
            dgDistItemOpeningStock.DataSource = ds.Tables[0];
            dgDistItemOpeningStock.DataBind();
        }
        else
        {
            dgDistItemOpeningStock.DataSource = null;
            dgDistItemOpeningStock.DataBind();
        }
        // Cleared on every load of the grid. btnUpdate_Click saves and restores the message around
        // its call to this method.
        lblSaveMessage.Text = "";
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        TextBox txtId, txtOldBalance, txtCases, txtBottles;
        Decimal newBalance = 0, oldBalance = 0,finBal=0;
        Label lblBPC;
        OdbcCommand cmd;

        string strQuery = "";
        int startindex, endindex, len;
        // Each grid row carries the item id, bottles per case (lblBPC), an old-stock text, and the
        // user's cases and bottles entries.
        foreach (System.Web.UI.WebControls.DataGridItem dataGridRow in dgDistItemOpeningStock.Items)
        {
            lblBPC = (System.Web.UI.WebControls.Label)dataGridRow.FindControl("lblBPC");
            txtId = (System.Web.UI.WebControls.TextBox)dataGridRow.FindControl("txtID");
            txtOldBalance = (System.Web.UI.WebControls.TextBox)dataGridRow.FindControl("txtOldStock");
            txtCases = (System.Web.UI.WebControls.TextBox)dataGridRow.FindControl("txtCases");
            txtBottles = (System.Web.UI.WebControls.TextBox)dataGridRow.FindControl("txtBottles");

            // Entered stock in bottles is cases times bottles per case plus loose bottles. For
            // example, 3 cases at 12 per case plus 5 bottles gives 41. If both boxes are blank,
            // finBal keeps the previous row's value, but such rows are skipped below.
            if (txtCases.Text.Trim() != "" && txtBottles.Text.Trim() == "")
            {
                finBal = Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text);
            }
            else if (txtCases.Text.Trim() == "" && txtBottles.Text.Trim() != "")
            {
                finBal = Convert.ToDecimal(txtBottles.Text);
            }
            else if (txtCases.Text.Trim() != "" && txtBottles.Text.Trim() != "")
            {
                finBal = (Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text)) + Convert.ToDecimal(txtBottles.Text);
            }

            // The old balance is the number between the first "(" and the first ")". For "2 (29)"
            // this reads 29. Text without parentheses gives a negative length, and Substring
            // throws.
            startindex = txtOldBalance.Text.IndexOf('(') + 1;
            endindex = txtOldBalance.Text.IndexOf(')');
            len = endindex - startindex;
            oldBalance = Convert.ToDecimal(txtOldBalance.Text.Substring(startindex, len));
            
            // Only rows with a cases or bottles entry are written. Each qualifying row gets its
            // own INSERT, with no transaction across rows.
            if (txtCases.Text.Trim() != "" || txtBottles.Text.Trim() != "")
            {
                // The stored Stock is the difference, not the total. Entering 41 against an old
                // balance of 29 inserts 12.
                newBalance = (finBal - oldBalance);
                strQuery = "INSERT INTO COMPANYOPENINGSTOCK(DistributorId,ItemId,Date,Stock,EntryDate) values(?,?,?,?,?)";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = txtId.Text;
                cmd.Parameters.Add(new OdbcParameter("Date", OdbcType.SmallDateTime)).Value = txtOpeningDate.Text;
                cmd.Parameters.Add(new OdbcParameter("Stock", OdbcType.Numeric)).Value = newBalance.ToString();
                // EntryDate is the web server's clock at save time. Date is the opening date taken
                // as typed.
                cmd.Parameters.Add(new OdbcParameter("EntryDate", OdbcType.SmallDateTime)).Value = System.DateTime.Now;
                cmd.ExecuteNonQuery();
                // Set once any row is inserted. The label is not cleared at the start of this
                // handler.
                lblSaveMessage.Text = "Updated Successful";
            }
        }
        // The grid is bound again, so its old stock shows the saved rows and a second click does
        // not save the same difference twice.
        if (dgDistItemOpeningStock.Items.Count > 0)
        {
            // Kept here because btnOk_Click blanks lblSaveMessage.
            string strSaveMessage = lblSaveMessage.Text;
            btnOk_Click(sender, e);
            lblSaveMessage.Text = strSaveMessage;
        }
    }

    /// <summary>
    /// Releases the connection opened in Page_Load once the page is done. The null check covers
    /// requests where no connection was created.
    /// </summary>
    protected override void OnUnload(System.EventArgs e)
    {
        if (con != null)
            con.Dispose();
        base.OnUnload(e);
    }
}
