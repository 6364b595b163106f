/*
 * Adds or edits the one sales-entry settings row of a distributor in a popup window. A non-empty
 * "id" in the query string means edit mode, in which case Page_Load on first load fills every list
 * through fillCombo and then applies the stored row. Page_Load also walks a per-login XML file
 * into lbNodes to decide whether btnUpdate may be used. btnUpdate_Click inserts or updates the row
 * with positional ODBC parameters, writes the before and after values to the audit log, then
 * refreshes the opener window and closes the popup. The "before" text is carried from the first
 * load to the save through Session.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using System.Security.AccessControl;
using System.Data.SqlClient;

public partial class DistributorSalesSettingsDetails : System.Web.UI.Page
{
    #region variable declaration
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    /// <summary>
    /// valuesBeforeOperation lives only for one request, so Page_Load copies it into Session for
    /// the later save postback.
    /// </summary>
    AreaTree areaObj = new AreaTree(); string valuesBeforeOperation = "";
    /// <summary>
    /// purchaseForm is the fixed value saved as PurchaseFrom on both insert and update, whatever
    /// rbPF shows.
    /// </summary>
    string valuesAfterOperation = ""; private bool loginStatus = false; string purchaseForm = "22";
    string strConn; string strSqlConn; bool IsActive; string strLoginId; string strAreaId;
    OdbcConnection con;
    /// <summary>
    /// As a static field, uid is shared by every request in the application; Page_Load overwrites
    /// it from the query string each time.
    /// </summary>
    static string uid = "";
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        #region declarations
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        con = new OdbcConnection(strConn);
        OdbcCommand cmd = new OdbcCommand(); 
        #endregion
        try
        {
            // The connection is opened before any branch runs, and the finally block closes it;
            // btnUpdate_Click opens it again for its own command.
            con.Open(); uid = Request.QueryString["id"];
            if (!this.Page.IsPostBack)
            {
                // Clears the return flag so that a stale value does not trigger the refill branch
                // on a later postback.
                Session["Return"] = null;
                ddlDistributor.Focus();
                #region Populate all relavant cobbos
                lblDist.Text = dmGen.getLabelName("DISTRIBUTOR");
                // ErrorLocation and ErrorPosition in Session record how far the request got before
                // a failure.
                Session["ErrorLocation"] = "Error in DistributorSalesSettingsDetails.aspx.cs :Page_Load()"; Session["ErrorPosition"] = "Before fillCombo()";
                try
                {
                
                    // The lists are filled with their defaults first, and the stored row then
                    // overrides them in edit mode.
                    fillCombo();
                    cmd.Connection = con;
                    #region Load Distributor  values
                    // A missing id is null, which is not equal to "", so it also takes the edit
                    // branch; the parameter below then falls back to an empty string.
                    if (Request.QueryString["id"] != "")
                    {
                        Session["ErrorPosition"] = "Before SELECT Query";
                        // Joins the settings row with the distributor master row by id; only the
                        // first row returned is read.
                        cmd.CommandText = "select PDistributor.DistributorId as id , PDistributor.Distributor, dses.ModuleType, dses.FileType, dses.Period, dses.QtyEntered, dses.Unit, dses.Granularity, dses.Display, dses.PurchaseFrom, dses.DisplayScreen from DistributorSalesEntrySettings dses, PDistributor Where dses.DistributorId = PDistributor.DistributorId and dses.DistributorId = ?";
                        cmd.Parameters.AddWithValue("@id", Request.QueryString["id"] ?? "");
                        OdbcDataReader cmdReader = cmd.ExecuteReader();
                        if (cmdReader.Read())
                        {
                            // Setting SelectedValue to a value that is not in a list throws. This
                            // catch discards the error, so the remaining fields keep the defaults
                            // from fillCombo and the "before" text stays empty.
                            try
                            {
                                cmdReader["id"].ToString();
                                // A column is applied only when it is not null, so a null column
                                // leaves that control on its fillCombo default.
                                if (cmdReader["id"] != DBNull.Value)
                                {
                                    ddlDistributor.SelectedValue = cmdReader["id"].ToString();
                                }
                                if (cmdReader["ModuleType"] != DBNull.Value)
                                {
                                    ddlModuleType.SelectedValue = cmdReader["ModuleType"].ToString();
                                }
                                if (cmdReader["FileType"] != DBNull.Value)
                                {
                                    ddlFileType.SelectedValue = cmdReader["FileType"].ToString();
                                }
                                if (cmdReader["Period"] != DBNull.Value)
                                {
                                    ddlPeriod.SelectedValue = cmdReader["Period"].ToString();
                                }
                                if (cmdReader["QtyEntered"] != DBNull.Value)
                                {
                                    rbQtyEntered.SelectedValue = cmdReader["QtyEntered"].ToString();
                                }
                                if (cmdReader["Unit"] != DBNull.Value)
                                {
                                    rbUnit.SelectedValue = cmdReader["Unit"].ToString();
                                }
                                if (cmdReader["Granularity"] != DBNull.Value)
                                {
                                    rbGranularity.SelectedValue = cmdReader["Granularity"].ToString();
                                }
                                if (cmdReader["Display"] != DBNull.Value)
                                {
                                    rbDisplay.SelectedValue = cmdReader["Display"].ToString();
                                }
                                if (cmdReader["PurchaseFrom"] != DBNull.Value)
                                {
                                    rbPF.SelectedValue = cmdReader["PurchaseFrom"].ToString();
                                }
                                if (cmdReader["DisplayScreen"] != DBNull.Value)
                                {
                                    rbDS.SelectedValue = cmdReader["DisplayScreen"].ToString();
                                }
                                // Records the display texts of the current selections so the
                                // update can write them to the audit log as the state before the
                                // change.
                                valuesBeforeOperation = "Before Update DistributorFileTypeSettings ModuleType="  + ddlModuleType.SelectedItem.ToString() + ", Filetype = " + ddlFileType.SelectedItem.ToString() + ", Period=" + ddlPeriod.SelectedItem.ToString() + " for ditributor = " + ddlDistributor.SelectedItem.ToString() + " Columns : ";

                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        // The reader must be closed before the connection is closed or used again.
                        cmdReader.Close();
                        // ListItem.ToString returns the item text, so this shows the distributor's
                        // name.
                        lblMode.Text = "Update : " + ddlDistributor.SelectedItem; ;
                        // In edit mode the distributor cannot change, because the update uses the
                        // query string id and not this list.
                        ddlDistributor.Enabled = false;
                    }
                    else
                    {
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                    // Saved even when empty, so btnUpdate_Click always finds a key to log in edit
                    // mode.
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    #endregion
                }
                catch (OdbcException oleEXP)
                {
                    exp.WriteToLog("DistributorSalesSettingsDetails.aspx.cs :Page_Load()", oleEXP.ToString());
                }
                #endregion
            }
            else
            {
                #region if redirected to same page
                // Session["Return"] set to true on a postback rebuilds the lists and restores the
                // file type and area id for the edited distributor; the flag is cleared
                // afterwards, so this happens only once.
                if (Session["Return"] != null)
                {
                    if ((bool)Session["Return"])
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            // Quotes in the id are doubled because the id is written straight into
                            // the SQL text.
                            ddlFileType.SelectedValue = dmGen.AssignToDropDown(strConn, "FileTypeMaster where groupID='FileType' and DISTRIBUTORId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                            Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                        }
                    }
                    Session["Return"] = null;
                }
                #endregion
            }

            // Only an explicitly empty id counts as add mode here; in that mode the area id comes
            // from the text box.
            if (Request.QueryString["id"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }

            #region Tree Filling

            XmlTextReader xtr;
            // Runs on every request: loads the role access file named after the login id from the
            // treeimgs folder. A missing file throws, the outer catch logs it, and btnUpdate keeps
            // the state it has in the page markup.
            xtr = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
            xtr.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc = new XmlDocument();
            doc.Load(xtr);
            xtr.Close();

            XmlNode rootNode = doc.DocumentElement;

            // Collects every text value in the XML tree into lbNodes so the permission names can
            // be matched below.
            AddWithChildren(rootNode, 1);

            // Enables btnUpdate when the edit permission is present in edit mode or the add
            // permission is present in add mode. This loop only enables the button and never
            // disables it.
            foreach (ListItem lt in lbNodes.Items)
            {
                switch (lt.ToString())
                {
                    case "Distributors - Edit":
                        if (Request.QueryString["id"] != "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                    case "Distributors - Add":
                        if (Request.QueryString["id"] == "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                }
            }
            #endregion


        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("DistributorSalesSettingsDetails.aspx.cs :Page_Load()", exp.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open) { con.Close(); }

            // These headers stop the browser from caching the page: the absolute expiry is set one
            // day in the past and the relative expiry to zero.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    /// FUNCTION FOR FILL ALL RELAVANT DROPDOWNS ///
    private void fillCombo()
    {
        // Fills every drop-down and radio list from the configured ODBC database and selects the
        // defaults. The distributor list depends on the mode.
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        #region details
        try
        {
            // Edit mode lists only distributors that already have settings. Add mode lists only
            // active distributors without settings, so this page can create at most one settings
            // row per distributor.
            if (Request.QueryString["id"] != "")
            {
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct pdistributor.distributorId, pdistributor.distributor from pdistributor, DistributorSalesEntrySettings  where  pdistributor.distributorid = DistributorSalesEntrySettings.distributorid order by distributor");
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "distributorId";
                ddlDistributor.DataBind();
                // The placeholder is inserted at index 0 after binding;
                // ddlModuleType_SelectedIndexChanged relies on this when it treats index 1 as the
                // first real entry.
                ddlDistributor.Items.Insert(0, "Select Distributor");
            }
            else
            {
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct distributorId, distributor from pdistributor where IsActive='true' and distributorid not in (select distinct distributorid from DistributorSalesEntrySettings) order by distributor");
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "distributorId";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select Distributor");
            }
            ddlModuleType.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'ModuleType' order by name");
            ddlModuleType.DataTextField = "Name";
            ddlModuleType.DataValueField = "id";
            ddlModuleType.DataBind();
            ddlModuleType.Items.Insert(0, "Select ModuleType");


            ddlPeriod.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'Period' order by name");
            ddlPeriod.DataTextField = "Name";
            ddlPeriod.DataValueField = "id";
            ddlPeriod.DataBind();
            ddlPeriod.Items.Insert(0, "Select Period");

            ddlFileType.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'FileType' order by name");
            ddlFileType.DataTextField = "Name";
            ddlFileType.DataValueField = "id";
            ddlFileType.DataBind();
            ddlFileType.Items.Insert(0, "Select FileType");

            rbQtyEntered.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'QtyEntered' order by name");
            rbQtyEntered.DataTextField = "Name";
            rbQtyEntered.DataValueField = "id";
            rbQtyEntered.DataBind();
            // FindByText returns null when no item has that text, so each of these defaults must
            // exist in FileTypeMaster. A missing one throws a NullReferenceException, which the
            // OdbcException catch below does not handle.
            rbQtyEntered.Items.FindByText("Sales").Selected = true;


            rbUnit.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'Unit' order by name");
            rbUnit.DataTextField = "Name";
            rbUnit.DataValueField = "id";
            rbUnit.DataBind();
            rbUnit.Items.FindByText("Unit").Selected = true;

            rbGranularity.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'Granularity' order by name");
            rbGranularity.DataTextField = "Name";
            rbGranularity.DataValueField = "id";
            rbGranularity.DataBind();
            rbGranularity.Items.FindByText("SKU").Selected = true;

            rbDisplay.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'Display' order by name");
            rbDisplay.DataTextField = "Name";
            rbDisplay.DataValueField = "id";
            rbDisplay.DataBind();
            rbDisplay.Items.FindByText("AllInGrid").Selected = true;

            rbDS.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'DisplayScreen' order by name");
            rbDS.DataTextField = "Name";
            rbDS.DataValueField = "id";
            rbDS.DataBind();
            rbDS.Items.FindByText("StockDetails").Selected = true;
         }
            catch (OdbcException oleEXP)
        {
            // Only ODBC failures stop here; the lists filled before the failure keep their items.
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", oleEXP.ToString());
            return;
        }
    }
        #endregion

    /// <summary>
    /// Walks the XML tree depth first and recursively, adding the Value of each node that has one
    /// (text nodes, for example) to lbNodes. Elements have a null Value, so their names are never
    /// added. The recursion goes as deep as the document does.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string tabStop = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            string strNodeValue = xnod.Value;
            lbNodes.Items.Add(strNodeValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrs = xnod.Attributes;
            foreach (XmlNode attr in attrs)
            {

            }

            if (xnod.HasChildNodes)
            {
                // Visits the children in document order, so lbNodes lists the values in the order
                // they appear in the file.
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }

            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving and drops the stored "before" text.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");

    }
    /// <summary>
    /// Saves the settings: add mode (an empty id) inserts a new row, and any other id updates the
    /// row for that id. On success the opener's btnSelectedRecord is clicked to refresh the parent
    /// page and the popup closes.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        String strCommandString = "";

        #region Save Distributor settings....
        try
        {
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = con;
            // Page_Load's finally block closed the connection, so it must be opened again here.
            con.Open();
            // QueryString lookups ignore case, so "Id" here reads the same value as "id" in
            // Page_Load.
            if (Request.QueryString["Id"] == "")
            {

                strCommandString = "Insert Into DistributorSalesEntrySettings (Distributorid, ModuleType, FileType, Period, QtyEntered, Unit, Granularity, Display, PurchaseFrom, DisplayScreen)  Values (?,?,?,?,?,?,?,?,?,?)";
                cmd.CommandText = strCommandString;
                // ODBC binds parameters by position, so they are added in exactly the order of the
                // ten columns in the insert.
                cmd.Parameters.AddWithValue("@Distributorid", ddlDistributor.SelectedValue);
                cmd.Parameters.AddWithValue("@ModuleType", ddlModuleType.SelectedValue);
                cmd.Parameters.AddWithValue("@FileType", ddlFileType.SelectedValue);
                cmd.Parameters.AddWithValue("@Period", ddlPeriod.SelectedValue);
                cmd.Parameters.AddWithValue("@QtyEntered", rbQtyEntered.SelectedValue);
                cmd.Parameters.AddWithValue("@Unit", rbUnit.SelectedValue);
                cmd.Parameters.AddWithValue("@Granularity", rbGranularity.SelectedValue);
                cmd.Parameters.AddWithValue("@Display", rbDisplay.SelectedValue);
                cmd.Parameters.AddWithValue("@PurchaseFrom", purchaseForm.ToString());
                cmd.Parameters.AddWithValue("@DisplayScreen", rbDS.SelectedValue);
                cmd.ExecuteNonQuery();
                // The insert is logged once, with the selected texts for the lists and the raw
                // values for the radio choices.
                valuesAfterOperation = "Inserted Into DistributorSalesEntrySettings values (" + ddlDistributor.SelectedItem.ToString() + "," + ddlModuleType.SelectedItem.ToString() + "," + ddlFileType.SelectedItem.ToString() + "," + ddlPeriod.SelectedItem.ToString() + ",'" + rbQtyEntered.SelectedValue + "','" + rbUnit.SelectedValue + "','" + rbGranularity.SelectedValue + "','" + rbDisplay.SelectedValue + "','" + purchaseForm.ToString() + "','" + rbDS.SelectedValue + "')";
                this.areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            else
            {

                strCommandString = "UPDATE DistributorSalesEntrySettings Set ModuleType=?,FileType= ?,Period=?,QtyEntered= ?, Unit= ?, Granularity=?, Display=?,PurchaseFrom=?,DisplayScreen=? where Distributorid=?";
                cmd.CommandText = strCommandString;
                cmd.Parameters.AddWithValue("@ModuleType", ddlModuleType.SelectedValue);
                cmd.Parameters.AddWithValue("@FileType", ddlFileType.SelectedValue);
                cmd.Parameters.AddWithValue("@Period", ddlPeriod.SelectedValue);
                cmd.Parameters.AddWithValue("@QtyEntered", rbQtyEntered.SelectedValue);
                cmd.Parameters.AddWithValue("@Unit", rbUnit.SelectedValue);
                cmd.Parameters.AddWithValue("@Granularity", rbGranularity.SelectedValue);
                cmd.Parameters.AddWithValue("@Display", rbDisplay.SelectedValue);
                cmd.Parameters.AddWithValue("@PurchaseFrom", purchaseForm.ToString());
                cmd.Parameters.AddWithValue("@DisplayScreen", rbDS.SelectedValue);
                // The id is added last because its placeholder comes after the nine SET
                // placeholders.
                cmd.Parameters.AddWithValue("@Distributorid", Request.QueryString["id"] ?? "");
                cmd.ExecuteNonQuery();
                // An update writes two audit entries: the "before" text saved by Page_Load, and
                // then the new values.
                this.areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                valuesAfterOperation = "After Update DistributorSalesEntrySettings ModuleType='" + ddlModuleType.SelectedValue + "',FileType= '" + ddlFileType.SelectedValue + "',Period='" + ddlPeriod.SelectedValue + "',QtyEntered= '" + rbQtyEntered.SelectedValue + "', Unit= '" + rbUnit.SelectedValue + "', Granularity='" + rbGranularity.SelectedValue + "', Display='" + rbDisplay.SelectedValue + "',PurchaseFrom='" + purchaseForm.ToString() + "',DisplayScreen='" + rbDS.SelectedValue + "'";
                this.areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            con.Close();
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            // An error message here suppresses the close script below, so the popup stays open and
            // shows the message.
            errLabel.Text = ex.Message;
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open) { con.Close(); }

            // errLabel is cleared at the start, so it is empty only when every step succeeded.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
        #endregion
    }

    /// <summary>
    /// This runs on the module type's selection postback.
    /// </summary>
    protected void ddlModuleType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // When module type "2" is chosen, the file type is set to index 1 (the first entry after
        // the placeholder) and locked; any other module type unlocks it without changing the
        // selection.
        if(ddlModuleType.SelectedValue == "2")
        {
            ddlFileType.SelectedIndex = 1;
            ddlFileType.Enabled = false;
        }
        else
        {
            ddlFileType.Enabled = true;
        }

    }
}
