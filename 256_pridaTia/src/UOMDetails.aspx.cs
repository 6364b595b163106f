/*
 * Backs a pop-up page that shows, adds, edits or deletes one UOMMaster row, chosen by the "id"
 * query-string value. Page_Load first checks CONTROLMASTER and CONTROLACCESSRIGHTS for the
 * session's LoginId and this page's URL, and sends users with no grant on a registered page back
 * to Menu.aspx. On first load it reads a per-user role XML file to enable the Update and Delete
 * buttons, then fills the form. A row is either a level row (no Formula, with a conversion-to-base
 * value) or a keyed row (with a key and a formula), and Visibility swaps the controls between
 * those two shapes. The shape is kept in ViewState so btnUpdate_Click can pick the matching INSERT
 * on postback, and a successful save or delete makes the opener click its btnSelectedRecord button
 * before this window closes.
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
using MyRegionControl;
using ClassLibrary1;
using System.Data.Odbc;
using System.Xml;

namespace pridaTia
{
    /// <summary>
    /// Summary description for UOMDetails
    /// </summary>
    public partial class UOMDetails : System.Web.UI.Page
    {
        #region Variables

        /// <summary>
        /// Supplies label names, single-value queries and combo data sets from the configured
        /// connection string.
        /// </summary>
        GenClass objGen = new GenClass();
        Export exp = new Export();

        /// <summary>
        /// These fields are rebuilt on every request, so any value that must survive a postback is
        /// copied into ViewState instead.
        /// </summary>
        string UOMID = "";
        string UOMDescription = "";
        string Formula = "";
        string ConvToBase = "";
        string UOMKey = "";
        string UPCLevel = "";
        string query = "";

        /// <summary>
        /// True for a level row and false for a keyed row; Page_Load saves it to
        /// ViewState["isLevel"] and btnUpdate_Click reads it back.
        /// </summary>
        bool isLevel = false;
        bool isQuantity = false;
        /// <summary>
        /// Chooses which login page the access-check catch redirects to; Convert.ToBoolean returns
        /// false for a missing (null) setting.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Holds the unused keys bound to ddlUOMKey; it is kept in ViewState so the selection
        /// handler can look up a formula by row position.
        /// </summary>
        DataSet dsUOMKey;
        OdbcCommand cm;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;

        #endregion Variables

        /// <summary>
        /// Runs while the ucId control initialises, which is before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, System.EventArgs e)
        {
            ucId.Redirect();
        }

        #region Page Load

        /// <summary>
        /// Set only when the access check redirects; the handlers run later in the same request and
        /// return at once when it is set, so no database work follows the redirect.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user holds an access-rights row for the
                // CONTROLMASTER entry whose Url matches this page.
                string strValidUserId = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                                        "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and " +
                                        "CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strValidUserId, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
                // Every slash is removed, so "/UOMDetails.aspx" becomes "UOMDetails.aspx", and a
                // nested path "/app/UOMDetails.aspx" becomes "appUOMDetails.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is denied only when the user has no grant and the page is registered; a
                // page with no CONTROLMASTER row lets every user through.
                if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
                {
                    // Passing false with CompleteRequest ends the request without aborting the
                    // thread, so the return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("UOMDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a connection error, sends the user to
                // the login page that IsOktaLogin selects.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("UOMDetails.aspx.cs :Page Load ", ex.ToString());
            }
            try
            {
                // Cleared on every request because the finally blocks in the handlers take an
                // empty errLabel to mean success.
                errLabel.Text = "";

                if (!(this.Page.IsPostBack))
                {
                    lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                    // Substring drops the last two characters of the heading, so a heading "ABCDE"
                    // gives "ABC Key"; a heading shorter than two characters throws
                    // ArgumentOutOfRangeException.
                    lblUOMKey.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper() + " Key";
                    ViewState["isLevel"] = null;

                    // The role file is named from the LoginId followed by "RoleAccess.XML" and
                    // sits under the treeimgs folder.
                    XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + Session["LoginId"] + "RoleAccess.XML"));
                    //create the xml document
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    reader.Close();
                    XmlNode root = doc.DocumentElement;
                    // AddWithChildren fills lbNodes with the file's text values, and the switch
                    // below enables buttons only for exact matches such as "UOM - Edit".
                    AddWithChildren(root, 1);
                    foreach (ListItem li in lbNodes.Items)
                    {
                        switch (li.ToString())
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

                    // A missing id yields null, which is not "", so it takes this edit branch;
                    // only an explicitly empty id takes the add path.
                    if (Request.QueryString["id"] != "")
                    {
                        UOMID = Request.QueryString["id"];
                        DataSet objDs = new DataSet();
                        using (OdbcConnection conUom = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (OdbcCommand cmdUom = new OdbcCommand("select * from UOMMaster where ID = ?", conUom))
                        {
                            cmdUom.Parameters.AddWithValue("ID", (object)UOMID ?? DBNull.Value);
                            OdbcDataAdapter adapUom = new OdbcDataAdapter(cmdUom);
                            adapUom.Fill(objDs);
                        }

                        // Columns are read by position (1 description, 2 conversion to base, 3
                        // formula, 4 key, 5 quantity flag, 6 conversion formula), so reordering
                        // the table's columns breaks this mapping.
                        if (objDs.Tables[0].Rows.Count > 0)
                        {
                            UOMDescription = objDs.Tables[0].Rows[0][1].ToString();
                            ConvToBase = objDs.Tables[0].Rows[0][2].ToString();
                            Formula = objDs.Tables[0].Rows[0][3].ToString();
                            UOMKey = objDs.Tables[0].Rows[0][4].ToString();
                            // Convert.ToBoolean accepts only "True" or "False" text; any other
                            // value, such as "1", throws FormatException, and the outer catch logs
                            // it.
                            isQuantity = Convert.ToBoolean(objDs.Tables[0].Rows[0][5].ToString());
                            chkIsQuantity.Checked = isQuantity;
                            txtConvFormula.Text = objDs.Tables[0].Rows[0][6].ToString();

                            // An empty Formula marks a level row, and a ConvToBase of "1" marks
                            // the base level among those rows.
                            if (Formula == "")
                            {
                                Visibility(true);
                                if (ConvToBase == "1")
                                {
                                    lblUOMDesc.Text = "Base UOM";
                                }
                                else
                                {
                                    // The level number is the ID minus one, so ID 3 shows "Level
                                    // 2", which matches the add path, where a new level's number
                                    // is the count of existing level rows.
                                    lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper() + " Level " + (Convert.ToString(Convert.ToInt32(UOMID) - 1));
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
                                // In edit mode the stored key is the only item and the dropdown is
                                // disabled, because the UPDATE never changes the key, formula or
                                // conversion to base.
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

                        // The count of rows with a null Formula becomes the next level number, and
                        // the UPCLEVEL setting caps it. For example, 0 rows gives the base level,
                        // 1 gives Level 1, and 3 rows with UPCLEVEL 2 gives a keyed row because 3
                        // > 2.
                        UOMID = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],

                                                                "select count(*) from UOMMaster where Formula is null");
                        UPCLevel = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                            "select Name from settings where id ='UPCLEVEL'");

                        // The "0" test short-circuits, so the base level is offered without
                        // converting either value.
                        if (UOMID != "0" && Convert.ToInt32(UOMID) > Convert.ToInt32(UPCLevel))
                        {
                            isLevel = false;
                            Visibility(false);
                            lblUOMDesc.Text = "Description";
                            // Offers only keys that no UOMMaster row uses yet, so each key can
                            // back at most one keyed row added through this page.
                            dsUOMKey = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                 "select * from UOMKey WHERE UOMKey NOT IN(SELECT UOMKey FROM UOMMaster WHERE UOMKEY IS NOT NULL)");

                            if (dsUOMKey != null && dsUOMKey.Tables[0].Rows.Count > 0)
                            {
                                // The DataSet is stored in ViewState so
                                // ddlUOMKey_SelectedIndexChanged can index the same rows on
                                // postback.
                                ViewState["dsUOMKey"] = dsUOMKey;
                                ddlUOMKey.DataSource = dsUOMKey;
                                ddlUOMKey.DataTextField = "UOMKey";
                                ddlUOMKey.DataValueField = "UOMKey";
                                ddlUOMKey.DataBind();
                                // The placeholder at index 0 shifts every key down by one, which
                                // is why the selection handler reads row SelectedIndex - 1.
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
                            if (UOMID == "0")
                            {
                                lblUOMDesc.Text = "Base " + lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper();
                                // The base level converts to itself, so its factor is 1.
                                txtConvToBase.Text = "1";
                            }
                            else
                            {
                                lblUOMDesc.Text = lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper() + " Level " + UOMID;
                                if (UOMID == "1")
                                    txtConvToBase.Text = "PITEM.BPC";
                                else
                                    txtConvToBase.Text = "PITEM.BPC" + (Convert.ToString(Convert.ToInt32(UOMID) - 1));
                            }
                        }
                    }
                    ViewState["isLevel"] = isLevel;
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, so the page still renders with whatever fields were
                // set before the failure.
                exp.WriteToLog("UOMDetails.aspx.cs :Page_Load()", ex.Message);
            }
        }

        #endregion Page Load

        #region Visibility of Level Controls

        /// <summary>
        /// true shows the conversion-to-base pair for level rows; false shows the key dropdown and
        /// formula for keyed rows.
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

        #endregion Visibility of Level Controls

        protected void ddlUOMKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dsUOMKey = (DataSet)ViewState["dsUOMKey"];
            // Index 0 is the "Select Key" placeholder, so the formula is cleared instead of being
            // read from a row.
            if (ddlUOMKey.SelectedIndex > 0)
                txtFormula.Text = dsUOMKey.Tables[0].Rows[ddlUOMKey.SelectedIndex - 1]["UOMFormula"].ToString();
            else
                txtFormula.Text = "";
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            query = "";
            int Quantity = 0;
            // Unboxing assumes Page_Load stored a bool on the first request; a null entry would
            // throw here.
            isLevel = (bool)ViewState["isLevel"];
            errLabel.Text = "";

            if (txtUOMDesc.Text.Trim() != "")
            {
                // In edit mode the row's own ID is excluded, so saving an unchanged description
                // does not count as a duplicate.
                query = "select count(*) from UOMMaster where UOMDescription = ?";
                if (Request.QueryString["id"] != "")
                {
                    query = query + " and ID <> ?";
                }

                string retVal;
                using (OdbcConnection conCheck = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    conCheck.Open();
                    using (OdbcCommand cmdCheck = new OdbcCommand(query, conCheck))
                    {
                        cmdCheck.Parameters.AddWithValue("UOMDescription", txtUOMDesc.Text);
                        if (Request.QueryString["id"] != "")
                        {
                            cmdCheck.Parameters.AddWithValue("ID", (object)Request.QueryString["id"] ?? DBNull.Value);
                        }
                        retVal = Convert.ToString(cmdCheck.ExecuteScalar());
                    }
                }

                if (retVal == "0")
                {
                    try
                    {
                        query = "";
                        if (chkIsQuantity.Checked == true)
                        {
                            Quantity = 1;
                        }
                        else { Quantity = 0; }

                        OdbcConnection conUomdetails = new OdbcConnection();

                        conUomdetails.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                        conUomdetails.Open();
                        // The command starts with empty text that each branch replaces; query
                        // stays "" when no key is chosen, so the check before ExecuteNonQuery
                        // skips the call.
                        OdbcCommand Objcmd = new OdbcCommand(query, conUomdetails);
                        if (Request.QueryString["id"] != "")  //For Edit
                        {
                            UOMID = Request.QueryString["id"];

                            // An edit changes only the description, quantity flag and conversion
                            // formula.
                            query = "UPDATE UOMMaster SET UOMDescription = ?, IsQuantity = ?, " +
                                     "ConversionFormula = ? WHERE ID = ?";

                            Objcmd.CommandText = query;
                            Objcmd.Parameters.AddWithValue("UOMDescription", txtUOMDesc.Text);
                            Objcmd.Parameters.AddWithValue("IsQuantity", Quantity);
                            Objcmd.Parameters.AddWithValue("ConversionFormula", txtConvFormula.Text);
                            Objcmd.Parameters.AddWithValue("ID", UOMID);
                        }
                        else  //For Add
                        {
                            if (isLevel)
                            {
                                // A positional INSERT with no column list binds by table column
                                // order: description, conversion to base, NULL formula, NULL key,
                                // quantity flag, conversion formula, the same order Page_Load
                                // reads by position.
                                query = "INSERT INTO UOMMaster VALUES (?, ?, NULL, NULL, ?, ?)";
                                Objcmd.CommandText = query;
                                Objcmd.Parameters.AddWithValue("UOMDescription", txtUOMDesc.Text);
                                Objcmd.Parameters.AddWithValue("ConvToBase", txtConvToBase.Text);
                                Objcmd.Parameters.AddWithValue("IsQuantity", Quantity);
                                Objcmd.Parameters.AddWithValue("ConvFormula", txtConvFormula.Text);
                            }
                            else if (ddlUOMKey.SelectedIndex > 0)
                            {
                                // A keyed row stores '0' as its conversion to base, and its key is
                                // the visible text of the chosen item.
                                query = "INSERT INTO UOMMaster VALUES (?, '0', ?, ?, ?, ?)";
                                Objcmd.CommandText = query;
                                Objcmd.Parameters.AddWithValue("UOMDescription", txtUOMDesc.Text);
                                Objcmd.Parameters.AddWithValue("Formula", txtFormula.Text);
                                Objcmd.Parameters.AddWithValue("UOMKey", ddlUOMKey.SelectedItem.Text);
                                Objcmd.Parameters.AddWithValue("IsQuantity", Quantity);
                                Objcmd.Parameters.AddWithValue("ConvFormula", txtConvFormula.Text);
                            }
                            else
                            {
                                // Leaves query empty, so nothing runs and the finally block keeps
                                // the window open to show this message.
                                errLabel.Text = "Please select " + lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper() + " Key.";
                            }
                        }
                        if (query != "")
                        {
                            Objcmd.ExecuteNonQuery();
                        }

                        Objcmd.Dispose();
                        conUomdetails.Close();
                    }
                    catch (Exception er)
                    {
                        exp.WriteToLog("UOMDetails.aspx.cs :btnUpdate_Click", er.Message);
                        errLabel.Text = "Error while creating UOM Master,Error : " + er.Message;
                    }
                    finally
                    {
                        // Runs after both success and failure; only an empty errLabel makes the
                        // opener refresh its list and this window close.
                        if (errLabel.Text == "")
                        {
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                        }
                    }
                }
                else
                {
                    // The return leaves the window open so the user can change the description.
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

        protected void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Delete takes its ID only from the query string, never from the form fields.
            UOMID = Request.QueryString["id"];
            try
            {
                string refcount = "";
                // Deleting is refused while any pitem row uses this UOM as its reportinguomid.
                query = "SELECT COUNT(*) FROM pitem WHERE reportinguomid = ?";

                using (OdbcConnection conUomdetails = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    conUomdetails.Open();
                    using (OdbcCommand Objcmd = new OdbcCommand(query, conUomdetails))
                    {
                        // ODBC binds parameters by the position of each ? placeholder, so the
                        // "@UOMID" name has no effect on matching.
                        Objcmd.Parameters.AddWithValue("@UOMID", UOMID);
                        // COUNT(*) always returns one row, so ExecuteScalar yields a value to
                        // convert here.
                        refcount = Objcmd.ExecuteScalar().ToString();
                    }
                }

                if (refcount == "0")
                {
                    query = "DELETE FROM UOMMaster WHERE id = ?";

                    if (query != "")
                    {
                        using (OdbcConnection conUomdetails = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        {
                            conUomdetails.Open();
                            using (OdbcCommand Objcmd = new OdbcCommand(query, conUomdetails))
                            {
                                Objcmd.Parameters.AddWithValue("@UOMID", UOMID);
                                Objcmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                else
                {
                    // Setting errLabel here also stops the finally block from closing the window.
                    errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, (lblHeading.Text.Length) - 2).ToUpper() + " as it is referenced by another table.";
                }
            }
            catch (Exception er)
            {
                exp.WriteToLog("UOMDetails.aspx.cs :btnDelete_Click", er.Message);
                errLabel.Text = "Error while Deleting UOM Master,Error : " + er.Message;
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

        //Add Nodes
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string tabs = new string(' ', 2 * intLevel);
            // Element nodes have a null Value, so only text-like nodes add entries, in document
            // order. Attributes are never visited because the walk follows child nodes only.
            if (xnod.Value != null)
                lbNodes.Items.Add(xnod.Value);

            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlAttribute attr;
                XmlNamedNodeMap am = xnod.Attributes;
                foreach (var item in am)
                {
                    attr = (XmlAttribute)item;
                }
                // Walks the children through FirstChild and NextSibling, recursing depth first
                // with a level one deeper.
                if (xnod.HasChildNodes)
                {
                    XmlNode xnodWorking;
                    xnodWorking = xnod.FirstChild;
                    while (!(xnodWorking == null))
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }

        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes the window without clicking the opener's button, so the opener's list is not
            // refreshed.
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
    }
}
