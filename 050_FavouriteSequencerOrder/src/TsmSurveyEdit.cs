/*
 * Builds a popup that lists the editable sections of one survey and reports the user's choice back
 * to the window that opened it. btnEdit_Click loads the survey's relevant brands with a Filled or
 * Pending status and lays out fixed section rows around them. dgTSMRelevance_ItemDataBound styles
 * each bound row by its Name and Status. dgTSMRelevance_ItemCommand and btnContinue_Click both
 * store a choice in Session["EditTSMSurveyId"]. They then click a button on the opener page and
 * close the popup.
 */
using Smile.net;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class TsmSurveyEdit : System.Web.UI.Page
{
	protected Label lblMode;
	protected Label Label1;
	protected Button btnEdit;
	protected Button btnContinue;
	protected DataGrid dgTSMRelevance;
	protected HtmlForm form1;

	private string TsmSurveyId;
	GenClass genObj = new GenClass();

	protected void Page_Load(object sender, EventArgs e)
	{
		// Read on every request, postbacks included, so the button handlers have it; when the
		// query string lacks it the field is null.
		TsmSurveyId = Request.QueryString["TsmSurveyId"];
	}

	protected void btnEdit_Click(object sender, EventArgs e)
	{
		Label1.Visible = false;
		btnEdit.Visible = false;
		btnContinue.Visible = false;
		bool pendingFlag = false;
		DataSet ds = new DataSet();
		DataSet ds1 = new DataSet();
		// The scalar is a brand id from SETTINGS; rows with that BRANDID get a fixed combined name
		// in place of their BRAND text.
		string SmirnoffFlavourBrandId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
				"SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
		// Single quotes are doubled so the id can sit inside the SQL string literals below; a null
		// id becomes an empty string.
		string surveyId = (TsmSurveyId ?? "").Replace("'", "''");

		// Items come from fnFetchReleventItem for this survey with TSMRelevance = '1', joined to
		// the brand sequence and ordered by SeqNo. The left join marks an item Filled when it has
		// any answer. Because DISTINCT runs over brand, name, status and SeqNo, a brand with some
		// items answered and some not yields two rows, one Filled and one Pending.
		ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
					"", "select distinct Pitem.BRANDID as Id ,case when Pitem.BRANDID ='" + SmirnoffFlavourBrandId + "' then 'SMIRNOFF FLAVOUR' else BRAND end as Name, " +
					" CASE WHEN TSMSurveyAnswers.ItemId is null then 'Pending' ELSE 'Filled' END as Status,SeqNo  from ((select Pitem.ItemId,Pitem.BRANDID, BRAND,SeqNo  from PItem,TsmSurveyBrandSequence,(SELECT ITEMID FROM fnFetchReleventItem('" + surveyId + "')) AS ITEMRELEVANCE where  pitem.BRANDID = TsmSurveyBrandSequence.BRANDID AND ITEMRELEVANCE.ITEMID = PITEM.ITEMID and TSMRelevance = '1') as pitem left join (select distinct ItemId  from TSMSurveyAnswers where TSMSurveyId = '" + surveyId + "') as TSMSurveyAnswers on pitem.ItemId = TSMSurveyAnswers.ItemId) order by SeqNo"); ;

		// Column order matters: ItemDataBound reads Name and Status by position (1 and 2).
		DataTable tbl = new DataTable("EditTable");
		tbl.Columns.Add(new DataColumn("Id", typeof(String)));
		tbl.Columns.Add(new DataColumn("Name", typeof(String)));
		tbl.Columns.Add(new DataColumn("Status", typeof(String)));
		// Section header rows set only Name; their Id and Status stay DBNull.
		DataRow dr1 = tbl.NewRow();
		dr1[1] = "MASTER";
		tbl.Rows.Add(dr1);
		DataRow dr8 = tbl.NewRow();
		dr8[1] = "EDIT MASTER ENTRY";
		tbl.Rows.Add(dr8);
		DataRow dr2 = tbl.NewRow();
		dr2[1] = "BRANDS";
		tbl.Rows.Add(dr2);
		// Copies the first three query columns by position; one Pending row anywhere is enough to
		// set pendingFlag.
		for (int iRowCount = 0; iRowCount < ds1.Tables[0].Rows.Count; iRowCount++)
		{
			DataRow dr = tbl.NewRow();
			dr[0] = ds1.Tables[0].Rows[iRowCount][0].ToString();
			dr[1] = ds1.Tables[0].Rows[iRowCount][1].ToString();
			dr[2] = ds1.Tables[0].Rows[iRowCount][2].ToString();
			if (ds1.Tables[0].Rows[iRowCount][2].ToString() == "Pending")
			{
				pendingFlag = true;
			}
			tbl.Rows.Add(dr);
		}
		// The competition rows are added only when no brand row is Pending; an empty brand result
		// also leaves the flag false, so they appear.
		if (pendingFlag == false)
		{
			DataRow dr3 = tbl.NewRow();
			dr3[1] = "COMPETITION";
			tbl.Rows.Add(dr3);
			DataRow dr9 = tbl.NewRow();
			dr9[1] = "EDIT COMPETITION ENTRY";
			tbl.Rows.Add(dr9);
		}

		ds.Tables.Add(tbl);
		dgTSMRelevance.DataSource = ds;
		dgTSMRelevance.DataBind();
		string strScript1;
		strScript1 = "<Script language=javascript>window.resizeTo(400,400);;mywin.focus();</script>";
		// Written straight into the response stream to resize the popup window.
		Response.Write(strScript1);
	}

	protected void dgTSMRelevance_ItemCommand(object source, DataGridCommandEventArgs e)
	{
		string id = (string)e.CommandArgument;
		string Name = e.CommandName;

		// The Session value is "EditMaster", "EditCompetition", or argument and command name
		// joined by an underscore, e.g. "B7" and "GIN" give "B7_GIN".
		if (Name != "BRANDS" || Name != "COMPETITION" || Name != "MASTER")
		{
			if (Name == "EDIT MASTER ENTRY")
			{
				Session["EditTSMSurveyId"] = "EditMaster";
			}
			else if (Name == "EDIT COMPETITION ENTRY")
			{
				Session["EditTSMSurveyId"] = "EditCompetition";
			}
			else
				Session["EditTSMSurveyId"] = id + "_" + Name;
		}
		// Clicking the opener's button makes that page post back and read the Session value.
		// window.close is registered as a startup script, so it runs after this response loads.
		Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
		ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
	}

	protected void dgTSMRelevance_ItemDataBound(object sender, DataGridItemEventArgs e)
	{
		// Header, footer and separator items carry no data row and are skipped.
		if (((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem)))
		{
			DataRowView dr =
				(DataRowView)e.Item.DataItem;
			// Section header rows show only their label; the link is hidden so they cannot be
			// chosen.
			if (dr[1].ToString() == "BRANDS" || dr[1].ToString() == "COMPETITION" || dr[1].ToString() == "MASTER")
			{
				LinkButton lnk = (LinkButton)e.Item.FindControl("Linkbutton2");
				lnk.Visible = false;
			}
			else
			{
				// Selectable rows hide Label1 and keep the link; the two edit entries are bolded
				// to stand out from brands.
				Label lbl = (Label)e.Item.FindControl("Label1");
				lbl.Visible = false;
				LinkButton lnk = (LinkButton)e.Item.FindControl("Linkbutton2");
				if (dr[1].ToString() == "EDIT COMPETITION ENTRY" || dr[1].ToString() == "EDIT MASTER ENTRY")
				{
					lnk.Font.Bold = true;
				}
				// Pending brands get their Label2 text in red.
				if (dr[2].ToString() == "Pending")
				{
					Label lbl2 = (Label)e.Item.FindControl("Label2");
					lbl2.ForeColor = System.Drawing.Color.Red;
				}
			}
		}
	}

	protected void btnContinue_Click(object sender, EventArgs e)
	{
		// A fixed marker value that tells the opener to continue without editing any section.
		Session["EditTSMSurveyId"] = "SkipNContinue";
		Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnEditTsmDetails').click(); }</script>");
		ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
	}
}
