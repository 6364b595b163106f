/*
 * Shows a popup listing the sections of one TSM survey and hands the chosen section back to the
 * opener window through the session. Page_Load takes the survey id from the query string.
 * btnEdit_Click builds a table of fixed header rows, the relevant brands with a Pending/Filled
 * status and, when no brand is pending, the competition rows, and then binds it. ItemDataBound
 * hides links on the header rows. A row click or Continue stores a code in
 * Session["EditTSMSurveyId"], clicks the opener's btnEditTsmDetails button and closes the popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TsmSurveyEdit: System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    string TsmSurveyId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request so that postback handlers still have the id.
        TsmSurveyId = Request.QueryString["TsmSurveyId"];
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null stays null.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void btnEdit_Click(object sender, EventArgs e)
    {
        Label1.Visible = false;
        btnEdit.Visible = false;
        btnContinue.Visible = false;
        bool pending_Bits = false;
        DataSet ds2 = new DataSet();
        DataSet ds5 = new DataSet();
        // This brand id is compared in the query's CASE so that brand gets a fixed display name.
        string SmirnoffFlavourId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
        string surveyId = SqlQuote(TsmSurveyId);
        // Brands come from items judged relevant by fnFetchReleventItem with TSMRelevance '1',
        // left-joined to the survey's answers. DISTINCT runs over Id, Name, Status and SeqNo, so a
        // brand with both answered and unanswered items yields one Filled row and one Pending row.
        ds5 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Pitem.BRANDID as Id ,case when Pitem.BRANDID ='" + SmirnoffFlavourId + "' then 'SMIRNOFF FLAVOUR' else BRAND end as Name, CASE WHEN TSMSurveyAnswers.ItemId is null then 'Pending' ELSE 'Filled' END as Status,SeqNo from ((select Pitem.ItemId,Pitem.BRANDID, BRAND,SeqNo from PItem,TsmSurveyBrandSequence,(SELECT ITEMID FROM fnFetchReleventItem('" + surveyId + "')) AS ITEMRELEVANCE where pitem.BRANDID = TsmSurveyBrandSequence.BRANDID AND ITEMRELEVANCE.ITEMID = PITEM.ITEMID and TSMRelevance = '1') as pitem left join (select distinct ItemId from TSMSurveyAnswers where TSMSurveyId = '" + surveyId + "') as TSMSurveyAnswers on pitem.ItemId = TSMSurveyAnswers.ItemId) order by SeqNo");
        // Columns are Id, Name and Status by position; header rows fill only Name, and
        // ItemDataBound and ItemCommand match on that text.
        DataTable editTable = new DataTable("EditTable");
        editTable.Columns.Add(new DataColumn("Id", typeof(string)));
        editTable.Columns.Add(new DataColumn("Name", typeof(string)));
        editTable.Columns.Add(new DataColumn("Status", typeof(string)));
        DataRow dr = editTable.NewRow();
        dr[1] = "MASTER";
        editTable.Rows.Add(dr);
        DataRow dr_EditMaster = editTable.NewRow();
        dr_EditMaster[1] = "EDIT MASTER ENTRY";
        editTable.Rows.Add(dr_EditMaster);
        DataRow drNew = editTable.NewRow();
        drNew[1] = "BRANDS";
        editTable.Rows.Add(drNew);
        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
        {
            DataRow dr1 = editTable.NewRow();
            dr1[0] = ds5.Tables[0].Rows[i][0].ToString();
            dr1[1] = ds5.Tables[0].Rows[i][1].ToString();
            dr1[2] = ds5.Tables[0].Rows[i][2].ToString();
            if (ds5.Tables[0].Rows[i][2].ToString() == "Pending")
            {
                pending_Bits = true;
            }
            editTable.Rows.Add(dr1);
        }
        // Competition rows are added only when no brand row is Pending, including when there are
        // no brands at all.
        if (!pending_Bits)
        {
            DataRow dr_NewCompetition = editTable.NewRow();
            dr_NewCompetition[1] = "COMPETITION";
            editTable.Rows.Add(dr_NewCompetition);
            DataRow dr_EditCompetition = editTable.NewRow();
            dr_EditCompetition[1] = "EDIT COMPETITION ENTRY";
            editTable.Rows.Add(dr_EditCompetition);
        }
        ds2.Tables.Add(editTable);
        dgTSMRelevance.DataSource = ds2;
        dgTSMRelevance.DataBind();
        String strScript = "<Script language=javascript>window.resizeTo(400,400);;mywin.focus();</script>";
        Response.Write(strScript);
    }

    /// <summary>
    /// The command name is the row's Name and the argument its Id. Brand rows store "Id_Name", e.g.
    /// "12_BRAND X". The session value is set before the script that makes the opener post back and
    /// read it.
    /// </summary>
    protected void dgTSMRelevance_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        string id = (string)e.CommandArgument;
        string name = e.CommandName;
        if (name != "BRANDS" || name != "COMPETITION" || name != "MASTER")
        {
            if (name == "EDIT MASTER ENTRY")//Command Passed 
            {
                Session["EditTSMSurveyId"] = "EditMaster";
            }
            else if (name == "EDIT COMPETITION ENTRY")
            {
                Session["EditTSMSurveyId"] = "EditCompetition";
            }
            else
            {            
             Session["EditTSMSurveyId"] = id + "_" + name;
            }
        }
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
        ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
    }

    /// <summary>
    /// Header rows keep Label1 and hide the link; other rows hide Label1 and show the link, bold
    /// for the edit entries, with Label2 in red when Pending.
    /// </summary>
    protected void dgTSMRelevance_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        LinkButton linkCompetition;
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            DataRowView gvR = (DataRowView)e.Item.DataItem;
            if ((gvR[1].ToString() == "BRANDS") || (gvR[1].ToString() == "COMPETITION") || (gvR[1].ToString() == "MASTER"))
            {
                linkCompetition = (LinkButton)e.Item.FindControl("Linkbutton2");
                linkCompetition.Visible = false;
                return;
            }
            Label Store = (Label)e.Item.FindControl("Label1");
            Store.Visible = false;
            LinkButton linkbutton2 = (LinkButton)e.Item.FindControl("Linkbutton2");
            if ((gvR[1].ToString() == "EDIT COMPETITION ENTRY") || (gvR[1].ToString() == "EDIT MASTER ENTRY"))
            {
                linkbutton2.Font.Bold = true;
            }
            if (gvR[2].ToString() == "Pending")
            {
                Label Store2 = (Label)e.Item.FindControl("Label2");
                Store2.ForeColor = System.Drawing.Color.Red;
            }
        }
    }
    protected void btnContinue_Click(object sender, EventArgs e)
    {
        // Tells the opener to go on without editing any section, using the same opener-click and
        // close sequence as a row click.
        Session["EditTSMSurveyId"] = "SkipNContinue";
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
        ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
    }
}
