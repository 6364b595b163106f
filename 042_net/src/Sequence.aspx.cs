/*
 * Lets the user reorder item sizes in a list box, then saves that order as the size sequence and
 * copies it onto the item tables. The list is loaded once, in the order of the stored sequence.
 * The up and down buttons only swap neighbouring entries on the page, and nothing reaches the
 * database until save. Saving replaces the whole sequence table, restamps the item rows from it,
 * and closes the window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public partial class Sequence : System.Web.UI.Page
{
    GenClass gen = new GenClass();

    /// <summary>
    /// Sizes with no sequence row still appear because of the left join. The list is loaded only on
    /// the first request, so later postbacks keep the user's reordering, which the list box holds
    /// in view state.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet ds = gen.FillCombo(connectionString, "ItemSize", "select name,id from subgroupmaster left join sizesequence on subgroupmaster.id=sizesequence.subgroupid where groupid='ITEMSIZE' order by sizesequence.sequence");
            lstSize.DataSource = ds;
            lstSize.DataTextField = "name";
            lstSize.DataValueField = "id";
            lstSize.DataBind();
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Event handlers are wired here rather than by naming convention, including Load to the
    /// private Page_Load. InitializeComponent runs before base.OnInit so the Load handler is
    /// attached before the event fires.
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
        this.Button1.Click += new System.EventHandler(this.Button1_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Moves the selected size up one place by swapping text and value with the entry above, and
    /// the selection moves with it; e.g. A,B,C with B selected becomes B,A,C with B still selected.
    /// Nothing happens when there is no selection or the entry is already at the top.
    /// </summary>
    private void Button1_Click(object sender, System.EventArgs e)
    {
        if (lstSize.SelectedIndex != -1)
        {
            string strSizeId1 = lstSize.Items[lstSize.SelectedIndex].Text;
            string strSizeName1 = lstSize.Items[lstSize.SelectedIndex].Value;

            if (lstSize.SelectedIndex > 0)
            {
                lstSize.Items[lstSize.SelectedIndex].Text = lstSize.Items[lstSize.SelectedIndex - 1].Text;
                lstSize.Items[lstSize.SelectedIndex].Value = lstSize.Items[lstSize.SelectedIndex - 1].Value;
                lstSize.Items[lstSize.SelectedIndex - 1].Text = strSizeId1;
                lstSize.Items[lstSize.SelectedIndex - 1].Value = strSizeName1;
                lstSize.SelectedIndex = lstSize.SelectedIndex - 1;
            }
        }
    }

    /// <summary>
    /// Mirror of Button1_Click: swaps with the entry below, and the bounds check leaves the last
    /// entry where it is.
    /// </summary>
    private void Button2_Click(object sender, System.EventArgs e)
    {
        if (lstSize.SelectedIndex != -1)
        {

            string strSizeId1 = lstSize.Items[lstSize.SelectedIndex].Text; ;
            string strSizeName1 = lstSize.Items[lstSize.SelectedIndex].Value;

            if (lstSize.SelectedIndex + 1 < lstSize.Items.Count)
            {
                lstSize.Items[lstSize.SelectedIndex].Text = lstSize.Items[lstSize.SelectedIndex + 1].Text;
                lstSize.Items[lstSize.SelectedIndex].Value = lstSize.Items[lstSize.SelectedIndex + 1].Value;
                lstSize.Items[lstSize.SelectedIndex + 1].Text = strSizeId1;
                lstSize.Items[lstSize.SelectedIndex + 1].Value = strSizeName1;
                lstSize.SelectedIndex = lstSize.SelectedIndex + 1;
            }
        }
    }

    /// <summary>
    /// Rebuilds the stored sequence from the list order, then copies it onto the item tables. The
    /// delete comes first so every listed size gets exactly one row, numbered from 1 in list order.
    /// </summary>
    private void btnSave_Click(object sender, System.EventArgs e)
    {
        string strQuery = "";
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        int i;
        strQuery = "delete sizesequence";
        gen.ExecuteSQLStmt(connectionString, strQuery);

        int SeqNo = 1;

        //Saving the sequence from the listbox
        for (i = 0; i < lstSize.Items.Count; i++)
        {
            // Only the id is stored with its position; the first listed size gets 1.
            strQuery = "insert into sizesequence values ('" + lstSize.Items[i].Value.Replace("'", "''") + "','" + SeqNo + "')";
            gen.ExecuteSQLStmt(connectionString, strQuery);
            SeqNo = SeqNo + 1;
        }

        //Updating in pitem

        strQuery = "select len(max(cast(id as int))) from itemmaster";
        // Number of digits in the largest numeric item id, used below as the width of the padded
        // sequence prefix.
        string lengthOfNumericPart = gen.ReturnScaler(connectionString,strQuery);

        // Copies the raw sequence onto each item row by its size id; this must follow the inserts
        // above.
        strQuery = "UPDATE PITEM SET SIZESEQUENCE = A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(connectionString, strQuery);
        // Builds a sortable key of the form {padded sequence} followed by the size. The sequence
        // text is padded with zeros, repeated three times, and cut to the width found above; e.g.
        // sequence 7 and width 4 give 000007000007000007, whose right four characters form {0007}.
        strQuery = "UPDATE PITEM SET ITEMSIZESEQUENCE = '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + lengthOfNumericPart + ") + '}' + ITEMSIZE FROM PITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(connectionString, strQuery);
        // Builds the same key on the size alias.
        strQuery = "UPDATE PITEM SET ITEMSIZEALIASSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + lengthOfNumericPart + ") + '}' + ITEMSIZEALIAS FROM PITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE PITEM.ITEMSIZEID=A.SUBGROUPID";
        gen.ExecuteSQLStmt(connectionString, strQuery);

        // The distributor item table is stamped the same way, but only when the session flag holds
        // the text true.
        if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
        {
            strQuery = "UPDATE DISTRIBUTORITEM SET SIZESEQUENCE = A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(connectionString, strQuery);
            strQuery = "UPDATE DISTRIBUTORITEM SET ITEMSIZESEQUENCE = '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + lengthOfNumericPart + ") + '}' + ITEMSIZE FROM DISTRIBUTORITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(connectionString, strQuery);
            strQuery = "UPDATE DISTRIBUTORITEM SET ITEMSIZEALIASSEQUENCE = '{' +   RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + lengthOfNumericPart + ") + '}' + ITEMSIZEALIAS FROM DISTRIBUTORITEM, (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE DISTRIBUTORITEM.ITEMSIZEID=A.SUBGROUPID";
            gen.ExecuteSQLStmt(connectionString, strQuery);
        }

        // Closes the browser window that hosts the page once everything is saved.
        string strFinalScript = "<script language=javascript>self.close();</script>";
        Response.Write(strFinalScript);
        return;
    }
}
