/*
 * Lets a user reorder their favourite reports in a list box and save that order. Each request
 * reads a mailer folder path from the settings table and loads the favourite reports and their
 * per-user rows from two XML files in that folder. fillCombo then binds the titles sorted by
 * display order, each with a " (n)" suffix showing that order. A first load can also apply a move
 * given in the query string. btAdd_Click writes each item's list position back to
 * FavouriteReportUsers over ODBC, with an audit entry before and after each update, and
 * btnUpdateDisp_Click opens a popup carrying the selected item's stored id and order.
 */
using  System;
using  System.Data;
using  System.Data.SqlClient;
using  System.Data.Odbc;
using  System.Web;
using  System.Web.SessionState;
using  System.Web.UI;
using  System.Web.UI.WebControls;
using  System.Web.UI.HtmlControls;

namespace FavouriteSequencerOrder
{
	public partial class FavouriteSequenceOrder : System.Web.UI.Page
        {
                /// <summary>
                /// A new page instance is created for each request, so these fields, including the
                /// tables loaded in Page_Load, do not carry over between postbacks; only Session
                /// values do.
                /// </summary>
                GenClass getItems = new GenClass();
                Report Move = new Report();
                string buttonClick = "";
                Export exp = new Export();
                string valuesBeforeOperation="";
                string valuesAfterOperation="";
                string strTORVOLORMailerPath="";
                AreaTree areaObj=new AreaTree();
                public  FavouriteSequenceOrder()
		{
	
		}

		/// <summary>
		/// DispOrder and favouriteId are filled by btnUpdateDisp_Click from the last row its query
		/// returns.
		/// </summary>
		private int maxCount,firstAdd;
		private string strConn;
		private string strsql,DispOrder,favouriteId;
		private OdbcConnection conn;
		private OdbcDataReader rdr;
		private OdbcCommand cmd;
		string oldItem;
		string UserId;
		DataTable dtFav;
		DataTable dtFavUSers;
		DataTable dtFavSeq;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
                         // UserId filters the XML lookups in fillCombo and the update in
                         // btAdd_Click; when the session has none, the update sends an empty
                         // string.
                         UserId=(string)Session["UserId"];
			Session["ErrorLocation"]="Error in FavouriteSequence.aspx.cs:In Page_Load()";
			Session["ErrorPosition"]="Before call to fillCombo()";
			strConn=System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
			lblTitle.Text="Favourite Sequence";

		    conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
			// ExecuteScalar returns null when no settings row matches, and ToString then throws
			// before the try block. The connection is closed once the path is read.
			OdbcCommand cmd = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
                    conn.Open(); 
                    strTORVOLORMailerPath=cmd.ExecuteScalar().ToString();
                    conn.Close();
			try
			{
				  // Both tables are rebuilt and reloaded on every request, postbacks included,
				  // because fillCombo, which btAdd_Click also calls, reads them.
				  dtFav = new DataTable("FAVOURITEREPORT");
				dtFav.Columns.Add("Id");
				dtFav.Columns.Add("ControlId");
				dtFav.Columns.Add("UserId");
				dtFav.Columns.Add("ReportTitle");
				dtFav.Columns.Add("Criteria");
				dtFav.Columns.Add("Format");
				dtFav.Columns.Add("Action");
				dtFav.Columns.Add("Frequency");
				dtFav.Columns.Add("ExecutedOn");
				dtFav.Columns.Add("Executeperuser");
			      dtFav.Columns.Add("IsCompanyDashboard");
                          dtFav.Columns.Add("SendMailAs");
                          dtFav.Columns.Add("DayFrequency");
                          dtFav.Columns.Add("SendAt");
                          dtFav.Columns.Add("TimeFrequency");
				dtFav.ReadXml(strTORVOLORMailerPath + "//FavouriteReport.xml");

				dtFavUSers = new DataTable("FAVOURITEREPORTUSERS");
				dtFavUSers.Columns.Add("FavouriteId");
				dtFavUSers.Columns.Add("UserId");
				dtFavUSers.Columns.Add("IsDashboard");
				dtFavUSers.Columns.Add("GraphType");
			      dtFavUSers.Columns.Add("IsPreProcessed");
                          dtFavUSers.Columns.Add("DisplayOrder");
				dtFavUSers.ReadXml(strTORVOLORMailerPath + "//FavouriteReportUsers.xml");
					if (!this.Page.IsPostBack  )
					{
						fillCombo();

						// A move arrives as the 1-based positions oldDispOrder and newDispOrder
						// plus the moved favourite's id; without newDispOrder the list stays as
						// bound.
						String DispOrder=Request.QueryString["oldDispOrder"];
						string NewDispOrder=Request.QueryString["newDispOrder"];
						string favId=Request.QueryString["favouriteId"];


						if(NewDispOrder!=null)
						{					
							// Each title ends in " (n)", so removing from the last space leaves
							// the bare title, which is then given its new position as suffix.
							string movedItem=lbFavouriteSequence.Items[int.Parse(DispOrder)-1].Text.Remove(lbFavouriteSequence.Items[int.Parse(DispOrder)-1].Text.LastIndexOf(' '));
							
							ListItem NewItem=new ListItem((movedItem+" ("+NewDispOrder+")"),favId);

							oldItem=lbFavouriteSequence.Items[int.Parse(NewDispOrder)-1].Text.Remove(lbFavouriteSequence.Items[int.Parse(NewDispOrder)-1].Text.LastIndexOf(' '));
							ListItem OldItem=new ListItem((oldItem+" ("+DispOrder+")"),favId);
							
							
							// Moving down from 2 to 4: the copy is inserted at index 4, just after
							// the item at position 4, and removing index 1 shifts it to index 3,
							// which is position 4. Moving up from 4 to 2: index 3 is removed
							// first, then the copy goes in at index 1. Equal positions change
							// nothing.
							if(int.Parse(DispOrder) - int.Parse(NewDispOrder) <0)
							{
								lbFavouriteSequence.Items.Insert(int.Parse(NewDispOrder),NewItem);
								lbFavouriteSequence.Items.RemoveAt(int.Parse(DispOrder)-1);
							}
							else if(int.Parse(DispOrder) - int.Parse(NewDispOrder)>0)
							{
								lbFavouriteSequence.Items.RemoveAt(int.Parse(DispOrder)-1);
								lbFavouriteSequence.Items.Insert(int.Parse(NewDispOrder)-1,NewItem);
							}
						}
                            Session["ErrorPosition"]="After call to fillCombo()";
						lbFavouriteSequence.SelectedIndex=0;
					}
				// oldItem is set only by a query-string move, so on postbacks this audit text ends
				// at "Item".
				valuesBeforeOperation="Before Changes in ItemSequence with Item"+oldItem;
			}
			catch(OdbcException exc)
			{
			 
                            exp.WriteToLog("FavouriteSequence.aspx.cs:In Page_Load() Function" , exc.ToString() );
			}
		}

		/// <summary>
		/// The direction is kept in the session under sessbuttonClick.
		/// </summary>
		protected void btnRowsUP_Click(object sender, System.EventArgs e)
		{
			Move.reorderList(lbFavouriteSequence, true);
			buttonClick="Up";
			Session["sessbuttonClick"]=buttonClick;
		}

		protected void btnRowDown_Click(object sender, System.EventArgs e)
		{
			Move.reorderList(lbFavouriteSequence, false);
			buttonClick="Down";
			Session["sessbuttonClick"]=buttonClick;
		}

		protected void btAdd_Click(object sender, System.EventArgs e)
		{
		  
		       Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In btAdd_Click()";
                     Session["ErrorPosition"] = "Before Updation in FavouriteReportUsers Table";
			maxCount=0;
			maxCount = getItems.GetNextID(strConn, "FavouriteReportUsers", "DisplayOrder");
			firstAdd=maxCount+1;

			// tempCount is the 1-based list position saved as DisplayOrder: a list showing A (3)
			// then B (1) saves A as 1 and B as 2, for this user's rows only.
			int tempCount=1;
			conn = new OdbcConnection(strConn);
			try
			{
				conn.Open();
				for(int i=0;i<lbFavouriteSequence.Items.Count;i++)
				{
					// Each item gets a before and an after audit entry, timestamped as MM/dd/yyyy
					// HH:mm:ss; the before text is the same for every item.
					areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"], valuesBeforeOperation,System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

					strsql="Update FavouriteReportUsers set Displayorder=? where favouriteid =? and userid=?";
					valuesAfterOperation="After Updated Record From FavouriteReportUsers with Displayorder "+tempCount+" And Name="+lbFavouriteSequence.Items[i].Text;
					cmd = new OdbcCommand(strsql,conn);
					cmd.Parameters.AddWithValue("@DisplayOrder", tempCount.ToString());
					cmd.Parameters.AddWithValue("@FavouriteId", lbFavouriteSequence.Items[i].Value ?? "");
					cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
		 			cmd.ExecuteNonQuery();

					areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"], valuesAfterOperation,System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


					tempCount++;


				}
				// fillCombo rebinds from the XML tables loaded in Page_Load, not from the rows
				// just updated.
				fillCombo();
			}
			catch(OdbcException exc)
			{
                            exp.WriteToLog("FavouriteSequence.aspx.cs:In btAdd_Click() Function" , exc.ToString() );
			}
			finally
			{
				// The connection is closed whether or not an update failed; an OdbcException ends
				// the loop, leaving earlier items already updated.
				if(conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
			lbFavouriteSequence.SelectedIndex=0;
		}

		protected void btnUpdateDisp_Click(object sender, System.EventArgs e)
		{
		             Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In btnUpdateDisp_Click()";
                    Session["ErrorPosition"] = "Before Select Query";
			
			// Nothing is done when nothing is selected (SelectedIndex -1). The " (n)" suffix
			// is stripped so the name matches the stored Name.
			if(lbFavouriteSequence.SelectedIndex<0)
			{
				return;
			}
			string SelFavName=lbFavouriteSequence.Items[lbFavouriteSequence.SelectedIndex].Text.Remove(lbFavouriteSequence.Items[lbFavouriteSequence.SelectedIndex].Text.LastIndexOf(' '));
			conn=new OdbcConnection(strConn);
			try
			{
				// If several rows share the name, the loop below keeps the last one; if none
				// match, DispOrder and favouriteId stay null and the URL carries empty values.
				strsql="select Id,Displayorder from favourfavouriteaster where Name =?";

				conn.Open();
				cmd=new OdbcCommand(strsql,conn);
				cmd.Parameters.AddWithValue("@Name", SelFavName);

				rdr=cmd.ExecuteReader();
				Session["ErrorPosition"] ="After cmd.ExecuteReader()";
				
				while(rdr.Read())
				{
					favouriteId=rdr["id"].ToString();
					DispOrder=rdr["DisplayOrder"].ToString();
				}
			}
			catch(OdbcException exc)
			{
			 
                            exp.WriteToLog("FavouriteSequence.aspx.cs:In btnUpdateDisp_Click() Function" , exc.ToString() );
			}
			finally
			{
				if(conn.State==ConnectionState.Open)
				{
					conn.Close();
				}
			}
			string url = "FavouriteSequence.aspx?DispOrder="+DispOrder+"&favouriteId="+favouriteId;
			// Response.Write emits this script ahead of the page markup; it opens a 500 by 300
			// window named AddDisplayOrder, points it at the URL and passes the stored order as
			// DispOrder.
			string s = "<Script language=javascript>mywin=window.open(''" + ",'" + "AddDisplayOrder" + "','" + "status=no,scrollbars=0,width=500,height=300,location=centre,top=200');" + "mywin.location.href='" + url +"';" + "mywin.focus();</script>";
			Response.Write(s);	
		}

		private void fillCombo()
		{
		           Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In Page_Load()";
                     Session["ErrorPosition"] = "Before binding lbFavouriteSequence";
			
			
			try
			{ 
				// Only Id and ReportTitle are copied, and an integer DisplayOrder column is added
				// so the sort below is numeric: 10 sorts after 9, not after 1.
				dtFavSeq=dtFav.DefaultView.ToTable(false,"Id","ReportTitle");
				dtFavSeq.Columns.Add("DisplayOrder", typeof(int));
				for(int i=0;i<dtFavSeq.Rows.Count;i++)
				{
					// The current user's DisplayOrder is shown, or the first match's if the user has none;
					// a favourite with no row in FavouriteReportUsers.xml is listed without one.
					DataRow[] dr=dtFavUSers.Select("FavouriteId='" + dtFavSeq.Rows[i]["Id"] + "' AND UserId='" + UserId + "'");
					if(dr.Length==0)
						dr=dtFavUSers.Select("FavouriteId='" + dtFavSeq.Rows[i]["Id"] + "'");
					if(dr.Length==0)
						continue;
					
					// This " (n)" suffix is what Page_Load and btnUpdateDisp_Click strip back off
					// from the last space.
					dtFavSeq.Rows[i]["ReportTitle"]=dtFavSeq.Rows[i]["ReportTitle"] + " (" + dr[0]["DisplayOrder"] + ")";
					int order;
					// A non-numeric order leaves the column null; such rows, and those skipped
					// above, sort ahead of all numbered rows.
					if(int.TryParse(Convert.ToString(dr[0]["DisplayOrder"]), out order))
						dtFavSeq.Rows[i]["DisplayOrder"]=order;


				}
					
				
				dtFavSeq.DefaultView.Sort="DisplayOrder";
				// ToTable turns the sorted view into a table so the bound list follows
				// DisplayOrder; the same table is kept in Session under dtFavSeq.
				dtFavSeq=dtFavSeq.DefaultView.ToTable();
				dtFavSeq.AcceptChanges();
				lbFavouriteSequence.DataSource=dtFavSeq;
				lbFavouriteSequence.DataTextField="ReportTitle";
				lbFavouriteSequence.DataValueField="id";
				
				lbFavouriteSequence.DataBind();
				Session["dtFavSeq"]=dtFavSeq;
				Session["ErrorPosition"]="After binding lbFavouriteSequence";
			}
			catch(OdbcException exc)
			{
			 
                            exp.WriteToLog("FavouriteSequence.aspx.cs:In fillCombo() Function" , exc.ToString() );
			}
		}
		/// <summary>
		/// TableName serves as both the select command text and the name of the filled table, so it
		/// must be text the driver accepts as a query. A timeout of 0 means no limit. On an
		/// OdbcException the error is logged and the DataSet is still returned rather than thrown.
		/// </summary>
		public DataSet FillDropDown(string connectionString, string TableName)
		{
		 Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In FillDropDown()";
                Session["ErrorPosition"] = "Before OdbcConnection";
			DataSet ds = new DataSet();
			
			OdbcConnection conn = new OdbcConnection(connectionString);
            	try
			{
				conn.Open();
				OdbcDataAdapter da = new OdbcDataAdapter(TableName, conn);
                                    da.SelectCommand.CommandTimeout = 0;
				da.Fill(ds,TableName);
                                    Session["ErrorPosition"] ="After da.Fill()";
				
			}
			catch(OdbcException exc)
			{
			     exp.WriteToLog("FavouriteSequence.aspx.cs:In FillDropDown() Function" , exc.ToString() );
			}			
			finally
			{
			    if(conn.State == ConnectionState.Open)
				{
					conn.Close();
				} 
			}
		
			return ds;
		
		}
	

		
		
	}
}
