/*
 * Restores a saved favourite sales report into this page's controls.
 * FillSalesControlsFromFavCriteria finds the favourite by id in the list that ImportXmlData
 * returns and cuts its criteria string into labelled sections. It then replays the add-row,
 * add-column, order-by and subtotal handlers to rebuild the list boxes, and sets the date option,
 * dropdowns and checkboxes. Last, it rebuilds the value-filter list and the "grpList" session
 * table (GroupID, Name, id), either from the favourite's saved control values or, when there are
 * none, by parsing the criteria text with CreateCriteriaFromWhere. The add and remove handlers
 * move items between lstGroup and the row and column lists, checking placement rules first. Rows
 * must be restored before order-by and subtotal, because those select from lstRows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using CLImport;

namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Any exception along the way goes to the single catch at the end, is logged, and stops
        /// the restore at that point. Controls set before the failure keep their new values.
        /// </summary>
        private void FillSalesControlsFromFavCriteria(string  strPassedFavId)
        {
            string id = string.Empty;
            int selstartindex = 0;
            int selendindex = 0;
            string strCriteria = "";
            string strColumns = "";
            string strDateFrom = "";
            string strDateTo = "";
            string strData = "";
            string strInvTP = "";
            string strTopClause = "";
            string strSubTotal = "";
            string strOrderBy = "";
            string strValueQty = "";
            string strHaving = "";
            string strSalesMan = "";
            string strTransPrin = "";
            string strStatus = "";
            string strWOP = "";
            string strCriteriaValue = "";
            string strAddDetails = "";
            string strIncludeValidation = "";
            string strIncludePromotion = "";
            string strSalesFor = "";
            try
            {
                // con is shared with the value-filter lookups below and with
                // CreateCriteriaFromWhere, which uses it without opening it. It is opened only
                // when closed and is left open here.
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                
                CLImport.ImportXmlData objimpxml = new CLImport.ImportXmlData();
                List<CLImport.ImportXmlData.FavouriteReport> objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
                objFavouriteList = objimpxml.ReadToFavouriteReportXml();

                string strSelCriteria = "";
                string strSelCrtValue = "";

                exp.WriteToLog("objFavouriteList", objFavouriteList.ToString());


                // The loop never stops early, so if several favourites share the id, the last one
                // wins. If none match, both strings stay empty, and the first Substring below gets
                // a length of -1 (-1 from IndexOf(" ") minus a start of 0) and throws into the
                // catch.
                foreach (CLImport.ImportXmlData.FavouriteReport favrpt in objFavouriteList)
                {
                    if (strPassedFavId.Equals(favrpt.Id))
                    {
                        strSelCriteria = favrpt.Criteria;
                        strSelCrtValue = favrpt.CriteriaControlValue.Trim();
                    }

                }

                // The criteria string is a chain of labelled sections. Each step reads from just
                // after the first colon up to the first space, then Remove cuts away everything
                // before the next label so that label sits at index 0. For example, "X:A,B COL:C
                // ..." gives start 2 and length 3 (space at 5), so the value is "A,B". Each label
                // must be present and must follow the previous one; otherwise IndexOf returns -1
                // and Remove throws.
                id = strSelCriteria;

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strCriteria = id.Substring(selstartindex, selendindex).Trim();

                // Cuts id so that it starts at "COL:". The first section is read without checking
                // its label, so any text before the first colon is accepted.
                id = id.Remove(0, id.IndexOf("COL:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strColumns = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("WHERE:"));

                selstartindex = id.IndexOf(":") + 1;

                // The WHERE value can contain spaces, so it is bounded by the "ORDER:" label
                // instead of the next space.
                selendindex = id.IndexOf("ORDER:") - selstartindex;
                strWOP = id.Substring(selstartindex, selendindex).Trim();                

                id = id.Remove(0, id.IndexOf("ORDER:"));

                selstartindex = id.IndexOf(":") + 1;
                selendindex = id.IndexOf(" ") - selstartindex;
                // This value is only logged. strOrderBy is assigned again from the "ORDERBY:"
                // section below, and that second value is the one replayed into the order-by list.
                strOrderBy = id.Substring(selstartindex, selendindex).Trim();
                exp.WriteToLog("OrderByClause", strOrderBy);

                id = id.Remove(0, id.IndexOf("HAVING:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strHaving = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("DATA:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strData = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("INVTP:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strInvTP = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("TOPCLAUSE:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strTopClause = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("SUBTOTAL:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strSubTotal = id.Substring(selstartindex, selendindex).Trim();

                // "ORDER:" does not match inside "ORDERBY:", because the colon must directly
                // follow ORDER. So the earlier cut and this one find different labels.
                id = id.Remove(0, id.IndexOf("ORDERBY:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strOrderBy = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("VALUEQTY:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strValueQty = id.Substring(selstartindex, selendindex).Trim();
                               
                id = id.Remove(0, id.IndexOf("SALESMAN:"));
                
                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strSalesMan = id.Substring(selstartindex, selendindex).Trim();
                exp.WriteToLog("SalesManId", strSalesMan);


                id = id.Remove(0, id.IndexOf("TRANSFER:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strTransPrin = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("ACTIVE:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strStatus = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("ADDDETAILS:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strAddDetails = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("INCLUDEVALIDATION:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strIncludeValidation = id.Substring(selstartindex, selendindex).Trim();

                id = id.Remove(0, id.IndexOf("INCLUDEPROMOTION:"));

                selstartindex = id.IndexOf(":") + 1;

                selendindex = id.IndexOf(" ") - selstartindex;

                strIncludePromotion = id.Substring(selstartindex, selendindex).Trim();

                // SALEDATAFOR is the last section. Its value is everything after the colon, spaces
                // included and without Trim, so it must match a ddlSalesfor value exactly.
                id = id.Remove(0, id.IndexOf("SALEDATAFOR:"));

                selstartindex = id.IndexOf(":") + 1;

                strSalesFor = id.Remove(0, selstartindex);

                // strCriteriaValue keeps the label along with the value and is only written to the
                // log.
                strCriteriaValue = id;
                exp.WriteToLog("CriteriaValue", strCriteriaValue);

                // Each row group id is mapped to its parameter in reportcontrolmaster. The add-row
                // handler is then replayed with that parameter selected in lstGroup, so the same
                // SALESVALUE and alias checks apply as for a user click. Quotes are doubled
                // because the id is pasted into the SQL text. A group is skipped when lstRows
                // already holds a matching item.
                foreach (string resRow in strCriteria.Split(','))
                {
                    query = "select parameter from reportcontrolmaster where controlid='" + resRow.Replace("'", "''") + "'";
                    id = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);

                    if (!lstRows.Items.Contains(new ListItem(id)))
                    {
                        lstGroup.SelectedValue = id;
                        btnAddRows_Click(null, null);
                    }

                }

                // Column ids are selected as saved, with no lookup. If the column handler rejects
                // one, lblDateMessageGrp explains why and the item stays in lstGroup.
                foreach (string splt in strColumns.Split(','))
                {
                    lstGroup.SelectedValue = splt;
                    btnAddCol_Click(null, null);
                }

                // Order-by and subtotal entries are selected in lstRows. They depend on the row
                // restore above having already put those items there.
                foreach (string resRow in strOrderBy.Split(','))
                {
                    lstRows.SelectedValue = resRow;
                    btnOrderBy_Click(null, null);

                }

                foreach (string resRow in strSubTotal.Split(','))
                {
                    lstRows.SelectedValue = resRow;
                    btnSubTotalBy_Click(null, null);

                }

                // The date option is picked by looking for placeholder fragments in the WHERE
                // text. The checks run top-down, so the first fragment found decides the index.
                if (strWOP.Contains("{frmn} and VoucherDate<={tomn}"))
                {
                    cmbOption.SelectedIndex = 0;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{fryr} and VoucherDate<={toyr}"))
                {
                    cmbOption.SelectedIndex = 1;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{frpmn} and VoucherDate<={topmn}"))
                {
                    cmbOption.SelectedIndex = 2;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{frpyr} and VoucherDate<={topyr}"))
                {
                    cmbOption.SelectedIndex = 3;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{frndt,-"))
                {
                    cmbOption.SelectedIndex = 4;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{frwk} and VoucherDate<={towk}"))
                {
                    cmbOption.SelectedIndex = 5;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("{frpwk} and VoucherDate<={topwk}"))
                {
                    cmbOption.SelectedIndex = 6;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strWOP.Contains("day(voucherdate)<="))
                {
                    cmbOption.SelectedIndex = 7;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                
                else
                {
                    strDateFrom = strWOP.Substring(strWOP.IndexOf(">=") + 3, 11);
                    strDateTo = strWOP.Substring(strWOP.IndexOf("<=") + 4, 11);
                    cmbOption.SelectedIndex = 8;
                    lblFromDt.Text = strDateFrom;
                    lblToDt.Text = strDateTo;
                }

                txtHaving.Text = strHaving;

                // Maps the DATA text to ddlDataClause. "SALE-FREE" becomes the value "SALEFREE",
                // and any other text leaves the dropdown unchanged.
                if (strData == "SALE")
                {
                    ddlDataClause.SelectedValue = "SALE";
                }
                else if (strData == "FREE")
                {
                    ddlDataClause.SelectedValue = "FREE";
                }
                else if (strData == "SALE-FREE")
                {
                    ddlDataClause.SelectedValue = "SALEFREE";
                }
                else if(strData == "RETURN")
                {
                    ddlDataClause.SelectedValue = "RETURN";
                }
               
                ddlInvTP.SelectedValue = strInvTP;
                TextBox7.Text = strTopClause;                
                ddlValueQty.SelectedValue = strValueQty;  
                ddlTransfer.SelectedValue = strTransPrin;
                ddlActive.SelectedValue = strStatus;
                // Boolean.Parse accepts only "True" or "False" (any case, surrounding whitespace
                // allowed). Any other text throws FormatException, which skips the remaining
                // assignments and all of the value filtering below.
                chkAdditionalDetails.Checked = Boolean.Parse(strAddDetails);
                chkIncludeDateValidation.Checked = Boolean.Parse(strIncludeValidation);
                chkIncludePromotion.Checked = Boolean.Parse(strIncludePromotion);
                ddlSalesfor.SelectedValue = strSalesFor;

                //VALUE FILTERING

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }

                string strTabName = string.Empty;

                // Saved control values have the form "Name:id1,id2<>Name2:id3". For example,
                // "DIVISION:5,7<>AREA:9" gives two entries: DIVISION with ids 5 and 7, and AREA
                // with id 9. An entry without a colon makes Substring throw.
                if (strSelCrtValue != null && strSelCrtValue != "")
                {
                    foreach (string str in strSelCrtValue.Split(new string[] { "<>" }, StringSplitOptions.None))
                    {
                        strCriteria = str.Substring(0, str.IndexOf(':'));

                        string strId = str.Substring(str.IndexOf(':') + 1);

                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        // DIVISION entries are matched on CONTROLID, and every other entry on
                        // CONTROLNAME. Both queries return the CONTROLID that is used as the table
                        // name for FindNameById.
                        if (strCriteria.ToUpper() == "DIVISION")
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLID=?";
                        }
                        else
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME=?";
                        }
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("criteria", OdbcType.VarChar)).Value = strCriteria;
                        cmd.CommandTimeout = 0;
                        object objCriteria = cmd.ExecuteScalar();
                        if (objCriteria != null && objCriteria != DBNull.Value)
                        {
                            strTabName = objCriteria.ToString();

                        }

                        if (strTabName != "")
                        {
                            // FindNameById's result is split on ':', the first part being the id
                            // and the second the display name. Reassigning strId here does not
                            // affect this loop, because strId.Split was already evaluated.
                            foreach (string valStr in strId.Split(','))
                            {
                                string strName = FindNameById(strTabName, valStr);
                                if (strName != "")
                                {
                                    string[] splStr = strName.Split(':');
                                    strId = splStr[0].ToString();
                                    strName = splStr[1].ToString();

                                    
                                    lstCriteria.Items.Add(strCriteria + ":  " + strName);
                                                                 

                                    // Session["grpList"] must already hold a DataTable with
                                    // GroupID, Name and id columns. Each match appends a row with
                                    // apostrophes stripped from the id, then the table is stored
                                    // back.
                                    dataTable = (DataTable)Session["grpList"];
                                    DataRow drow = dataTable.NewRow();
                                    drow["GroupID"] = strTabName;
                                    drow["Name"] = strCriteria + ":  " + strName;
                                    drow["id"] = strId.Replace("'", "");
                                    dataTable.Rows.Add(drow);
                                    Session["grpList"] = dataTable;

                                }
                            }
                        }

                    }
                }
                else
                {
                    // With no saved control values, the whole criteria string (not just its WHERE
                    // section) is parsed. The resulting table replaces the session entry.
                    Session["grpList"] = CreateCriteriaFromWhere(strSelCriteria);
                }
            }
            catch (Exception err)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :FillSalesControlsFromFavCriteria()", err.ToString());
            }
        }
        /// <summary>
        /// Builds a fresh GroupID/Name/id table in the shared dataTable field and also appends
        /// every match to lstCriteria. The clause is split on lowercase "and", and each piece goes
        /// to the first branch whose keyword it contains, so branch order decides ties.
        /// ExecuteScalar returns null when no row is found, and the following ToString then throws.
        /// When called from FillSalesControlsFromFavCriteria, that method's catch logs the
        /// exception.
        /// </summary>
        public DataTable CreateCriteriaFromWhere(string CriteriaWhereClause)
        {
            string CriteriaWhereQuery = CriteriaWhereClause;
            string StrSql;
            string subgroupId = "";
            string custId = "";
            string salesmanId = "";
            string itemId = "";
            dataTable = new DataTable();
            dataTable.Columns.Add("GroupID", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("id", typeof(string));

            foreach (string spltFormula in CriteriaWhereQuery.Split(new string[] { "and" }, StringSplitOptions.None))
            {
                if (spltFormula.ToUpper().Contains("DETAILS"))
                {
                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    // Ids are found by scanning for a double quote followed by "00". The id is the
                    // 15 characters after the quote, and scanning resumes 17 past the quote. With
                    // the quote at 10, the id spans 11 to 25 and the next search starts at 27.
                    // StrSql and CriteriaWhereQuery advance together, so the loop ends when no
                    // "00-quote remains.
                    while (StrSql.Contains("\"00"))
                    {
                        subgroupId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        // The subgroup's GroupId becomes the row's GroupID and the prefix of its
                        // display name. Name is read in a second query on the same id.
                        query = "select GroupId from SUBGROUPMASTER where id= ?";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = subgroupId;
                        string GroupName = cmd.ExecuteScalar().ToString();
                        query = "select Name from SUBGROUPMASTER where id= ?";
                        cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = subgroupId;
                        string SubGroupName = cmd.ExecuteScalar().ToString();

                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = GroupName;
                        drow["Name"] = GroupName + ":  " + SubGroupName;
                        drow["id"] = subgroupId;

                        dataTable.Rows.Add(drow);
                        // AcceptChanges marks the new row as unchanged. Any later change tracking
                        // on this table therefore sees only edits made after parsing.
                        dataTable.AcceptChanges();
                        // The list text has one space after the colon, while the Name column in
                        // this branch has two. Keep this in mind when matching lstCriteria items
                        // to table rows.
                        lstCriteria.Items.Add(GroupName + ": " + SubGroupName);

                    }
                }
                else if (spltFormula.ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
                {
                    // The group heading for every salesman id in this piece is the control name
                    // stored under MANAGER. It is read once, before the id loop.
                    OdbcCommand cmd = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='MANAGER'", con);
                    string groupname = cmd.ExecuteScalar().ToString();

                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        salesmanId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        query = "select Name from SUBGROUPMASTER where id= ?";
                        cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = salesmanId;
                        string subgroupname = cmd.ExecuteScalar().ToString();

                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = groupname;
                        drow["Name"] = groupname + ":  " + subgroupname;
                        drow["id"] = salesmanId;
                        dataTable.Rows.Add(drow);

                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(groupname + ": " + subgroupname);  
                       
                    }
                }
                else if (spltFormula.ToUpper().Contains("BRANCHDIVISIONITEM"))
                {
                    // Same id scan as the salesman branch, but the heading comes from the DIVISION
                    // control. Name and list text both use a single space here.
                    OdbcCommand cmd = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='DIVISION'", con);
                    string groupname = cmd.ExecuteScalar().ToString();

                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        salesmanId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        query = "select Name from SUBGROUPMASTER where id= ?";
                        cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = salesmanId;
                        string subgroupname = cmd.ExecuteScalar().ToString();

                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = groupname;
                        drow["Name"] = groupname + ": " + subgroupname;
                        drow["id"] = salesmanId;
                        dataTable.Rows.Add(drow);

                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(groupname + ": " + subgroupname);
                    }
                }
                else if (spltFormula.ToLower().Contains("vw_customerareatree"))
                {
                    // Every area level found in the clause overwrites the previous one. The last
                    // listed level present decides the group used for all ids in the clause.
                    string strControl = "AREA,CITY,DISTRICT,STATE,COUNTRY,SUBZONE,ZONE";

                    String[] arryControl = strControl.Split(',');
                    string groupname = "";
                    CriteriaWhereQuery = spltFormula;
                    string SubGroupName = "";
                    for (int strItem = 0; strItem < arryControl.Length; strItem++)
                    {
                        if (CriteriaWhereQuery.Contains(arryControl[strItem]))
                        {
                            query = "select controlname from REPORTCONTROLMASTER where controlid=?";
                            OdbcCommand cmd = new OdbcCommand(query, con);
                            cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = arryControl[strItem];
                            groupname = cmd.ExecuteScalar().ToString();
                        }
                    }

                    // groupname is the same for every id in this clause. If none of the area
                    // levels appear, it stays empty and rows get an empty GroupID.
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        custId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        query = "select Name from SUBGROUPMASTER where id=?";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = custId;
                        SubGroupName = cmd.ExecuteScalar().ToString();

                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = groupname;
                        drow["Name"] = groupname + ": " + SubGroupName;
                        drow["id"] = custId;
                        dataTable.Rows.Add(drow);
                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add(groupname + ": " + SubGroupName);
                    }
                }
                else if (spltFormula.ToUpper().Contains("PDISTRIBUTOR"))
                {
                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        // Distributor names come from PDistributor rather than SUBGROUPMASTER, and
                        // the group is the fixed text DISTRIBUTOR. The name is fetched before the
                        // scan position advances.
                        salesmanId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        query = "select Distributor from PDistributor where Distributorid=?";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = salesmanId;
                        string subgroupname = cmd.ExecuteScalar().ToString();
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = "DISTRIBUTOR";
                        drow["Name"] = "DISTRIBUTOR: " + subgroupname;
                        drow["id"] = salesmanId;
                        dataTable.Rows.Add(drow);

                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("DISTRIBUTOR: " + subgroupname);                        
                    }
                }
                else if (spltFormula.ToUpper().Contains("PITEM"))
                {
                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        // Items use the PItem table and the fixed group ITEM, with the same
                        // 15-character id and 17-character step as the other branches.
                        itemId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        query = "select Item from PItem where Itemid=?";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = itemId;
                        string subgroupname = cmd.ExecuteScalar().ToString();
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);


                        DataRow drow = dataTable.NewRow();
                        drow["GroupID"] = "ITEM";
                        drow["Name"] = "ITEM: " + subgroupname;
                        drow["id"] = itemId;
                        dataTable.Rows.Add(drow);

                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("ITEM: " + subgroupname);
                    }
                }
                else if (spltFormula.ToUpper().Contains("PCUSTOMER"))
                {
                    CriteriaWhereQuery = spltFormula;
                    StrSql = CriteriaWhereQuery;

                    while (StrSql.Contains("\"00"))
                    {
                        custId = StrSql.Substring(StrSql.IndexOf("\"00") + 1, 15);
                        // The name is looked up in the customer table with the parsed customer id.
                        query = "select Party from PCustomer where Customerid=?";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("Customerid", OdbcType.VarChar)).Value = custId;
                        string subgroupname = cmd.ExecuteScalar().ToString();
                        StrSql = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);
                        CriteriaWhereQuery = CriteriaWhereQuery.Substring(CriteriaWhereQuery.IndexOf("\"00") + 17);

                        DataRow drow = dataTable.NewRow();
                        // Customers use the fixed group CUSTOMER. Name and list text both have two
                        // spaces after the colon.
                        drow["GroupID"] = "CUSTOMER";
                        drow["Name"] = "CUSTOMER:  " + subgroupname;
                        drow["id"] = custId;
                        dataTable.Rows.Add(drow);

                        dataTable.AcceptChanges();
                        lstCriteria.Items.Add("CUSTOMER:  " + subgroupname);
                    }
                }
            }

            return dataTable;
        }
        /// <summary>
        /// Moves the selected lstGroup item into lstRows. SALESVALUE is refused as a row. An item
        /// is also refused when it and any current column differ only by an "ALIAS" suffix: with
        /// column "AREA", the text "AREAALIAS" is rejected. flg is never reset, so a single clash
        /// blocks the move. tempRowGroup gets the selected value appended even when the move is
        /// refused or nothing is selected.
        /// </summary>
        protected void btnAddRows_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string cols = getColumns();
            string[] cs = { };
            bool flg = false;
            if (cols != null)
            {
                cs = cols.Split(',');
            }
            int colLenght = cs.Length;
            exp.WriteToLog("colLenght", colLenght.ToString());
            tempRowGroup += lstGroup.SelectedValue.ToString() + ",";
            if (lstGroup.SelectedIndex != -1)
            {
                // A new ListItem with the same text and value is used both to add the item and to
                // remove the original from lstGroup. Remove finds the original by equal text and
                // value.
                ListItem objItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
                if (lstGroup.SelectedItem.Value == "SALESVALUE")
                {
                    lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
                }
                else
                {
                    for (int i = 0; i < cs.Length; i++)
                    {
                        if (cs[i] + "ALIAS" == lstGroup.SelectedItem.Text || cs[i] == lstGroup.SelectedItem.Text + "ALIAS")
                        {
                            lblDateMessage.Text = cs[i].ToString() + " Column Control can not Contain alias of same column ";
                            flg = true;
                        }
                    }
                    if (!flg)
                    {
                        lstRows.Items.Add(objItem);
                        lstGroup.Items.Remove(objItem);
                    }
                }
            }
            /* Update Temporary Dropdown Values*/
            Session["tempRowGroup"] = tempRowGroup;
        }
        /// <summary>
        /// Moves the selected lstGroup item into lstColumns. CHALAN, VOUCHER, SURGEON and any value
        /// containing PARTY are never allowed as columns. SALESVALUE is allowed only while
        /// lstColumns is empty. Any other item is refused if SALESVALUE is already a column, or if
        /// it and a row differ only by an "ALIAS" suffix.
        /// </summary>
        protected void btnAddCol_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblDateMessageGrp.Text = "";
            string rows = getRows();
            string cols = getColumns();
            string[] rs = { };
            string[] cs = { };
            bool flg = false;
            if (rows != null)
            {
                rs = rows.Split(',');
            }
            if (cols != null)
            {
                cs = cols.Split(',');
            }
            int rowLenght = rs.Length;
            exp.WriteToLog("rowLenght", rowLenght.ToString());
            // The selected value is appended to tempColGroup and saved to session even when the
            // move is refused.
            tempColGroup += lstGroup.SelectedValue.ToString() + ",";
            if (lstGroup.SelectedIndex != -1)
            {
                ListItem objItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
                if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER"
                    || lstGroup.SelectedItem.Value.Contains("PARTY") || lstGroup.SelectedItem.Value == "SURGEON")
                {
                    lblDateMessageGrp.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                    flg = true;
                }
                else if (lstGroup.SelectedItem.Value == "SALESVALUE")
                {
                    if (lstColumns.Items.Count > 0)
                    {
                        lblDateMessageGrp.Text = "No other controls are allowed with " + lstGroup.SelectedItem.Text + ".";
                        flg = true;
                    }
                }
                else
                {
                    for (int i = 0; i < cs.Length; i++)
                    {
                        if (cs[i] == "SALESVALUE")
                        {
                            lblDateMessageGrp.Text = "No other controls are allowed with " + cs[i] + ".";
                            flg = true;
                        }
                    }
                    for (int i = 0; i < rs.Length; i++)
                    {
                        if (rs[i] + "ALIAS" == lstGroup.SelectedItem.Text || rs[i] == lstGroup.SelectedItem.Text + "ALIAS")
                        {
                            lblDateMessageGrp.Text = rs[i].ToString() + " Column Control can not Contain alias of same column ";
                            flg = true;
                        }
                    }
                }

                if (!flg)
                {
                    lstColumns.Items.Add(objItem);
                    lstGroup.Items.Remove(objItem);
                }
            }
            /* Update Temporary Dropdown Values*/
            Session["tempColGroup"] = tempColGroup.ToString();
        }
        
        /// <summary>
        /// Returns the selected row to lstGroup. The list is rebuilt through a DataTable bound via
        /// its DefaultView, which is sorted on ControlName, so the item goes back in text order
        /// instead of at the end. The same item is also removed from the order-by and subtotal
        /// lists, since those can only refer to current rows.
        /// </summary>
        protected void btnRemoveRow_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstRows.SelectedIndex != -1)
            {
                ListItem objItem = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
                string objItemValue = lstRows.SelectedItem.Value;
                String[] strSplitVal;

                strSplitVal = objItemValue.Split(',');

                lstRows.Items.Remove(objItem);
                lstGroup.Items.Add(objItem);
                DataTable dt = new DataTable();
                dt.Columns.Add("ControlName", typeof(string));
                dt.Columns.Add("Parameter", typeof(string));

                foreach (ListItem li in lstGroup.Items)
                {
                    dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
                }
                dt.DefaultView.Sort = "ControlName";
                lstGroup.DataSource = dt;
                lstGroup.DataBind();
                

                for (int i = 0; i < strSplitVal.Length; i++)
                {
                    if (lstOrderBy.Items.Count > 0)
                    {
                        lstOrderBy.Items.Remove(objItem);
                    }
                    if (lstSubTotalBy.Items.Count > 0)
                    {
                        lstSubTotalBy.Items.Remove(objItem);
                    }
                }

            }
        }
        /// <summary>
        /// Returns the selected column to lstGroup and re-sorts it by text, the same way as the row
        /// removal. Columns are not in the order-by or subtotal lists, so those lists are left
        /// untouched.
        /// </summary>
        protected void btnRemoveCol_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstColumns.SelectedIndex != -1)
                {
                    ListItem objItem = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
                    lstGroup.Items.Add(objItem);
                    lstColumns.Items.Remove(objItem);                  

                    DataTable dt = new DataTable();
                    dt.Columns.Add("ControlName", typeof(string));
                    dt.Columns.Add("Parameter", typeof(string));

                    foreach (ListItem li in lstGroup.Items)
                    {
                        dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
                    }
                    dt.DefaultView.Sort = "ControlName";
                    lstGroup.DataSource = dt;
                    lstGroup.DataBind(); 
                  
                }
          
        }
       
    }
}
