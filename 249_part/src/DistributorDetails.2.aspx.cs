/*
 * Handles the save, cancel, delete and add-lookup buttons of a distributor detail popup, working
 * against the database mostly through ODBC, with SqlClient used for two lookups in the delete
 * path. Save first checks that the alias and ERP code are unique, then records audit entries
 * around a call to UpdateMaster and, when the session holds a ClientId, inserts or updates a
 * DistributorAdditionalInformation row built from session values. Delete asks a SQL function
 * whether the distributor is still referenced and, if not, removes its dependent rows in one ODBC
 * transaction with audit entries before and after each step. The page fields UPC, UFV, IsActive,
 * IsValidated and strValidatedFromDate are set before UpdateMaster runs, and errLabel acts as the
 * shared success flag. An empty errLabel at the end makes the page write script that clicks the
 * opener's btnSelectedRecord and closes the popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using prjGridNavigator;

public partial class DistributorDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Save handler for both add and update. The query-string Id chooses the mode, and a message
    /// left in errLabel keeps the popup open for the user to read.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // pId starts at "0" and only changes in update mode. rslt stays true unless UpdateMaster
        // reports a failure.
        string pId = "0", strLogID, strPass, strSql1, strLabelName;
        bool rslt = true;

        strLabelName = string.Empty;

        try
        {
            // The label name is used below with its last two characters cut off (Substring(0,
            // Length - 2)). A name shorter than two characters makes Substring throw, and the
            // catch then shows that exception text in errLabel.
            strLabelName = dmGen.getLabelName("DISTRIBUTOR");
            // These labels must be cleared first, because the finally block treats an empty
            // errLabel as success and closes the window.
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            lblUpdateMessage.Text = "";


            // A blank login or password falls back to uid rather than being left empty.
            if (txtLogin.Text == "")
                strLogID = uid;
            else
                strLogID = txtLogin.Text.Trim();
            if (txtPassword.Text == "")
                strPass = uid;
            else
                strPass = txtPassword.Text.Trim();

            // '0' means add and '1' means update. Later branches compare against '0' only, so any
            // other value behaves as update.
            char formMode = '0';



            // An Id parameter that is absent comes back as null, which is not equal to "", so it
            // also selects update mode. pId is then null, and the `?? string.Empty` below sends an
            // empty string in its place.
            if (Request.QueryString["Id"] != "")
            {
                formMode = '1';
                pId = Request.QueryString["Id"];
            }


            // The radio list is exclusive: index 1 sets only UPC, index 2 sets only UFV, and index
            // 0 or no selection (-1) leaves both false.
            if (rbtlUPC.SelectedIndex == 1)
                UPC = true;
            else
                UPC = false;

            if (rbtlUPC.SelectedIndex == 2)
                UFV = true;
            else
                UFV = false;

            if (chkActive.Checked == true)
                IsActive = true;
            else
                IsActive = false;
            if (chkIsValidated.Checked == true)
                IsValidated = true;
            else
                IsValidated = false;
            // The validated-from date is taken from the label text. The else branch would supply
            // today's date formatted as dd-MMM-yyyy.
            if (lblFromDt.Text.Length >= 0)
                strValidatedFromDate = lblFromDt.Text;
            else
                strValidatedFromDate = DateTime.Now.ToString("dd-MMM-yyyy");


            // Both uniqueness checks share one short-lived connection. Each reader is disposed by
            // its using block before the next command runs.
            bool aliasExists, erpCodeExists;
            using (OdbcConnection conCheck = new OdbcConnection(strConn))
            {
                conCheck.Open();

                // In update mode the row's own id is excluded, so a distributor can be saved again
                // with its current alias without tripping the duplicate check.
                if (formMode == '0')
                    strSql1 = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS=?";
                else
                    strSql1 = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS=? and id <> ?";

                // ODBC parameters are positional: each AddWithValue fills the next ? marker in
                // order, and the "?" name is ignored. The parameters must therefore be added in
                // the same order as the markers.
                OdbcCommand cmdAlias = new OdbcCommand(strSql1, conCheck);
                cmdAlias.Parameters.AddWithValue("?", txtAlias.Text.Trim());
                if (formMode != '0')
                    cmdAlias.Parameters.AddWithValue("?", pId ?? string.Empty);
                using (OdbcDataReader dr1 = cmdAlias.ExecuteReader())
                {
                    aliasExists = dr1.HasRows;
                }

                // ERP codes are checked against USERMASTER rows of type '3'. In update mode the
                // subquery finds the user linked to this distributor and excludes it from the
                // match.
                if (formMode == '0')
                    strSql1 = "SELECT ID FROM USERMASTER WHERE ERPCODE=? and type = '3'";
                else
                    strSql1 = "SELECT ID FROM USERMASTER WHERE ERPCODE=? and type = '3' and id <> (select userid from DISTRIBUTORMASTER where id=?)";

                OdbcCommand cmdErp = new OdbcCommand(strSql1, conCheck);
                cmdErp.Parameters.AddWithValue("?", txtERPCode.Text.Trim());
                if (formMode != '0')
                    cmdErp.Parameters.AddWithValue("?", pId ?? string.Empty);
                using (OdbcDataReader dr2 = cmdErp.ExecuteReader())
                {
                    erpCodeExists = dr2.HasRows;
                }
            }

            // The alias check wins over the ERP check, so only one message is shown. Either
            // message leaves errLabel set, which skips the save and keeps the popup open.
            if (aliasExists)
            {
                errLabel.Text = "Alias Already Exist";
            }
            else if(erpCodeExists)
            {
                errLabel.Text = "ERPCode Already Exist";
            }    
                
            else
            {

                string areaViewId;
                // Session must hold AreaViewId as a string and flagIsDiffImport as a bool. A
                // missing flagIsDiffImport makes the unboxing cast throw, and the catch reports it
                // in errLabel.
                areaViewId = ((string)Session["AreaViewId"]);
                bool flagIsDiffImport = ((bool)Session["flagIsDiffImport"]);

                AreaTree ae = this.areaObj;
                string AppSetting = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];          
                string SessionID = Session.SessionID;
                string UserID = (string)Session["UserId"];
                string eB4Op = (string)Session["valuesBeforeOperation"];
                DateTime changeDate = DateTime.Now;
                // Writes the before-operation snapshot kept in session to the audit log before
                // anything is changed.
                ae.AddToAuditLog(AppSetting, SessionID, UserID, eB4Op, changeDate.ToString("MM/dd/yyyy hh:mm:ss"));

                // Marks the start of the operation in the monthly audit table. A matching "Logging
                // out" entry is written after UpdateMaster.
                if (formMode == '0')
                {
                    WriteToSelsalixAuditLog("Logging in for Distributor Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Distributor Update");
                }

                // UpdateMaster performs the actual insert or update and returns false on failure.
                // Everything after this depends on that result.
                rslt = UpdateMaster();

                // Builds the after-state text for the audit log. The password is written as
                // asterisks, so the real value never reaches the log.
                valuesAfterOperation = "After Update In DistributorDetails with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",LoginId=" + strLogID + ",Password=******" + ",Email=" + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Alias=" + txtAlias.Text.Trim() + ",ERPCode=" + txtERPCode.Text.Trim() + ",ERPCode=" + IsActive + ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text + ",ReportingERPCode=" + txtDealerReportingErpCode.Text;

                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // On success the after-state is logged and the operation is closed with a plain
                // "Logging out" entry.
                if (rslt)
                {
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    if (formMode == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Update");
                    }

                }
                else
                {
                    // On failure a fixed error text is logged and errLabel is set. That keeps the
                    // popup open and shows the add or update failure message.
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Distributor master", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    if (formMode == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Add with Exception.");
                        errLabel.Text = "Error while Adding " + strLabelName.Substring(0, strLabelName.Length - 2) + ".";
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Update with Exception.");
                        errLabel.Text = "Error while Updating " + strLabelName.Substring(0, strLabelName.Length - 2) + ".";
                    }
                }

                // After a successful add, errLabel is filled with a prompt on purpose so that the
                // finally block does not close the window. The two panels then become visible so
                // the user can go on to enter file-type settings and alert details.
                if (formMode == '0')
                {
                    if (rslt == true)
                    {
                        lblUpdateMessage.Text = strLabelName.Substring(0, strLabelName.Length - 2) + " Added Succesfully.";
                        errLabel.Text = "Fill " + strLabelName.Substring(0, strLabelName.Length - 2) + " File Type Settings And Alert Details";
                        pnlDistAddInfo.Visible = true;
                        pnlDistFileTypeSettings.Visible = true;
                    }
                }

                // The additional-information row is written only when ClientId is in session and
                // not empty. All of its values come from session keys (DistributorId, ClientId,
                // WarehouseID, LogID, Pass).
                if (Session["ClientId"] != null && ((string)Session["ClientId"]) != "")
                {


                    string[] strSqlParams;
                    if (formMode == '0')
                    {
                        // The insert lists no columns, so its values follow the table's column
                        // order: three parameters, a literal empty string, then two more. The
                        // array below must match the order of the ? markers.
                        strSql = "Insert Into DistributorAdditionalInformation Values(?,?,?,'',?,?)";
                        strSqlParams = new string[] { (string)Session["DistributorId"], (string)Session["ClientId"], (string)Session["WarehouseID"], (string)Session["LogID"], (string)Session["Pass"] };


                    }
                    else
                    {
                        // Uses the page-level con field only for this existence check and closes
                        // it straight after. The finally block closes it again if an exception
                        // leaves it open.
                        con.Open();

                        OdbcCommand myCommandForUpdate = new OdbcCommand("select Distributorid from DistributorAdditionalInformation where distributorid=?", con);
                        myCommandForUpdate.Parameters.AddWithValue("?", ((string)Session["DistributorId"]) ?? string.Empty);
                        // ExecuteScalar returns null when no row matches. That null, like an empty
                        // result, leads to the insert branch.
                        String script1 = (String)myCommandForUpdate.ExecuteScalar();

                        // If a row for this distributor already exists it is updated; otherwise it
                        // is inserted, the same as in add mode.
                        if (script1 != null && script1 != "")
                        {
                            strSql = "update dbo.DistributorAdditionalInformation set ClientID = ?, WarehouseId=?, UserID = ?, Password=? where DistributorId =?";
                            strSqlParams = new string[] { (string)Session["ClientId"], (string)Session["WarehouseID"], (string)Session["LogID"], (string)Session["Pass"], (string)Session["DistributorId"] };
                        }
                        else
                        {
                            strSql = "Insert Into DistributorAdditionalInformation Values(?,?,?,'',?,?)";
                            strSqlParams = new string[] { (string)Session["DistributorId"], (string)Session["ClientId"], (string)Session["WarehouseID"], (string)Session["LogID"], (string)Session["Pass"] };
                        }

                        con.Close();

                    }



                    // The write runs on its own connection built from configuration. Each null
                    // session value becomes an empty string, because a null parameter value would
                    // not be sent.
                    using (OdbcConnection conInfo = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                    {
                        conInfo.Open();
                        OdbcCommand cmdInfo = new OdbcCommand(strSql, conInfo);
                        foreach (string strParam in strSqlParams)
                        {
                            cmdInfo.Parameters.AddWithValue("?", strParam ?? string.Empty);
                        }
                        cmdInfo.ExecuteNonQuery();
                    }

                }

            }
            // Reached after a save attempt or a validation message. If an exception is thrown, the
            // catch runs instead and the before-values stay in session.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception Ex)
        {
            // Any exception's message is shown to the user, and because errLabel is then non-empty
            // the window stays open.
            errLabel.Text = Ex.Message;
        }

        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // Success path: the two scripts make the opener refresh through its btnSelectedRecord
            // button and then close this popup.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }

    }

    /// <summary>
    /// Closes the popup through client script and drops the before-operation snapshot so it cannot
    /// leak into a later save.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");

        Session.Remove("valuesBeforeOperation");
    }



    /// <summary>
    /// Fills the branch, distributor-group and distributor-type dropdowns and adds a "Select"
    /// placeholder at index 0 of each list.
    /// </summary>
    private void fillCombo()
    {


        // Stores error location and position in session so a shared error page can report where a
        // failure happened.
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before fillCombo()";

        try
        {
            // The branch list joins two sets. The first holds branches of users whose area appears
            // in AreaParentList under any area mapped to the login, matched by a LIKE substring on
            // AreaParentId. The second holds branches that no pcustomer row refers to.
            ddlBranch.DataSource = dmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))) union SELECT * FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer   where branchid is not null) and groupid='branch'  order by name");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder text reuses the branch label with its last two characters removed,
            // so it matches the wording of the label.
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

            ddlDistributorGroup.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorGroup' order by name");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            ddlDistributorGroup.Items.Insert(0, "Select Group");

            ddlDistributorType.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorType' order by name");
            ddlDistributorType.DataTextField = "Name";
            ddlDistributorType.DataValueField = "id";
            ddlDistributorType.DataBind();
            ddlDistributorType.Items.Insert(0, "Select Distributor Type");
            
        }
        catch (OdbcException Ex)
        {
            // Only OdbcException is caught and logged here. Any other exception passes up to the
            // caller.
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", Ex.ToString());
        }

    }



    /// <summary>
    /// Delete handler. It refuses when the distributor is still referenced elsewhere; otherwise it
    /// removes related rows and then the distributor inside one ODBC transaction.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        // This local con hides the page-level con field, so every con in this method refers to the
        // local connection. conn is a separate SqlClient connection used for lookups only.
        OdbcConnection con = new OdbcConnection();
        SqlConnection conn = new SqlConnection(strSqlConn);
        try
        {
            OdbcCommand myCommand = new OdbcCommand();
            OdbcTransaction myTrans = null;

            errLabel.Text = "";
            lblUpdateMessage.Text = "";

            // A missing Id becomes an empty string and is passed as that to every query below.
            string distributorId = Request.QueryString["Id"] ?? string.Empty;

            try
            {
            // Layered handling: the inner catch rolls back on an OdbcException, the middle finally
            // always closes con and clears the snapshot, and the outer catch and finally log the
            // error and close con again if needed.
            try
            {


                con.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                con.Open();
                // Every delete runs through myCommand, which is bound to this transaction. The
                // lookups on conn are not part of it.
                myTrans = con.BeginTransaction();
                myCommand.Connection = con;
                myCommand.Transaction = myTrans;

                conn.Open();
                // The function's result decides whether deletion may go ahead. chk starts at 1, so
                // an empty result is treated as "still referenced" and blocks the delete.
                SqlCommand myCommand1 = new SqlCommand("select dbo.DELETEDISTRIBUTORRECORD(@Id)", conn);
                myCommand1.Parameters.AddWithValue("@Id", distributorId);
                SqlDataReader dr = myCommand1.ExecuteReader();

                int chk = 1;
                while (dr.Read())
                {
                    chk = int.Parse(dr[0].ToString());
                }
                conn.Close();

                // Only a value of exactly 1 blocks the delete. Any other integer lets the cascade
                // run, and if several rows come back the last one read decides.
                if (chk == 1)
                {
                    errLabel.Text = "Distributor Already Exist in Other Tables.";
                }
                else
                {

                    WriteToSelsalixAuditLog("Logging in for Distributor Delete");

        // Reads the distributor's UnkCustomerId and UnkItemId, which are used below to remove the
        // related customer, item and their linked rows.
        SqlCommand myCommand56 = new SqlCommand("select UnkCustomerId, UnkItemId from DISTRIBUTORMASTER where id = @Id", conn);
        myCommand56.Parameters.AddWithValue("@Id", distributorId);

        // A CommandTimeout of 0 means the command waits with no time limit.
        myCommand56.CommandTimeout = 0;
        conn.Open();
        SqlDataReader dr6 = myCommand56.ExecuteReader();

        while (dr6.Read())
        {
            string strDelSql;

            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
            // Each delete step follows the same pattern: log the before-snapshot, run the delete,
            // then log an after-value text.
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // This runs before CUSTOMERMaster is deleted because it finds the UserId through
            // customermaster. Deleting the customer first would make the subquery return nothing.
            strDelSql = "DELETE FROM USERMASTER WHERE Id= (select UserId from customermaster where id=?)";

            valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
            myCommand.CommandText = strDelSql;
            // The command object is reused for every step, so old parameters must be cleared
            // first. Otherwise the extra values would no longer line up with the ? markers.
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkCustomerId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for UserAlertDetails";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Same ordering rule as the UserMaster step: this also depends on the customermaster
            // row that is deleted next.
            strDelSql = "DELETE FROM UserAlertDetails WHERE UserId= (select UserId from customermaster where id=?)";

            valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkCustomerId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            
            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for CUSTOMERMaster";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            strDelSql = "DELETE FROM CUSTOMERMaster WHERE Id=?";

            valuesAfterOperation = "After Deleted Record From CUSTOMERMaster with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkCustomerId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for ITEMMaster";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            // The item row is removed using the UnkItemId read from the same distributor row.
            strDelSql = "DELETE FROM ITEMMaster WHERE Id=?";

            valuesAfterOperation = "After Deleted Record From ITEMMaster with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkItemId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for PCUSTOMER";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            // PCUSTOMER rows are matched by CustomerId using the same UnkCustomerId.
            strDelSql = "DELETE FROM PCUSTOMER WHERE CustomerId=?";


            valuesAfterOperation = "After Deleted Record From PCUSTOMER with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkCustomerId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for PITEM";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            // PITEM rows are matched by ItemId using the same UnkItemId.
            strDelSql = "DELETE FROM PITEM WHERE ItemId=?";

            valuesAfterOperation = "After Deleted Record From PITEM with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", dr6["UnkItemId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                  
        }

        // Closing conn also ends the dr6 reader, so the same connection can be reopened for the
        // next reader.
        conn.Close();

        // Each sales representative of the distributor has its user and its customer mappings
        // removed row by row, while the representatives themselves are deleted by DistributorID.
        SqlCommand myCommand6 = new SqlCommand("select UserId,ID from DistributorSalesRepresentativeMaster where DistributorID = @Id", conn);
        myCommand6.Parameters.AddWithValue("@Id", distributorId);

        myCommand6.CommandTimeout = 0;
        conn.Open();
        SqlDataReader dr7 = myCommand6.ExecuteReader();

        while (dr7.Read())
        {
            string strDelSql;

            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for USERMASTER";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            strDelSql = "DELETE FROM USERMASTER WHERE ID=?";

            valuesAfterOperation = "After Deleted Record From USERMASTER with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            // The user removed here is the representative's own login, taken from the UserId
            // column of the current row.
            myCommand.Parameters.AddWithValue("?", dr7["UserId"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeCustomerMapping";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            strDelSql = "DELETE FROM DistributorSalesRepresentativeCustomerMapping WHERE DistributorSalesRepresentativeMasterID=?";

            valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeCustomerMapping with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            // Mappings are keyed by the representative's ID, not by the distributor id.
            myCommand.Parameters.AddWithValue("?", dr7["ID"].ToString());
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

   
            //Audit Trail
            Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeMaster";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
            // Deletes by DistributorID, so the first pass of the loop already removes every
            // representative of this distributor; later passes match no rows.
            strDelSql = "DELETE FROM DistributorSalesRepresentativeMaster WHERE DistributorID=?";

            valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeMaster with Id" + uid;
            myCommand.CommandText = strDelSql;
            myCommand.Parameters.Clear();
            myCommand.Parameters.AddWithValue("?", distributorId);
            myCommand.ExecuteNonQuery();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


        }


        string strDelSql1;

        // The distributor-level rows are deleted from here on, after its customers, items and
        // representatives have been handled.
        strDelSql1 = "DELETE FROM PDISTRIBUTOR WHERE DISTRIBUTORID= ?";
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", distributorId);
        myCommand.ExecuteNonQuery();

        //Audit Trail
        Session["ErrorPosition"] = "Before DELETE Query for DistributorDetails";
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        strDelSql1 = "DELETE FROM DistributorDetails WHERE DistributorId=?";

        valuesAfterOperation = "After Deleted Record From DistributorDetails with DistributorId" + Request.QueryString["Id"];
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", distributorId);
        myCommand.ExecuteNonQuery();

        //Audit Trail
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        

        //Audit Trail
        Session["ErrorPosition"] = "Before DELETE Query for DistributorMaster";
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
 
        // The DistributorMaster row itself is deleted after its DistributorDetails row.
        strDelSql1 = "DELETE FROM DistributorMaster WHERE Id=?";

        valuesAfterOperation = "After Deleted Record From DistributorMaster with DistributorId" + Request.QueryString["Id"];
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", distributorId);
        myCommand.ExecuteNonQuery();

        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        

        //Audit Trail
        Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        // Deletes the UserMaster row whose id equals the page's uid field; a null uid becomes an
        // empty string.
        strDelSql1 = "DELETE FROM UserMaster WHERE Id=?";

        valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", uid ?? string.Empty);
        myCommand.ExecuteNonQuery();

        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        

        //Audit Trail
        Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSITEMMASTER";
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        // Removes the distributor's item and customer lists, both matched by DISTRIBUTORID.
        strDelSql1 = "DELETE FROM DISTRIBUTORSITEMMASTER WHERE DISTRIBUTORID=?";

        valuesAfterOperation = "After Deleted Record From DISTRIBUTORSITEMMASTER with Id" + Request.QueryString["Id"];
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", distributorId);
        myCommand.ExecuteNonQuery();

        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


        //Audit Trail
        Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSCUSTOMERMASTER";
        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        strDelSql1 = "DELETE FROM DISTRIBUTORSCUSTOMERMASTER WHERE DISTRIBUTORID=?";

        valuesAfterOperation = "After Deleted Record From DISTRIBUTORSCUSTOMERMASTER with Id" + Request.QueryString["Id"];
        myCommand.CommandText = strDelSql1;
        myCommand.Parameters.Clear();
        myCommand.Parameters.AddWithValue("?", distributorId);
        myCommand.ExecuteNonQuery();

        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        
        
        // Commit happens only after every ODBC delete has succeeded. An OdbcException before this
        // point rolls back all of them together.
        myTrans.Commit();
                    //log table...
                    dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");

                    WriteToSelsalixAuditLog("Logging out for Distributor Delete");
        }

        // Reached in both branches, so the first reader is always closed and conn shut whether or
        // not the delete ran.
        dr.Close();
        conn.Close();

            }

            catch (OdbcException Ex)
            {
                // myTrans is still null if the failure came before BeginTransaction, so the
                // rollback is guarded.
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                WriteToSelsalixAuditLog("Logging out for Distributor Delete With Exception");
                // The error text is both written to the response and placed in errLabel. A
                // non-empty errLabel stops the popup from closing below.
                Response.Write("Can't Delete Record !" + Ex.Message.ToString());
                errLabel.Text = "Can't Delete Record !" + Ex.Message.ToString();
            }
        }
        finally
        {
            // Runs whether the delete succeeded, was blocked or failed, so the local connection is
            // closed and the before-snapshot is cleared in every case.
            con.Close();

            Session.Remove("valuesBeforeOperation");
        }


        // Closes the popup and refreshes the opener only after a completed delete. A blocked
        // delete or an error has set errLabel.
        if (errLabel.Text == "")
        { 
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");    
        
        
        }

        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Opens a 400x200 popup through client script and loads the given URL into it. The URL is
    /// placed inside a single-quoted JavaScript literal, so it must not contain a single quote.
    /// </summary>
    private void GetScript(string contents)
    {
        string scriptText;

        scriptText = "<Script language=javascript>" + "mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');" + "mywin.location.href='" + contents + "';" + "mywin.focus();</script>";

        Response.Write(scriptText);


    }

    private void btnAddBranch_Click(object sender, System.EventArgs e)
    {
        // Opens the add page for the BRANCH group with an empty ID.
        string str = "AddNew.aspx?Group=BRANCH&ID=";
        GetScript(str);
    }
    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        // Opens the area add page for the AREA group with an empty ID.
        string str = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(str);
    }

    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Writes one row to a month-specific audit table named SelsalixAuditLog_ followed by the year
    /// and a two-digit month. The table is created when it does not exist yet.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql1 = string.Empty;
        try
        {
            string strCurrYrMth;
            string strTblCnt;

            // Builds the yyyyMM suffix on the server. Month 3 has length 1, so '0' + '3' becomes
            // '03'; month 11 has length 2 and is used as '11'.
            strCurrYrMth = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // ReturnScaler returns the count as text, so the comparison below is against the
            // string "0".
            strTblCnt = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrYrMth + "'");

            if (strTblCnt == "0")
            {
                // When the month's table is missing, a stored procedure is asked to create it from
                // the SelsalixAuditLog base name before the insert runs.
                strSql1 = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql1);
            }

            // The table name is concatenated in, but every value is a positional parameter.
            // OperationType, BeforeValue and AfterValue are written as empty literals, and the
            // time comes from the server's getdate().
            strSql1 = "insert into  SelsalixAuditLog_" + strCurrYrMth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,'','','',?,?)";
            using (OdbcConnection conLog = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                conLog.Open();
                OdbcCommand cmdLog = new OdbcCommand(strSql1, conLog);
                cmdLog.Parameters.AddWithValue("?", strLoginId ?? string.Empty);
                cmdLog.Parameters.AddWithValue("?", Request.QueryString["Id"] ?? string.Empty);
                // The control name is the page's file name taken from the request path.
                cmdLog.Parameters.AddWithValue("?", System.IO.Path.GetFileName(Request.Path) ?? string.Empty);
                cmdLog.Parameters.AddWithValue("?", ChangeDescription ?? string.Empty);
                cmdLog.Parameters.AddWithValue("?", ((string)Session["IPAddress"]) ?? string.Empty);
                cmdLog.Parameters.AddWithValue("?", Session.SessionID ?? string.Empty);
                cmdLog.ExecuteNonQuery();
            }
        }
        catch (Exception Ex)
        {
            // Every exception is logged and swallowed here, so a failure to write the audit row
            // never interrupts the save or delete that called this method.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", Ex.ToString());
        }
    }
}
