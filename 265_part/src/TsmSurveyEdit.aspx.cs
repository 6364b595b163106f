/*
 * Runs a popup page that lists the sections of one survey, chosen by the TsmSurveyId query value,
 * so the user can pick which part to edit. btnEdit_Click builds a table of heading rows, per-brand
 * rows with a Pending or Filled status, and competition rows, and binds it to the grid.
 * ItemDataBound shows headings as plain labels and the other rows as links. A row click or
 * btnContinue stores the choice in Session["EditTSMSurveyId"], clicks a button on the opener page
 * and closes the popup.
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
using System.Linq;
using System.Data.SqlClient;

public class TsmSurveyEdit : System.Web.UI.Page
{
    private string TsmSurveyId;
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Button btnEdit;
    protected System.Web.UI.WebControls.Button btnContinue;
    protected System.Web.UI.WebControls.DataGrid dgTSMRelevance;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    GenClass genObj = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Doubles single quotes so the id fits inside the quoted literals of the query in
        // btnEdit_Click; a missing value stays null.
        TsmSurveyId = Request.QueryString["TsmSurveyId"];
        if (TsmSurveyId != null)
        {
            TsmSurveyId = TsmSurveyId.Replace("'", "''");
        }
    }
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        Label1.Visible = false;
        btnEdit.Visible = false;
        btnContinue.Visible = false;
        bool IsPending = false;
        DataSet ds = new DataSet();
        DataSet dsAns = new DataSet();
        // A brand id read from SETTINGS; rows for that brand are shown under a fixed name instead
        // of their BRAND.
        string SFnewid = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
        // Lists brands of the survey's relevant items that have TSMRelevance '1', in sequence
        // order. An item with no answer for this survey counts as Pending. DISTINCT includes
        // Status, so a brand with both answered and unanswered items gives one Filled and one
        // Pending row.
        dsAns = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Pitem.BRANDID as Id ,case when Pitem.BRANDID ='" + SFnewid + "' then 'SMIRNOFF FLAVOUR' else BRAND end as Name, CASE WHEN TSMSurveyAnswers.ItemId is null then 'Pending' ELSE 'Filled' END as Status,SeqNo from ((select Pitem.ItemId,Pitem.BRANDID, BRAND,SeqNo from PItem,TsmSurveyBrandSequence,(SELECT ITEMID FROM fnFetchReleventItem('" + TsmSurveyId + "')) AS ITEMRELEVANCE where pitem.BRANDID = TsmSurveyBrandSequence.BRANDID AND ITEMRELEVANCE.ITEMID = PITEM.ITEMID and TSMRelevance = '1') as pitem left join (select distinct ItemId from TSMSurveyAnswers where TSMSurveyId = '" + TsmSurveyId + "') as TSMSurveyAnswers on pitem.ItemId = TSMSurveyAnswers.ItemId) order by SeqNo");
        DataTable dt = new DataTable("EditTable");
        dt.Columns.Add(new DataColumn("Id", typeof(String)));
        dt.Columns.Add(new DataColumn("Name", typeof(String)));
        dt.Columns.Add(new DataColumn("Status", typeof(String)));
        // Heading rows set only Name; Id and Status stay DBNull, and ItemDataBound renders them as
        // labels.
        DataRow drEdit = dt.NewRow();
        drEdit[1] = "MASTER";
        dt.Rows.Add(drEdit);
        DataRow drEdit1 = dt.NewRow();
        drEdit1[1] = "EDIT MASTER ENTRY";
        dt.Rows.Add(drEdit1);
        DataRow drEdit2 = dt.NewRow();
        drEdit2[1] = "BRANDS";
        dt.Rows.Add(drEdit2); 
        for (int i = 0; i < dsAns.Tables[0].Rows.Count; i++)
        {
            DataRow drNew = dt.NewRow();
            drNew[0] = dsAns.Tables[0].Rows[i][0].ToString();
            drNew[1] = dsAns.Tables[0].Rows[i][1].ToString();
            drNew[2] = dsAns.Tables[0].Rows[i][2].ToString();
            if (dsAns.Tables[0].Rows[i][2].ToString() == "Pending")
            {
                IsPending = true;
            }
            dt.Rows.Add(drNew);
        }
        // The competition rows are added only when no brand row is Pending.
        if (!IsPending)
        {
            DataRow drCompetitionTitle = dt.NewRow();
            drCompetitionTitle[1] = "COMPETITION";
            dt.Rows.Add(drCompetitionTitle);

            DataRow drEditCompetition = dt.NewRow();
            drEditCompetition[1] = "EDIT COMPETITION ENTRY";
            dt.Rows.Add(drEditCompetition);

        }
        ds.Tables.Add(dt);
        dgTSMRelevance.DataSource = ds;
        dgTSMRelevance.DataBind();

        // Writes a script that resizes the popup to 400 by 400.
        string Confirm = "<Script language=javascript>window.resizeTo(400,400);;mywin.focus();</script>";
        Response.Write(Confirm);
    }
    protected void dgTSMRelevance_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // For brand rows the argument is the brand id and the name is the brand name. The stored
        // value joins them, for example "B7_SomeBrand".
        string BrandId = (string)e.CommandArgument;
        string lb = e.CommandName;

        if (lb != "BRANDS" || lb != "COMPETITION" || lb != "MASTER")
        {
            if (lb == "EDIT MASTER ENTRY")
            {
                Session["EditTSMSurveyId"] = "EditMaster";
            }
            else if (lb == "EDIT COMPETITION ENTRY")
            {
                Session["EditTSMSurveyId"] = "EditCompetition";
            }
            else
            {
                Session["EditTSMSurveyId"] = BrandId + "_" + lb;
            }
        }
        // Clicks the edit button on the opener page so it reads the session choice, then registers
        // a script that closes this window.
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
       ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);        
    }
    protected void dgTSMRelevance_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            DataRowView row = (DataRowView)e.Item.DataItem;
            // Heading rows keep their label and hide the link.
            if (row[1].ToString() == "BRANDS" || row[1].ToString() == "COMPETITION" || row[1].ToString() == "MASTER")
            {
                LinkButton btn = (LinkButton)e.Item.FindControl("Linkbutton2");
                btn.Visible = false;
            }
            else
            {
                // Selectable rows hide the label and keep the link; the two edit-entry links are
                // shown in bold.
                Label lbl = (Label)e.Item.FindControl("Label1");
                lbl.Visible = false;
                LinkButton btn = (LinkButton)e.Item.FindControl("Linkbutton2");
                if (row[1].ToString() == "EDIT COMPETITION ENTRY" || row[1].ToString() == "EDIT MASTER ENTRY")
                {
                    btn.Font.Bold = true;
                }
                // Pending brands have their status text shown in red.
                if (row[2].ToString() == "Pending")
                {
                    Label lblStatus = (Label)e.Item.FindControl("Label2");
                    lblStatus.ForeColor = System.Drawing.Color.Red;
                }
            }
            
        } 
    }
    protected void btnContinue_Click(object sender, EventArgs e)
    {
        // Skips section selection, stores "SkipNContinue" and notifies the opener the same way a
        // row click does.
        Session["EditTSMSurveyId"] = "SkipNContinue";
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
        ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);        
    }
}
