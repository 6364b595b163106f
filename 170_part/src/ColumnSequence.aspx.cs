/*
 * Lets the user reorder a list of report columns taken from Session["ColumnDetails"] and stores
 * the new order. The list is bound once on first load; the up and down buttons move the selected
 * item through Report.reorderList and record the last direction in Session. Finish writes a
 * 1-based sequence number for each item, in its current list position, to SelsalixTemplateDetails
 * by Id, then closes the browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class ColumnSequence : System.Web.UI.Page
{
    #region Page Controls

    #region Declarations
    Report Move = new Report();
    string buttonClick = "";
    string oldItem;
    GenClass genClass = new GenClass();
    Export exp = new Export();
    string strQuery = string.Empty;
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    #endregion

    #region Page Load / Button Click Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // The session value must be a bindable source with ColumnName and Id fields.
            object columnDetails =(object) Session["ColumnDetails"];

            this.lstColumnList.DataSource = columnDetails;
            this.lstColumnList.DataTextField = "ColumnName";
            this.lstColumnList.DataValueField = "Id";
            this.lstColumnList.DataBind();
            // Preselects the first item so the move buttons have something to act on.
            lstColumnList.SelectedIndex = 0;
        }
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumnList, true);
        // Last move direction is kept in Session["sessbuttonClick"] for later requests.
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumnList, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnFinish_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty,strHead=string.Empty;        
        bool panalEvent = true;
        // Sequence counter: the first list item gets 1, the next 2, and so on.
        int widthNo = 1;

        DataTable dt = new DataTable();
        dt.Columns.Add("ColumnName");
        dt.Columns.Add("Id");
        // One connection serves every update; each item is updated with its own parameterised
        // command, placeholders bound by position.
        using (OdbcConnection conn = new OdbcConnection(this.connectionString))
        {
            conn.Open();
            foreach (ListItem item in lstColumnList.Items)
            {
                DataRow dr = dt.NewRow();
                dr["ColumnName"] = item.Text.ToString();
                dr["Id"] = item.Value.ToString();
                dt.Rows.Add(dr);

                this.strQuery = "Update SelsalixTemplateDetails set Sequence=? where Id=?";
                using (OdbcCommand cmd = new OdbcCommand(this.strQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@Sequence", widthNo);
                    cmd.Parameters.AddWithValue("@Id", item.Value.ToString());
                    cmd.ExecuteNonQuery();
                }
                widthNo++;
            }
        }
        
       

        

        if (panalEvent == true)
        {

            // Queued as client script, so the window closes after the postback's response loads.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "Close", "window.close();", true);
        }
    }
    #endregion
    #endregion
    
}
