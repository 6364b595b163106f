/*
 * Popup page that adds, edits or deletes one row of UOMMaster. On first load it reads the user's
 * role access XML into a hidden list, which enables the Update and Delete buttons. The id query
 * value then chooses edit or add. A row with no formula is a "level" row that has a
 * conversion-to-base value; any other row has a key and a formula. In add mode, the count of
 * existing level rows compared with the UPCLEVEL setting picks the kind of row to add. That choice
 * is kept in ViewState for btnUpdate_Click. A successful save or delete clicks btnSelectedRecord
 * on the opener window and then closes the popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Xml;
using System.Xml.XPath;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class UOMDetails : System.Web.UI.Page
{

    GenClass objGen = new GenClass();
    Export exp = new Export();
    string UOMID = "", UOMDescription = "", Formula="", ConvToBase="", UOMKey="",UPCLevel="";
    /// <summary>
    /// isLevel is true for a level row and false for a keyed formula row. It survives postbacks
    /// only through ViewState["isLevel"].
    /// </summary>
    bool isLevel, isQuantity;
    string query = "";
    /// <summary>
    /// Unused keys shown in ddlUOMKey; they are kept in ViewState so the row behind a selection can
    /// be found later.
    /// </summary>
    DataSet dsUOMKey;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
    /// becomes O''Neil. Null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Cleared on every request; the save and delete paths later treat an empty label as
            // success.
            errLabel.Text = "";

            if (!Page.IsPostBack)
            {
                lblHeading.Text=objGen.getLabelName("UOM").ToUpper();
                // Drops the last two characters of the heading, so a heading of "ABCDE" gives "ABC
                // Key".
                lblUOMKey.Text = lblHeading.Text.Substring(0,lblHeading.Text.Length-2).ToUpper() + " Key";
                this.ViewState["isLevel"] = null;
                // The file treeimgs\<LoginId>RoleAccess.XML lists the functions this login may
                // use; every text value in it ends up in lbNodes.
                XmlTextReader dd = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + Session["LoginId"] + "RoleAccess.XML"));
                dd.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument ddd = new XmlDocument();
                ddd.Load(dd);
                dd.Close();
                XmlNode xnod1 = ddd.DocumentElement;
                AddWithChildren(xnod1, 1);

                // ListItem.ToString returns the item text, so only exact entries enable a button;
                // Add and Edit both enable btnUpdate.
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "UOM - Add": btnUpdate.Enabled = true; break;
                        case "UOM - Edit": btnUpdate.Enabled = true; break;
                        case "UOM - Delete": btnDelete.Enabled = true; break;
                    }
                }

                // Add mode is used when the page is opened with an empty id value, such as
                // UOMDetails.aspx?id=.
                if (Request.QueryString["id"] != "")
                {
                    UOMID = Request.QueryString["id"];

                    DataSet dsEdit = new DataSet();
                    dsEdit = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where ID='" + SqlText(UOMID) + "'");

                    if (dsEdit.Tables[0].Rows.Count > 0)
                    {
                        // Columns are read by position: 1 is the description, 2 the conversion to
                        // base, 3 the formula, 4 the key, 5 IsQuantity and 6 the conversion
                        // formula. The INSERT statements below rely on the same order.
                        UOMDescription = dsEdit.Tables[0].Rows[0].ItemArray[1].ToString();
                        ConvToBase = dsEdit.Tables[0].Rows[0].ItemArray[2].ToString();
                        Formula = dsEdit.Tables[0].Rows[0].ItemArray[3].ToString();
                        UOMKey = dsEdit.Tables[0].Rows[0].ItemArray[4].ToString();
                        isQuantity = Convert.ToBoolean( dsEdit.Tables[0].Rows[0].ItemArray[5].ToString());
                        chkIsQuantity.Checked = isQuantity;
                        txtConvFormula.Text = dsEdit.Tables[0].Rows[0].ItemArray[6].ToString();

                        // An empty formula marks a level row. ConvToBase "1" is the base row; any
                        // other row shows level ID-1, so ID 3 is shown as Level 2.
                        if (Formula == "")
                        { 
                            Visibility(true);
                            if (ConvToBase == "1")
                                lblUOMDesc.Text = "Base UOM";
                            else
                                lblUOMDesc.Text = lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Level " + Convert.ToString(Convert.ToInt32(UOMID) - 1);

                            txtUOMDesc.Text = UOMDescription;
                            txtConvToBase.Text = ConvToBase;
                            isLevel = true;                        
                        }
                        else
                        {

                            isLevel = false;
                            Visibility(false);
                            lblUOMDesc.Text = "Description";
                            txtUOMDesc.Text = UOMDescription;
                            // A keyed row's key is fixed: it is shown as the only entry of a
                            // disabled list and is not changed by an update.
                            ddlUOMKey.Items.Insert(0, UOMKey);
                            ddlUOMKey.Enabled = false;
                            txtFormula.Text = Formula;
                        }

                    }

                }
                else
                {
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;

                    // Counts level rows, which are the rows with a null formula; that count is
                    // also the number of the next level. With UPCLEVEL 3, counts 0 to 3 add a
                    // level and a count of 4 or more switches to keyed rows.
                    UOMID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from UOMMaster where Formula is null");
                    //Taken in the table not hardcoded values
                    UPCLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='UPCLEVEL'");

                    if (UOMID != "0" && Convert.ToInt32(UOMID) > Convert.ToInt32(UPCLevel))
                    {
                        isLevel = false;
                        Visibility(false);
                        lblUOMDesc.Text = "Description";
                        // Only keys not yet used by any UOMMaster row are offered. If none remain,
                        // adding is disabled.
                        dsUOMKey = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey WHERE UOMKey NOT IN(SELECT UOMKey FROM UOMMaster WHERE UOMKEY IS NOT NULL)");

                        if (dsUOMKey != null && dsUOMKey.Tables[0].Rows.Count > 0)
                        {                            
                            this.ViewState["dsUOMKey"] = dsUOMKey;
                            ddlUOMKey.DataSource = dsUOMKey;
                            ddlUOMKey.DataTextField = "UOMKey";
                            ddlUOMKey.DataValueField = "UOMKey";
                            ddlUOMKey.DataBind();
                            // The placeholder at index 0 makes dropdown index i map to table row
                            // i-1 in ddlUOMKey_SelectedIndexChanged.
                            ddlUOMKey.Items.Insert(0, "Select Key");
                            
                        }
                        else
                        {
                            errLabel.Text = "No more keys available for add.";
                            btnUpdate.Enabled = false;
                            ddlUOMKey.Enabled = false;
                            txtUOMDesc.Enabled = false;
                        }
                    }
                    else
                    {
                        isLevel = true;
                        Visibility(true);
                        // Count 0 adds the base row, whose conversion to base is 1. Count 1 uses
                        // PITEM.BPC, and a larger count n uses PITEM.BPC followed by n-1, so 3
                        // gives PITEM.BPC2.
                        if (UOMID == "0")
                        {
                            lblUOMDesc.Text = "Base " + lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper();
                            txtConvToBase.Text = "1";
                            
                        }
                        else
                        {
                            lblUOMDesc.Text = lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Level " + UOMID;
                            
                            if (UOMID == "1")
                                txtConvToBase.Text = "PITEM.BPC";
                            else
                                txtConvToBase.Text = "PITEM.BPC" + Convert.ToString(Convert.ToInt32(UOMID) - 1);

                        }
                    }
                }
                // Saved for btnUpdate_Click, because fields are reset on every request.
                this.ViewState["isLevel"] = isLevel;
            }
        }
        catch (Exception ee)
        {
            exp.WriteToLog("UOMDetails.aspx.cs :Page_Load()", ee.Message);
        }
    }

    /// <summary>
    /// True shows the conversion-to-base pair and hides the key and formula pairs; false does the
    /// reverse.
    /// </summary>
    private void Visibility(bool flag)
    {
        lblConvToBase.Visible = flag;
        txtConvToBase.Visible = flag;

        lblUOMKey.Visible = !flag;
        ddlUOMKey.Visible = !flag;

        lblFormula.Visible = !flag;
        txtFormula.Visible = !flag;

    }

    protected void ddlUOMKey_SelectedIndexChanged(object sender, EventArgs e)
    {
        dsUOMKey = (DataSet)this.ViewState["dsUOMKey"];
        // Fills in the formula of the chosen key from the ViewState table; the placeholder clears
        // it.
        if (ddlUOMKey.SelectedIndex > 0)
            txtFormula.Text = dsUOMKey.Tables[0].Rows[ddlUOMKey.SelectedIndex - 1]["UOMFormula"].ToString();
        else
            txtFormula.Text = "";
    }

    /// <summary>
    /// Requires a description that no other row uses. In edit mode the row's own ID is excluded
    /// from the duplicate count.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        query = "";
        int flag = 0;
        isLevel = (bool)this.ViewState["isLevel"];
        errLabel.Text = "";

        if (txtUOMDesc.Text.Trim() != "")
        {
            query = "select count(*) from UOMMaster where UOMDescription = '" + SqlText(txtUOMDesc.Text) + "'";
            if (Request.QueryString["id"] != "")
                query = query + " and ID <>'" + SqlText(Request.QueryString["id"]) + "'";

            string strexists = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            if (strexists == "0")
            {
                try
                {
                    query = "";
                    if (chkIsQuantity.Checked == true)
                        flag = 1;
                    else flag = 0;

                    if (Request.QueryString["id"] != "")
                    {
                        UOMID = Request.QueryString["id"];
                        // An edit changes only the description, IsQuantity (1 when checked, 0
                        // otherwise) and the conversion formula.
                        query = "Update UOMMaster set UOMDescription = '" + SqlText(txtUOMDesc.Text) + "',IsQuantity = " + flag + ",ConversionFormula = '" + SqlText(txtConvFormula.Text) + "' WHERE ID ='" + SqlText(UOMID) + "'";
                    }
                    else
                    {
                        if (isLevel)
                        {
                            // A level row is inserted with NULL formula and key, so later add-mode
                            // counts include it.
                            query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','" + SqlText(txtConvToBase.Text) + "',NULL,NULL," + flag + ",'" + SqlText(txtConvFormula.Text) + "')";

                        }
                        else
                        {
                            if (ddlUOMKey.SelectedIndex > 0)
                            {
                                // A keyed row is stored with conversion to base '0' and the
                                // formula of its key.
                                query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','0','" + SqlText(txtFormula.Text) + "','" + SqlText(ddlUOMKey.SelectedItem.Text) + "'," + flag + ",'" + SqlText(txtConvFormula.Text) + "')";
                            }
                            else
                            {
                                // With no key chosen, query stays empty, so nothing runs; the
                                // non-empty label also keeps the window open.
                                errLabel.Text = "Please select " + lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key.";
                            }
                        }
                    }

                    if (query != "")
                    {

                        OdbcConnection myConnection = new OdbcConnection();
                        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        myConnection.Open();
                        OdbcCommand myCommand = new OdbcCommand(query, myConnection);
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                        myConnection.Close();

                    }

                }
                catch (Exception ee)
                {
                    exp.WriteToLog("UOMDetails.aspx.cs :btnUpdate_Click", ee.Message);
                    errLabel.Text = "Error while creating UOM Master,Error : " + ee.Message;
                }
                finally
                {
                    // This runs after success and after failure, but refreshes the opener and
                    // closes only when no message was set.
                    if (errLabel.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
            else
            {
                errLabel.Text = "Description Already Exists.";
                txtUOMDesc.Focus();
                return;
            }
        }
        else
        {
            errLabel.Text = "Please Enter Description.";
            txtUOMDesc.Focus();
        }
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        UOMID = Request.QueryString["id"];
        try
        {

            // Deletion happens only when no pitem row has this UOM as its reportinguomid.
            query = "select count(*) from pitem where reportinguomid ='" + SqlText(UOMID) + "'";

            string strexists = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            if (strexists == "0")
            {
                query = "Delete UOMMaster where id ='" + SqlText(UOMID) + "'";
                if (query != "")
                {
                    OdbcConnection myConnection = new OdbcConnection();
                    myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    myConnection.Open();
                    OdbcCommand myCommand = new OdbcCommand(query, myConnection);
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                    myConnection.Close();
                }
            }
            else
            {
                  // Otherwise the message keeps the popup open, because the finally block checks
                  // the label.
                  errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0,lblHeading.Text.Length-2).ToUpper() + " as it is referenced by another table.";
            }

            
        }
        catch (Exception ee)
        {
            exp.WriteToLog("UOMDetails.aspx.cs :btnDelete_Click", ee.Message);
            errLabel.Text = "Error while Deleting UOM Master,Error : " + ee.Message;
        }
        finally
        {
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Walks the node tree depth first in document order. Any node with a non-null Value, such as
    /// text, is added, and only element nodes are descended into. intLevel grows with depth but
    /// does not affect the result.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// Closes the popup without refreshing the opener.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
