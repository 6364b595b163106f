/*
 * Builds a chain of autocomplete text boxes, one per product hierarchy level, ending in a Proceed
 * link. The first load reads the level sequence into session and shows a box for level 1. Each
 * later partial postback to UpdatePanel2 redraws the boxes kept in the session dictionary
 * "PreTextBox" up to the chosen sequence and drops the rest. It then appends the next level's box
 * or, past the last level, the link. GenerateTextBox both draws a row and records it in that
 * dictionary, so the dictionary must already be in session when it is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Configuration;

public partial class Hierarchylevel : System.Web.UI.Page
{
    SqlConnection sqlCon;
    SqlCommand sqlCmd;
    private SqlDataAdapter sqlAdp;
    SqlDataReader sqldr;
    DataSet ds;
    
    protected void Page_Load(object sender, EventArgs e)
    {

        // The connection object is created on every request, but it is opened only on the first
        // load; UpdatePanel2_Load works from the DataSet cached in session instead.
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
       
        if(!IsPostBack)
        {
            sqlCon.Open();
            try
            {
            sqlCmd = new SqlCommand("select * from ProductLevelSequence",sqlCon);
            sqlAdp = new SqlDataAdapter(sqlCmd);
            ds = new DataSet();
            sqlAdp.Fill(ds);
          
            Session["TextBoxId"] = null;      
          
            Session["Hierarchy"] = ds;
            string strLevelName = "";
            int nLevelId = 0;
            string strChildId = "";
            // Session["TextBoxId"] is cleared just above, so this block always runs on the first
            // load.
            if(Session["TextBoxId"]==null)
            {
                DataTable dtTextBox = new DataTable();
                dtTextBox.Columns.Add("TestBoxId", typeof(string));
                dtTextBox.Columns.Add("TextBoxValue", typeof(string));
             
                Session["dtTextBox"] = dtTextBox;
                // If several rows have LevelId 1, the last one's values win; if there are none,
                // nLevelId stays 0 and no box is drawn.
                DataRow[] dr = ds.Tables[0].Select("LevelId=1");
                foreach (DataRow Row in dr)
                {
                    strLevelName = Row["LevelName"].ToString();
                    nLevelId = Convert.ToInt32(Row["LevelId"]);
                }

                sqlCmd = new SqlCommand("select * from ProductHierarchy where LevelId=@LevelId ", sqlCon);
                sqlCmd.Parameters.AddWithValue("@LevelId", nLevelId);
                sqldr = sqlCmd.ExecuteReader();

                while (sqldr.Read())
                {
                    // Builds a list with a trailing comma, e.g. ParentIds 5 and 9 give "5,9,",
                    // which later becomes the autocomplete context key.
                    strChildId += Convert.ToString(sqldr["ParentId"]) + ",";
                  
                }
                sqldr.Close();
            }
                if (!string.IsNullOrEmpty(strLevelName) && nLevelId > 0 && !string.IsNullOrEmpty(strChildId))
                {
                    Session["TextBoxId"] = nLevelId;

                    Dictionary<int, String> PreTextBox = new Dictionary<int, string>();
                    PreTextBox.Add(nLevelId,strLevelName+"|"+strChildId);
                    // Stored before GenerateTextBox runs, because that method reads this session
                    // dictionary and adds to it.
                    Session["PreTextBox"] = PreTextBox;
                    GenerateTextBox(strLevelName, nLevelId, strChildId);
                }
            }
            finally
            {
                // Runs even when a query throws, so the reader and the connection are not left
                // open.
                if (sqldr != null) sqldr.Close();
                sqlCon.Close();
            }
        }
    }
    
    protected void UpdatePanel2_Load(object sender, EventArgs e)
    {

        // The argument is split on '|': part 0 is passed to GenerateButton as the hierarchy id,
        // and part 1 is the selected sequence number.
        string keysToLoad = Request[postEventArgumentID];

        if (Session["Hierarchy"] != null && !string.IsNullOrEmpty(keysToLoad))
        {
            ds = (DataSet)Session["Hierarchy"];
            Dictionary<int,String> PreTextBox;
            // One less than the number of level rows, e.g. 4 rows give 3.
            int nHierarchyCount = ds.Tables[0].Rows.Count-1;
            string strLevelName = "";
            int nLevelId=0;
            string strChildId = "";
            string[] strSelSeq=keysToLoad.Split('|');
            int nSeq=Convert.ToInt32(strSelSeq[1])+1;
            if (Session["PreTextBox"] != null)
            {
                PreTextBox = (Dictionary<int, String>)Session["PreTextBox"];
                Dictionary<int, String> result=new Dictionary<int,string>();
                // Dynamically added controls are not kept across postbacks, so boxes up to the
                // selected one are recreated here. Later entries are collected and removed after
                // the loop, because a dictionary cannot be changed while it is being enumerated.
                foreach (KeyValuePair<int, String> Dic in PreTextBox)
                {
                    if (Dic.Key <=Convert.ToInt32(strSelSeq[1]))
                    {
                        string[] strSumTxt= Dic.Value.Split('|');
                        GenerateTextBox(strSumTxt[0], Convert.ToInt32(Dic.Key), strSumTxt[1]);
                    }
                    else
                    {
                        result.Add(Dic.Key, Dic.Value);
                    }
                }
                foreach (KeyValuePair<int, String> Dic in result)
                {
                    PreTextBox.Remove(Dic.Key);
                }
                result.Clear();
            }
            // If several rows share this SeqNo, the last one wins.
            DataRow[] dr = ds.Tables[0].Select("SeqNo='" + nSeq+ "'");         
            foreach (DataRow Row in dr)
            {
                strLevelName = Row["LevelName"].ToString();
                nLevelId = Convert.ToInt32(Row["LevelId"]);
            }

            // Takes the text before the first '|'; the hidden field must contain a '|', or
            // Substring throws.
            strChildId = hdfCustomerid.Value.Substring(0, hdfCustomerid.Value.IndexOf('|'));

            if (!string.IsNullOrEmpty(strLevelName) && nLevelId > 0 && !string.IsNullOrEmpty(strChildId))
            {
                Session["TextBoxId"] = nLevelId;

                // With 4 level rows, selecting sequence 3 gives nSeq 4 > 3, so the link is shown
                // instead of a box; a row with SeqNo 4 must still exist to pass the check above.
                if (nSeq > nHierarchyCount)
                {
                    GenerateButton(strSelSeq[0]);
                }
                else
                {
                    GenerateTextBox(strLevelName, nLevelId, strChildId);
                }

            }
            UpdatePanel2.Update();
                        
        }        
    }

    private void GenerateTextBox(string labelName, int textboxId, string childId)
    {
        // The ID is derived from the level id, so a box recreated on postback gets the same ID as
        // before.
        string textBoxId = string.Format("{0}_{1}", "AutoCompleteTextBox", textboxId);
        TextBox txt = new TextBox();
        txt.ID = textBoxId;
        txt.Width = Unit.Pixel(250);
     
        txt.Attributes.Add("autocomplete", "off");
        txt.Attributes.Add("runat", "server");
        txt.CssClass = "txtbox";

        Label lbl = new Label();
        lbl.Text = labelName;
        lbl.ID = "Lbl" + textboxId;
        lbl.CssClass = "tblLabel";

        AjaxControlToolkit.AutoCompleteExtender autoComplete = new AjaxControlToolkit.AutoCompleteExtender();
        autoComplete.TargetControlID = textBoxId;
        autoComplete.ServiceMethod = "GetHierarchyLevel";
        autoComplete.ServicePath = "Customer_history.asmx";
        autoComplete.CompletionInterval = 1500;
        autoComplete.CompletionSetCount = 10;
        autoComplete.EnableCaching = true;
        // Passes the comma list of ids to GetHierarchyLevel, so suggestions can depend on the
        // previous level.
        autoComplete.ContextKey = childId;
        autoComplete.MinimumPrefixLength = 3;
        autoComplete.OnClientItemSelected = "SetItemID";
        autoComplete.OnClientPopulating = "ShowIcon";
        autoComplete.OnClientPopulated = "hideIcon";

        string key = labelName + "|" + childId;
        Dictionary<int, String> PreTextBox = (Dictionary<int, String>)Session["PreTextBox"];

        // When a box is redrawn, its existing entry is kept and not overwritten.
        if (!PreTextBox.ContainsKey(textboxId))
        {
            PreTextBox.Add(textboxId, key);
        }

        TableCell tc = new TableCell();
        TableCell tc1 = new TableCell();
        TableCell tc2 = new TableCell();
        tc1.Controls.Add(lbl);
        tc.Controls.Add(txt);
        tc2.Controls.Add(autoComplete);

        TableRow tr = new TableRow();
        tr.Controls.Add(tc1);
        tr.Controls.Add(tc);
        tr.Controls.Add(tc2);

        tblPanel.Controls.Add(tr);

        Session["PreTextBox"] = PreTextBox;


        // Holds only the most recently generated box ID.
        Session["textBoxID"] = textBoxId;
    }


    private void GenerateButton(string strId)
    {
        Session["HierarchyLevelId"] = strId;
        HtmlAnchor a = new HtmlAnchor();
        string url = "ItemDetails.aspx?ID=&HierarchyId=" + HttpUtility.UrlEncode(strId);
        // Browsers percent-decode javascript: URLs before running them, so each % is escaped again
        // to keep the URL-encoded HierarchyId intact; JavaScriptStringEncode escapes quotes for
        // the string literal.
        a.HRef = "javascript:popup('" + HttpUtility.JavaScriptStringEncode(url).Replace("%", "%25") + "')";
        a.Title = "Proceed";
        a.InnerText = "Proceed";
        a.ID = "hrefBrandProceed";

        TableCell tc1 = new TableCell();
        TableCell tc3 = new TableCell();

        tc1.Controls.Add(a);
        TableRow tr = new TableRow();
        // The empty first cell places the link in the same column as the text boxes.
        tr.Controls.Add(tc3);
        tr.Controls.Add(tc1);
        tblPanel.Controls.Add(tr);
    }

}
