/*
 * Runs on every request of the customer detail page. It first checks the user's right to this URL
 * and stops on denial. It then reads settings, prepares the change table, and loads an existing
 * customer, seeds an empty record, or reselects lists after a sub-form returns. On first load each
 * field is copied into its control and recorded as OldValue in dtMasterInfo, which goes to
 * ViewState. Finally it reads the user's role XML, enables only the buttons named there, and marks
 * the response uncacheable.
 */
namespace pridaTia
{
   using System;
   using System.Web;
   using System.Web.UI.WebControls;
   using System.Web.UI;
   using System.Data.Odbc;
   using System.Data;
   using System.Configuration;
   using System.Text;
   using System.Text.RegularExpressions;
   using System.Xml;

   public partial  class CustomerDetails : System.Web.UI.Page
   {
      /// <summary>
      /// Set only when the security check redirects; button handlers test it first and return at
      /// once.
      /// </summary>
      private bool isAccessDenied;
      /// <summary>
      /// Order matters: the security block must run first and return on denial, and dtMasterInfo
      /// needs its columns before any row is added to it.
      /// </summary>
      private void Page_Load(object sender, System.EventArgs e)
      {
         #region  Page Security

         try
         {
            // conUrl, cm and cmdUrl are page fields, rebuilt on each request.
            conUrl           = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // FilePath keeps its leading slash, and the Replace below removes every slash.
            // Example: "/CustomerDetails.aspx" becomes "CustomerDetails.aspx", and
            // "/app/CustomerDetails.aspx" becomes "appCustomerDetails.aspx", which is the form the
            // Url column is matched against.
            string strUrl    = HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
               conUrl.Open();
            }

            // Returns a row only when the logged-in user has a CONTROLACCESSRIGHTS entry for the
            // control whose Url matches this page; the subquery takes top 1, so if several
            // CONTROLMASTER rows share the Url only one is checked.
            string strSecurityUrl   = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm                      = new OdbcCommand(strSecurityUrl, conUrl);
            // Markers bind by position: the session login id first, then the page URL.
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // The second query only tells whether this page is registered in CONTROLMASTER at all.
            cmdUrl                  = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // Access is refused only when the page is registered and the user has no right to it;
            // a page missing from CONTROLMASTER is let through. Redirect with false plus
            // CompleteRequest avoids the thread abort of a plain Redirect, so isAccessDenied and
            // the return are what stop further work.
            if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
            {
               Response.Redirect("Menu.aspx", false);
               Context.ApplicationInstance.CompleteRequest();
               isAccessDenied = true;
               conUrl.Close();
               return;
            }

            conUrl.Close();

            // An empty-message entry is logged on every load that passes the check.
            exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", "");
         }
         catch (Exception o_Exception)
         {
            // Any failure in the check, such as a database error, sends the user to the login page
            // matching IsOktaLogin.
            if (IsOktaLogin)
            {
               Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
               Response.Redirect("DynamicLogin.html");
            }

            exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", o_Exception.ToString());
         }

         ucId.Redirect();

         #endregion  Page Security

         #region

         // strConn and strSqlConn are page fields; strConn also builds the local conn used for the
         // lookups below.
         strConn             = ConfigurationSettings.AppSettings["connectionstring"];
         strSqlConn          = ConfigurationSettings.AppSettings["SqlConnectionString"];
         OdbcConnection conn = new OdbcConnection(strConn);
         // On every request btnUpdate starts enabled and the alert button disabled; the alert
         // button is enabled again only on first load of an existing customer.
         this.btnUpdate.Enabled = true;
         this.btnAlertDetails.Enabled    = false;

         // The flag is true only when the settings value reads TRUE in any letter case. Example:
         // "True" gives true, while "yes" or a missing row gives false.
         strMDMAPPLICABLE        = cmGen.ReturnScaler(strConn, "select Name from settings where id ='ISMDMAPPLICABLE'");
         
         if (string.IsNullOrEmpty(strMDMAPPLICABLE))
         {
            this.isMDMAPPLICABLE = false;
         }
         else if ((strMDMAPPLICABLE.ToUpper()).Equals("TRUE"))
         {
            this.isMDMAPPLICABLE = true;
         }
         else
         {
            this.isMDMAPPLICABLE = false;
         }

         // Copied only when present and non-empty; on first load a non-empty MDMID also triggers
         // AutoFillForm further down.
         if (!string.IsNullOrEmpty(Request.QueryString["MDMID"]))
         {
            this.MDMID           = Convert.ToString(Request.QueryString["MDMID"]);
         }

         #endregion

         #region

         #region  Method to special character validation from backend
         try
         {
            // The disallowed characters are stored as one comma-separated settings value.
            string specialCharactersqry = "select name from settings where id = 'DisallowedCharsInErpCodeForCustomerDetails'";
            using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
               using (OdbcCommand cmd = new OdbcCommand(specialCharactersqry, con))
               {
                  cmd.CommandTimeout = 0;
                  con.Open();
                  object objDisallowedCharacters = cmd.ExecuteScalar();
                  // No settings row or a NULL name leaves specialCharacters empty, and the
                  // validator is not changed.
                  if (objDisallowedCharacters != null && objDisallowedCharacters != DBNull.Value)
                  {

                     specialCharacters = objDisallowedCharacters.ToString();
                  }
               }
            }
            
            if (specialCharacters != "")
            {

               // Entries are joined with no separator inside a negated character class. Example:
               // "#,$,%" gives ^[^#$%]*$, which matches only text containing none of those
               // characters. Entries go in unescaped, so each must be valid inside a regex
               // character class.
               string[] strScrText = specialCharacters.Split(',');
               StringBuilder m_strDecpt = new StringBuilder("^[^");
               foreach (string strSDecText in strScrText)
               {
                  m_strDecpt.Append(strSDecText);
               }

               m_strDecpt.Append("]*$");
               this.RegularExpressionValidator7.ValidationExpression = m_strDecpt.ToString();
               // The message repeats the raw setting, commas included, e.g. "#,$,% these special
               // characters are not allowed".
               this.RegularExpressionValidator7.ErrorMessage = specialCharacters + " " + "these special characters are not allowed";
            }

            #endregion

            // Columns are added on every request because the field starts empty in each page
            // instance; every row added below follows this order: table, column, group, control,
            // old value, new value.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // The login id is also used later to build the path of the role access XML file.
            strLoginId = (string)Session["LoginId"];

            // conn is opened before the branches; the finally block after them closes it.
            conn.Open();
            this.txtAreaName.Attributes.Add("readonly", "readonly");
            #endregion

            #region  On First PageLoad

            // First request for the page: set labels and popup buttons, fill the lists, then
            // either load the customer or seed an empty record.
            if (!this.Page.IsPostBack)
            {
               #region 

               // Label texts come from cmGen.getLabelName by key.
               this.lblArea.Text               = cmGen.getLabelName("AREA");
               this.lblBranch.Text             = cmGen.getLabelName("BRANCH");
               this.lblCustClass.Text          = cmGen.getLabelName("CUSTOMERCLASS");
               this.lblCustClass2.Text         = cmGen.getLabelName("CUSTOMERCLASS2");
               this.lblFirmGroup.Text          = cmGen.getLabelName("FIRMNAME");
               this.lblOctroiZone.Text         = cmGen.getLabelName("OCTROIZONE");
               this.lblCustGrp.Text            = cmGen.getLabelName("CUSTOMERGROUP");
               this.lblLicenceNo.Text          = cmGen.getLabelName("LICENCENO");
               this.lblLicType.Text            = cmGen.getLabelName("LICENCETYPE");
               this.lblSegment.Text            = cmGen.getLabelName("CUSTOMERSEGMENT");
               this.lblSubSegment.Text         = cmGen.getLabelName("CUSTOMERSUBSEGMENT");
               this.lblMDM.Text                = cmGen.getLabelName("CUSTMDMID");
               lblDefaultDist.Text              = "Default " + cmGen.getLabelName("DISTRIBUTOR");

               this.txtName.Focus();

               // Each Add button opens a small popup window; the URL carries the list's group key
               // in Group and this page's name in Form.
               string strPopUpUrl = "AddNewArea.aspx?Group=AREA&Form=CustomerDetails&ID=";
               this.btnAddArea.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

               strPopUpUrl = "AddNew.aspx?Group=BRANCH&Form=CustomerDetails&ID=";
               this.btnAddBranch.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

               strPopUpUrl = "AddNew.aspx?Group=CUSTOMERCLASS&Form=CustomerDetails&ID=";
               this.btnAddCustomerClass.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

               strPopUpUrl = "AddNew.aspx?Group=CUSTOMERCLASS2&Form=CustomerDetails&ID=";
               this.btnAddCustClass2.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
               
               strPopUpUrl = "AddNew.aspx?Group=LICENCETYPE&Form=CustomerDetails&ID=";
               this.btnAddLicenseType.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
               
               strPopUpUrl = "AddNew.aspx?Group=CUSTOMERGROUP&Form=CustomerDetails&ID=";
               this.btnAddCustomerGroup.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
               
               strPopUpUrl = "AddNew.aspx?Group=OCTROIZONE&Form=CustomerDetails&ID=";
               this.btnAddOctroi.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

               // The firm popup takes only an empty Id and uses a shorter window than the others.
               strPopUpUrl = "AddGroupFirmMaster.aspx?Id=";
               this.btnAddGroupFirm.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=125,top=220,left=270\")");

               strPopUpUrl = "AddNew.aspx?Group=CUSTOMERSEGMENT&Form=CustomerDetails&ID=";
               this.btnAddSegment.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

               strPopUpUrl = "AddNew.aspx?Group=CUSTOMERSUBSEGMENT&Form=CustomerDetails&ID=";
               this.btnAddSubSegment.Attributes.Add("onclick", "window.open(\"" + strPopUpUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
               
               #endregion

               // The lists must be filled before the SelectedValue assignments below, because
               // setting a value that a filled DropDownList does not contain throws
               // ArgumentOutOfRangeException.
               this.fillCombo();

               string strInsertUpdateType;

               // Existing customer: the id is present and non-empty.
               if (!string.IsNullOrEmpty(Request.QueryString["id"]))
               {
                  this.btnAlertDetails.Enabled = true;
                  string DefDist   = "";
                  string strFirmId = "";
                  try
                  {
                     // ErrorLocation and ErrorPosition in session record how far loading got; each
                     // later step overwrites ErrorPosition.
                     Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, Page_load Event";
                     Session["ErrorPosition"] = "Before OdbcConnection";
                     Session["ErrorPosition"] = "After OdbcConnection Open";

                     OdbcCommand cmd = new OdbcCommand();
                     cmd.Connection     = conn;
                     // DISTINCT collapses the many CUSTOMERDETAILS rows of the join, and only the
                     // first row is read. The CASE appends " (CLOSED)" to an inactive user's name,
                     // so "Alpha" with isActive 0 reads "Alpha (CLOSED)"; an isActive that is
                     // neither 0 nor 1 gives a NULL name.
                     string strQry      = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name " +
                        "when isActive = 0 then usermaster.Name + ' (CLOSED)' end as NAME, " +
                        "USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, CUSTOMERMASTER.ContactPerson, CUSTOMERMASTER.Transfer, CUSTOMERMASTER.LicenceNo, UserMaster.Address, USERMASTER.Fax, USERMASTER.Password," +
                        "CUSTOMERMASTER.UserId, CUSTOMERMASTER.DefaultDistributorId, CUSTOMERMASTER.groupfirmid, USERMASTER.ERPCODE, " +
                        "USERMASTER.IsActive,CUSTOMERMASTER.OnConsignmentSale,CUSTOMERMASTER.VisitFrequency,GSTNumber,CUSTOMERMASTER.IsClosed FROM CUSTOMERMASTER INNER JOIN CUSTOMERDETAILS " +
                        "ON CUSTOMERMASTER.Id = CUSTOMERDETAILS.CustomerId INNER JOIN " +
                        "USERMASTER ON CUSTOMERMASTER.UserId = USERMASTER.Id " +
                        "Where CustomerMaster.Id = ?";
                     cmd                = new OdbcCommand(strQry, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerMaster.Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     // The reader is not closed explicitly; it ends when conn is closed below.
                     OdbcDataReader dr  = cmd.ExecuteReader();
                     Session["ErrorPosition"] = "After ExecuteReader";

                     if (dr.Read())
                     {
                        // DefaultDistributorId is only kept here, for the change row added after
                        // the list lookups.
                        DefDist = dr["DefaultDistributorId"].ToString();
                        
                        if (dr["groupfirmid"] != System.DBNull.Value)
                        {
                           strFirmId = dr["groupfirmid"].ToString();
                        }

                        if (dr["Name"] != System.DBNull.Value)
                        {
                           this.txtName.Text    = dr["Name"].ToString();
                        }

                        // Each field follows the same pattern: copy the value to its control if it
                        // is not NULL, then add a change row whose OldValue is the database value
                        // (NULL becomes "") and whose NewValue is empty.
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Name", "", "txtName", dr["Name"].ToString(), ""});
                        
                        if (dr["Address"] != System.DBNull.Value)
                        {
                           this.txtAddress.Text = dr["Address"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Address", "", "txtAddress", dr["Address"].ToString(), ""});
                        
                        if (dr["Pin"] != System.DBNull.Value)
                        {
                           this.txtPin.Text = dr["Pin"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Pin", "", "txtPin", dr["Pin"].ToString(), ""});

                        if (dr["TelePhone"] != System.DBNull.Value)
                        {
                           this.txtPhone.Text   = dr["TelePhone"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "TelePhone", "", "txtPhone", dr["TelePhone"].ToString(), ""});

                        if (dr["Fax"] != System.DBNull.Value)
                        {
                           this.txtFax.Text     = dr["Fax"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Fax", "", "txtFax", dr["Fax"].ToString(), ""});

                        if (dr["EmailId"] != System.DBNull.Value)
                        {
                           this.txtEmail.Text   = dr["EmailId"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "EmailId", "", "txtEmail", dr["EmailId"].ToString(), ""});

                        if (dr["ContactPerson"] != System.DBNull.Value)
                        {
                           this.txtContactPerson.Text = dr["ContactPerson"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "ContactPerson", "", "txtContactPerson", dr["ContactPerson"].ToString(), ""});

                        if (dr["LicenceNo"] != System.DBNull.Value)
                        {
                           this.txtLicNo.Text       = dr["LicenceNo"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "LicenceNo", "", "txtLicNo", dr["LicenceNo"].ToString(), "" });


                        if (dr["VisitFrequency"] != System.DBNull.Value)
                        {
                           this.txtVisitFrequency.Text = dr["VisitFrequency"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "VisitFrequency", "", "txtVisitFrequency", dr["VisitFrequency"].ToString(), "" });

                        if (dr["ERPCode"] != System.DBNull.Value)
                        {
                           this.txtERPCode.Text = dr["ERPCode"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), ""});

                        // Any Transfer text other than "0" counts as 1; a NULL Transfer adds no
                        // change row at all.
                        if (dr["Transfer"] != System.DBNull.Value)
                        {
                           string strTransfer = dr["Transfer"].ToString();
                           if (strTransfer != "0")
                           {
                              this.chkTransfer.Checked = true;
                              this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "Transfer", "", "chkTransfer", "1", ""});
                           }
                           else
                           {
                              this.chkTransfer.Checked = false;
                              this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "Transfer", "", "chkTransfer", "0", ""});
                           }
                        }

                        // IsActive and OnConsignmentSale are cast straight to Boolean, so a NULL
                        // there throws InvalidCastException; that is not an OdbcException, so the
                        // outer catch logs it and the rest of this load is skipped.
                        this.IsActive        = (Boolean)dr["IsActive"];
                        if (this.IsActive)
                        {
                           this.chkActive.Checked = true;
                           this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "IsActive", "", "chkActive", "1", ""});
                        }
                        else
                        {
                           this.chkActive.Checked = false;
                           this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "IsActive", "", "chkActive", "0", ""});
                        }

                        this.IsConSale       = (Boolean)dr["OnConsignmentSale"];
                        if (this.IsConSale)
                        {
                           this.chkConSale.Checked = true;
                           this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "1", "" });
                        }
                        else
                        {
                           this.chkConSale.Checked = false;
                           this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "0", "" });
                        }
                       
                        // Normalises IsClosed to "0" or "1": empty, "false" in any case, or "0"
                        // give "0", and anything else gives "1". Example: "True" gives "1", and
                        // Convert.ToUInt32 followed by ToBoolean turns that into true.
                        string strPartyClosed = dr["IsClosed"].ToString();
                        if (string.IsNullOrEmpty(strPartyClosed) || strPartyClosed.ToLower() == "false" || strPartyClosed == "0")
                        {
                           strPartyClosed = "0";
                        }
                        else
                        {
                           strPartyClosed = "1";
                        }
                        this.IsClosed = Convert.ToBoolean(Convert.ToUInt32(strPartyClosed));
                        if (this.IsClosed)
                        {
                           this.chkClosed.Checked = true;
                           // A closed customer's active checkbox is locked.
                           this.chkActive.Enabled = false;
                           this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "1", "" });
                        }
                        else
                        {
                           this.chkClosed.Checked = false;
                           this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "0", "" });
                        }

                        if (dr["GSTNumber"] != System.DBNull.Value)
                        {
                           this.txtGSTNumber.Text = dr["GSTNumber"].ToString();
                        }
                        this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", dr["GSTNumber"].ToString(), "" });
                     }

                     // If no row was read, txtName stays empty and the mode label reads "Update :
                     // ".
                     this.btnDelete.Visible = true;
                     this.lblMode.Text = "Update : " + this.txtName.Text;
                     string strReturn = "";
                     #region  AssignToDropDown For CUSTOMERDETAILS Table For BRANCH

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR BRANCH";
                     if (conn.State == ConnectionState.Open)
                     {
                        // Closing conn also ends the reader opened above; a new connection is then
                        // opened for the group lookups.
                        conn.Close();
                     }

                     conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                     conn.Open();
                     // Each group's selection is held in a CUSTOMERDETAILS row keyed by groupID;
                     // ExecuteScalar returns the first column of the first row, or null when there
                     // is none.
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID = 'BRANCH' and CustomerId = ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     object objBranch = cmd.ExecuteScalar();
                     if (objBranch != null && objBranch != System.DBNull.Value)
                     {
                        strReturn = objBranch.ToString();
                     }

                     // An empty result leaves the list's default selection in place.
                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlBranch.SelectedValue = strReturn;
                     }

                     // GroupId carries the group key, so LogEntry writes this entry as
                     // BRANCH:value rather than SubGroupId:value.
                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For AREA
                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR AREA";
                     // The area id goes into Session AreaViewId as well, which later requests and
                     // the id-empty step below read; the area is shown as an id plus a read-only
                     // name, not as a list.
                     Session["AreaViewId"] = cmGen.CustomerAssignToDropDown(strConn, "AREA", Request.QueryString["id"]);
                     this.txtAreaID.Text = (string)Session["AreaViewId"];
                     strInsertUpdateType = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = (string)Session["AreaViewId"];
                     object oArea = cmd.ExecuteScalar();
                     if (oArea != null && oArea != System.DBNull.Value)
                     {
                        this.txtAreaName.Text = oArea.ToString();
                     }
                     // The area row takes its OldValue from txtAreaID, the session value just
                     // copied there.
                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "AREA", "txtAreaID", this.txtAreaID.Text, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For CUSTOMERCLASS
                     Session["ErrorPosition"] = "If True Condition, Bedfore AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     object objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlCustClass.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "ddlCustClass", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For CUSTOMERCLASS2

                     Session["ErrorPosition"] = "If True Condition, Bedfore AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS2";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS2' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlCustClass2.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "ddlCustClass2", strReturn, "" });

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For CUSTOMERGROUP

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERGROUP";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERGROUP' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlCustGrp.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "ddlCustGrp", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For LICENCETYPE

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR LICENCETYPE";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='LICENCETYPE' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlLicType.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "ddlLicType", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For OCTROIZONE

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR OCTROIZONE";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='OCTROIZONE' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     // Only the empty check is needed: strReturn starts as "" and only ever
                     // receives ToString results, so it is never null here.
                     if (strReturn != "")
                     {
                        this.ddlOctroiZone.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "ddlOctroiZone", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For CUSTOMERSEGMENT

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSEGMENT";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSEGMENT' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                  
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "")
                     {
                        this.ddlSegment.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "ddlSegment", strReturn, ""});

                     #endregion

                     #region  AssignToDropDown For CUSTOMERDETAILS Table For CUSTOMERSUBSEGMENT

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSUBSEGMENT";
                     strInsertUpdateType = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSUBSEGMENT' and CustomerId= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objCustClass = cmd.ExecuteScalar();
                     if (objCustClass != null && objCustClass != System.DBNull.Value)
                     {
                        strReturn = objCustClass.ToString();
                     }

                     if (strReturn != "")
                     {
                        this.ddlSubSegment.SelectedValue = strReturn;
                     }

                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "ddlSubSegment", strReturn, ""});

                     #endregion
                     // The default distributor and the group firm are recorded with the values
                     // read from the first query; ddlFirmList gets the firm id directly.
                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "DefaultDistributorId", "", "cmbDistributor", DefDist, ""});
                     ddlFirmList.SelectedValue = strFirmId;
                     this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "groupfirmid", "", "ddlFirmList", strFirmId, ""});
                     // A readable snapshot of the main fields, e.g. "BEFORE Record with
                     // Name=Alpha,Address...,Pin=..."; the Address label has no '=' in the text.
                     Session["valuesBeforeOperation"] = "BEFORE Record with Name=" + this.txtName.Text + ",Address" +
                                                        this.txtAddress.Text + ",Pin=" + this.txtPin.Text + ",Phone=" + this.txtPhone.Text + ",Fax=" + this.txtFax.Text + ",Email=" +
                                                        this.txtEmail.Text + ",Contact Person=" + this.txtContactPerson.Text + ",ERPCode=" + this.txtERPCode.Text;

                     #region  AssignToDropDown FOR ROUTE

                     Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown FOR ROUTE";
                     // Routes are keyed by outletid, which here is the customer id.
                     strInsertUpdateType = "select RouteId from RouteOutletMaster where outletid= ?";
                     cmd = new OdbcCommand(strInsertUpdateType, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("outletid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     object objCustRoute = cmd.ExecuteScalar();
                     if (objCustRoute != null && objCustRoute != System.DBNull.Value)
                     {
                        strReturn = objCustRoute.ToString();
                     }

                     if (strReturn != "" && strReturn != null)
                     {
                        this.ddlRoute.SelectedValue = strReturn;
                     }
                     this.dtMasterInfo.Rows.Add(new object[] {"ROUTEOUTLETMASTER", "RouteId", "", "ddlRoute", strReturn, ""});

                     #endregion
                  
                     // ViewState carries the table with its old values across postbacks; it is
                     // saved only when every step above succeeded.
                     this.ViewState["dtMasterInfo"] = this.dtMasterInfo;
                  }
                  catch (OdbcException odbce)
                  {
                     // Only ODBC errors are caught here; other exceptions go to the outer catch.
                     exp.WriteToLog("CustomerDetails ASPX.CS Class, Page_load Event", odbce.ToString());
                  }
               }
               else
               {
                  // New record: Delete is hidden and the update button is captioned Add.
                  this.btnDelete.Visible = false;
                  this.btnUpdate.Text = "Add";
                  this.lblMode.Text = "Add: New ";
                  // Every row starts with an empty OldValue, so any field the user fills will
                  // differ and be recorded by LogEntry in insert mode.
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Name", "", "txtName", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Address", "", "txtAddress", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Pin", "", "txtPin", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "TelePhone", "", "txtPhone", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "Fax", "", "txtFax", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "EmailId", "", "txtEmail", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "ContactPerson", "", "txtContactPerson", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "LicenceNo", "", "txtLicNo", "", "" });
                  this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "VisitFrequency", "", "txtVisitFrequency", "", "" });
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "ERPCode", "", "txtERPCode", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "Transfer", "", "chkTransfer", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"USERMASTER", "IsActive", "", "chkActive", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "", "" });
                  this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", "", "" });
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "AREA", "txtAreaID", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "ddlCustClass", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "ddlCustClass2", "", "" });
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "ddlCustGrp", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "ddlLicType", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "ddlOctroiZone", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "ddlSegment", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "ddlSubSegment", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "DefaultDistributorId", "", "cmbDistributor", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERMASTER", "groupfirmid", "", "ddlFirmList", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"ROUTEOUTLETMASTER", "RouteId", "", "ddlRoute", "", ""});
                  // CUSTOMERDIVISIONSALESMAN rows carry no ControlName, unlike the rows above.
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDIVISIONSALESMAN", "DivisionId", "", "", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDIVISIONSALESMAN", "UserId", "", "", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDIVISIONSALESMAN", "ParentIdList", "", "", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDIVISIONSALESMAN", "Salesman", "", "", "", ""});
                  this.dtMasterInfo.Rows.Add(new object[] {"CUSTOMERDIVISIONSALESMAN", "FromDate", "", "", "", ""});

                  // The MDM integration rows are added only when the MDM setting is TRUE.
                  if (this.isMDMAPPLICABLE)
                  {
                     this.dtMasterInfo.Rows.Add(new object[] {"ZYLEMCUSTOMERMDMINTEGRATION", "MDMID", "", "", "", ""});
                     this.dtMasterInfo.Rows.Add(new object[] {"ZYLEMCUSTOMERMDMINTEGRATION", "MDMLASTEDITDATE", "", "", "", ""});
                  }
                  // IsClosed is added last, after the optional MDM rows.
                  this.dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "", "" });
                  // Stored in ViewState as in the existing-customer path.
                  this.ViewState["dtMasterInfo"] = this.dtMasterInfo;
               }

               #endregion

               #region  Re Fill AfterReturning From SubMenus
            }

            else if (Session["Return"] != null && (Boolean)Session["Return"] == true)
            {
               // Runs on a postback after a sub-form has set Session Return to true: fillCombo
               // rebuilds the lists, so each stored selection is read again and reapplied. These
               // lookups set controls only and add no rows to dtMasterInfo.
               this.fillCombo();
               // A missing id (null) also passes this test; only an explicitly empty id skips it.
               if (Request.QueryString["id"] != "")
               {
                  try
                  {
                     string strReturn = "";
                     //*** Assign To DropDown For Branch From CustomerDetails Table
                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR BRANCH";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='BRANCH' and CustomerId= ?";
                     OdbcCommand cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     object objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlBranch.SelectedValue = objRouteBrID.ToString();
                     }

                     //*** Assign To DropDown For AREA From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR AREA";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='AREA' and  CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     object objAreaId = cmd.ExecuteScalar();
                     if (objAreaId != null && objAreaId != System.DBNull.Value)
                     {
                        // When no AREA row exists, Session AreaViewId keeps its earlier value, and
                        // that value is shown.
                        Session["AreaViewId"] = objAreaId.ToString();
                     }

                     this.txtAreaID.Text = (string)Session["AreaViewId"];
                     strReturn = "";
                     strReturn = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = (string)Session["AreaViewId"];
                     object oArea = cmd.ExecuteScalar();
                     if (oArea != null && oArea != System.DBNull.Value)
                     {
                        this.txtAreaName.Text = oArea.ToString();
                     }
                     //*** Assign To DropDown For CUSTOMERCLASS From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS' and  CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlCustClass.SelectedValue = objRouteBrID.ToString();
                     }
                     //*** Assign To DropDown For CUSTOMERGROUP From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERGROUP";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERGROUP' and CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlCustGrp.SelectedValue = objRouteBrID.ToString();
                     }

                     //*** Assign To DropDown For LICENCETYPE From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR LICENCETYPE";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='LICENCETYPE' and CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlLicType.SelectedValue = objRouteBrID.ToString();
                     }

                     //*** Assign To DropDown For OCTROIZONE From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR OCTROIZONE";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='OCTROIZONE' and CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlOctroiZone.SelectedValue = objRouteBrID.ToString();
                     }
                     //*** Assign To DropDown For CUSTOMERSEGMENT From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSEGMENT";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSEGMENT' and CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlSegment.SelectedValue = objRouteBrID.ToString();
                     }

                     //*** Assign To DropDown For CUSTOMERSUBSEGMENT From CustomerDetails Table

                     Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSUBSEGMENT";
                     strReturn = "";
                     strReturn = "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSUBSEGMENT' and CustomerId= ?";
                     cmd = new OdbcCommand(strReturn, conn);
                     cmd.CommandTimeout = 0;
                     cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                     objRouteBrID = cmd.ExecuteScalar();
                     if (objRouteBrID != null && objRouteBrID != System.DBNull.Value)
                     {
                        this.ddlSubSegment.SelectedValue = objRouteBrID.ToString();
                     }
                  }
                  catch (OdbcException odbce)
                  {
                     exp.WriteToLog("CustomerDetails ASPX.CS Class, Page_load Event", odbce.ToString());
                  }
               }

               // Cleared so that the reselection runs only once per return from a sub-form.
               Session["Return"] = null;
            }

            #endregion

            #region

            // Only an id that is present and empty stores the typed area id in session; a missing
            // id leaves the session value as it was.
            if (Request.QueryString["id"] == "")
            {
               Session["AreaViewId"] = this.txtAreaID.Text;
            }

            // On first load, a non-empty MDMID fills the form through AutoFillForm.
            if (!this.Page.IsPostBack && !(string.IsNullOrEmpty(Request.QueryString["MDMID"])))
            {
               this.AutoFillForm();
            }

            // On first load, a non-empty PartyId fills the form through AutoFill, after any MDM
            // fill.
            if (!this.Page.IsPostBack && !(string.IsNullOrEmpty(Request.QueryString["PartyId"])))
            {
               this.AutoFill();
            }

            #endregion
         }
         catch (Exception ee)
         {
            // Any other failure during setup ends up here; the controls keep whatever state they
            // had reached.
            exp.WriteToLog("CustomerDetails.aspx.cs :PageLoad ", ee.ToString());
         }
         finally
         {
            // Closes whichever conn is current, including the one reopened for the group lookups.
            if (conn.State == ConnectionState.Open)
            {
               conn.Close();
            }
         }

         #region

         XmlTextReader xtrTemp = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
         xtrTemp.WhitespaceHandling = WhitespaceHandling.None;
         // With no resolver, external references in the file are not fetched.
         xtrTemp.XmlResolver = null;
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load(xtrTemp);
         xtrTemp.Close();
         XmlNode rootNode = xmlDoc.DocumentElement;

         // Starts from the document root at level 1; the items of lbNodes are then compared with
         // fixed permission names.
         AddWithChildren(rootNode, 1);

         foreach (ListItem li in lbNodes.Items)
         {
            // Each matching name enables one button; other names are ignored, and buttons whose
            // names are absent keep their current state.
            switch (li.ToString())
            {
               
               case "Customer - AddBranch":
                  btnAddBranch.Enabled = true;
                  break;
               case "Customer - AddArea":
                  btnAddArea.Enabled = true;
                  break;
               // The Update right counts only when the id is not empty, and the Add right only
               // when it is exactly empty; both enable btnUpdate.
               case "Customer - Update":
                  if (Request.QueryString["id"] != "")
                  btnUpdate.Enabled = true;
                  break;
               case "Customer - Add":
                  if (Request.QueryString["id"] == "")
                  btnUpdate.Enabled = true;
                  break;
               case "Customer - Delete":
                  btnDelete.Enabled = true;
                  break;
               case "Customer - AddCustomerClass":
                  btnAddCustomerClass.Enabled = true;
                  break;
               case "Customer - AddCustomerClass2":
                  btnAddCustClass2.Enabled = true;
                  break;
               case "Customer - AddLicenseType":
                  btnAddLicenseType.Enabled = true;
                  break;
               case "Customer - AddOctroi":
                  btnAddOctroi.Enabled = true;
                  break;
               case "Customer - AddCustomerGroup":
                  btnAddCustomerGroup.Enabled = true;
                  break;
               case "Customer - AddGroupFirm":
                  btnAddGroupFirm.Enabled = true;
                  break;
               case "Customer - AddSegment":
                  btnAddSegment.Enabled = true;
                  break;
               case "Customer - AddSubSegment":
                  btnAddSubSegment.Enabled = true;
                  break;
            }
         }

         // Buffering the output and setting an expiry in the past with no-cache keeps the browser
         // from showing a stored copy of the page.
         Response.Buffer = true;
         Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
         Response.Expires = 0;
         Response.CacheControl = "no-cache";

     #endregion
      }
   }
}
