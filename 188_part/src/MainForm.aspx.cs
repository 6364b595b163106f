using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
//Added Namespaces 
using System.Threading;using System.Diagnostics;
using System.Data.Odbc;
using System.Configuration;
using skmMenu;
using prjGridNavigator;

public partial class MainForm : System.Web.UI.Page
{
    string strConn;
    Export exp = new Export();
	private void Page_Load(object sender, System.EventArgs e)
    {
        /* Responsibility of this page is to create menuitems (tree-structure)
         * menu items are taken from controlmaster table(DB available with system)
         * Tree structure will be created bases on sub-menus and there menuids
         */
        /*Set Connection and Recordset Objects */ 
        strConn=System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        Session["ErrorLocation"] = "MainForm ASPX.CS Class, Page_load Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection objConn=new OdbcConnection(strConn);
        objConn.Open();
        Session["ErrorPosition"] = "After OdbcConnection Open";
        OdbcCommand objCommand=new OdbcCommand();  
        objCommand.Connection=objConn;
        objCommand.CommandText="SELECT Id, Name, Url, MenuId FROM  CONTROLMASTER where menuid is not null  and isnull(selected,0)!=1 order by menuid";     
        OdbcDataReader objReader=objCommand.ExecuteReader();
        bool blneof=true;
        // Past the last row the menu id reads as blanks, so that the loops below close the last heading and stop.
        Func<string> menuId = () => blneof ? objReader["MenuId"].ToString() : "".PadRight(8);
        Session["ErrorPosition"] = "After ExecuteReader";
        skmMenu.MenuItem menuitem,menuitem2,menuitem3;
        // Create Strings which will store MenuId to construct tree of menus
        string strchk2="  ";
        string strchk3="  ";
        Session["ErrorPosition"] = "Before Creating skmMenu Object";	
        menuitem=new skmMenu.MenuItem();
        menuitem3=new skmMenu.MenuItem();
        blneof=objReader.Read();         
        while (blneof==true)
        {
            Session["ErrorPosition"] = "Inside Loop for Creating skmMenu-Start";	
            //Check if Menu heading is coming for first time or not
            if(menuId().Substring(0,2) !=strchk3) 
            {
                strchk3 = menuId().Substring(0,2);
                menuitem.Text=objReader["Name"].ToString();
            }
            menuitem2=new skmMenu.MenuItem();	
            //Loop to put sub menus under menu
            while (menuId().Substring(0,2) == strchk3)
            {
                if (menuId().Length<=2)
                {
                    blneof=objReader.Read();
                    break;
                }
                string chk1=menuId();
                chk1=chk1.PadRight(8,Convert.ToChar(" "));
                if (menuId().Substring(3,2) !=strchk2) 
                {
                    strchk2 = chk1.Substring(3,2);
                    if (objReader["Url"]!=System.DBNull.Value)
                    {
                        menuitem2.Text=objReader["Name"].ToString();
                        menuitem2.Url=objReader["Url"].ToString();
                    }
                    else
                    {
                        menuitem2.Text=objReader["Name"].ToString();
                    }
                }
                menuitem3=new skmMenu.MenuItem();
                while (chk1.Substring(3,2) == strchk2 && menuId().Substring(0,2) == strchk3)
                {
                    if (menuId().Length<=5)
                    {
                        blneof=objReader.Read();
                        break;
                    }
                    string chk2=menuId();
                    chk2=chk2.PadRight(8,Convert.ToChar(" "));
                    chk2.Substring(6,2);
                    //Check if Current MenuId has Url or not
                    if (objReader["Url"]!=System.DBNull.Value)
                    {
                        menuitem3.Text=objReader["Name"].ToString();
                        menuitem3.Url=objReader["Url"].ToString();
                    }
                    else
                    {
                        menuitem3.Text=objReader["Name"].ToString();
                    }
                    blneof=objReader.Read();
                    menuitem2.SubItems.Add(menuitem3);
                    menuitem3=new skmMenu.MenuItem();
                }
                string chk3=menuId();
                chk3=chk3.PadRight(8,Convert.ToChar(" "));
                if(chk3.Substring(3,2) !=strchk2)
                {
                    menuitem.SubItems.Add(menuitem2);
                    menuitem2=new skmMenu.MenuItem();
                }
            }
            //Condition is 2 lines ahead of Read statement to check if user had reached to end of recordset
            if(menuId().Substring(0,2) != strchk3 )
            {
                Menu1.Items.Add(menuitem);
                menuitem=new skmMenu.MenuItem();
            }
            Session["ErrorPosition"] = "Inside Loop for Creating skmMenu-End";	
        }
        Session["ErrorPosition"] = "After Creating skmMenu";	
    }
	#region Web Form Designer generated code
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
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion



}
