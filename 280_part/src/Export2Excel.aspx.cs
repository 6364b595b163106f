/*
 * Lets a user pick an ASM area and download a spreadsheet generated for it, or builds a
 * spreadsheet for every area when none is picked. The area list comes from CXls.FillAreaList. For
 * a single area, CXls.CreateExcel, called with the area's display name, returns a file path, and
 * that file is sent as an .xls attachment. Session["ErrorLocation"] and Session["ErrorPosition"]
 * record the stage reached, and only OdbcException is caught and logged through Export.WriteToLog.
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
using System.IO;

public class Export2Excel : System.Web.UI.Page
{
    #region Global Variables
    CXls xls = new CXls();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    #endregion
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblArea;
    protected System.Web.UI.WebControls.DropDownList ddlAsmArea;
    protected System.Web.UI.WebControls.Button btnGenerate;
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 0);
            ddlAsmArea.DataSource = xls.FillAreaList();
            ddlAsmArea.DataTextField = "name";
            ddlAsmArea.DataValueField = "id";
            ddlAsmArea.DataBind();

            // The placeholder takes index 0, so the click handler treats any higher index as a
            // real area.
            ddlAsmArea.Items.Insert(0, "--Select ASM Area--");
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
        this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnGenerate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Export2Excel.aspx.cs :btnGenerate_Click()";
        Session["ErrorPosition"] = "Before CreateExcel()";
        try
        {
            if (ddlAsmArea.SelectedIndex > 0)
            {
                // CreateExcel receives the area's display text, not the id held as the item's
                // value. A null or empty result means there is no file to send.
                string ret = xls.CreateExcel(ddlAsmArea.SelectedItem.Text);

                if (ret != "" && ret != null)
                {

                    StreamReader sr = new StreamReader(ret);
                    string contents = sr.ReadToEnd().ToString();
                    sr.Close();

                    Response.Clear();
                    // The download is named after the area's text plus ".xls".
                    Response.AddHeader("content-disposition", "attachment;filename=" + ddlAsmArea.SelectedItem.Text + ".xls");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.ms-excel";
                    Session["ErrorPosition"] = "Before WriteFile()";
                    Response.WriteFile(ret);
                    // Response.End stops the page by raising ThreadAbortException, which the
                    // OdbcException catch does not handle, so nothing else is written after the
                    // file.
                    Response.End();
                }
            }
            else
            {
                // With the placeholder selected, a file is created for each area name in the list
                // and nothing is downloaded.
                DataTable dt = xls.FillAreaList();
                foreach (DataRow dr in dt.Rows)
                {
                    xls.CreateExcel(dr["name"].ToString());
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export2Excel.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
    }
    protected void btnGenerate_Click1(object sender, EventArgs e)
    {
    }
}
