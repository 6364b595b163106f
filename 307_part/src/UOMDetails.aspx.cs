/*
 * Adds, edits or deletes one UOMMaster row in a popup window. Page_Load flattens the user's
 * role-access XML into lbNodes through AddWithChildren and enables Update and Delete from the
 * entries found there. When the id query value is non-empty the record is loaded; otherwise the
 * page prepares an add, either as a level unit with a conversion-to-base value or as a keyed unit
 * whose formula comes from an unused UOMKey row. That choice survives postbacks in
 * ViewState["isLevel"] and the key list in ViewState["dsUOMKey"]. After a successful save or
 * delete, script written to the response clicks btnSelectedRecord on the opener and closes the
 * popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;

public partial class UOMDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();

    /// <summary>
    /// These fields live only for one request, because each postback creates a new page instance;
    /// the values that handlers need later are carried in ViewState.
    /// </summary>
    string UOMID = "";
    string UOMDescription = "";
    string Formula = "";
    string ConvToBase = "";
    string UOMKey = "";
    string UPCLevel = "";
    string query = "";
    /// <summary>
    /// True for a level unit, which has no formula and shows the conversion-to-base fields; false
    /// for a keyed unit, which shows the key and formula fields.
    /// </summary>
    Boolean isLevel;
    Boolean isQuantity;
    /// <summary>
    /// Unused keys offered for an add; ddlUOMKey row i+1 matches dataset row i because "Select Key"
    /// sits at index 0.
    /// </summary>
    DataSet dsUOMKey = null;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            if (!this.Page.IsPostBack)
            {
                lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                // Substring drops the last two characters of the heading, e.g. a heading "ABCDE"
                // gives "ABC Key"; a heading shorter than two characters throws and is logged.
                lblUOMKey.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Key";
                this.ViewState["isLevel"] = null;

                // The file name is the session LoginId followed by RoleAccess.XML; if the file
                // cannot be read the exception is logged and the buttons keep their markup state.
                XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode myXmlNode = doc.DocumentElement;
                AddWithChildren(myXmlNode, 1);

                // Only the exact texts "UOM - Add" and "UOM - Edit" enable btnUpdate, and "UOM -
                // Delete" enables btnDelete; nothing here disables a button.
                foreach (System.Web.UI.WebControls.ListItem lstItem in lbNodes.Items)
                {
                    switch (lstItem.ToString())
                    {
                        case "UOM - Add":
                            {
                                btnUpdate.Enabled = true;
                                break;
                            }
                        case "UOM - Edit":
                            {
                                btnUpdate.Enabled = true;
                                break;
                            }
                        case "UOM - Delete":
                            {
                                btnDelete.Enabled = true;
                                break;
                            }
                        default:
                            {
                                continue;
                            }
                    }
                }

                // Only an id equal to the empty string selects add mode; a missing id is null,
                // which differs from "", so it takes this edit branch.
                if (Request.QueryString["id"] != "")
                {
                    UOMID = Request.QueryString["id"];
                    DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where ID='" + SqlText(UOMID) + "'");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Columns are read by position (1 description, 2 conversion to base, 3
                        // formula, 4 key, 5 IsQuantity, 6 conversion formula), so a change in
                        // UOMMaster's column order shifts these values.
                        UOMDescription = ds.Tables[0].Rows[0][1].ToString();
                        ConvToBase = ds.Tables[0].Rows[0][2].ToString();
                        Formula = ds.Tables[0].Rows[0][3].ToString();
                        UOMKey = ds.Tables[0].Rows[0][4].ToString();
                        // Convert.ToBoolean needs text such as "True" or "False"; any other text
                        // throws and the catch logs it.
                        isQuantity = Convert.ToBoolean(ds.Tables[0].Rows[0][5].ToString());
                        chkIsQuantity.Checked = isQuantity;
                        txtConvFormula.Text = ds.Tables[0].Rows[0][6].ToString();
                        // An empty formula marks a level unit; a conversion value of "1" is the
                        // base, and any other level is numbered as id minus one, e.g. id "3" is
                        // shown as Level 2.
                        if (Formula == "")
                        {
                            Visibility(true);
                            if (ConvToBase == "1")
                            {
                                lblUOMDesc.Text = "Base UOM";
                            }
                            else
                            {
                                lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Level " + Convert.ToString(Convert.ToInt32(UOMID) - 1);
                            }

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
                            // On edit the key is shown as the only item and locked; the update
                            // query below never writes the key or the formula.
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
                    // The count of formula-less rows is the number of levels that already exist.
                    // With UPCLEVEL 3, a count of 0 gives the base with "1", 1 gives Level 1 with
                    // "PITEM.BPC", 3 gives Level 3 with "PITEM.BPC2", and 4 switches to a keyed
                    // unit.
                    UOMID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from UOMMaster where Formula is null");
                    UPCLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='UPCLEVEL'");
                    // The "0" test short-circuits, so the first unit is always a level; a
                    // non-numeric UPCLEVEL setting throws here.
                    if (UOMID != "0" && Convert.ToInt32(UOMID) > Convert.ToInt32(UPCLevel))
                    {
                        isLevel = false;
                        Visibility(false);
                        lblUOMDesc.Text = "Description";


                        // Only keys not yet used by any UOMMaster row are offered; the dataset
                        // goes to ViewState so the selection handler can read each row's
                        // UOMFormula.
                        dsUOMKey = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey WHERE UOMKey NOT IN(SELECT UOMKey FROM UOMMaster WHERE UOMKEY IS NOT NULL)");
                        if (dsUOMKey != null && dsUOMKey.Tables[0].Rows.Count > 0)
                        {
                            this.ViewState["dsUOMKey"] = dsUOMKey;

                            ddlUOMKey.DataSource = dsUOMKey;
                            ddlUOMKey.DataTextField = "UOMKey";
                            ddlUOMKey.DataValueField = "UOMKey";
                            ddlUOMKey.DataBind();
                            ddlUOMKey.Items.Insert(0, "Select Key");
                        }
                        else
                        {
                            // With no free keys, adding is blocked by disabling Update and the
                            // inputs.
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
                        if (UOMID == "0")
                        {
                            lblUOMDesc.Text = "Base " + lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper();
                            txtConvToBase.Text = "1";
                        }
                        else
                        {
                            lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Level " + UOMID ;
                            if (UOMID == "1")
                            {
                                txtConvToBase.Text = "PITEM.BPC";
                            }
                            else
                            {
                                txtConvToBase.Text = "PITEM.BPC" + Convert.ToString(Convert.ToInt32(UOMID) - 1);
                            }
                        }
                    }
                }
                // Always set at the end of a first load, because btnUpdate_Click unboxes this
                // value on postback.
                this.ViewState["isLevel"] = isLevel;
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, not the stack trace.
            exp.WriteToLog("UOMDetails.aspx.cs :Page_Load()", ex.Message);
        }
    }

    static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Shows the conversion-to-base pair when flag is true, otherwise the key and formula controls,
    /// so exactly one set is visible.
    /// </summary>
    void Visibility(Boolean flag)
    {
        this.lblConvToBase.Visible = flag;
        this.txtConvToBase.Visible = flag;
        this.lblUOMKey.Visible = !flag;
        this.ddlUOMKey.Visible = !flag;
        this.lblFormula.Visible = !flag;
        this.txtFormula.Visible = !flag;
    }

    protected void ddlUOMKey_SelectedIndexChanged(object sender, EventArgs e)
    {
        dsUOMKey = (DataSet)this.ViewState["dsUOMKey"];
        if (ddlUOMKey.SelectedIndex > 0)
        {
            // SelectedIndex - 1 undoes the "Select Key" offset, e.g. index 2 reads dataset row 1;
            // this relies on the list still being in dataset order.
            txtFormula.Text = dsUOMKey.Tables[0].Rows[ddlUOMKey.SelectedIndex - 1]["UOMFormula"].ToString();
        }
        else
        {
            txtFormula.Text = "";
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        query = "";
        int chkflag = 0;
        isLevel = (Boolean)this.ViewState["isLevel"];
        errLabel.Text = "";
        // Validation order: the description must be non-blank, then unique; in edit mode the
        // record's own ID is excluded from the duplicate count.
        if (txtUOMDesc.Text.Trim() != "")
        {
            query = "select count(*) from UOMMaster where UOMDescription = '" + SqlText(txtUOMDesc.Text) + "'";
            if (Request.QueryString["id"] != "")
            {
                query = query + " and ID <>'" + SqlText(Request.QueryString["id"]) + "'";
            }

            string count = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            // ReturnScaler's result is compared as the string "0", so any other count blocks the
            // save.
            if (count == "0")
            {
                try
                {
                    query = "";
                    if (chkIsQuantity.Checked)
                    {
                        chkflag = 1;
                    }
                    else
                    {
                        chkflag = 0;
                    }
                    if (Request.QueryString["id"] != "")
                    {
                        UOMID = Request.QueryString["id"];
                        // An edit writes only the description, IsQuantity and ConversionFormula.
                        query = "Update UOMMaster set UOMDescription = '" + SqlText(txtUOMDesc.Text) + "',IsQuantity = " + chkflag + ",ConversionFormula = '" + SqlText(txtConvFormula.Text) + "' WHERE ID ='" + SqlText(UOMID) + "'";
                    }
                    else if (isLevel)
                    {
                        // A level row stores its conversion-to-base text with NULL formula and
                        // key; the positional values list depends on UOMMaster's column order.
                        query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','" + SqlText(txtConvToBase.Text) + "',NULL,NULL," + chkflag + ",'" + SqlText(txtConvFormula.Text) + "')";
                    }
                    else if (ddlUOMKey.SelectedIndex > 0)
                    {
                        // A keyed row stores '0' as conversion to base, together with its chosen
                        // formula and key.
                        query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','0','" + SqlText(txtFormula.Text) + "','" + SqlText(ddlUOMKey.SelectedItem.Text) + "'," + chkflag + ",'" + SqlText(txtConvFormula.Text) + "')";
                    }
                    else
                    {
                        // With no key selected the query stays empty, nothing runs, and the
                        // non-empty error keeps the popup open.
                        errLabel.Text = "Please select " + lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Key.";
                    }
                    if (query != "")
                    {
                        OdbcConnection conn = new OdbcConnection();
                        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        conn.Open();
                        OdbcCommand myCommand = new OdbcCommand(query, conn);
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Master,Error : " + ex.Message; ;
                }
                finally
                {
                    // An empty error label is the success signal: the opener refreshes through its
                    // btnSelectedRecord button and the popup closes, while any validation or
                    // database error keeps the popup open.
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
            // Deletion is refused while any pitem row uses this unit as its reportinguomid; no
            // other table is checked.
            query = "select count(*) from pitem where reportinguomid ='" + SqlText(UOMID) + "'";
            string count = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (count == "0")
            {
                query = "Delete UOMMaster where id ='" + SqlText(UOMID) + "'";

                if (query != "")
                {
                    OdbcConnection conn = new OdbcConnection();
                    conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    conn.Open();
                    OdbcCommand myCommand = new OdbcCommand(query, conn);
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                    conn.Close();
                }
            }
            else
            {
                errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " as it is referenced by another table.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UOMDetails.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting UOM Master,Error : " + ex.Message; ;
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
    /// Depth-first walk that adds the Value of every node that has one (text nodes, not elements)
    /// to lbNodes in document order, and recurses only into element nodes. Attributes are not child
    /// nodes, so their text is never added.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        // Check node type
        switch (xnod.NodeType)
        {
            case XmlNodeType.Element:
                {
                    // handle children, if any..
                    if (xnod.HasChildNodes)
                    {
                        for (XmlNode xnChild = xnod.FirstChild; xnChild != null; xnChild = xnChild.NextSibling)
                            AddWithChildren(xnChild, intLevel + 1);
                    }

                    break;
                }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without triggering the opener refresh that save and delete perform.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
