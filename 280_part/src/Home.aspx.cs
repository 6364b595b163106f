/*
 * Builds the home page for a logged-in user, reading the user id, login id, area and login type
 * from session state. For login type 1 it checks two settings flags and hides the "unknown" links
 * whose flag is "0". It may also load the user's saved dashboard HTML file into a label. Two click
 * handlers query unknown party or item records, write them as an HTML-based .xls file beside the
 * page, and open that file in a popup. Each handler relies on the label names that Page_Load
 * stores in fields, so Page_Load must run first.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Text;
public partial class Home : System.Web.UI.Page
{
    string UserId, strLoginId, strConn, str2, updateSql, CompanyName,strNewParty;
    OdbcDataAdapter da;
    OdbcDataReader rdr;
    OdbcConnection conn;
    OdbcCommand cmd = new OdbcCommand();
    DataSet ds = new DataSet();
    DataSet dsItemtype = new DataSet();
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    string strAreaId = "";
    string lblParty, lblItem;

    protected void Page_Load(object sender, EventArgs e)
    {
        UserId = (string)Session["UserId"];
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection cmd5 = new OdbcConnection(strConn.Trim());
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcConnection con1 = new OdbcConnection(strConn);
        try
        {
            conn.Open();
            strAreaId = (string)Session["UserAreaID"];
            // Unboxing the session value throws if LoginType is missing or not an int; the catch
            // below logs the exception, and later setup steps are skipped for this request.
            int LoginType = (int)Session["LoginType"];

            //Code for Abbreviation in "Unknown Party and Item Exists" starts 
            lblParty = cmGen.getLabelName("PARTY");
            lblItem = cmGen.getLabelName("ITEM");
            // Drops the last two characters of the configured label, so a label of length 7 keeps
            // its first 5; a label shorter than two characters makes Substring throw, which the
            // catch block logs.
            lnkBtnUnknownParty.Text = "Unknown " + lblParty.Substring(0, (lblParty.Length - 2)) + " Exists";
            lnkBtnUnknownItem.Text = "Unknown " + lblItem.Substring(0, (lblItem.Length - 2)) + " Exists";
            //Code for Abbreviation in "Unknown Party and Item Exists" ends

            if (LoginType == 1)
            {
                string sqlUnkParty = "select name from settings where id='UNKPARTYEXISTS'";
                cmd = new OdbcCommand(sqlUnkParty, conn);
                cmd.CommandTimeout = 0;
                string unkPartyExist = cmd.ExecuteScalar().ToString();
                // The flag is compared as text, so only the exact string "0" hides the link; any
                // other value leaves it visible.
                if (unkPartyExist == "0")
                {
                    lnkBtnUnknownParty.Visible = false;
                }

                //If No UnknownParty and Unknown Items Exists then Close it
                String sqlUnkItem = "select name from settings where id='UNKITEMEXISTS'";
                cmd = new OdbcCommand(sqlUnkItem, conn);
                cmd.CommandTimeout = 0;
                string unkItemExist = cmd.ExecuteScalar().ToString();
                
                if (unkItemExist == "0")
                {
                    lnkBtnUnknownItem.Visible = false;
                }

                // The bar is closed only when both flags are "0"; for any login type other than 1
                // it is always closed, and the shared "ScriptReg" key registers the script at most
                // once.
                if (unkPartyExist == "0" && unkItemExist == "0")
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptReg", "closebar();", true);
                }
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptReg", "closebar();", true);
            }

            Session["ErrorPosition"] = "If From UserLogin, Before Dashboard";
            con1.Open();
            OdbcCommand cmd2 = new OdbcCommand();
            string sql1 = "select Name from settings where id='DASHBOARDPATH'";
            cmd2 = new OdbcCommand(sql1, con1);
            rdr = cmd2.ExecuteReader();
            while (rdr.Read())
            {
                rdr["Name"].ToString();
            }
            cmd.Dispose();
            rdr.Dispose();
            sql1 = "select graphtype from favouritereportusers where graphtype='Table' and userid=?";
            cmd2 = new OdbcCommand(sql1, con1);
            // ODBC binds "?" markers by position, so the parameter name is ignored; a null UserId
            // is sent as an empty string.
            cmd2.Parameters.AddWithValue("@userid", UserId ?? "");
            rdr = cmd2.ExecuteReader();
            // The dashboard file is looked up only when the user has at least one favourite report
            // whose graph type is 'Table'.
            if (rdr.Read() != false)
            {
                WebClient wc;
                cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                string fileName = cmd.ExecuteScalar().ToString();


                // The path is REPORTPATH, then the user id, then "_DASHBOARDHTML.html", with no
                // separator added: REPORTPATH "C:\R\" and UserId "15" give
                // "C:\R\15_DASHBOARDHTML.html", so the setting must end with a separator.
                fileName = fileName + UserId;
                fileName = fileName + "_DASHBOARDHTML.html";
                Session["FilePath"] = fileName;
                if (System.IO.File.Exists(fileName))
                {
                    lblDashBoard.Text = "";
                    wc = new WebClient();
                    // WebClient treats the local path as a file URI and returns the raw bytes of
                    // the file.
                    Byte[] pageData = wc.DownloadData(fileName);
                    UTF8Encoding utf = new UTF8Encoding();
                    // The bytes are decoded as UTF-8 and placed in the label as-is, so the
                    // dashboard HTML is rendered inline in the page.
                    this.lblDashBoard.Text = utf.GetString(pageData);
                }
            }
            // ErrorPosition records how far loading got, so a later error page can report the last
            // step reached.
            Session["ErrorPosition"] = "If From UserLogin, After DashBoard";
        }
        catch (Exception Ex)
        {
            // Exceptions are logged and swallowed, so the page still renders with whatever
            // controls were set before the failure.
            exp.WriteToLog("Home.ASPX.CS, Page_load Event", Ex.ToString());
        }
        finally
        {
            // The State checks let the finally block run safely when Open failed or was never
            // reached.
            if(conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }


    /// <summary>
    /// Fills a DataSet with unknown customers linked to the login's customers, renders it as an
    /// Excel-style HTML file in the page folder, and opens that file in a new browser window.
    /// </summary>
    protected void lnkBtnUnknownParty_Click(object sender, EventArgs e)
    {
        System.IO.StreamWriter writer;
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        conn.Open();
        ds = new DataSet();
        // The blank FIRMNAME, CUSTOMERCLASS and EXECUTIVE columns only give the export a fixed
        // column layout; customers are limited to those returned by fnGetCustomersOnly for the
        // login id.
        OdbcDataAdapter adap = new OdbcDataAdapter("select Distributor, NAME,LICENCETYPE,LICENCENO, ' ' AS FIRMNAME, ' ' AS CUSTOMERCLASS, ' ' AS EXECUTIVE from CUSTOMERLINK,PDistributor, (select distinct CustomerId as CustomerId from fnGetCustomersOnly(?)) as ValidCustID where CUSTOMERLINK.DistributorId = PDistributor.DistributorId and customerlink.hassales = 1 and targetid = unkcustomerid and ValidCustID.CustomerId = unkcustomerid ORDER BY Distributor, NAME", conn);
        adap.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
        adap.SelectCommand.CommandTimeout = 0;
        adap.Fill(ds);
        conn.Close();

        string excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblParty.Substring(0, (lblParty.Length - 2)) + " List", "", "", "", (DataSet)ds, true, true);
        string strFileName = string.Empty;
        string strFileNameFullPath = string.Empty;

        // The "hh" format is a 12-hour clock with no AM/PM marker, so two exports by the same user
        // at the same clock time twelve hours apart on the same day get the same name.
        strFileName = (string)Session["UserName"] + "_Unknown" + lblParty.Substring(0, (lblParty.Length - 2)) + "Exists_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFileNameFullPath = Server.MapPath(strFileName);
       
        // An existing file with the same name is deleted first, so AppendText starts an empty file
        // instead of adding to the old one.
        if (System.IO.File.Exists(strFileNameFullPath))
        {
            System.IO.File.Delete(strFileNameFullPath);
        }
        writer = System.IO.File.AppendText(strFileNameFullPath);
        writer.WriteLine(excelHtml);
        writer.Close();
        // The file name is relative, so the browser resolves it against the page's folder, where
        // MapPath placed the file.
        string popupScript = "<script language=JavaScript>window.open('" + strFileName + "');</script>";
        if (!this.Page.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }
    }

    /// <summary>
    /// Works the same way as the unknown-party export, but lists unknown items for distributors in
    /// the user's areas.
    /// </summary>
    protected void lnkBtnUnknownItem_Click(object sender, EventArgs e)
    {
        System.IO.StreamWriter writer;
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        conn.Open();
        ds = new DataSet();
        // A distributor's area qualifies when its AreaParentId contains any area id mapped to the
        // user, matched as a substring by LIKE '%id%'.
        OdbcDataAdapter adap = new OdbcDataAdapter("select Distributor, NAME, BottlePerCase as BPC, OpeningStock from ITEMLINK,PDistributor where ITEMLINK.DistributorId = PDistributor.DistributorId and ITEMLINK.hassales = 1 and targetid = unkitemid and PDistributor.AREAID in (select AREAID from AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor, NAME", conn);
        adap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
        adap.SelectCommand.CommandTimeout = 0;
        adap.Fill(ds);
        conn.Close();

        string excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblItem.Substring(0, (lblItem.Length - 2)) + " List", "", "", "", (DataSet)ds, true, true);
        string strFileName = string.Empty;
        string strFileNameFullPath = string.Empty;

        strFileName = (string)Session["UserName"] + "_Unknown" + lblItem.Substring(0, (lblItem.Length - 2)) + "Exists_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFileNameFullPath = Server.MapPath(strFileName);

        if (System.IO.File.Exists(strFileNameFullPath))
        {
            System.IO.File.Delete(strFileNameFullPath);
        }
        writer = System.IO.File.AppendText(strFileNameFullPath);
        writer.WriteLine(excelHtml);
        writer.Close();
        string popupScript = "<script language=JavaScript>window.open('" + strFileName + "');</script>";
        if (!this.Page.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }
    }

}
