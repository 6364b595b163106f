/*
 * Lets a user reorder the item master list and save that order. The list box shows each itemmaster
 * row as its name followed by its display order in brackets, and every handler gets the name back
 * by cutting the text at its last space. Entries are moved with the Up and Down buttons, or by a
 * move passed in the query string on first load. Either path enables the save button, which writes
 * positions 1 to n back as DisplayOrder and then rebuilds the sequence strings in PITEM and, when
 * flagged, DISTRIBUTORITEM.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public class ItemSequence : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblItemList;
    protected System.Web.UI.WebControls.ListBox lbItemSequence;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Button btnRowsUP;
    protected System.Web.UI.WebControls.Button btnRowDown;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Button btnUpdateDisp;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    int maxCount;
    int firstAdd;
    string strConn;
    string strsql;
    string DispOrder;
    string itemId;
    OdbcDataReader rdr;
    OdbcCommand cmd;
    string oldItem;
    string strItem;
    GenClass objGen = new GenClass();
    Report Move = new Report();
    String buttonClick = "";
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, EventArgs e)
    {
        // The click script disables the button in the browser before posting back, so a second
        // click cannot send the save or lookup again while the first request runs.
        btnUpdateDisp.Attributes.Add("onclick", "this.disabled=true;" +
                ClientScript.GetPostBackEventReference(btnUpdateDisp, "").ToString());
        btAdd.Attributes.Add("onclick", "this.disabled=true;" +
                 ClientScript.GetPostBackEventReference(btAdd, "").ToString());
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";

        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // The save button starts disabled on every request; the move handlers and a valid
        // query-string move run after this line and turn it back on, so saving is offered only
        // after a reorder.
        btAdd.Enabled = false;
        try
        {
            if (!(Page.IsPostBack))
            {
                strItem = objGen.getLabelName("ITEM");
                // The label drops the last two characters of the configured item label before
                // adding List.
                lblItemList.Text = strItem.Substring(0, strItem.Length - 2) + " List";
                fillCombo();
                string orderText = Request.QueryString["oldDispOrder"];
                string dispOrder = Request.QueryString["newDispOrder"];
                string itemID = Request.QueryString["itemId"];
                // Handles a move requested through the query string. Both orders are 1-based list
                // positions; a missing or out-of-range order is refused.
                if (dispOrder != null)
                {
                    // If newDispOrder does not parse, TryParse leaves newPos at 0 and the newPos <
                    // 1 test reports an invalid order; the first test only catches positions past
                    // the end, e.g. 7 in a list of 5.
                    int newPos, oldPos;
                    if (int.TryParse(dispOrder, out newPos) && newPos > lbItemSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Display order should not greater than the number of Item level Sequences";
                    }
                    else if (newPos < 1 || !int.TryParse(orderText, out oldPos) || oldPos < 1 || oldPos > lbItemSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Invalid display order";
                    }
                    else
                    {
                        // The moved entry keeps its name but shows the new position in brackets
                        // and takes the itemId from the query string as its value, which the save
                        // loop uses as the row id; other entries keep their old bracketed numbers
                        // until saved and reloaded.
                        string orderID = lbItemSequence.Items[int.Parse(orderText) - 1].Text.Remove(lbItemSequence.Items[int.Parse(orderText) - 1].Text.LastIndexOf(' '));
                        ListItem newItem = new ListItem(orderID + " (" + dispOrder + ")", itemID);
                        oldItem = lbItemSequence.Items[int.Parse(dispOrder) - 1].Text.Remove(lbItemSequence.Items[int.Parse(dispOrder) - 1].Text.LastIndexOf(' '));
                        ListItem oldItem1 = new ListItem(oldItem + " (" + orderText + ")", itemID);
                        // Moving down inserts before removing, so the old index is still valid:
                        // old 2, new 4 in five items inserts at index 4, then removing index 1
                        // leaves the entry at index 3, position 4. Moving up removes first, then
                        // inserts at new minus 1. Equal positions move nothing but still enable
                        // saving.
                        if (int.Parse(orderText) - int.Parse(dispOrder) < 0)
                        {
                            lbItemSequence.Items.Insert(int.Parse(dispOrder), newItem);
                            lbItemSequence.Items.RemoveAt(int.Parse(orderText) - 1);
                        }
                        else if (int.Parse(orderText) - int.Parse(dispOrder) > 0)
                        {
                            lbItemSequence.Items.RemoveAt(int.Parse(orderText) - 1);
                            lbItemSequence.Items.Insert(int.Parse(dispOrder) - 1, newItem);
                        }
                        btAdd.Enabled = true;
                    }
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                lbItemSequence.SelectedIndex = 0;
            }
            valuesBeforeOperation = "Item Sequence with Selected Item" + oldItem;

        }
        catch (OdbcException myException1)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In Page_Load() Function", myException1.ToString());
        }
    }

    /// <summary>
    /// The query builds the shown text as Name (DisplayOrder), e.g. Bolt (3), the format every
    /// handler cuts at its last space; rows with DisplayOrder 0 sort after all others through the
    /// 9999 substitute, and ties sort by name.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbItemSequence";
        try
        {
            lbItemSequence.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name,Id, DisplayOrder from itemmaster order by case when DisplayOrder = 0 then 9999 else DisplayOrder end, name");
            lbItemSequence.DataTextField = "Name";
            lbItemSequence.DataValueField = "id";
            lbItemSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbItemSequence";
        }
        catch (OdbcException myException1)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In fillCombo() Function", myException1.ToString());
        }
    }

    /// <summary>
    /// TableName holds a whole query, which also becomes the name of the filled table. A
    /// CommandTimeout of 0 lets the query run without a time limit. After a logged OdbcException
    /// the DataSet comes back without the result table.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet DS = new DataSet();
        OdbcConnection objConnection = new OdbcConnection(connectionString);
        try
        {
            objConnection.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, objConnection);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(DS, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            objConnection.Close();
        }
        catch (OdbcException myException1)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In FillDropDown() Function", myException1.ToString());
        }
        finally
        {
            if (objConnection.State == ConnectionState.Open)
            {
                objConnection.Close();
            }
        }
        return DS;
    }

    /// <summary>
    /// Both move handlers pass the list box to reorderList with a direction flag, true here and
    /// false for Down, enable saving and store the direction in Session.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbItemSequence, true);
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbItemSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }

    /// <summary>
    /// Entry 0 gets DisplayOrder 1, the next 2, and so on, matched by each entry's value as the
    /// itemmaster id. The updates run one at a time on one connection with no transaction, so an
    /// ODBC error partway leaves earlier rows renumbered.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before Updation in itemmaster Table";
            maxCount = 0;
            maxCount = objGen.GetNextID(strConn, "Itemmaster", "DisplayOrder");
            firstAdd = maxCount + 1;
            buttonClick = (string)Session["sessbuttonClick"];

            int newOrderId = 1;
            conn = new OdbcConnection(strConn);
            conn.Open();
            for (int c = 0; c < lbItemSequence.Items.Count; c++)
            {
                string itmNames = lbItemSequence.Items[c].Text.Remove(lbItemSequence.Items[c].Text.LastIndexOf(' '));

                strsql = "Update itemmaster set Displayorder=? where id =?";
                cmd = new OdbcCommand(strsql, conn);
                // ODBC binds ? markers by position, so DisplayOrder must be added before Id; the
                // parameter names play no part in matching.
                cmd.Parameters.AddWithValue("@DisplayOrder", newOrderId);
                cmd.Parameters.AddWithValue("@Id", lbItemSequence.Items[c].Value);
                cmd.ExecuteNonQuery();
                newOrderId++;
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Changed Item Sequence", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            string id = "";

            // The padded width equals the digit count of the largest numeric id, e.g. 3 when the
            // largest id is 250.
            strsql = "select len(max(cast(id as int))) from itemmaster";
            id = objGen.ReturnScaler(strConn, strsql);

            // REPLICATE repeats '00000' plus the order three times and RIGHT keeps the last width
            // characters, so order 7 with width 3 becomes 007 and the column becomes {007}
            // followed by the name; the alias update does the same with Alias.
            strsql = "UPDATE PITEM SET ITEMSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.DISPLAYORDER as int) as varchar),3)," + id + ")  + '}' + A.NAME  " +
  "FROM PITEM, (SELECT ID,Name,DISPLAYORDER FROM ITEMMASTER) AS A WHERE PITEM.ITEMID=A.ID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();
            strsql = "UPDATE PITEM SET ITEMALIASSEQUENCE = '{' + RIGHT(REPLICATE('00000'+ cast(cast(A.DISPLAYORDER as int) as varchar),3)," + id + ") + '}' + A.Alias  " +
  "FROM PITEM, (SELECT ID,Alias,DISPLAYORDER FROM ITEMMASTER) AS A WHERE PITEM.ITEMID=A.ID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();
            // The flagIsDiffImport entry must be in Session, since ToString on a missing entry
            // throws an exception that the ODBC catch does not handle.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strsql = "UPDATE DISTRIBUTORITEM SET ITEMSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.DISPLAYORDER as int) as varchar),3)," + id + ")  + '}' + A.NAME  " +
                    "FROM DISTRIBUTORITEM, (SELECT ID,Name,DISPLAYORDER FROM ITEMMASTER) AS A WHERE DISTRIBUTORITEM.ITEMID=A.ID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();
                strsql = "UPDATE DISTRIBUTORITEM SET ITEMALIASSEQUENCE = '{' + RIGHT(REPLICATE('00000'+ cast(cast(A.DISPLAYORDER as int) as varchar),3)," + id + ") + '}' + A.Alias  " +
      "FROM DISTRIBUTORITEM, (SELECT ID,Alias,DISPLAYORDER FROM ITEMMASTER) AS A WHERE DISTRIBUTORITEM.ITEMID=A.ID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();
            }

            // Reloading replaces the edited texts with the saved orders, so each bracketed number
            // again matches its position.
            fillCombo();
            lbItemSequence.SelectedIndex = 0;
        }
        catch (OdbcException myException1)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:btnAdd() Function", myException1.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Finds the selected item by its name, not by its list value, and opens
    /// ItemSequenceDetails.aspx in a popup with its id and stored order. With no selection it does
    /// nothing.
    /// </summary>
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        if (lbItemSequence.SelectedIndex < 0)
        {
            return;
        }
        strItem = lbItemSequence.Items[lbItemSequence.SelectedIndex].Text.Remove(lbItemSequence.Items[lbItemSequence.SelectedIndex].Text.LastIndexOf(' '));
        try
        {
            strsql = "select Id,Displayorder from itemmaster where Name =?";

            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@Name", strItem);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";

            // If several rows share the name the last one read wins; if none match, itemId and
            // DispOrder stay null and the URL carries empty values.
            while (rdr.Read())
            {
                itemId = rdr["id"].ToString();
                DispOrder = rdr["DisplayOrder"].ToString();
            }
        }
        catch (OdbcException myException1)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In btnUpdateDisp_Click() Function", myException1.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        string url = "ItemSequenceDetails.aspx?DispOrder=" + DispOrder + "&itemId=" + itemId;
        string s = "<Script language=javascript>" + "mywin=window.open(" + "'','AddDisplayOrder','status=no,scrollbars=0," + "width=500,height=300,location=centre,top=200');" + "mywin.location.href='" + url + "';" + "mywin.focus();</script>";
        Response.Write(s);
    }

    private void reArrange()
    {
    }
}
