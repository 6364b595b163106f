/*
 * Runs a daily stock-and-sales report for one distributor over a date range, optionally narrowed
 * by checked brands and selected item sizes, by calling the prDailyStockAndSales procedure through
 * ODBC and binding the result to a grid. Page_Load fills the pickers on first load. When a
 * DisplayRecent query value is present, it reloads a stored recent-report record into page fields
 * and calls btnGenerate_Click directly. A fresh run is logged as a recent report. Its result is
 * kept in Session["ds"] for the Excel export, and its quoted filter lists go to ViewState for the
 * favourite link; both buttons are enabled only after a grid is filled.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
public partial class DailyStockAndSales : System.Web.UI.Page
{
    /// <summary>
    /// Helper for label names, drop-down data, recent-report storage and page headings; shared by
    /// every handler on the page.
    /// </summary>
    GenClass cmGen = new GenClass();
    CDistributorItemLink dist= new CDistributorItemLink();
    /// <summary>
    /// Used both to write error text to the log and to render the Excel content.
    /// </summary>
    Export exp = new Export();
    string fvClause = "";
    string ControlId = "";
    OdbcConnection conn;
    string strBrandid;
    string strItemsizeid;
    string str1;
    string str2;
    DateTime dtFromDate;
    DateTime dtToDate;
    string execStmt="";
    string  execStmtCriteria="";
    /// <summary>
    /// Set only on the DisplayRecent path of Page_Load. Page fields start empty on every request,
    /// so on an ordinary button postback this stays "" and btnGenerate_Click reads the on-screen
    /// filters instead.
    /// </summary>
    string RecentReportParameter="";
    string strRecentBrand="";
    string strRecentItemSize="";
    protected void Page_Load(object sender, EventArgs e)
    {
        // A disabled button is not posted by the browser, so each onclick disables the button and
        // then fires the postback itself through the generated reference; this blocks a second
        // click while the request runs.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        	 btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());
       if(!IsPostBack)
        {
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblBrand.Text = cmGen.getLabelName("BRAND");
            lblItemSize.Text = cmGen.getLabelName("ITEMSIZE");
            // Both dates default to today; they are parsed with DateTime.Parse on later postbacks,
            // so the dd-MMM-yyyy text must stay parseable.
            txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            // Read-only is only an HTML attribute, so the browser still posts the text and the
            // server still reads it.
            txtFromDate.Attributes.Add("readonly", "readonly");
            txtToDate.Attributes.Add("readonly", "readonly");

            Session["ErrorPosition"]="Before Select Distributor ";
            cmbDistributor.DataSource=dist.Fill("select distributormaster.id,usermaster.name from usermaster,distributormaster where distributormaster.userid=usermaster.id order by usermaster.name");     
            cmbDistributor.DataTextField="name";
            cmbDistributor.DataValueField="id";
            cmbDistributor.DataBind();
             // The placeholder is built from the label minus its last two characters, e.g. a label
             // "Dealer :" gives "Select Dealer". Inserted as a plain string, its value equals its
             // text, which is why btnGenerate_Click compares SelectedValue to this same rebuilt
             // string.
             cmbDistributor.Items.Insert(0,"Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2));

            // Item size details
            lstItem.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "subgroupmaster where groupid='itemsize' order by name");
            lstItem.DataTextField = "Name";
            lstItem.DataValueField = "alias";
            lstItem.DataBind();

            // Brand details
            ChkBrand.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "subgroupmaster where groupid='brand' order by name");
            ChkBrand.DataTextField = "Name";
            ChkBrand.DataValueField = "alias";
            ChkBrand.DataBind();

            
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader drd;
                // The record key is the part of the query value after its last '_'.
                drd = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the values from the last row are the ones kept.
                while (drd.Read())
                {
                    lblRecentCriteria.Text = drd["criteria"].ToString();
                    RecentReportParameter = drd["parameter"].ToString();

                    // The stored parameter has the form quoted-dates-and-distributor _ brand list
                    // _ item-size list. For "'F','T','7'_'B1','B2'_'S1'", the item size is "'S1'",
                    // the brand is "'B1','B2'" and, below, the remaining head is "'F','T','7'".
                    // The split relies on neither list containing '_'.
                    strRecentItemSize = ((RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1)));
                    string tmpstr2 = (RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_')));
                    strRecentBrand = (tmpstr2.Substring(tmpstr2.LastIndexOf('_') + 1));
                   
                    RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.IndexOf('_'));

                }
                drd.Close();
                // Called after the reader loop so the fields just filled select the recent-report
                // branch in btnGenerate_Click.
                btnGenerate_Click(sender, e);
            }
            
        }
    }
    /// <summary>
    /// Chooses its arguments in this order: the stored recent parameters when present, otherwise
    /// the on-screen filters if a real distributor is picked. Otherwise it only shows a message.
    /// strcomm stays "" in that last case, so no query runs and the grid is left as it was.
    /// </summary>
    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        string strcomm="";
        DataSet ds=new DataSet();
        conn=new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcDataAdapter cmd =new OdbcDataAdapter();

        try
        {
            conn.Open();


            if (RecentReportParameter != "")
            {
                // Trim then Trim('\'') strips the outer quotes. Splitting on "','" with a limit of
                // 3 turns "'F','T','7'" into F, T and 7 for the three leading arguments.
                string[] recentArgs = RecentReportParameter.Trim().Trim('\'').Split(new string[] { "','" }, 3, StringSplitOptions.None);
                // ODBC binds '?' placeholders by position, so the five AddWithValue calls must
                // stay in procedure-argument order; the '@' names are not used for matching.
                strcomm = "EXEC [prDailyStockAndSales] ?,?,?,?,?";
                 cmd=new OdbcDataAdapter(strcomm,conn);
                cmd.SelectCommand.Parameters.AddWithValue("@FromDate", recentArgs[0]);
                cmd.SelectCommand.Parameters.AddWithValue("@ToDate", recentArgs[1]);
                cmd.SelectCommand.Parameters.AddWithValue("@Distributor", recentArgs[2]);
                cmd.SelectCommand.Parameters.AddWithValue("@Brand", strRecentBrand);
                cmd.SelectCommand.Parameters.AddWithValue("@ItemSize", strRecentItemSize);
            }

            else if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                // Class fields are reset here because the same page instance may have run the
                // DisplayRecent path just before.
                strBrandid = "";
                strItemsizeid = "";
                string strBrand = "";
                string strItemsize = "";

                // Parse errors here jump to the catch block, which logs them and leaves the grid
                // unbound.
                dtFromDate = DateTime.Parse(txtFromDate.Text);
                dtToDate = DateTime.Parse(txtToDate.Text);


                // Builds a comma list of quoted values from the checked items, e.g. B1 and B2
                // become "'B1','B2',"; the trailing comma is cut below. Display texts are
                // collected separately for the criteria text.
                foreach (ListItem li in ChkBrand.Items)
                {
                    if (li.Selected)
                    {
                        strBrandid = strBrandid + "'" + li.Value + "',";
                        strBrand = strBrand + li.Text + ",";
                    }
                }

                foreach (ListItem li in lstItem.Items)
                {
                    if (li.Selected)
                    {
                        strItemsizeid = strItemsizeid + "'" + li.Value + "',";
                        strItemsize = strItemsize + li.Text + ",";
                    }
                }
                if (strBrandid != "")
                {
                    strBrandid = strBrandid.Substring(0, strBrandid.Length - 1);
                    
                }
                if (strItemsizeid != "")
                {
                    strItemsizeid = strItemsizeid.Substring(0, strItemsizeid.Length - 1);
                    
                }
                // str1 and str2 wrap a non-empty list in double quotes or become "''" when nothing
                // is selected. Only the favourite clause uses them, read back from ViewState on a
                // later postback.
                if (strBrandid == "")
                {
                    str1 = "''";
                }
                else
                {
                    str1 = '"' + strBrandid + '"';
                }
                if (strItemsizeid == "")
                {
                    str2 = "''";
                }
                else
                {
                    str2 = '"' + strItemsizeid + '"';
                }

                lblRecentCriteria.Text = "";
                ViewState["str1"] = str1;
                ViewState["str2"] = str2;

                // This is the stored form that Page_Load later splits on '_': three quoted values
                // joined by commas, then the brand list and the item-size list.
                execStmt =  "'" + dtFromDate.ToString("yyyy-MM-dd") + "'" + "," + "'" + dtToDate.ToString("yyyy-MM-dd") + "'" + "," + "'" + cmbDistributor.SelectedValue + "'" + "_" + strBrandid + "_" + strItemsizeid;
                execStmtCriteria = "FROMDATE:" + dtFromDate.ToString("yyyy-MM-dd") + ", TODATE:" + dtToDate.ToString("yyyy-MM-dd") + ", DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString() + ", BRAND:" + strBrand + ", ITEMSIZE:" + strItemsize;
             
                Session["ProcedureName"] = "prDailyStockAndSales";
                                 
                // If SubMenu is missing from session, ToString throws, the catch logs it, and
                // neither the recent report nor the grid is produced.
                string tmpSubmenu = Session["SubMenu"].ToString();
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)(Session["UserId"]), DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)(Session["ProcedureName"]) + "_" + tmpSubmenu, execStmt, execStmtCriteria,"");

                strcomm = "EXEC prDailyStockAndSales ?,?,?,?,?";


                cmd=new OdbcDataAdapter(strcomm,conn);
                cmd.SelectCommand.Parameters.AddWithValue("@FromDate", dtFromDate.ToString("yyyy-MM-dd"));
                cmd.SelectCommand.Parameters.AddWithValue("@ToDate", dtToDate.ToString("yyyy-MM-dd"));
                cmd.SelectCommand.Parameters.AddWithValue("@Distributor", cmbDistributor.SelectedValue);
                cmd.SelectCommand.Parameters.AddWithValue("@Brand", strBrandid);
                cmd.SelectCommand.Parameters.AddWithValue("@ItemSize", strItemsizeid);
            }
            else
            {
                lblErrorMessage.Text ="Please select valid Distributor.";
            }
            if(strcomm!="")
            {
                // A timeout of 0 lets the procedure run with no time limit.
                cmd.SelectCommand.CommandTimeout=0;
                cmd.Fill(ds);
                gvReportGrid.DataSource=ds;
                gvReportGrid.DataBind();

                // The DataSet is kept in session because the export handler runs on a later
                // request and has no other copy of the rows.
                Session["ds"]=ds;
                btnAddFavourite.Enabled=true;
                btnExportExcel.Enabled = true;
            }
           
        }
        catch(Exception ex)
        {
            exp.WriteToLog("DailyStockAndSales.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            // The connection is created before the try, so it is never null here; the state check
            // covers a failed Open.
            if(conn.State==ConnectionState.Open)
                conn.Close();
        }
        
    }
    /// <summary>
    /// Writes the last generated DataSet to an .xls file in the application folder and opens it in
    /// a pop-up window. Heading text comes from the current on-screen distributor and dates, not
    /// from the values used to generate.
    /// </summary>
    protected void btnExportExcel_Click(object sender, System.EventArgs e)
    {
        DataSet ds=new DataSet();
        ds=(DataSet)Session["ds"];
        // The name combines the user name with a yyyyMMMddhhmmss stamp (12-hour hours), so repeat
        // exports in the same second share a name. The existing-file delete below keeps AppendText
        // from adding to old content.
        string filename=(string)Session["UserName"] + "_DailyStockAndSale_"  + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string contents="";
        string FilePath1 = string.Empty;
        FilePath1 = Server.MapPath(filename);

        if (System.IO.File.Exists(FilePath1))
        {
            System.IO.File.Delete(FilePath1);
        }

        TextWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);
              
        contents= exp.Export_Master_Excel((string)(Session["CompName"]),"Daily Stock And Sales","Distributor :" + cmbDistributor.SelectedItem ,"From Date :" + txtFromDate.Text + ", To Date :" + txtToDate.Text,"", ds, true,true);
        StreamWriter SW;
        SW = System.IO.File.AppendText(FilePath1);
        SW.WriteLine(contents);
        SW.Close();
       
        // When the session flag is true, the written file is passed on to SaveAsExcel after it is
        // closed.
        bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (flag)
        {
            cmGen.SaveAsExcel(FilePath1);
        }

       
        string strScript = "<script language=JavaScript>window.open('" + filename + "','DailyStockAndSale','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script key is fixed, so only one pop-up script can be registered per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
        
    }
    /// <summary>
    /// Opens AddFavouriteReport.aspx in a new window. The selection is the dates, distributor and
    /// the two quoted lists saved by the last normal generate.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        ControlId = "521";
        dtFromDate = DateTime.Parse(txtFromDate.Text);
        dtToDate = DateTime.Parse(txtToDate.Text);
        // These are null if no on-screen generate has run in this page's view state; concatenation
        // then leaves empty parts in the clause.
        str1 = (string)ViewState["str1"];
        str2 = (string)ViewState["str2"];
        // Underscore-separated: from_to_distributor_brands_itemsizes, e.g.
        // "F_T_7_\"'B1','B2'\"_''".
        fvClause = dtFromDate.ToString("yyyy-MM-dd") + "_" + dtToDate.ToString("yyyy-MM-dd") + "_" + "" + cmbDistributor.SelectedValue + "" + "_" + str1 + "_" + str2;
        

        string pagepath = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + "" + "&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=" + "" + "&ID=";
        string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + pagepath + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the rendered page markup, so the window opens as
        // soon as the response loads.
        Response.Write(s);
    }
}
