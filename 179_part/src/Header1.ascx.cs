/*
 * Builds the header's permission-based menu and handles logout. Page_Load sends users without
 * UserId or LoginId in session to the login page. Otherwise, on the first load, it reads the menu
 * rows the user may access, ordered by MenuId, and turns their codes into up to three levels of
 * skmMenu items. Top-level items are held until the next top-level row arrives, then attached to
 * Menu2, Menu3, Menu4 or Menu5. The lnk button's Click event, wired in InitializeComponent, calls
 * logoutUser, which updates the user's login status and audit trail before redirecting to the
 * login page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using skmMenu;
using System.Configuration;
using CLDbUtility;
using System.Data.Odbc;
using System.IO;
using System.Security;
using CLCommon;

public partial class Header1 : System.Web.UI.UserControl
{
	/// <summary>
	/// Shared by Page_Load and logoutUser. Each one replaces it with a new connection before use.
	/// </summary>
	OdbcConnection conn=new OdbcConnection();
	OdbcCommand cmd;
	string strConn;
	string strUserId;
	string strUserName;
	string updateSql;
	string strLoginId;
	string strLoginName;
	Export exp = new Export();
	/// <summary>
	/// MenuId with its trailing ".00" removed. For example, "01.02.00" becomes "01.02".
	/// </summary>
	string newMenuId = "";


	private void Page_Load(object sender, System.EventArgs e)
	{
		strConn=System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
		strUserId = (string)Session["UserId"];
		strUserName = (string)Session["UserName"];
		strLoginId = (string)Session["LoginId"];
		strLoginName = (string)Session["LoginName"];
		string controlname=sender.GetType().Name;
		// Both ids must be in session. Without them, the session is flagged as expired and the
		// user goes back to the login page.
		if(strUserId==null || strLoginId==null)
		{
			Session["SessionExpired"] = "true";
			Response.Redirect("DynamicLogin.html");
			return;
		}//if(strUserId==null || strLoginId==null)
		if (!Page.IsPostBack)
		{
			string MenuNameSql = "SELECT Id, Name, Url, MenuId FROM  CONTROLMASTER ";
			// Only rows whose MenuId ends in ".00", are not marked selected, and appear in the
			// user's access rights are loaded. Ordering by menuid makes each parent arrive before
			// its children.
			MenuNameSql+=" where menuid is not null and MenuId like '%.00'  and isnull(selected,0)!=1 and  Id in (SELECT ControlId ";
			MenuNameSql=MenuNameSql + " FROM CONTROLACCESSRIGHTS where UserId =?) ";
			MenuNameSql+=" order by menuid ";
			try
			{
				Session["ErrorLocation"]="Header ASPX.CS Page_Load Event";
				Session["ErrorPosition"]="Before OdbcConnection";
				conn = new OdbcConnection(strConn);
				conn.Open();
				Session["ErrorPosition"]="After OdbcConnection";
				cmd=new OdbcCommand();
				cmd.Connection =conn;
				cmd.CommandText =MenuNameSql;
				cmd.Parameters.AddWithValue("@UserId", strUserId);
				OdbcDataReader MenuDR= cmd.ExecuteReader();
				Session["ErrorPosition"]="After ExecuteReader";
				string strFirstLevel="  ";
				string strSecondLevel="  ";
				string strThirdLevel="  ";
				// flag1 and flag2 mark a top-level item and a second-level item that have been
				// filled in but not yet attached to their parent.
				bool flag1=false;
				bool flag2=false;
				// Counts the top-level items started so far. When an item is flushed, its number
				// picks the menu bar.
				int i=0;
				skmMenu.MenuItem MnuItem,SubMnuItem,ThirdLevelItem;
				MnuItem = new skmMenu.MenuItem();
				SubMnuItem=new skmMenu.MenuItem();
				ThirdLevelItem=new skmMenu.MenuItem();
				Session["ErrorPosition"]="After Creating SkmMenu Object";
				while(MenuDR.Read())
				{
					string strt=MenuDR["MenuId"].ToString();
					newMenuId=strt.Substring(0,(strt.Length)-3);
					Session["ErrorPosition"]="Before Executes For If First Level";
					// A two-character code that differs from the current top-level code starts a
					// new top-level item. For example, "01" followed by "02".
					if(newMenuId.Substring(0,2) != strFirstLevel && newMenuId.ToString().Length==2)
					{
						strSecondLevel=" ";

						// The pending second-level item is attached to its parent before that
						// parent is closed.
						if(flag2)
						{
							MnuItem.SubItems.Add(SubMnuItem);
							SubMnuItem = new skmMenu.MenuItem();
							flag2=false;
						}//if(flag2)

						if(flag1)
						{
							// The first top-level item goes to Menu2, the second to Menu3, the
							// third to Menu4, and every later one to Menu5.
							if(i==1)
							{
								this.Menu2.Items.Add(MnuItem);
							}//if(i==1)
							else if(i==2)
							{
								this.Menu3.Items.Add(MnuItem);
							}//(i==2)
							else if(i==3)
							{
								this.Menu4.Items.Add(MnuItem);
							}//(i==3)
							else
							{
								this.Menu5.Items.Add(MnuItem);
							}//(i==4)
							MnuItem = new skmMenu.MenuItem();
							flag1=false;
						}//if(flag1)

						strFirstLevel= MenuDR["MenuId"].ToString().Substring(0,2);
						MnuItem.Text=MenuDR["Name"].ToString();
						MnuItem.Url=MenuDR["Url"].ToString();
						if(MnuItem.Url=="")
						{
							// A top-level item with no URL is only a heading and gets a marker
							// image.
							MnuItem.LeftImage="./Images/menublip.gif";
						}//if(MnuItem.Url=="")
						MnuItem.Target = "_self";
						i=i+1;
						flag1=true;
					}//if(newMenuId.Substring(0,2) != strFirstLevel && newMenuId.ToString().Length==2)
					else
					{
						Session["ErrorPosition"]="After Executes For If First Level";
						//Second Level
						Session["ErrorPosition"]="Before Executes For If Second Level";
						// A five-character code "XX.YY" whose "YY" part is new starts a
						// second-level item under the current top-level item.
						if(newMenuId.Substring(3,2) != strSecondLevel && newMenuId.ToString().Length==5)
						{
							if(flag2)
							{
								MnuItem.SubItems.Add(SubMnuItem);
							SubMnuItem = new skmMenu.MenuItem();
							flag2=false;
							}//if(flag2)

							strSecondLevel=MenuDR["MenuId"].ToString().Substring(3,2);
							// Resetting the third-level code lets the first child of the new
							// second-level item be detected.
							strThirdLevel="  ";
							SubMnuItem.Url=MenuDR["Url"].ToString();
							SubMnuItem.Text=MenuDR["Name"].ToString() + "  ";
							if(SubMnuItem.Url=="")
							{
								// The arrow image marks a second-level item with no URL as one
								// that opens a submenu.
								SubMnuItem.RightImage="./Images/next7.gif";
							}//if(SubMnuItem.Url=="")
							SubMnuItem.Target = "_self";
							flag2=true;
						}//if(newMenuId.Substring(3,2) != strSecondLevel && newMenuId.ToString().Length==5)
						else
						{
							Session["ErrorPosition"]="After Executes For If Second Level";
							Session["ErrorPosition"]="Before Executes For If Third Level";
							//Third Level
							if((newMenuId.Length>6) && (newMenuId.Substring(6,2) != strThirdLevel) && (newMenuId.ToString().Length==8))
							{
								strThirdLevel=MenuDR["MenuId"].ToString().Substring(6,2);
								ThirdLevelItem.Text=MenuDR["Name"].ToString();
								ThirdLevelItem.Url=MenuDR["Url"].ToString();
								ThirdLevelItem.Target = "_self";
								SubMnuItem.SubItems.Add(ThirdLevelItem);
								ThirdLevelItem = new skmMenu.MenuItem();
							}//if(newMenuId.Substring(6,2) != strThirdLevel)

							Session["ErrorPosition"]="After Executes For If Third Level";
						}//else not(newMenuId.Substring(3,2) != strSecondLevel)
					}//else not(newMenuId.Substring(0,2) != strFirstLevel)
				}//while(MenuDR.Read())
				Session["ErrorPosition"]="Before Adding Submenu To Menu";
				// After the loop, the last top-level item and its pending second-level item are
				// attached the same way as inside the loop.
				MnuItem.SubItems.Add(SubMnuItem);
				if(i==1)
				{
					this.Menu2.Items.Add(MnuItem);
				}//if(i==1)
				else if(i==2)
				{
					this.Menu3.Items.Add(MnuItem);
				}//(i==2)
				else if(i==3)
				{
					this.Menu4.Items.Add(MnuItem);
				}//(i==3)
				else
				{
					this.Menu5.Items.Add(MnuItem);
				}//else(i==4)
				Session["ErrorPosition"]="After Adding Submenu To Menu";
			}//try
			catch(OdbcException e1)
			{
				exp.WriteToLog("Header ASPX.CS Page_Load Event", e1.ToString());
			}//catch(OdbcException e)
			finally
			{
				// Runs on every path out of the try block, so the connection is closed even when
				// the query fails.
				conn.Close();
			}//finally
		}//if (!Page.IsPostBack)
	}//void Page_Load(object sender, System.EventArgs e)
	protected override void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}
	private void InitializeComponent()
	{
		this.lnk.Click += new System.EventHandler(this.lnk_Click);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	/// <summary>
	/// Deletes files from the internet cache folder of the account running the server process.
	/// </summary>
	private void ClearInternetCacheFolder()
	{
		ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
	}//private void ClearInternetCacheFolder()
	private void ClearFolder(DirectoryInfo directoryInfo)
	{
		try
		{
			foreach (FileInfo fileInfo in directoryInfo.GetFiles())
			{
				// Files with the .dat extension and read-only files are left in place. Subfolders
				// are cleared recursively.
				if (fileInfo.Extension != ".dat" && !fileInfo.IsReadOnly)
				{
					fileInfo.Delete();
				}
			}
			foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
			{
				ClearFolder(subDirectoryInfo);
			}
		}
		catch (ArgumentException ex)
		{
			// An ArgumentException is written to the page instead of being thrown.
			Response.Write(ex.Message);
		}
	}
	public void logoutUser()
	{
		try
		{
			Session["ErrorLocation"]="Header ASPX.CS LogoutUser Function";
			Session["ErrorPosition"]="Before OdbcConnection";
			conn = new OdbcConnection(strConn);
			conn.Open();
			Session["ErrorPosition"]="After OdbcConnection";

			// Marks the session user as logged out, matching both id and name. Users of type '1'
			// are not changed.
			updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";
			cmd = new OdbcCommand(updateSql, conn);
			cmd.Parameters.AddWithValue("@Id", Convert.ToString(Session["UserId"]));
			cmd.Parameters.AddWithValue("@Name", Convert.ToString(Session["UserName"]));
			cmd.ExecuteNonQuery();

			// The logout time comes from the database clock, so it is on the same clock as the
			// other audit times.
			cmd = new OdbcCommand("select getDate()", conn);
			DateTime LogoutDateTime = DateTime.Parse(cmd.ExecuteScalar().ToString());

			string str = Session.SessionID;
			// Stamps the audit row or rows recorded for this ASP.NET session id.
			updateSql = "Update AuditTrail set LogoutDateTime=? where SessionId=?";
			cmd = new OdbcCommand(updateSql, conn);
			cmd.Parameters.AddWithValue("@LogoutDateTime", LogoutDateTime);
			cmd.Parameters.AddWithValue("@SessionId", str);
			cmd.ExecuteNonQuery();
			Session["ErrorPosition"]="After ExecuteNonQuery";
			string NewINIpath = "UserLogin.aspx";
			Response.Redirect(NewINIpath);
		}//try
		catch (OdbcException e)
		{
			exp.WriteToLog("Header ASPX.CS LogoutUser Function", e.ToString());
		}//catch(OdbcException e)
	}
	protected void lnk_Click(object sender, System.EventArgs e)
	{

		logoutUser();

	}
}
