/*
 * Lets a user pick a distillery and download a generated spreadsheet for it, or, when no
 * distillery is picked, generates one for every row that CXls.FillAreaList returns. On first load,
 * Page_Load fills the drop-down through Fill, which runs a query joining distilleries to their
 * user names. The click handler asks CXls.CreatePlacementExcel for a file path and, if one comes
 * back, sends that file as an .xls attachment. Session["ErrorLocation"] and
 * Session["ErrorPosition"] are updated before and after each stage to record how far the request
 * got. Only OdbcException is caught, and it is written to the log through Export.WriteToLog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;

public class CreatePlacementExcel : System.Web.UI.Page
{
    #region Global Variables
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    #endregion
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblDistillery;
    protected System.Web.UI.WebControls.DropDownList ddlDistillery;
    protected System.Web.UI.WebControls.Button btnGenerate;
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!(IsPostBack))
        {
            try
            {
                // The heading is looked up by the page's file name, for example
                // "CreatePlacementExcel.aspx", taken from the request path.
                lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
                Session["ErrorLocation"] = "CreatePlacementExcel ASPX.CS, Page Load Event";
                Session["ErrorPosition"] = "Before DataBinding";

                // Each option shows the user name as its text and carries the distillery id as its
                // value.
                this.ddlDistillery.DataSource = Fill("select usermaster.name,distillerymaster.id from distillerymaster,usermaster where distillerymaster.userid=usermaster.id order by usermaster.name");
                this.ddlDistillery.DataTextField = "name";
                this.ddlDistillery.DataValueField = "id";
                this.ddlDistillery.DataBind();
                // The placeholder takes index 0, so btnGenerate_Click treats a SelectedIndex above
                // 0 as a real distillery.
                this.ddlDistillery.Items.Insert(0, "--Select Distillery--");
                Session["ErrorPosition"] = "After DataBinding";
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("CreatePlacementExcel ASPX.CS, Page Load Event", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Runs the given SQL through ODBC and returns the first table of the result. The adapter opens
    /// and closes the connection itself.
    /// </summary>
    public System.Data.DataTable Fill(string query)
    {
        Session["ErrorLocation"] = "CreatePlacementExcel ASPX.CS, Fill Function";
        Session["ErrorPosition"] = "Before Filling DataSet";

        DataSet ds = new DataSet();
        try
        {
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]);
            OdbcDataAdapter objda = new OdbcDataAdapter(query, conn);
            // A CommandTimeout of 0 means the command waits with no time limit.
            objda.SelectCommand.CommandTimeout = 0;
            objda.Fill(ds);

            Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CreatePlacementExcel ASPX.CS, Fill Function", ex.ToString());
        }
        return ds.Tables[0];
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
        this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnGenerate_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CreatePlacementExcel ASPX.CS, BtnGenerate_Click Event";
            Session["ErrorPosition"] = "Before Creating CXls Object";
            CXls xls = new CXls();

            // Index 0 is the placeholder. Any higher index means one specific distillery is to be
            // generated and downloaded.
            if (ddlDistillery.SelectedIndex > 0)
            {
                // The call gets the distillery id and its display name and returns the path of the
                // generated file. A null or empty path means there is nothing to send.
                string ret = xls.CreatePlacementExcel(ddlDistillery.SelectedValue, ddlDistillery.SelectedItem.Text);

                if (ret != "" && ret != null)
                {
                    Session["ErrorPosition"] = "Before Creating StreamReader Object";
                    StreamReader sr = new StreamReader(ret);
                    string contents = sr.ReadToEnd().ToString();
                    sr.Close();
                    Session["ErrorPosition"] = "After Closing StreamReader Object";
                    Response.Clear();
                    // The download is named after the distillery's display text plus ".xls".
                    Response.AddHeader("content-disposition", "attachment;filename=" + ddlDistillery.SelectedItem.Text + ".xls");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.ms-excel";
                    Response.WriteFile(ret);
                    // Response.End stops the page by raising ThreadAbortException. That exception
                    // is not an OdbcException, so the catch below does not handle it, and no page
                    // markup is added after the file.
                    Response.End();
                    Session["ErrorPosition"] = "After Downloading File";

                }
            }
            else
            {
                Session["ErrorPosition"] = "Before CreatePlacementExcel";
                // With the placeholder selected, a file is built for each area row, using its id
                // and name columns, and nothing is downloaded.
                DataTable dt = xls.FillAreaList();
                foreach (DataRow dr in dt.Rows)
                {
                    xls.CreatePlacementExcel(dr["id"].ToString(), dr["name"].ToString());
                }
                Session["ErrorPosition"] = "After CreatePlacementExcel";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CreatePlacementExcel ASPX.CS, BtnGenerate_Click Event", ex.ToString());
        }
    }

    protected void btnGenerate_Click1(object sender, EventArgs e)
    {
    }
}
