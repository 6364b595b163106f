/*
 * Popup editor for one area's display order. The first load shows the order passed in the
 * DispOrder query value. Update sends the old order, the new order and the area id to
 * AreaSequence.aspx in the opener window, then closes the popup. Cancel only closes it.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AreaSequenceDetails : System.Web.UI.Page
{
    //Connection Variable
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    OdbcCommand cmd;
    string strConn;
    string areaId;

    string updateSql,strsql;
    int oldDispOrder,newDispOrder;
    protected void Page_Load(object sender, EventArgs e)
    {

        // These session keys record the current method and step of this request.
        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In Page_Load()"; 
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }//try ends here
        catch (OdbcException objex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In Page_Load() Function", objex.ToString());
        }

        areaId = Request.QueryString["areaId"];
       
        if (!Page.IsPostBack)
        {
           
            // Only the first request fills the box. Int32.Parse throws if DispOrder is missing or
            // not a whole number, and Page_Load does not catch that.
            txtName.Text = Request.QueryString["DispOrder"];
            oldDispOrder = Int32.Parse(txtName.Text);
            
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {


        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In btnUpdate_Click()"; 
        Session["ErrorPosition"] = "Before updateSql";

        try
        {


            // Read again from the query string because each postback runs on a new page instance.
            // The value Page_Load stored on the first request is gone by now.
            oldDispOrder = Int32.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = Int32.Parse(txtName.Text);
            // Encoded so the id fits inside the single-quoted script string and the URL. For
            // example, "A 1" becomes A+1 and an apostrophe becomes %27.
            areaId = HttpUtility.UrlEncode(Request.QueryString["areaId"] ?? "").Replace("'", "%27");

            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&areaId=" + areaId + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }//try ends here
        catch (OdbcException objex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function", objex.ToString());
        }
        catch (FormatException objex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function", objex.ToString());
        }
       
        
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
