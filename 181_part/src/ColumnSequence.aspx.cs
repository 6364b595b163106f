/*
 * Lets the user reorder a list of columns and saves that order as sequence numbers. On first load
 * the list box is bound to Session["ColumnDetails"], showing ColumnName and carrying Id as each
 * item's value. Up and Down pass the list box to Report.reorderList with true or false. Finish
 * updates Sequence for each numeric Id in list order, then closes the window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class ColumnSequence : System.Web.UI.Page
{
    protected Label lblColumnList;
    protected ListBox lstColumnList;
    protected Label lblErrorMsg;
    protected Button btnRowsUP;
    protected Button btnRowDown;
    protected Button btnFinish;
    protected HtmlForm form1;
    private string oldItem;

    Report Move = new Report();
    String buttonClick = "";
    private GenClass genClass = new GenClass();
    private Export exp = new Export();
    private String strQuery = String.Empty;
    private string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            object columnDetails = Session["ColumnDetails"];
            lstColumnList.DataSource = columnDetails;
            lstColumnList.DataTextField = "ColumnName";
            lstColumnList.DataValueField = "Id";
            lstColumnList.DataBind();
            lstColumnList.SelectedIndex = 0;
        }
    }
    protected void btnRowsUP_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumnList, true);
        buttonClick = "Up";
        // buttonClick is reset on every request because the page object is rebuilt, so only the
        // session entry keeps the last direction.
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btnRowDown_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumnList, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btnFinish_Click(object sender, System.EventArgs e)
    {
        String ColumnName = String.Empty;
        String strSPNo = String.Empty;
        bool bupdatestatus = true;
        // j is the 1-based position written as Sequence: with items A, B, C in that order, A gets
        // 1, B gets 2 and C gets 3.
        int j = 1;
        System.Data.DataTable dt = new System.Data.DataTable();
        dt.Columns.Add("ColumnName");
        dt.Columns.Add("Id");;
        foreach (ListItem litem in lstColumnList.Items)
        {
            System.Data.DataRow dr = dt.NewRow();
            dr["ColumnName"] = litem.Text.ToString();
            dr["Id"] = litem.Value.ToString();
            dt.Rows.Add(dr);

            long idValue;
            // Items whose value does not parse as a long get no update, but j still advances
            // below, so later items keep the number of their list position.
            if (long.TryParse(litem.Value.ToString(), out idValue))
            {
                strQuery = "Update SelsalixTemplateDetails set Sequence=" + j + " where Id=" + litem.Value.ToString() + "";
                genClass.ExecuteSQLQuery(connectionString, strQuery);
            }
            j = j + 1;
        }
        if (bupdatestatus == true)
        {
            // The registered script closes the browser window when the page renders after the
            // updates.
            ClientScript.RegisterClientScriptBlock(GetType(), "Close", "window.close();", true);
        }
    }
}
