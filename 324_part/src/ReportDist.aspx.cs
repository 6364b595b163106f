/*
 * Serves a distributor dispatch report page built as an HTML table. Page_Load fills the
 * distributor list and sets a default date on first load. The Display button runs a stored
 * procedure with the chosen filters, renders the result as an HTML table into the page and keeps a
 * copy in Session["ReportDispatch"]. The Excel button needs that copy, so Display must run first
 * in the session. It writes the saved table to a file under the site and opens that file in a new
 * browser window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;

public partial class ReportDist : System.Web.UI.Page
{

    /// <summary>
    /// Only used for filling the distributor list.
    /// </summary>
    GenClass gen= new GenClass();
    /// <summary>
    /// Used only for logging ODBC errors, while btnExcel_Click creates its own Export for writing
    /// the file.
    /// </summary>
    Export exp = new Export();
	
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The list and the default date are set only on the first request, so postbacks keep the
        // user's choices.
        if (!IsPostBack)
        {
            string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];

            DataSet dsCombos = gen.FillCombo(strConnection, "Distributor", "select usermaster.name,distributormaster.id from distributormaster,usermaster where distributormaster.userid=usermaster.id");
            ddlDistributor.DataSource = dsCombos;
            ddlDistributor.DataTextField = "name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            // The placeholder is inserted after binding, so it sits at index 0 and
            // btnDisplay_Click treats index 0 as "no distributor".
            ddlDistributor.Items.Insert(0, "Select Distributor");
            txtRecvDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");

        }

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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnDisplay_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ReportDist.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection objConnection = null;
        try
        {
            //Opening Connection
            string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];
            objConnection = new OdbcConnection(strConnection);
            objConnection.Open();
            OdbcCommand objCommand = new OdbcCommand("select distinct count(*) from subgroupmaster where groupid='ITEMSIZE'", objConnection);
            // Each of the Indent, Dispatch and Pending header groups spans one more column than
            // the number of ITEMSIZE subgroups, so 4 subgroups give colSpan 5.
            int itemsize = Convert.ToInt32(objCommand.ExecuteScalar().ToString())+1;

            StringBuilder sb = new StringBuilder();
            sb.Append("<table cellSpacing='0' cellPadding='1' border='1' bordercolor='DarkGreen' style='FONT-SIZE: 15px; FONT-FAMILY: Arial' >");			                        
            sb.Append("<tr bgColor='DarkGreen' style='COLOR:LightYellow' bordercolor='LightYellow'><td>&nbsp;</td><td>&nbsp;</td><td>&nbsp;</td><td colSpan=" + itemsize + " align=center>Indent</td>");
            sb.Append("<td>&nbsp;</td><td colSpan=" + itemsize + " align=center>Dispatch</td><td align=center colSpan=" + itemsize + ">Pending</td>");
            
            //Preparing Query
            string strCmd = "exec pr_DistDispatchPending ?,?";
            string strRecvDate = "";
            string strDistributor = "";
            Session["ErrorPosition"]="After OdbcConnection";
            // The checks run in order, and later ones override earlier ones. With the placeholder
            // selected (index 0) and a non-empty date, the first block sets the distributor to the
            // placeholder's value, and the third block then resets it to empty.
            if (ddlDistributor.SelectedIndex > -1 && txtRecvDate.Text != "")
            {
                strRecvDate = txtRecvDate.Text;
                strDistributor = ddlDistributor.SelectedValue;
            }
            if (ddlDistributor.SelectedIndex > -1 && txtRecvDate.Text == "")
            {
                strRecvDate = "";
                strDistributor = ddlDistributor.SelectedValue;
            }
            if (ddlDistributor.SelectedIndex <= 0 && txtRecvDate.Text != "")
            {
                strRecvDate = txtRecvDate.Text;
                strDistributor = "";
            }
            if (ddlDistributor.SelectedIndex <= 0 && txtRecvDate.Text == "")
            {
                strRecvDate = "";
                strDistributor = "";
            }


            // The adapter opens its own connection from the connection string, separate from
            // objConnection.
            OdbcDataAdapter objAdapter=new OdbcDataAdapter(strCmd,strConnection);
            // ODBC binds the ? markers by position and not by name, so these two values must be
            // added in the same order as the markers: date first, then distributor.
            objAdapter.SelectCommand.Parameters.AddWithValue("@RecvDate", strRecvDate);
            objAdapter.SelectCommand.Parameters.AddWithValue("@Distributor", strDistributor);
            DataSet objDataSet =new DataSet();   
            // A timeout of 0 lets the procedure run with no time limit.
            objAdapter.SelectCommand.CommandTimeout=0;
			objAdapter.Fill(objDataSet);

            sb.Append("<tr bgColor='DarkGreen' style='COLOR:LightYellow' bordercolor='LightYellow'>");

            
            for (int j = 0; j < objDataSet.Tables[0].Columns.Count; j++)
            {
                // Column index 2 is left out of the header row here and out of each data row
                // below, so the two rows stay aligned.
                if (j != 2)
                {
                    // The I~, D~ and P~ prefixes are each replaced by a space in the header text,
                    // so for example a column named "P~X" shows as " X".
                    sb.Append("<td>" + HttpUtility.HtmlEncode(objDataSet.Tables[0].Columns[j].ColumnName.Replace("I~", " ").Replace("D~", " ").Replace("P~", " "))+ "</td>");
                }
            }
            sb.Append("</tr>");
            foreach (DataRow dRow in objDataSet.Tables[0].Rows)
            {                
                sb.Append("<tr>");
                for (int j = 0; j < dRow.ItemArray.Length; j++)
                {
                    if (j != 2)
                    {
                        // A non-empty value in a column whose name starts with P~ is shown in red,
                        // while empty P~ cells keep the default colour.
                        if (dRow.Table.Columns[j].ColumnName.StartsWith("P~") && dRow[j].ToString() != "")
                        {
                            sb.Append("<td style='COLOR: #ff3300'>&nbsp;" + HttpUtility.HtmlEncode(dRow[j].ToString()) + "</td>");
                        }
                        else
                        {
                            sb.Append("<td>&nbsp;" + HttpUtility.HtmlEncode(dRow[j].ToString()) + "</td>");
                        }
                    }
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");
            DistPending.InnerHtml = sb.ToString();
            // btnExcel_Click exports this saved HTML, so the file shows what was last displayed in
            // this session.
            Session["ReportDispatch"] = sb.ToString();
        }
        //Exception handler to Catch the errors has occured
        catch (OdbcException E)
        {  //calling WrittoLog() error
            exp.WriteToLog(" ReportDist.aspx.cs :btnDisplay_Click()", E.ToString());
        }
        finally
        {
            if (objConnection != null)
            {
                objConnection.Close();
            }
        }
    }

    private void btnExcel_Click(object sender, System.EventArgs e)
    {

        string excelFileName = string.Empty;
        string strFile = string.Empty;
        string extension = string.Empty;

        Session["ErrorLocation"] = "Error in ReportDist.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export Export = new Export();
            extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name combines the login id, a timestamp in the yyyyMMMddhhmmss format (hh is the
            // 12-hour clock) and the lower-cased extension from the session.
            excelFileName = (string)Session["LoginId"] + "_DistDispatch_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;
            string strData = string.Empty;
            // If Display has not run in this session, the value is null and there is nothing to
            // export.
            if (Session["ReportDispatch"] == null)
            {
                return;
            }
            strData = Session["ReportDispatch"].ToString();
            Session["ErrorPosition"] = "After calling Export()";

            // MapPath resolves the name relative to this page, so the file is written beside it
            // and the relative URL in the script below can reach it.
            strFile = Server.MapPath(excelFileName);
            Export.AddExcelObject(strFile, strData, extension);
            string strScr = "<script language=JavaScript>window.open('" + excelFileName + "', 'Dist Dispatch','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered only once per key, so a second registration on the same
            // request has no effect.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScr);
            }
        }
        //Exception handler to Catch the errors has occured
        catch (OdbcException E)
        {  //calling WrittoLog() error
            exp.WriteToLog("  ReportDist.aspx.cs :btnExcel_Click()", E.ToString());
        }


    }
}
