/*
 * Searches item sizes by name and alias in the ITEMSIZE group, shows the rows in a paged grid, and
 * exports the last result to an Excel or text file. Page_Load reads the per-login role XML,
 * flattens its node values into lbNodes and enables the export and sequence buttons whose entries
 * appear there. The search and paging handlers each re-run the same search and save paging figures
 * in Session (ItemSizePgIndex, ItemSizePgCount, OldDataSet, Pages). btnSelectedRecord_Click reads
 * those figures back to decide which page to rebind. The result DataSet stays in Session["ds"],
 * and both export handlers read it from there.
 */
#region Name Space

using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.IO;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.Excel;
#endregion

public partial class frmItemSize : System.Web.UI.Page
{
	#region SmileDecalartion

	/// <summary>
	/// Set from AppSettings inside each handler before searching, because a new page instance is
	/// built for every request and the field does not carry over postbacks.
	/// </summary>
	private string connectionString;
	Brands itemSize = new Brands();
	GenClass objGen = new GenClass();
	Export exp = new Export();
	/// <summary>
	/// Oldds and PageCount are read back from Session in the navigator handlers only to compute
	/// Session["Pages"].
	/// </summary>
	int Oldds;
	int PageCount;

	#endregion

	#region Page Events

	/// <summary>
	/// Taken from Session on every request; it picks which role XML file under treeimgs is read.
	/// </summary>
	private string strLoginId;

	
	private void Page_Load(object sender, System.EventArgs e)
	{
	
		// The script disables the button and then calls the generated postback reference itself,
		// because a disabled submit button would no longer post the form; this blocks a second
		// click while the request runs.
		btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
		Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        btnSequence.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSequence, "").ToString());
        strLoginId = (string)(Session["LoginId"]);
		if(!Page.IsPostBack)
		{
			// Navigators and export buttons stay hidden until a search returns rows.
			navigatorSetting(false);
			// Session["RowCount"] sets the grid page size; a missing or zero value converts to 0
			// and turns paging off, so every row shows on one page (RowCount 10 gives pages of 10
			// rows).
			int rowCount=Convert.ToInt32(Session["RowCount"]);
			if(rowCount > 0)
			{
				grdItemSize.AllowPaging=true;
				grdItemSize.PageSize=rowCount;
			}
			else
			{
				grdItemSize.AllowPaging=false;
			}
		}

		//to get access from XML file
		XmlTextReader reader=new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\"+strLoginId+"RoleAccess.XML"));
		// Whitespace nodes are skipped, so only real values reach lbNodes.
		reader.WhitespaceHandling=WhitespaceHandling.None;
		// A null resolver stops the reader from fetching external resources the XML refers to.
		reader.XmlResolver=null;
		XmlDocument doc=new XmlDocument();
		doc.Load(reader);
		reader.Close();
		XmlNode reqNode = doc.DocumentElement;
		AddWithChildren(reqNode, 1);
		// Matching is on the exact item text, and this loop only ever enables buttons, so a button
		// missing from the role file keeps the state set in markup.
		foreach(ListItem lstItem in lbNodes.Items)
		{
			switch(lstItem.ToString())
			{
				case "Size - ExportToExcel":
					Export.Enabled = true;
					break;
				case "Size - ExportToText":
					Text.Enabled = true;
					break;
				case "Size - Sequence":
					btnSequence.Enabled = true;
					break;
			}
		}
	}

	//to get access from XML file
	private void AddWithChildren(XmlNode xnod, int intLevel)
	{
		string strPrefix = new string(' ',2 * intLevel);
		// Element nodes have a null Value, so an element's text arrives here through its child
		// text nodes.
		if(xnod.Value != null)
		lbNodes.Items.Add(xnod.Value);
		if(xnod.NodeType == XmlNodeType.Element)
		{
			XmlAttributeCollection ctrResponseAttributeCollection = xnod.Attributes;
			foreach(XmlAttribute ctrResponseAttr in ctrResponseAttributeCollection)
			{ }
			if( xnod.HasChildNodes )
			{
				XmlNode xnodWorking;
				// Children are visited through sibling links in document order, so lbNodes lists
				// values in the order they appear in the file.
				for(xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
				{
					AddWithChildren(xnodWorking, intLevel + 1);
				}
			}
		}
	}

	#endregion

	#region Web Form Designer generated code
	/// <summary>
	/// InitializeComponent wires the handlers, including Load, before base.OnInit runs, so
	/// Page_Load is attached in time to fire.
	/// </summary>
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
		this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
		this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
		this.txtAlias.TextChanged += new System.EventHandler(this.txtAlias_TextChanged);
		this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
		this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
		this.grdItemSize.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdItemSize_ItemCommand);
		this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
		this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
		this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion


	#region Button Events

	/// <summary>
	/// Runs a new search from the text boxes, binds page 0, records the filter text and keeps the
	/// result for export.
	/// </summary>
	private void btnSearch_Click(object sender, System.EventArgs e)
	{
		#region Error Handling
		
		// ErrorLocation and ErrorPosition act as breadcrumbs in Session, naming the handler and
		// the last step reached.
		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnSearch_Click()";
		Session["ErrorPosition"] = "Before ConnectionString";

		#endregion

		string strName = txtName.Text ;
		string strAlias = txtAlias.Text;
		string Group="ITEMSIZE";
		
		// Removed before the try, so a failed search leaves no stale criteria for the Excel export
		// heading.
		Session.Remove("ItemSizeCriteria");

		#region Error Handling
		
		try
		{
			#endregion

			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			// Reset to page 0 so an index left over from an earlier result cannot point past the
			// new result's last page.
			grdItemSize.CurrentPageIndex=0;
			grdItemSize.DataSource = itemSize.Search(connectionString,strName,strAlias,Group);

			grdItemSize.DataBind();
			objGen.GetFilterString(strName,strAlias,"ItemSizeCriteria");
			Session["ErrorPosition"]="After grdItemSize.DataBind()";
			#region Error Handling
			

		}

		catch(OdbcException Ex)
		{
			// Only OdbcException is caught and logged; the grid keeps whatever it showed before.
			exp.WriteToLog("ItemSize.aspx.cs:In btnSearch_Click() Function",Ex.ToString());
		}
		#endregion

		btnSelectedRecord.Visible=true;

		// Items.Count counts only the rows on the current page; zero hides the navigators and
		// export buttons.
		if (grdItemSize.Items.Count == 0)
            
			navigatorSetting(false);
		else 
			navigatorSetting(true);
		
		// Runs the search again outside the try block and keeps that DataSet for Export_Click and
		// Text_Click.
		Session["ds"] = itemSize.Search(connectionString,strName,strAlias,Group);

	}

	private void grdItemSize_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		// CommandArgument becomes the ID query value, so AddNew.aspx opens on the clicked row.
		string url = "AddNew.aspx?Group=ITEMSIZE"+"&ID=" + e.CommandArgument;
		String vstrScript="<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=380,height=175,left=270,top=220');" +  "mywin.location.href='"  + url + "';" +"mywin.focus();"+ "</script>";
		// Response.Write emits the script ahead of the rendered page, so the popup opens as the
		// response loads.
		Response.Write (vstrScript);
	}

	private void btnReset_Click(object sender, System.EventArgs e)
	{
		#region Error Handling
		
		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnReset_Click()";
		Session["ErrorPosition"] = "Before grdItemSize.DataBind()";
		#endregion
		txtName.Text = "";
		txtAlias.Text = "";
		// Binding a null source empties the grid without querying.
		grdItemSize.DataSource=null;
		#region Error Handling
		
		try
		{
			#endregion
			grdItemSize.DataBind();
			Session["ErrorPosition"]="After grdItemSize.DataBind()";
			#region Error Handling
		}
		catch(OdbcException Ex)
		{
			
			exp.WriteToLog("ItemSize.aspx.cs:In btnReset_Click() Function",Ex.ToString());
		}

		#endregion
		
		navigatorSetting(false);
		btnSelectedRecord.Visible=false;
	}

	/// <summary>
	/// Toggles the three navigator controls and both export buttons together; their Enabled state
	/// still comes from the role XML.
	/// </summary>
	private void navigatorSetting(bool bVal)
	{
		dgCenterNav.Visible =  bVal;
		dgLeftNav.Visible = bVal;
		dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
	}

	/// <summary>
	/// Moves to the page carried in CommandArgument by re-running the search with the current text
	/// boxes, then saves the paging figures.
	/// </summary>
	private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		#region Error Handling
		
		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgLeftNav_Command()";
		Session["ErrorPosition"] = "Before connectionString";

		#endregion

		#region Error Handling
		
		try
		{
			#endregion
			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			// CommandArgument must be a boxed int; a string argument makes this unboxing cast
			// throw InvalidCastException.
			grdItemSize.CurrentPageIndex=(int)(e.CommandArgument);
			grdItemSize.DataSource=itemSize.Search(connectionString,txtName.Text,txtAlias.Text,"ITEMSIZE");
			grdItemSize.DataBind();
			Session["ErrorPosition"]="Before grdItemSize.DataBind()";
			#region Error Handling
		
		}
		catch(OdbcException Ex)
		{
			exp.WriteToLog("ItemSize.aspx.cs:In dgLeftNav_Command() Function",Ex.ToString());
		}
		#endregion

		Session["ItemSizePgIndex"]=grdItemSize.CurrentPageIndex;
		Session["ItemSizePgCount"]=grdItemSize.PageCount;
		// Rows on the page just shown, not the total.
		Session["OldDataSet"]=grdItemSize.Items.Count;
		PageCount=Convert.ToInt32(Session["ItemSizePgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		// Pages is page count times rows on the current page: 4 pages with 10 rows shown gives 40,
		// but on a last page of 3 rows it gives 12. btnSelectedRecord_Click compares it with the
		// total row count.
		Session["Pages"]=PageCount*Oldds;
	}

	/// <summary>
	/// Same steps as dgLeftNav_Command for the centre navigator.
	/// </summary>
	private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		#region Error Handling
		
		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgCenterNav_Command()";
		Session["ErrorPosition"] = "Before connectionString";
		#endregion

		#region Error Handling
		
		try
		{
			#endregion
			
			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			grdItemSize.CurrentPageIndex=(int)(e.CommandArgument);
			grdItemSize.DataSource=itemSize.Search(connectionString,txtName.Text,txtAlias.Text,"ITEMSIZE");
			grdItemSize.DataBind();
			#region Error Handling
		
		}
		catch(OdbcException Ex)
		{
			exp.WriteToLog("ItemSize.aspx.cs:In dgCenterNav_Command() Function",Ex.ToString());
		}
		#endregion

		Session["ItemSizePgIndex"]=grdItemSize.CurrentPageIndex;
		Session["ItemSizePgCount"]=grdItemSize.PageCount;
		Session["OldDataSet"]=grdItemSize.Items.Count;
		PageCount=Convert.ToInt32(Session["ItemSizePgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}

	/// <summary>
	/// Same steps as dgLeftNav_Command for the right navigator.
	/// </summary>
	private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		#region Error Handling
		
		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgRightNav_Command()";
		Session["ErrorPosition"] = "Before connectionString";
		#endregion
		#region Error Handling
		
		try
		{
			#endregion

			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			grdItemSize.CurrentPageIndex=(int)(e.CommandArgument);
			grdItemSize.DataSource=itemSize.Search(connectionString,txtName.Text,txtAlias.Text,"ITEMSIZE");
			grdItemSize.DataBind();
			#region Error Handling
		
		}
		catch(OdbcException Ex)
		{
			exp.WriteToLog("ItemSize.aspx.cs:In dgRightNav_Command() Function",Ex.ToString());
		}

		#endregion

		Session["ItemSizePgIndex"]=grdItemSize.CurrentPageIndex;
		Session["ItemSizePgCount"]=grdItemSize.PageCount;
		Session["OldDataSet"]=grdItemSize.Items.Count;
		PageCount=Convert.ToInt32(Session["ItemSizePgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}

	private void txtAlias_TextChanged(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Builds an HTML table from Session["ds"] and the saved criteria, writes it to ItemSize.xls in
	/// the application folder and opens that file in a new window.
	/// </summary>
	private void Export_Click(object sender, System.EventArgs e)
	{
		string strFileName="Item Size";
		String strHTML="";
		string	strExportMode=string.Empty;
		String strFileFormat=string.Empty;
		strFileFormat=Server.MapPath("ItemSize.xls");

		if(File.Exists(strFileFormat)==true)
		{
			// Deleting first makes the AppendText below write a fresh file rather than add to the
			// last export.
			File.Delete(strFileFormat);
		}
		
		StringWriter stringWrite=new StringWriter();
		HtmlTextWriter htmlWrite=new HtmlTextWriter(stringWrite);	 
		strHTML=exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],strFileName,(string)(Session["ItemSizeCriteria"]),"","",(DataSet)Session["ds"],true,true) ;
		StreamWriter stmwrite=File.AppendText(strFileFormat);
		stmwrite.WriteLine(strHTML);
		stmwrite.Close();
		// Session["IsExcel"] must be present and its text must parse as a Boolean; when true,
		// SaveAsExcel is applied to the written file.
		if (Convert.ToBoolean(Session["IsExcel"].ToString())== true)
		{
			objGen.SaveAsExcel(strFileFormat);
		}

		string vscript ="<script language=JavaScript>window.open('ItemSize.xls','ItemSize','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
		// The key "clientScript" is shared with btnSequence_Click, so only one script under it is
		// registered per request.
		if (!ClientScript.IsStartupScriptRegistered("clientScript"))
		{
			ClientScript.RegisterStartupScript(GetType(), "clientScript", vscript);
		}

		

	}

    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileFormat = "ItemSize.txt";
        string strFileName = "Item Size";
        String strExportMode = "text";
        Export objExport = new Export();

        // Clearing the buffer before writing makes the download hold only the text export, not
        // page markup.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileFormat);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strExportMode;
        string strTextFormat = "";
        strTextFormat = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strFileName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strTextFormat);
        // Response.End ends the request here after the attachment is sent.
        Response.End();
        // To close current window
        Export.Attributes.Add("onclick", "self.close()");
    }

	/// <summary>
	/// Rebinds the grid with a fresh search while trying to keep the user on the page they were
	/// viewing, stepping back one page when the last page no longer exists.
	/// </summary>
	private void btnSelectedRecord_Click(object sender, System.EventArgs e)
	{
		#region Error Handling

		Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnSelectedRecord_Click()";
		Session["ErrorPosition"] = "Before connectionString";
		#endregion

		#region Error Handling
		
		try
		{
			#endregion

			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];

			string strName = txtName.Text ;
			string strAlias = txtAlias.Text;
			string Group="ITEMSIZE";
			DataSet ds=new DataSet();
			ds=itemSize.Search(connectionString,strName,strAlias,Group);
			// The search result must contain a table named subgroupmaster; the grid binds to that
			// table and its row count drives the page choice.
			grdItemSize.DataSource=ds.Tables["subgroupmaster"];
			Session["SessiondsSELECT"]=ds.Tables["subgroupmaster"].Rows.Count;

			int SessiondsCount=Convert.ToInt32(Session["SessiondsSELECT"]);
			int LocapgIndex=Convert.ToInt32(Session["ItemSizePgIndex"]);
			int Rowcount=Convert.ToInt32(Session["RowCount"]);
			int pgCount=Convert.ToInt32(Session["ItemSizePgCount"]);
			int pgCountMinus=pgCount-1;
			
			int stsds=0;
			if(Rowcount==0)
			{
				stsds=0;
			}
			else
			{
				// Remainder of total rows over page size; zero means the last page is exactly
				// full. The Rowcount guard avoids dividing by zero when paging is off.
				stsds=SessiondsCount%Rowcount;
			}
			int Pages=Convert.ToInt32(Session["Pages"]);

			// Fewer rows than one page size means everything fits on page 0.
			if(SessiondsCount<Rowcount)
			{
				grdItemSize.CurrentPageIndex=0;
				grdItemSize.DataBind();
				Session["ErrorPosition"]="After grdItemSize.DataBind()";

			}
			else if(LocapgIndex<pgCountMinus)
			{
				// Any saved page before the last page still exists, so it is kept.
				grdItemSize.CurrentPageIndex= Convert.ToInt32(Session["ItemSizePgIndex"]);
				grdItemSize.DataBind();
				Session["ErrorPosition"]="After grdItemSize.DataBind()";

			}
			else if( stsds == 0  )
			{
				// On the last page with a full final page: with page size 10, 31 rows and index 3
				// (Pages 4×1=4) dropping to 30 rows, 30≠4, so the index steps back to 2. With 40
				// rows staying 40 (Pages 4×10=40), the index stays at 3.
				int dec=LocapgIndex-1;
				if(dec < 0)
				{
					grdItemSize.CurrentPageIndex = Convert.ToInt32(Session["ItemSizePgIndex"]);
					grdItemSize.DataBind();
					Session["ErrorPosition"]="After grdItemSize.DataBind()";
				}
				else if (SessiondsCount == Pages)
				{
					grdItemSize.CurrentPageIndex=LocapgIndex;
					grdItemSize.DataBind();
					Session["ErrorPosition"]="After grdItemSize.DataBind()";
					Session["ItemSizePgIndex"]=grdItemSize.CurrentPageIndex;

					
				}
				else
				{
					grdItemSize.CurrentPageIndex=LocapgIndex-1;
					grdItemSize.DataBind();
					Session["ErrorPosition"]="After grdItemSize.DataBind()";
					Session["ItemSizePgIndex"]=grdItemSize.CurrentPageIndex;
				}
			}
			else
			{
				// The last page still has a partial page of rows, so the saved index is kept.
				grdItemSize.CurrentPageIndex= Convert.ToInt32(Session["ItemSizePgIndex"]);
				grdItemSize.DataBind();
				Session["ErrorPosition"]="After grdItemSize.DataBind()";
			}
		

			if (grdItemSize.Items.Count == 0)
				navigatorSetting(false);
			else 
				navigatorSetting(true);

			// Refreshes the export data to match the rows just bound.
			Session["ds"] = itemSize.Search(connectionString,strName,strAlias,Group);
			#region Error Handling
		
		}
		catch(OdbcException Ex)
		{
			exp.WriteToLog("ItemSize.aspx.cs:In btnSelectedRecord_Click() Function",Ex.ToString());
		}

		#endregion
	}

	#endregion

	protected void btnSequence_Click(object sender, EventArgs e)
	{
		// Calls the client-side popup function to open Sequence.aspx.
		string vscript ="<script language=JavaScript>javascript:popup('Sequence.aspx');</script>";
		if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
		{
			Page.ClientScript.RegisterStartupScript(GetType(), "clientScript", vscript);
		}
	}
}
