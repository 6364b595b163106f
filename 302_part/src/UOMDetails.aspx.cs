/*
 * Serves a popup form for adding, editing or deleting one row of UOMMaster, chosen by the id query
 * string value. Rows come in two shapes: level rows, with an empty formula and a
 * conversion-to-base value, and key rows, with a formula and a key picked from UOMKey. Visibility
 * switches the form between them, and the first load records which shape applies in ViewState so
 * the save handler can build the matching statement on postback. Which buttons are enabled depends
 * on access names read from a per-login XML file. After a save or delete with no error, the page
 * clicks btnSelectedRecord on the opening window and closes itself.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.Odbc;

public partial class UOMDetails : System.Web.UI.Page
{
    #region "Objects Declarations"
    GenClass objGen = new GenClass();
    Export exp = new Export();
    #endregion "End of Objects Declarations"

    #region "Global Variable Declaration"
    string UOMID = "";
    string UOMDescription = "";
    string Formula = "";
    string ConvToBase = "";
    string UOMKey = "";
    string UPCLevel = "";
    string query = "";
    bool isLevel = false;
    bool isQuantity = false;
    /// <summary>
    /// Filled on the first load of a new key row and kept in ViewState, so the dropdown handler can
    /// look up the formula for the chosen key on postback.
    /// </summary>
    DataSet dsUOMKey;
    #endregion "End of Global Variable Declaration"

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Cleared on every request, so the finally blocks in the handlers see an empty label
            // unless this request set an error.
            errLabel.Text = "";
            if (!IsPostBack)
            {
                lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                // Substring drops the last two characters of the heading, so a heading of n
                // characters gives its first n-2; a heading shorter than two characters throws,
                // and the catch below logs it.
                lblUOMKey.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Key";
                ViewState["isLevel"] = null;

                // The file name is LoginId followed by RoleAccess.XML in the treeimgs folder; if
                // it is missing the load throws, the rest of the setup is skipped and only the
                // message is logged.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + ((string)Session["LoginId"]) + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode elem = doc.DocumentElement; // root node!!
                AddWithChildren(elem, 1);
                // Collected text values are matched exactly: Add and Edit both enable the one
                // update button, Delete enables delete, and other values are ignored.
                foreach (ListItem liAccessPoint in lbNodes.Items)
                {
                    switch (liAccessPoint.ToString())
                    {
                        case "UOM - Add":
                            btnUpdate.Enabled = true;
                            break;

                        case "UOM - Edit":
                            btnUpdate.Enabled = true;
                            break;

                        case "UOM - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }
                }
                // The add branch is taken only when id is present and empty, as with ?id=; an
                // absent id gives null, which is not equal to the empty string and so also takes
                // the edit branch.
                if (Request.QueryString["id"] != "")
                {
                    UOMID = Request.QueryString["id"];

                    // Columns are read by position below: 1 description, 2 conversion to base, 3
                    // formula, 4 key, 5 quantity flag, 6 conversion formula, so the table's column
                    // order must not change.
                    DataSet dsUOM = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where ID='" + SqlText(UOMID) + "'");
                    if (dsUOM.Tables[0].Rows.Count > 0)
                    {
                        UOMDescription = dsUOM.Tables[0].Rows[0][1].ToString();
                        ConvToBase = dsUOM.Tables[0].Rows[0][2].ToString();
                        Formula = dsUOM.Tables[0].Rows[0][3].ToString();
                        UOMKey = dsUOM.Tables[0].Rows[0][4].ToString();
                        // Convert.ToBoolean accepts only True or False text here, so the column
                        // must render that way as a string.
                        isQuantity = Convert.ToBoolean(dsUOM.Tables[0].Rows[0][5].ToString());
                        chkIsQuantity.Checked = isQuantity;
                        txtConvFormula.Text = dsUOM.Tables[0].Rows[0][6].ToString();
                        // An empty formula marks a level row; a NULL column also becomes an empty
                        // string through ToString.
                        if (Formula == "")
                        {
                            Visibility(true);
                            // A conversion value of 1 marks the base row; otherwise the level
                            // shown is id minus one, so id 3 reads Level 2, and the id must be
                            // numeric text.
                            if (ConvToBase == "1")
                                lblUOMDesc.Text = "Base UOM";
                            else
                                lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Level " + Convert.ToString(Convert.ToInt32(UOMID) - 1);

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
                            // The stored key is shown as the only item and the list is disabled,
                            // since the update statement never changes the key.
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
                    // The number of existing level rows, those with no formula, decides what a new
                    // row will be.
                    UOMID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from UOMMaster where Formula is null");
                    UPCLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='UPCLEVEL'");
                    // Up to UPCLEVEL levels a new row is a level row, and beyond it a key row:
                    // with UPCLEVEL 3, counts 0 to 3 give a level row and 4 gives a key row. Both
                    // values must be numeric text for Convert.ToInt32.
                    if (UOMID != "0" && Convert.ToInt32(UOMID) > Convert.ToInt32(UPCLevel))
                    {
                        isLevel = false;
                        Visibility(false);
                        lblUOMDesc.Text = "Description";
                        // Offers only keys not yet used by any UOMMaster row.
                        dsUOMKey = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey WHERE UOMKey NOT IN(SELECT UOMKey FROM UOMMaster WHERE UOMKEY IS NOT NULL)");
                        if (dsUOMKey != null && dsUOMKey.Tables[0].Rows.Count > 0)
                        {
                            ViewState["dsUOMKey"] = dsUOMKey;
                            ddlUOMKey.DataSource = dsUOMKey;
                            ddlUOMKey.DataTextField = "UOMKey";
                            ddlUOMKey.DataValueField = "UOMKey";
                            ddlUOMKey.DataBind();
                            // The placeholder at index 0 shifts the list by one against the table
                            // rows, which the dropdown handler undoes with SelectedIndex - 1.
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
                        // Count 0 means the base row with conversion 1; count 1 gives PITEM.BPC,
                        // and a count n above 1 appends n-1, so count 3 gives PITEM.BPC2.
                        if (UOMID == "0")
                        {
                            lblUOMDesc.Text = "Base " + (lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2))).ToUpper();
                            txtConvToBase.Text = "1";
                        }
                        else
                        {
                            lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Level " + UOMID;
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
                ViewState["isLevel"] = isLevel;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UOMDetails.aspx.cs :Page_Load()", ex.Message);
        }
    }
    /// <summary>
    /// true shows the conversion-to-base fields for a level row; false shows the key and formula
    /// fields for a key row.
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
        // Reads the DataSet saved on the first load; index 0 is the placeholder and clears the
        // formula.
        dsUOMKey = (DataSet)ViewState["dsUOMKey"];

        if (ddlUOMKey.SelectedIndex > 0)
            txtFormula.Text = dsUOMKey.Tables[0].Rows[ddlUOMKey.SelectedIndex - 1]["UOMFormula"].ToString();
        else
            txtFormula.Text = "";
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        query = "";
        int checkIsQuantity = 0;
        // Requires the value stored on the first load, since a null entry cannot be unboxed to
        // bool.
        isLevel = (bool)ViewState["isLevel"];
        errLabel.Text = "";
        if (txtUOMDesc.Text.Trim() != "")
        {
            // The description must be unique; when editing, the current row is left out of the
            // count, so saving it unchanged passes.
            query = "select count(*) from UOMMaster where UOMDescription = '" + SqlText(txtUOMDesc.Text) + "'";
            if (Request.QueryString["id"] != "")
                query = query + " and ID <>'" + SqlText(Request.QueryString["id"]) + "'";

            string resultDesc = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            if (resultDesc == "0")
            {
                try
                {
                    query = "";
                    if (chkIsQuantity.Checked == true)
                    {
                        checkIsQuantity = 1;
                    }
                    else
                    {
                        checkIsQuantity = 0;
                    }
                    if (Request.QueryString["id"] != "")
                    {
                        // Editing changes only the description, quantity flag and conversion
                        // formula; conversion-to-base value, formula and key stay as stored.
                        UOMID = Request.QueryString["id"];

                        query = "Update UOMMaster set UOMDescription = '" + SqlText(txtUOMDesc.Text) + "',IsQuantity = " + checkIsQuantity + ",ConversionFormula = '" + SqlText(txtConvFormula.Text) + "' WHERE ID ='" + SqlText(UOMID) + "'";


                    }
                    else if (isLevel)
                    {
                        // Values are positional and follow the column order read in Page_Load; a
                        // level row gets NULL for both formula and key.
                        query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','" + SqlText(txtConvToBase.Text) + "',NULL,NULL," + checkIsQuantity + ",'" + SqlText(txtConvFormula.Text) + "')";

                    }
                    else if (ddlUOMKey.SelectedIndex > 0)
                    {
                        // A key row is stored with a conversion-to-base of 0 and the formula taken
                        // from the chosen key.
                        query = "Insert into UOMMaster values('" + SqlText(txtUOMDesc.Text) + "','0','" + SqlText(txtFormula.Text) + "','" + SqlText(ddlUOMKey.SelectedItem.Text) + "'," + checkIsQuantity + ",'" + SqlText(txtConvFormula.Text) + "')";

                    }
                    else
                        errLabel.Text = "Please select " + lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " Key.";

                    // Empty only when no key was chosen; then nothing runs, and the error set
                    // above keeps the window open.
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
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Master,Error : " + ex.Message;
                }
                finally
                {
                    // Runs after success or a caught error; any message in the label, from an
                    // exception or a missing key, keeps the window open so it can be read.
                    if (errLabel.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
            else
            {
                // These paths return before any statement runs and outside the try, so the window
                // stays open.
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
            // Deletion is refused while any pitem row uses this id as its reporting UOM.
            query = "select count(*) from pitem where reportinguomid ='" + SqlText(UOMID) + "'";
            string resultValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (resultValue == "0")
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
                errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, (lblHeading.Text.Length - 2)).ToUpper() + " as it is referenced by another table.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UOMDetails.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting UOM Master,Error : " + ex.Message;
        }
        finally
        {
            // The window closes only when neither an error nor the reference message was set.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null and
    /// joins a string as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Element nodes have a null Value, so only text-like nodes, such as the text inside an
        // element, are collected; attributes are not child nodes and are never visited.
        if (xnod.Value != null)
            lbNodes.Items.Add(xnod.Value);

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                // Walks children depth first in document order, so lbNodes lists values in the
                // order they appear in the file.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Only closes this window; the opener is not refreshed.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
