/*
 * Lets the user order item sizes and saves that order. Page_Load lists ITEMSIZE subgroups by their
 * stored sequence. Button1 and Button2 swap the selected size with its neighbour above or below.
 * btnSave_Click rewrites sizesequence as 1..n in list order, copies the order into PITEM, and into
 * DISTRIBUTORITEM when the session flag is "true", then closes the window.
 */
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web.UI.WebControls.WebParts;

public partial class Sequence : System.Web.UI.Page {
    GenClass gen = new GenClass();

    private void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            // The left join keeps sizes with no sequence row; their NULL sequence sorts first in
            // SQL Server's ascending order.
            string strsql = "select name,id from subgroupmaster left join sizesequence on subgroupmaster.id=sizesequence.subgroupid where groupid='ITEMSIZE' order by sizesequence.sequence";
            DataSet dssequence = gen.FillCombo(strConn, "ItemSize", strsql);
            lstSize.DataSource = dssequence;
            lstSize.DataTextField = "name";
            lstSize.DataValueField = "id";
            lstSize.DataBind();
        }
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Button1.Click += new System.EventHandler(this.Button1_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Swaps text and value with the item above and moves the selection with it. For example,
    /// selected index 3 swaps with index 2, which becomes selected; the top item stays put.
    /// </summary>
    private void Button1_Click(object sender, System.EventArgs e)
    {
        if (lstSize.SelectedIndex!=-1)
        {
            String strname;
            String strvalue;
            strname = lstSize.Items[lstSize.SelectedIndex].Text;
            strvalue = lstSize.Items[lstSize.SelectedIndex].Value;
            if (lstSize.SelectedIndex> 0)
            {
                lstSize.Items[lstSize.SelectedIndex].Text = lstSize.Items[lstSize.SelectedIndex-1].Text;
                lstSize.Items[lstSize.SelectedIndex].Value = lstSize.Items[lstSize.SelectedIndex-1].Value;
                lstSize.Items[lstSize.SelectedIndex-1].Text = strname;
                lstSize.Items[lstSize.SelectedIndex-1].Value = strvalue;
                lstSize.SelectedIndex = lstSize.SelectedIndex - 1;
            }
        }
      
    }

    /// <summary>
    /// Mirror of Button1_Click for moving down; the last item stays put.
    /// </summary>
    private void Button2_Click(object sender, System.EventArgs e)
    {
        if (lstSize.SelectedIndex != -1)
        {
            String strname;
            String strvalue;
            strname = lstSize.Items[lstSize.SelectedIndex].Text;
            strvalue = lstSize.Items[lstSize.SelectedIndex].Value;
            if (lstSize.SelectedIndex + 1 < lstSize.Items.Count)
            {
                lstSize.Items[lstSize.SelectedIndex].Text = lstSize.Items[lstSize.SelectedIndex + 1].Text;
                lstSize.Items[lstSize.SelectedIndex].Value = lstSize.Items[lstSize.SelectedIndex + 1].Value;
                lstSize.Items[lstSize.SelectedIndex + 1].Text = strname;
                lstSize.Items[lstSize.SelectedIndex + 1].Value = strvalue;
                lstSize.SelectedIndex = lstSize.SelectedIndex + 1;
            }
        }

    }    
    private void btnSave_Click(object sender, System.EventArgs e)
    {
        string strqry = "";
        string strid = "";
        int intitemsequence = 1;
       
        string strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        // Empties the table, then re-inserts each list id with its position 1..n. The values have
        // no column list, so they fill the columns in declared order.
        strqry = "delete sizesequence";
        gen.ExecuteSQLStmt(strConn, strqry);


        for (int intI = 0; intI < lstSize.Items.Count; intI++)
        {
            strqry = "insert into sizesequence values ('" + lstSize.Items[intI].Value.Replace("'", "''") + "','" + intitemsequence + "')";
            gen.ExecuteSQLStmt(strConn, strqry);
            intitemsequence++;
        }
        // strid is the digit count of the largest item id, e.g. max 4821 gives "4"; it sets the
        // padded width below.
        strqry = "select len(max(cast(id as int))) from itemmaster";
	strid = gen.ReturnScaler(strConn, strqry);

	// The plain numeric sequence is copied first.
	strqry = "UPDATE PITEM SET SIZESEQUENCE = A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(strConn, strqry);

        // '00000'+seq is repeated three times and its last strid characters kept: seq 7 with strid
        // 4 gives '000007000007000007', then '0007', so the value is "{0007}" + ITEMSIZE.
        strqry = "UPDATE PITEM SET ITEMSIZESEQUENCE = '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + strid + ") + '}' + ITEMSIZE FROM PITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(strConn, strqry);
        
        strqry = "UPDATE PITEM SET ITEMSIZEALIASSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + strid + ") + '}' + ITEMSIZEALIAS FROM PITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(strConn, strqry);

        // Convert.ToString turns a missing flag into "", so the distributor tables are skipped.
        if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
        {
            strqry = "UPDATE DISTRIBUTORITEM SET SIZESEQUENCE = A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(strConn, strqry);

            strqry = "UPDATE DISTRIBUTORITEM SET ITEMSIZESEQUENCE = '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + strid + ") + '}' + ITEMSIZE FROM DISTRIBUTORITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(strConn, strqry);

            strqry = "UPDATE DISTRIBUTORITEM SET ITEMSIZEALIASSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + strid + ") + '}' + ITEMSIZEALIAS FROM DISTRIBUTORITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(strConn, strqry);
        }

        // The popup closes itself once all updates have been sent.
        String strScript = "<script language=javascript>self.close();</script>";
        Response.Write(strScript);
    }



}
