/*
 * Restores a saved favourite sales report into the page's controls and rebuilds its filter
 * criteria. It also moves grouping items between the available list and the row and column lists.
 * FillSalesControlsFromFavCriteria cuts the favourite's criteria string into keyed parts and
 * replays them by selecting items and calling the same click handlers a user would trigger, so
 * those handlers' checks and session updates also apply on restore. Filter criteria come either
 * from a stored control-value string or, when that is empty, from CreateCriteriaFromWhere parsing
 * the saved WHERE text; both paths end in the session grpList table and lstCriteria. The methods
 * share mainConnection, the query and lookupCommand fields, the dataTable field and the isPresent
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace pridaTia
{
    public partial class SalesAnalysis : Page, IRequiresSessionState
    {
        /// <summary>
        /// Loads the favourite whose Id equals strPassedFavId and sets grouping, date, option and
        /// criteria controls from it. Any exception, such as one from an absent key or an
        /// unparsable flag, is caught and logged. Controls set before the failure keep their new
        /// values and later ones are left as they were.
        /// </summary>
        private void FillSalesControlsFromFavCriteria(string strPassedFavId)
        {
            string parameter = string.Empty;
            string remaining = "";
            string fromDate = "";
            string toDate = "";
            try
            {
                // Opened here because the lookups below, and the handlers they call, run commands
                // on this connection.
                if (mainConnection.State == ConnectionState.Closed)
                    mainConnection.Open();
                objFavouriteReport = new CLImport.ImportXmlData.FavouriteReport();
                CLImport.ImportXmlData importXmlData = new CLImport.ImportXmlData();
                objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
                // The favourites are reread from XML on every call, replacing the empty list
                // created just before.
                objFavouriteList = importXmlData.ReadToFavouriteReportXml();
                string criteria = "";
                string criteriaControlValue = "";
                // The loop has no break, so if several favourites share the Id the last one wins.
                // If none matches, criteria stays empty and the first Substring below gets a
                // negative length and throws into the catch.
                foreach (CLImport.ImportXmlData.FavouriteReport favouriteReport in objFavouriteList)
                {
                    if (strPassedFavId.Equals(favouriteReport.Id))
                    {
                        criteria = favouriteReport.Criteria;
                        criteriaControlValue = favouriteReport.CriteriaControlValue.Trim();
                    }
                }
                // The criteria is a series of KEY:value parts in a fixed order. Each step takes
                // the text after the first colon up to the first space, then cuts remaining so it
                // starts at the next key. The first key's name is not checked. For K:CUSTOMER,ITEM
                // COL:..., start is 2 and the space is at 15, so length 13 gives CUSTOMER,ITEM. A
                // key that is absent makes IndexOf return -1 and Remove throw.
                remaining = criteria;
                int start = remaining.IndexOf(":") + 1;
                int length = remaining.IndexOf(" ") - start;
                string rowGroups = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("COL:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string columnGroups = remaining.Substring(start, length).Trim();
                // WHERE is the one value that may hold spaces, because it runs up to the ORDER:
                // key instead of the next space. ORDER: does not match inside ORDERBY:, since no
                // colon follows ORDER there.
                remaining = remaining.Remove(0, remaining.IndexOf("WHERE:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf("ORDER:") - start;
                string whereCondition = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("ORDER:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("HAVING:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string having = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("DATA:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string dataClause = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("INVTP:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string invoiceType = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("TOPCLAUSE:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string topClause = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("SUBTOTAL:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string subTotalBy = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("ORDERBY:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string orderBy = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("VALUEQTY:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string valueQty = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("SALESMAN:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("TRANSFER:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string transfer = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("ACTIVE:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string active = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("ADDDETAILS:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string additionalDetails = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("INCLUDEVALIDATION:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string includeValidation = remaining.Substring(start, length).Trim();
                remaining = remaining.Remove(0, remaining.IndexOf("INCLUDEPROMOTION:"));
                start = remaining.IndexOf(":") + 1;
                length = remaining.IndexOf(" ") - start;
                string includePromotion = remaining.Substring(start, length).Trim();
                // SALEDATAFOR takes everything after its colon to the end of the string,
                // untrimmed.
                remaining = remaining.Remove(0, remaining.IndexOf("SALEDATAFOR:"));
                string saleDataFor = remaining.Remove(0, remaining.IndexOf(":") + 1);
                remaining = "";
                // Row groups are stored as control ids. Each is mapped through REPORTCONTROLMASTER
                // to its parameter. Only parameters not already in lstRows are selected in
                // lstGroup and added, and the Contains test compares a ListItem whose text and
                // value both equal the parameter.
                foreach (string rowControlId in rowGroups.Split(','))
                {
                    // ODBC binds ? placeholders by position, so the name given to the parameter
                    // plays no part in matching.
                    query = "select parameter from reportcontrolmaster where controlid=?";
                    lookupCommand = new OdbcCommand(query, mainConnection);
                    lookupCommand.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = rowControlId;
                    parameter = (string)lookupCommand.ExecuteScalar();
                    if (!lstRows.Items.Contains(new System.Web.UI.WebControls.ListItem(parameter)))
                    {
                        lstGroup.SelectedValue = parameter;
                        // Null sender and arguments are fine because the row handler reads only
                        // page controls and fields, and going through it keeps its SALESVALUE and
                        // alias checks.
                        btnAddRows_Click((object)null, (EventArgs)null);
                    }
                }
                // Column groups are stored as values and fed straight to the column handler, with
                // no duplicate test here.
                foreach (string columnGroup in columnGroups.Split(','))
                {
                    lstGroup.SelectedValue = columnGroup;
                    btnAddCol_Click((object)null, (EventArgs)null);
                }
                // Order-by entries are selected in lstRows, so they rely on the row step above
                // having added them.
                foreach (string orderByGroup in orderBy.Split(','))
                {
                    lstRows.SelectedValue = orderByGroup;
                    btnOrderBy_Click((object)null, (EventArgs)null);
                }
                // Split always yields at least one element, so this branch always runs and only
                // the first subtotal group is restored.
                string[] subTotalGroups = subTotalBy.Split(',');
                if (subTotalGroups.Length > 0)
                {
                    lstRows.SelectedValue = subTotalGroups[0];
                    btnSubTotalBy_Click((object)null, (EventArgs)null);
                }
                // The date option is recovered from the placeholder tokens in the WHERE text. The
                // tests run in this order, and the first match picks a cmbOption index from 0 to 7
                // and runs the change handler to apply it.
                if (whereCondition.Contains("{frmn} and VoucherDate<={tomn}"))
                {
                    cmbOption.SelectedIndex = 0;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{fryr} and VoucherDate<={toyr}"))
                {
                    cmbOption.SelectedIndex = 1;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{frpmn} and VoucherDate<={topmn}"))
                {
                    cmbOption.SelectedIndex = 2;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{frpyr} and VoucherDate<={topyr}"))
                {
                    cmbOption.SelectedIndex = 3;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{frndt,-"))
                {
                    cmbOption.SelectedIndex = 4;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{frwk} and VoucherDate<={towk}"))
                {
                    cmbOption.SelectedIndex = 5;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("{frpwk} and VoucherDate<={topwk}"))
                {
                    cmbOption.SelectedIndex = 6;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else if (whereCondition.Contains("day(voucherdate)<="))
                {
                    cmbOption.SelectedIndex = 7;
                    cmbOption_SelectedIndexChanged((object)null, (EventArgs)null);
                }
                else
                {
                    // No placeholder matched, so the dates are read as literal text: 11 characters
                    // starting 3 past each operator, skipping its two characters and one more.
                    // With >= at index 20, the from-date is characters 23 through 33. Option 8 is
                    // set and the labels filled without calling the change handler.
                    fromDate = whereCondition.Substring(whereCondition.IndexOf(">=") + 3, 11);
                    toDate = whereCondition.Substring(whereCondition.IndexOf("<=") + 3, 11);
                    cmbOption.SelectedIndex = 8;
                    lblFromDt.Text = fromDate;
                    lblToDt.Text = toDate;
                }
                txtHaving.Text = having;
                // Only these four stored values change the dropdown, and SALE-FREE maps to the
                // SALEFREE item. Any other value leaves the current selection.
                if (dataClause == "SALE")
                    ddlDataClause.SelectedValue = "SALE";
                else if (dataClause == "FREE")
                    ddlDataClause.SelectedValue = "FREE";
                else if (dataClause == "SALE-FREE")
                    ddlDataClause.SelectedValue = "SALEFREE";
                else if (dataClause == "RETURN")
                    ddlDataClause.SelectedValue = "RETURN";
                // The remaining stored strings are used directly as dropdown values and text.
                ddlInvTP.SelectedValue = invoiceType;
                TextBox7.Text = topClause;
                ddlValueQty.SelectedValue = valueQty;
                ddlTransfer.SelectedValue = transfer;
                ddlActive.SelectedValue = active;
                // bool.Parse accepts only True or False, ignoring case. Anything else throws
                // FormatException into the catch, leaving this and the later controls unset.
                chkAdditionalDetails.Checked = bool.Parse(additionalDetails);
                chkIncludeDateValidation.Checked = bool.Parse(includeValidation);
                chkIncludePromotion.Checked = bool.Parse(includePromotion);
                ddlSalesfor.SelectedValue = saleDataFor;
                if (mainConnection.State == ConnectionState.Closed)
                    mainConnection.Open();
                // A stored control-value string takes priority, and the WHERE text is parsed only
                // when it is empty.
                if (criteriaControlValue != null && criteriaControlValue != "")
                {
                    // Entries are separated by <> and each reads name:id1,id2, where the name is
                    // the text before the first colon. An entry with no colon makes IndexOf return
                    // -1 and Substring throw.
                    foreach (string controlEntry in criteriaControlValue.Split(new string[1] { "<>" }, StringSplitOptions.None))
                    {
                        string controlName = controlEntry.Substring(0, controlEntry.IndexOf(':'));
                        string controlValues = controlEntry.Substring(controlEntry.IndexOf(':') + 1);
                        if (controlName.ToUpper() == "DIVISION")
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLID=?";
                            lookupCommand = new OdbcCommand(query, mainConnection);
                            lookupCommand.Parameters.Add(new OdbcParameter("CONTROLID", OdbcType.VarChar)).Value = controlName;
                        }
                        else
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLID=?";
                            lookupCommand = new OdbcCommand(query, mainConnection);
                            lookupCommand.Parameters.Add(new OdbcParameter("CONTROLID", OdbcType.VarChar)).Value = controlName;
                        }
                        // ExecuteScalar gives the first column of the first row, or null when no
                        // CONTROLID matches.
                        string controlId = (string)lookupCommand.ExecuteScalar();
                        if (controlId != "")
                        {
                            // The Split result is taken once before the loop, so reassigning
                            // controlValues inside it does not change which ids are visited.
                            foreach (string valueId in controlValues.Split(','))
                            {
                                // The result is read as id:name text. The part before the first
                                // colon becomes the row id and the part after it the display name.
                                // A result with no colon makes nameParts[1] throw.
                                string name = FindNameById(controlId, valueId);
                                if (name != "")
                                {
                                    string[] nameParts = name.Split(':');
                                    controlValues = nameParts[0].ToString();
                                    name = nameParts[1].ToString();
                                    lstCriteria.Items.Add(controlName + ":  " + name);
                                    // Each row is appended to the table already held in session
                                    // under grpList, which has to exist with GroupID, Name and id
                                    // columns. The table is stored back after every row.
                                    dataTable = (DataTable)Session["grpList"];
                                    DataRow row = dataTable.NewRow();
                                    row["GroupID"] = (object)controlId;
                                    row["Name"] = (object)(controlName + ":  " + name);
                                    // Single quotes are stripped so the stored id is the bare
                                    // value.
                                    row["id"] = (object)controlValues.Replace("'", "");
                                    dataTable.Rows.Add(row);
                                    Session["grpList"] = (object)dataTable;
                                }
                            }
                        }
                    }
                }
                else
                    Session["grpList"] = (object)CreateCriteriaFromWhere(whereCondition);
            }
            catch (Exception ex)
            {
                // The log entry names the page and method, with the full exception text.
                exp.WriteToLog("SalesAnalysis.aspx.cs :FillSalesControlsFromFavCriteria()", ((object)ex).ToString());
            }
        }
        /// <summary>
        /// Builds a table with GroupID, Name and id columns from saved WHERE text, adding one row
        /// and one lstCriteria entry per quoted id, and returns it. It replaces the shared
        /// dataTable field. A lookup that finds no row makes ExecuteScalar return null so ToString
        /// throws, and the method has no catch of its own.
        /// </summary>
        public DataTable CreateCriteriaFromWhere(string CriteriaWhereClause)
        {
            string whereClause = CriteriaWhereClause;
            string remaining = "";
            string detailId = "";
            string customerId = "";
            string itemId = "";
            string areaId = "";
            string tableName = string.Empty;
            dataTable = new DataTable();
            dataTable.Columns.Add("GroupID", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("id", typeof(string));
            // The split is on the lowercase text and wherever it appears, inside words as well as
            // the operator. Each resulting part is then tested below.
            foreach (string condition in whereClause.Split(new string[1]
            {
        "and"
            }, StringSplitOptions.None))
            {
                // Tests run in this order and only the first match handles a part. A part naming
                // both DETAILS and PCUSTOMER lands here, where the table name picks the branch
                // group.
                if (condition.ToUpper().Contains("DETAILS"))
                {
                    whereClause = condition;
                    remaining = whereClause;
                    // Ids are 15 characters starting with 00 just after a double quote. If the
                    // quote is at index 10, the id is indexes 11 to 25 and scanning resumes at 27,
                    // past the closing character at 26. remaining and whereClause advance
                    // together, so the loop ends when no quoted 00 is left.
                    while (remaining.Contains("\"00"))
                    {
                        // The table name is the text before the first dot of what remains, so on
                        // later passes it comes from text after the previous id.
                        tableName = remaining.Substring(0, remaining.IndexOf(".")).Trim();
                        detailId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        // Two lookups on SUBGROUPMASTER give the group id used as GroupID and the
                        // name shown to the user.
                        query = "select GroupId from SUBGROUPMASTER where id=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = (object)detailId;
                        string groupId = lookupCommand.ExecuteScalar().ToString();
                        query = "select Name from SUBGROUPMASTER where id=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (object)detailId;
                        string groupName = lookupCommand.ExecuteScalar().ToString();
                        // BRANCH groups are split by the table they filter: PCUSTOMER gives
                        // CUSTBRANCH, PDISTRIBUTOR gives DISTBRANCH, and anything else stays
                        // BRANCH.
                        if (groupId.ToUpper() == "BRANCH")
                        {
                            if (tableName.ToUpper().Contains("PCUSTOMER"))
                            {
                                groupId = "CUSTBRANCH";
                            }
                            else if (tableName.ToUpper().Contains("PDISTRIBUTOR"))
                                groupId = "DISTBRANCH";
                            else
                                groupId = "BRANCH";
                        }
                        // The table's Name uses a colon and two spaces, while the lstCriteria text
                        // uses one space, so the two cannot be matched by exact text.
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)groupId;
                        row["Name"] = (object)(groupId + ":  " + groupName);
                        row["id"] = (object)detailId;
                        dataTable.Rows.Add(row);
                        // AcceptChanges after each add marks the rows unchanged, so the returned
                        // table carries no pending added rows.
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(groupId + ": " + groupName);
                    }
                }
                else if (condition.ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
                {
                    // Every id in this part is labelled with the control name stored for MANAGER,
                    // looked up once before the loop.
                    query = "select controlname from REPORTCONTROLMASTER where controlid=?";
                    lookupCommand = new OdbcCommand(query, mainConnection);
                    lookupCommand.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = (object)"MANAGER";
                    string controlName = lookupCommand.ExecuteScalar().ToString();
                    string name = "";
                    whereClause = condition;
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        customerId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        query = "select Name from SUBGROUPMASTER where id=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (object)customerId;
                        name = lookupCommand.ExecuteScalar().ToString();
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)controlName;
                        row["Name"] = (object)(controlName + ":  " + name);
                        row["id"] = (object)customerId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(controlName + ": " + name);
                    }
                }
                else if (condition.ToUpper().Contains("BRANCHDIVISIONITEM"))
                {
                    // Same scan as above, with every id labelled by the control name stored for
                    // DIVISION.
                    string controlName = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='DIVISION'", mainConnection).ExecuteScalar().ToString();
                    string name = "";
                    whereClause = condition;
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        customerId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        query = "select Name from SUBGROUPMASTER where id=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (object)customerId;
                        name = lookupCommand.ExecuteScalar().ToString();
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)controlName;
                        row["Name"] = (object)(controlName + ": " + name);
                        row["id"] = (object)customerId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(controlName + ": " + name);
                    }
                }
                else if (condition.ToLower().Contains("vw_customerareatree"))
                {
                    // Level names are tested in this order with a case-sensitive Contains, and a
                    // later match overwrites an earlier one. A part naming SUBZONE also contains
                    // ZONE, so it ends with the ZONE control name. If no level appears,
                    // controlName stays empty.
                    string areaLevels = "AREA,CITY,DISTRICT,STATE,COUNTRY,SUBZONE,ZONE";
                    string[] areaTypes = areaLevels.Split(',');
                    string controlName = "";
                    whereClause = condition;
                    string areaName = "";
                    for (int index = 0; index < areaTypes.Length; ++index)
                    {
                        if (whereClause.Contains(areaTypes[index]))
                        {
                            query = "select controlname from REPORTCONTROLMASTER where controlid=?";
                            lookupCommand = new OdbcCommand(query, mainConnection);
                            lookupCommand.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = (object)areaTypes[index];
                            controlName = lookupCommand.ExecuteScalar().ToString();
                        }
                    }
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        // Here the name is looked up before the scan position moves on; the ids
                        // visited are the same as in the other branches.
                        areaId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        query = "select Name from SUBGROUPMASTER where id=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (object)areaId;
                        areaName = lookupCommand.ExecuteScalar().ToString();
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)controlName;
                        row["Name"] = (object)(controlName + ": " + areaName);
                        row["id"] = (object)areaId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(controlName + ": " + areaName);
                    }
                }
                else if (condition.ToUpper().Contains("PDISTRIBUTOR"))
                {
                    // Distributor ids are named from PDistributor, and every row gets the fixed
                    // DISTRIBUTOR group.
                    whereClause = condition;
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        detailId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        query = "select Distributor from PDistributor where Distributorid=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = (object)detailId;
                        string distributorName = lookupCommand.ExecuteScalar().ToString();
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)"DISTRIBUTOR";
                        row["Name"] = (object)("DISTRIBUTOR: " + distributorName);
                        row["id"] = (object)detailId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("DISTRIBUTOR: " + distributorName);
                    }
                }
                else if (condition.ToUpper().Contains("PITEM"))
                {
                    // Item ids are named from PItem under the fixed ITEM group. A part that
                    // mentions PITEM but matched an earlier test never reaches here.
                    whereClause = condition;
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        itemId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        query = "select Item from PItem where Itemid=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = (object)itemId;
                        string itemName = lookupCommand.ExecuteScalar().ToString();
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)"ITEM";
                        row["Name"] = (object)("ITEM: " + itemName);
                        row["id"] = (object)itemId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("ITEM: " + itemName);
                    }
                }
                else if (condition.ToUpper().Contains("PCUSTOMER"))
                {
                    // Customer ids are named from PCustomer under CUSTOMER. This test comes last,
                    // so parts mentioning PCUSTOMER along with an earlier keyword are handled
                    // above.
                    whereClause = condition;
                    remaining = whereClause;
                    while (remaining.Contains("\"00"))
                    {
                        customerId = remaining.Substring(remaining.IndexOf("\"00") + 1, 15);
                        query = "select Party from PCustomer where Customerid=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("Customerid", OdbcType.VarChar)).Value = (object)customerId;
                        string customerName = lookupCommand.ExecuteScalar().ToString();
                        remaining = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = (object)"CUSTOMER";
                        row["Name"] = (object)("CUSTOMER:  " + customerName);
                        row["id"] = (object)customerId;
                        dataTable.Rows.Add(row);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("CUSTOMER:  " + customerName);
                    }
                }
            }
            // The returned table is the one now held in the dataTable field. With no matching
            // parts it has the three columns and no rows.
            return dataTable;
        }

        /// <summary>
        /// Moves the lstGroup selection into lstRows unless it is SALESVALUE or the alias of a
        /// chosen column. The favourite restore also calls it with null arguments after setting
        /// lstGroup.SelectedValue.
        /// </summary>
        protected void btnAddRows_Click(object sender, EventArgs e)
        {
            // The access check comes first, so a denied user changes neither the lists nor the
            // session.
            if (isAccessDenied)
            {
                return;
            }
            // A null from getColumns leaves the array empty, so the alias check below finds
            // nothing.
            string columns = getColumns();
            string[] strArray = new string[0];
            this.isPresent = false;
            if (columns != null)
                strArray = columns.Split(',');
            // The selected value and a comma are appended before any check. tempRowGroup and its
            // session copy therefore grow even when the item is refused, and by just a comma when
            // nothing is selected.
            this.tempRowGroup = this.tempRowGroup + this.lstGroup.SelectedValue + ",";
            if (this.lstGroup.SelectedIndex != -1)
            {
                ListItem listItem = new ListItem(this.lstGroup.SelectedItem.Text, this.lstGroup.SelectedItem.Value);
                if (this.lstGroup.SelectedItem.Value == "SALESVALUE")
                {
                    this.lblDateMessage.Text = this.lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
                }
                else
                {
                    for (int index = 0; index < strArray.Length; ++index)
                    {
                        // The alias test compares column entries with the item's display text.
                        // With a column CUSTOMER, an item whose text is CUSTOMERALIAS is refused,
                        // and so is CUSTOMER when the column is CUSTOMERALIAS.
                        if (strArray[index] + "ALIAS" == this.lstGroup.SelectedItem.Text || strArray[index] == this.lstGroup.SelectedItem.Text + "ALIAS")
                        {
                            this.lblDateMessage.Text = strArray[index] + " Column Control can not Contain alias of same column ";
                            this.isPresent = true;
                        }
                    }
                    if (!this.isPresent)
                    {
                        // ListItem equality is by text and value, so Remove finds the original
                        // lstGroup entry through this new copy.
                        this.lstRows.Items.Add(listItem);
                        this.lstGroup.Items.Remove(listItem);
                    }
                }
            }
            Session["tempRowGroup"] = (object)this.tempRowGroup;
            // Leaves the shared connection open for the commands that run after this handler.
            if (this.mainConnection.State == ConnectionState.Closed)
                this.mainConnection.Open();
        }

        /// <summary>
        /// Moves the lstGroup selection into lstColumns after column rules are checked. isPresent
        /// is the refusal flag, reset on each call, and the message label is cleared first.
        /// </summary>
        protected void btnAddCol_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.lblDateMessageGrp.Text = "";
            string rows = this.getRows();
            string columns = this.getColumns();
            string[] strArray1 = new string[0];
            string[] strArray2 = new string[0];
            this.isPresent = false;
            if (rows != null)
                strArray1 = rows.Split(',');
            if (columns != null)
                strArray2 = columns.Split(',');
            this.tempColGroup = this.tempColGroup + this.lstGroup.SelectedValue + ",";
            if (this.lstGroup.SelectedIndex != -1)
            {
                ListItem listItem = new ListItem(this.lstGroup.SelectedItem.Text, this.lstGroup.SelectedItem.Value);
                // CHALAN, VOUCHER, SURGEON and any value containing PARTY are always refused as
                // columns.
                if (this.lstGroup.SelectedItem.Value == "CHALAN" || this.lstGroup.SelectedItem.Value == "VOUCHER" || this.lstGroup.SelectedItem.Value.Contains("PARTY") || this.lstGroup.SelectedItem.Value == "SURGEON")
                {
                    this.lblDateMessageGrp.Text = this.lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                    this.isPresent = true;
                }
                else if (this.lstGroup.SelectedItem.Value == "SALESVALUE")
                {
                    // SALESVALUE has to be the only column. It is refused if any column exists,
                    // and once chosen the loop below refuses every other item.
                    if (this.lstColumns.Items.Count > 0)
                    {
                        this.lblDateMessageGrp.Text = "No other controls are allowed with " + this.lstGroup.SelectedItem.Text + ".";
                        this.isPresent = true;
                    }
                }
                else
                {
                    for (int index = 0; index < strArray2.Length; ++index)
                    {
                        if (strArray2[index] == "SALESVALUE")
                        {
                            this.lblDateMessageGrp.Text = "No other controls are allowed with " + strArray2[index] + ".";
                            this.isPresent = true;
                        }
                    }
                    // The alias test here runs against the row groups, the reverse of the row
                    // handler, so a field and its alias cannot be split across rows and columns.
                    for (int index = 0; index < strArray1.Length; ++index)
                    {
                        if (strArray1[index] + "ALIAS" == this.lstGroup.SelectedItem.Text || strArray1[index] == this.lstGroup.SelectedItem.Text + "ALIAS")
                        {
                            this.lblDateMessageGrp.Text = strArray1[index] + " Column Control can not Contain alias of same column ";
                            this.isPresent = true;
                        }
                    }
                }
                if (!this.isPresent)
                {
                    this.lstColumns.Items.Add(listItem);
                    this.lstGroup.Items.Remove(listItem);
                }
            }
            // tempColGroup grows by the selected value even when the item is refused, and is saved
            // to session as text.
            Session["tempColGroup"] = (object)this.tempColGroup.ToString();
        }

        /// <summary>
        /// Returns the selected row item to lstGroup and drops it from the order-by and subtotal
        /// lists, which are built from row groups. Does nothing when access is denied or no row is
        /// selected.
        /// </summary>
        protected void btnRemoveRow_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (!(this.lstRows.SelectedIndex != -1))
                return;
            ListItem listItem = new ListItem(this.lstRows.SelectedItem.Text, this.lstRows.SelectedItem.Value);
            string[] strArray = this.lstRows.SelectedItem.Value.Split(',');
            this.lstRows.Items.Remove(listItem);
            this.lstGroup.Items.Add(listItem);
            // lstGroup is rebuilt through a DataTable so that binding its default view, sorted by
            // ControlName, places the returned item in text order.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("ControlName", typeof(string));
            dataTable.Columns.Add("Parameter", typeof(string));
            foreach (ListItem listItem1 in this.lstGroup.Items)
                dataTable.Rows.Add((object)listItem1.Text.ToString(), (object)listItem1.Value.ToString());
            dataTable.DefaultView.Sort = "ControlName";
            this.lstGroup.DataSource = (object)dataTable;
            this.lstGroup.DataBind();
            // The loop runs once per comma-separated piece of the value, but each pass removes the
            // same whole item. Remove does nothing when the item is absent, so passes after the
            // first have no effect.
            for (int index = 0; index < strArray.Length; ++index)
            {
                if (this.lstOrderBy.Items.Count > 0)
                    this.lstOrderBy.Items.Remove(listItem);
                if (this.lstSubTotalBy.Items.Count > 0)
                    this.lstSubTotalBy.Items.Remove(listItem);
            }
        }
    }
}
