/*
 * Lets the user reorder a template's post-process executables and save that order. The list
 * arrives through Session["PostProsExcStat"], and items are moved one step at a time by
 * Report.reorderList. On finish the list is renumbered from 1 in display order and written back to
 * the session. It is then stored in SelsalixTemplatePostProcess for the template id in the query
 * string, replacing that template's earlier rows.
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
using System.Web.UI;
using System.Data.OleDb;
using prjGridNavigator;
using System.Data.SqlClient;

public partial class StatementeSequence : System.Web.UI.Page
{
 
    /// <summary>
    /// Its reorderList moves items of the list control; the up button calls it with true and the
    /// down button with false.
    /// </summary>
    Report Move = new Report();
    string buttonClick = "";
    GenClass genClass = new GenClass();
    Export exp = new Export();
    string strQuery = string.Empty;
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!Page.IsPostBack)
        {
            // The session entry must be bindable with PostProcessExecutable and Sequence columns.
            object obj = Session["PostProsExcStat"];
            lblGraphSequence.DataSource = obj;

            lblGraphSequence.DataTextField = "PostProcessExecutable";
            lblGraphSequence.DataValueField = "Sequence"; //column name
            lblGraphSequence.DataBind();
            lblGraphSequence.SelectedIndex = 0;
        }

    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lblGraphSequence, true);
        buttonClick = "Up";
        // Records the last direction pressed in the session.
        Session["sessbuttonClick"] = buttonClick;

    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lblGraphSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;

    }
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        string custName = string.Empty, strCustomerId = string.Empty;
        bool Status = true;

        // Sequence numbers start at 1 and follow the current list order, so earlier Sequence
        // values are discarded; a list reordered to C, A, B saves C=1, A=2, B=3.
        int i = 1;
        DataTable dt = new DataTable();
        dt.Columns.Add("PostProcessExecutable");
        dt.Columns.Add("Sequence");
        DataRow dr;

        foreach (ListItem li in lblGraphSequence.Items)
        {
            dr = dt.NewRow();
            dr["PostProcessExecutable"] = li.Text.ToString();
            dr["Sequence"] = i;
            dt.Rows.Add(dr);
            i = i + 1;
        }
        Session["PostProsExcStat"] = dt;

        if (dt.Rows.Count > 0)
        {
            if (Request.QueryString["id"] != null)
            {
                long templateId;
                // A non-numeric id leaves templateId at 0, so the delete then targets template 0.
                long.TryParse(Request.QueryString["id"], out templateId);
                strQuery = "Delete SelsalixTemplatePostProcess where templatemasterid=" + templateId;
                genClass.ExecuteSQLQuery(connectionString, strQuery);
                strCustomerId = templateId.ToString();
            }

            foreach (DataRow row in dt.Rows)
            {

                // Single quotes in the executable text are doubled so the value stays one SQL
                // string literal; the template id and the sequence are inserted as numbers.
                strQuery = "insert into SelsalixTemplatePostProcess(TemplateMasterId,PostProcessExecutable,Sequence)Values(" + strCustomerId + ",'" + row["PostProcessExecutable"].ToString().Replace("'", "''") + "'," + row["Sequence"].ToString()
                     + ")";
                if (!genClass.ExecuteSQLQuery(connectionString, strQuery))
                    Status = false;

            }
        }

        // Any failed insert reaches this check, so the window closes only when every write
        // succeeded.
        if (Status)
        {
            ClientScript.RegisterClientScriptBlock(this.GetType(), "Close", "window.close();", true);
        }


    }
}
