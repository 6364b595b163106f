/*
 * Lets a user look up the upload, import and invoice dates for one distributor, chosen either from
 * a drop-down or by typing its ERP code. Page_Load fills the drop-down once with distributors in
 * areas mapped to the logged-in user and inserts a prompt item at index 0. Changing either control
 * keeps the other in step, enables the generate button and clears any dates already shown.
 * btnGenerate_Click reads the latest import date from filewisehashcode and the last invoice and
 * import dates from vw_DistributorMaster, then shows them in three labels. The Query field is
 * reused by every handler within a request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class DistributorUploadHistory : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    private string Query;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string; for example O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        // The list is bound only on the first request so that view state keeps the items and the
        // user's choice; binding again on a postback would reset the selection to the prompt.
        if (!Page.IsPostBack)
        {
            errLbl.Text = "";
            lblMessage.Text = "";
            try
            {
                lblDistibutor.Text = genObj.getLabelName("DISTRIBUTOR");
                // Keeps distributors whose area has an AreaParentId list containing, as a LIKE
                // substring, any area mapped to the user in UserAreaMapping.
                Query = "select distinct DistributorId,Distributor from PDistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape((string)Session["LoginId"]) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
                ddlDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",Query);
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataBind();
                // The prompt takes the label text without its last two characters, so a label such
                // as "Distributor :" gives "Select Distributor". Index 0 is therefore never a real
                // distributor, which is why the other handlers test SelectedIndex > 0.
                ddlDistributor.Items.Insert(0, "Select " + lblDistibutor.Text.Substring(0, lblDistibutor.Text.Length-2) );
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the page can render with an empty or partly bound
                // drop-down.
                exp.WriteToLog("DistributorUploadHistory page, Page_Load", ex.Message);
            }
        }
    }
    
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A real distributor fills in its ERP code; choosing the prompt empties the code and
        // disables generation.
        if (ddlDistributor.SelectedIndex > 0)
        {

            Query = "select ERPCode from PDistributor where DistributorId ='" + SqlEscape(ddlDistributor.SelectedValue) + "'";
            string Code = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            txtDistERPCode.Text = Code;
            btnGenerate.Enabled = true;

        }
        else
        {
            txtDistERPCode.Text = string.Empty;
            btnGenerate.Enabled = false;
        }
        // Dates from an earlier lookup are cleared so that they are never shown against the new
        // choice.
        lblLastImportDate.Text = string.Empty;
        lblLastInvoiceDate.Text = string.Empty;
        lblLastUploadDate.Text = string.Empty;
        errLbl.Text = "";
        lblMessage.Text = "";
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        Query = string.Empty;
        errLbl.Text = "";
        lblMessage.Text = "";
        string Str2 = "";
        if (ddlDistributor.SelectedIndex > 0)
        {
            // Style 106 with spaces turned into hyphens gives a day-month-year string; Str2
            // becomes the last upload date label.
            Query = "select REPLACE(CONVERT(CHAR(11), max(lastimportdate), 106),' ','-') as lid,distributorid from filewisehashcode where distributorid='" + SqlEscape(ddlDistributor.SelectedValue) + "' group by distributorid ";
            Str2 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            // Query is replaced here so the block below runs the view lookup. If neither a
            // distributor nor an ERP code is given, Query stays empty and nothing is shown.
            Query = "select LASTINVOICEDATE,IMPORTDATE from vw_DistributorMaster where id='" + SqlEscape(ddlDistributor.SelectedValue) + "'";//IMPORTDATE
        }
        else if (txtDistERPCode.Text.Trim() != string.Empty)
        {
            // filewisehashcode is keyed by distributor id, so the ERP code is first resolved to
            // that id.
            Query = "select DistributorId from PDistributor where ERPCode ='" + SqlEscape(txtDistERPCode.Text.Trim()) + "'";
            string sDistributor = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            Query = "select REPLACE(CONVERT(CHAR(11), max(lastimportdate), 106),' ','-') as lid,distributorid from filewisehashcode where distributorid='" + SqlEscape(sDistributor) + "' group by distributorid ";
            Str2 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            Query = "select LASTINVOICEDATE,IMPORTDATE from vw_DistributorMaster where ERPCode='" + SqlEscape(txtDistERPCode.Text.Trim()) + "'";//IMPORTDATE
        }
        if (Query != string.Empty)
        {
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", Query);
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lblLastInvoiceDate.Text = ds.Tables[0].Rows[0][0].ToString();
                    lblLastImportDate.Text = ds.Tables[0].Rows[0][1].ToString();
                    lblLastUploadDate.Text = Str2;
                    // A row whose two date columns are both empty still counts as found, so the
                    // user is told there is no data rather than shown blanks.
                    if (lblLastInvoiceDate.Text == "" && lblLastImportDate.Text == "")
                    {
                        lblMessage.Text = "Data not availbale for " + ddlDistributor.SelectedItem.Text;
                      
                    }

                }
            }
        }
    }
    protected void txtDistERPCode_TextChanged(object sender, EventArgs e)
    {
        // A typed ERP code takes over: the drop-down drops back to the prompt and then moves to
        // the matching distributor if one exists.
        if (txtDistERPCode.Text.Trim() != string.Empty)
        {

            ddlDistributor.SelectedIndex = 0;
            lblLastImportDate.Text = string.Empty;
            lblLastInvoiceDate.Text = string.Empty;
            lblLastUploadDate.Text = string.Empty;

            Query = "select DistributorId from PDistributor where ERPCode ='" + SqlEscape(txtDistERPCode.Text.Trim()) + "'";
            string Code = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            if (Code.Trim() != "")
            {
                // The id may belong to a distributor outside the user's filtered list. Assigning a
                // SelectedValue that is not in the list throws, so in that case the drop-down
                // stays on the prompt and btnGenerate_Click takes the ERP-code path instead.
                if (ddlDistributor.Items.FindByValue(Code.Trim()) != null)
                    ddlDistributor.SelectedValue = Code.Trim();
                btnGenerate.Enabled = true;
                errLbl.Text = "";
                lblMessage.Text = "";

            }
            else
            {
                errLbl.Text = "Invalid ERP Code";
                lblMessage.Text = "";
                btnGenerate.Enabled = false;
            }

        }
    }
    /// <summary>
    /// Puts every control back to its state after the first load, with generation disabled until a
    /// distributor or code is given again.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        txtDistERPCode.Text = string.Empty;
        lblLastImportDate.Text = string.Empty;
        lblLastInvoiceDate.Text = string.Empty;
        lblLastUploadDate.Text = string.Empty;
        errLbl.Text = "";
        lblMessage.Text = "";
        btnGenerate.Enabled = false;
    }
}
