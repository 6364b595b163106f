/*
 * Produces the Inventory Per State by Code report. Page_Load reads connection strings and session
 * values on every request; on the first load only, it fills the distributor and division lists and
 * today's date. Choosing a distributor narrows the division list. btnGo_Click runs
 * prJALTELIOInventoryStateCode with the user, item classification, distributor, division and date,
 * stores the rows in Session["ds"] and shows the returned report text in Label2.
 * btnExportExcel_Click rebuilds that text from the stored rows and writes it to a file that a
 * pop-up opens, so it has data only after Go has run.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Text;

public partial class JALTELIOInventoryStateCode : System.Web.UI.Page
{
    /// <summary>
    /// dmGen provides label names and combo data, rpt the month name for the date, and exp the
    /// report text, file writing and logging.
    /// </summary>
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string connectionString = "";
    string strUserId = string.Empty, strAreaId = string.Empty;
    /// <summary>
    /// distributorName holds the selected distributor's id, not its name. distributorId holds the
    /// current user's own distributor.
    /// </summary>
    string query = string.Empty, distributorId = string.Empty, divisionId = string.Empty;
    string appendQuery = string.Empty;
    Export exp = new Export();
    DataSet ds = new DataSet();
    string distributorName = string.Empty;
    /// <summary>
    /// abc receives the report text that btnGo_Click shows in Label2.
    /// </summary>
    string abc = string.Empty;
    string chkRadio = string.Empty;
    string itemClassificationId = string.Empty;
    string itemClassificationCriteria = string.Empty;
    OdbcConnection conn = new OdbcConnection();
    DateTime datetime;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string sqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();

            // Session values are read on every request because the postback handlers use
            // strUserId, itemClassificationId and itemClassificationCriteria too.
            strUserId = (string)Session["UserId"];
            strAreaId = (string)Session["UserAreaID"];
            itemClassificationId = (string)Session["SelDevision"];
            itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

            if (!this.Page.IsPostBack)
            {
                lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");
                datetime = DateTime.Today;
                //Taking here todays date as value in From Date TextBox
                txtDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;
                //Extracting value of match Item Classification query(Inventory tables)
                if (string.IsNullOrEmpty(itemClassificationCriteria))
                {
                    appendQuery = "";
                }
                else
                {
                    // Double quotes in the session criterion become single quotes, and the text is
                    // appended as an extra AND condition. An empty criterion adds nothing.
                    appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
                }

                query = string.Empty;
                // Looks up the user's distributor through SqlClient. ExecuteScalar returns null
                // when no row matches, and Convert.ToString turns that into an empty string, which
                // is then stored in Session["DistributorId"]. If several rows match, the first
                // value is used.
                query = "select DistributorId from dbo.PDistributor where UserId = '" + strUserId.ToString() + "'";
                using (SqlConnection sqlConn = new SqlConnection(sqlConnectionString))
                {
                    sqlConn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand(query, sqlConn))
                    {
                        sqlCmd.CommandType = CommandType.Text;
                        distributorId = Convert.ToString(sqlCmd.ExecuteScalar());
                        Session["DistributorId"] = distributorId.ToString();
                    }
                    sqlConn.Close();
                }

                query = string.Empty;
                // Lists only validated distributors whose AreaParentList entry contains one of the
                // user's mapped area ids as a substring of AreaParentId.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The placeholder is the label text minus its last two characters. The handlers
                // compare the selected item's text with this same trimmed label to detect that
                // nothing was chosen, so the label must keep its text across postbacks.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());

                query = string.Empty;
                // Divisions here are not limited by distributor;
                // ddlDistributor_SelectedIndexChanged narrows them later.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());


            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the full exception text, and the page still renders.
            exp.WriteToLog("JALTELIOInventoryStateCode : Page_Load ", ex.ToString());
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            System.Text.StringBuilder sb1 = new System.Text.StringBuilder();

            // Choosing the placeholder means no distributor filter, passed as an empty string.
            // Otherwise the id goes to the procedure and the shown name goes into the description.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                // The description is built piece by piece. A distributor A, a division D and a
                // filled date box give "Distributor : A , Segment : D and Date : " followed by the
                // box text.
                sb1.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                sb1.Append("Segment : " + ddlDivision.SelectedItem.ToString() + " and ");
            }

            if (txtDate.Text != "")
            {
                sb1.Append("Date : " + txtDate.Text);
            }


            ds = new DataSet();
            // The five arguments are passed as quoted literals in this order: user, item
            // classification, distributor, division, date. Single quotes are doubled in the last
            // three so each stays within its literal, and CommandTimeout 0 removes the time limit.
            OdbcDataAdapter ad = new OdbcDataAdapter("EXEC prJALTELIOInventoryStateCode '" + strUserId + "','" + itemClassificationId + "','" + distributorName.Replace("'", "''") + "','" + divisionId.Replace("'", "''") + "','" + txtDate.Text.Replace("'", "''") + "'", connectionString);
            ad.SelectCommand.CommandTimeout = 0;
            // Session["ErrorPosition"] records the step reached just before the procedure runs.
            Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryStateCode";
            ad.Fill(ds);
            // The rows are kept for btnExportExcel_Click, which exports them rather than querying
            // again.
            Session["ds"] = ds;
            // The returned text is what Label2 shows on the page.
            abc = exp.Export_TO_Excel_InventoryStateCode((string)Session["CompName"], "Inventory Per State by Code", sb1.ToString(), "", "", ds, true, true);
            Label2.Text = abc;

        }
        catch (Exception ex)
        {

            exp.WriteToLog("JALTELIOInventoryStateCode : btnGo_Click ", ex.ToString());
        }
    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // appendQuery is a field that starts empty on each request and is built only in
            // Page_Load's first-load branch, so it is rebuilt here before use.
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            // Going back to the placeholder rebuilds the distributor list in its first-load form
            // and leaves the division list unchanged.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());
            }
            else
            {
                query = string.Empty;
                // Otherwise the division list is narrowed to divisions tied to the chosen
                // distributor through DistributorDivisionVerification, and the classification
                // filter still applies.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + ddlDistributor.SelectedValue.ToString().Replace("'", "''") + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());
            }
        }
        catch (Exception ex) { }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string year = string.Empty;
        string filePath = string.Empty;
        string strExportType = string.Empty;
        try
        {
            // Session["ExcelFileExtension"], lower-cased, gives both the file extension and the
            // export type passed to AddExcelObject. A missing value leaves a file name that ends
            // in a bare dot.
            strExportType = (Convert.ToString(Session["ExcelFileExtension"])).ToLower();
            // The name joins the login id, _Inventory_Per_State_by_Code_, a yyyyMMMddhhmmss
            // timestamp and that extension.
            year = Session["LoginId"] + "_Inventory_Per_State_by_Code_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExportType;

            System.Text.StringBuilder sb1 = new System.Text.StringBuilder();

            // The description is rebuilt from the current selections, in the same way as in
            // btnGo_Click.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                sb1.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                sb1.Append("Segment : " + ddlDivision.SelectedItem.ToString() + " and ");
            }

            if (txtDate.Text != "")
            {
                sb1.Append("Date : " + txtDate.Text);
            }

            string abc = string.Empty;
            // Uses the rows that btnGo_Click saved in Session["ds"].
            abc = exp.Export_TO_Excel_InventoryStateCode((string)Session["CompName"], "Inventory Per State by Code", sb1.ToString(), "", "", (DataSet)Session["ds"], true, true);
            filePath = Server.MapPath(year);
            // The file is created in the page's folder under the generated name.
            exp.AddExcelObject(filePath, abc, strExportType);
            // The pop-up opens the file by its relative name. The key check keeps the script from
            // being registered twice in one response.
            string s = "<script language=JavaScript>window.open('" + year + "','Inventory Per State by Code','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("JALTELIOInventoryStateCode : btnExportExcel_Click ", ex.ToString());
        }
    }

}
