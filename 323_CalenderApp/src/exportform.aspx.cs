/*
 * Sends the DataSet kept in Session["ds"] to the browser as a file download when Export is
 * clicked. The file name, content subtype and report heading come from the query string, and the
 * company name from app settings. Excel formatting is used unless ConType is exactly "text", in
 * which case plain text is used. Cancel answers with a script that closes the window.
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

public partial class ExportForm : System.Web.UI.Page
{


    private void Page_Load(object sender, EventArgs e)
    {

    }

   

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void Export_Click(object sender, System.EventArgs e)
    {

        Export Exp = new Export();

        // The buffered page output is dropped so the download holds only the exported text.
        Response.Clear();
        // The download name is taken from the query string as given.
        Response.AddHeader("content-disposition", "attachment;filename=" + Request.QueryString["filename"]);
        Response.Charset = "";
        // The subtype is appended after "application/vnd."; for example ConType "ms-excel" gives
        // application/vnd.ms-excel.
        Response.ContentType = "application/vnd." + Request.QueryString["ConType"];

        string strqry = "";

        // Any value other than exactly "text", a missing one included, takes the Excel branch.
        if (Request.QueryString["ConType"] != "text")
        {
            strqry = Exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], Request.QueryString["ReportHead"], "", "", "", (DataSet)Session["ds"], true, true);
        }
        else
        {
            strqry = Exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], Request.QueryString["ReportHead"], "", "", "", (DataSet)Session["ds"], true, true);
        }

        Response.Write(strqry);
           
        // Ends the response here, so no page markup is added after the export.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }


    private void Cancel_Click(object sender, System.EventArgs e)
    {
        // Writes a script that closes the browser window when it runs.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
