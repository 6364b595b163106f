/*
 * Restores a saved "favourite" sales report into the criteria page's controls, and supplies the
 * list-moving button handlers that the restore reuses. FillSalesControlsFromFavCriteria finds the
 * favourite by id in the XML favourites list and cuts its tagged criteria string into fields. It
 * then selects each value and replays the page's own click handlers, so lstRows, lstColumns and
 * the order-by and subtotal lists fill as if a user had clicked. Filter criteria are rebuilt into
 * the DataTable kept in Session["grpList"] and shown in lstCriteria. They come from the stored
 * control-value list or, when that is empty, from CreateCriteriaFromWhere scanning the saved text.
 * The shared connection con must be open before CreateCriteriaFromWhere runs, and rows must be
 * filled before columns because the column handler checks the current rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data.OleDb;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Data;
using System.Configuration;
using GRFramework;
using System.Web.UI.HtmlControls;
using CLImport;

public partial class ReportCriterias : System.Web.UI.Page
{
    #region UDF

    /// <summary>
    /// Any exception raised while parsing, looking values up or setting controls is caught at the
    /// end and only logged. The page keeps whatever controls were already set before the failure.
    /// </summary>
    private void FillSalesControlsFromFavCriteria(string strPassedFavId)
        {
            // rows/cols in list box
            string strRowGrp = string.Empty;
            string strColGrp = string.Empty;
            string strOrderBy = string.Empty;
            string strDataForQText = string.Empty;
            string ctrlName = string.Empty;
            // startIndx and iLength are reused for every tagged field. Each field starts just
            // after a colon and ends at the next space.
            int startIndx = 0;
            int iLength = 0;

            string strCriteriaWhereClause = "";
            string strHavingClause = "";
            string strDataClause = "";
            string strInvTP = "";
            string strTopClause = "";
            string strSubTotal = "";
            string strOrderClause = "";
            string strDateFrom = "";
            string strDateTo = "";
            string strValueQty = "";
            string strSalesFor = "";
            string strTransferClause = "";
            string strActive = "";
            string strAddDetailsCheck = "";
            string strIncludeValidationCheck = "";
            string strIncludePromotionCheck = "";
            string strSaleDataFor = "";
            try
            {
                // Opened here because CreateCriteriaFromWhere runs its ODBC commands on con
                // without opening it.
                if (con.State == System.Data.ConnectionState.Closed)
                    con.Open();

                ImportXmlData.FavouriteReport fr = new ImportXmlData.FavouriteReport();
                ImportXmlData xmldata = new ImportXmlData();
                // Get the List from the favourite report
                List<ImportXmlData.FavouriteReport> fList = new List<ImportXmlData.FavouriteReport>();
                fList = xmldata.ReadToFavouriteReportXml();

                string strFavCriteria = "";
                string strFavCriteriaControlValue = "";

                // If several favourites share the id, the last one in the list wins. If none
                // match, both strings stay empty, the first Substring below gets a length of -1
                // and throws, and the catch logs it.
                foreach (ImportXmlData.FavouriteReport fav in fList)
                {
                    if (strPassedFavId.Equals(fav.Id))
                    {
                        strFavCriteria = fav.Criteria;
                        strFavCriteriaControlValue = fav.CriteriaControlValue.Trim();
                    }
                }
                // fill the rows/cols in list boxes
                strDataForQText = strFavCriteria;
                // The saved criteria is a run of TAG:value pairs in a fixed order. The first value
                // is taken after the first colon, whatever its tag; e.g. "ROW:A,B COL:C WHERE:..."
                // gives startIndx 4 and the first space at 7, so iLength is 3 and the value is
                // "A,B".
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strColGrp = strDataForQText.Substring(startIndx, iLength).Trim();
                //remove COL
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("COL:"));

                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strRowGrp = strDataForQText.Substring(startIndx, iLength).Trim();
                //remove ROW
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("WHERE:"));

                // get the where clause
                startIndx = strDataForQText.IndexOf(":") + 1;
                // Unlike the other fields, the WHERE value may contain spaces, so it runs up to
                // the ORDER: tag rather than to the first space.
                iLength = strDataForQText.IndexOf("ORDER:") - startIndx;
                strCriteriaWhereClause = strDataForQText.Substring(startIndx, iLength).Trim();
                //remove where
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("ORDER:"));

                // Get the ORDERBY CLAUSE
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                // These space-terminated values cannot hold spaces themselves. An empty value
                // still works: in "HAVING: DATA:" the space right after the colon gives a length
                // of 0 and an empty string.
                strOrderClause = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("HAVING:"));

                // REMOVE HAVING
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strHavingClause = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("DATA:"));

                // DATA CLAUSE
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strDataClause = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("INVTP:"));

                // INVOICETP
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strInvTP = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("TOPCLAUSE:"));

                //TOPCLAUSE
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strTopClause = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("SUBTOTAL:"));

                //SUBTOTAL
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strSubTotal = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("ORDERBY:"));

                //ORDERBY
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strOrderBy = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("VALUEQTY:"));

                // VALUEQTY
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strValueQty = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("SALESMAN:"));

                // SALESMAN
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strSalesFor = strDataForQText.Substring(startIndx, iLength).Trim(); ;
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("TRANSFER:"));

                // TRANSFER
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strTransferClause = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("ACTIVE:"));

                // ACTIVE
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strActive = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("ADDDETAILS:"));

                // ADDDETAILS
                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strAddDetailsCheck = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("INCLUDEVALIDATION:"));

                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strIncludeValidationCheck = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("INCLUDEPROMOTION:"));

                startIndx = strDataForQText.IndexOf(":") + 1;
                iLength = strDataForQText.IndexOf(" ") - startIndx;
                strIncludePromotionCheck = strDataForQText.Substring(startIndx, iLength).Trim();
                strDataForQText = strDataForQText.Remove(0, strDataForQText.IndexOf("SALEDATAFOR:"));

                //SALEDATAFOR
                startIndx = strDataForQText.IndexOf(":") + 1;
                // SALEDATAFOR is the last field, so its value is everything after the colon up to
                // the end of the string, without trimming.
                strSaleDataFor = strDataForQText.Remove(0, startIndx);
                // Cleared so the variable can serve as scratch text for the control-value parsing
                // below.
                strDataForQText = "";

                // The first field holds control ids. Each id is turned into its parameter through
                // reportcontrolmaster, that parameter is selected in lstGroup, and the add-row
                // click is replayed so btnAddRows_Click moves it into lstRows. A parameter already
                // in lstRows is skipped.
                foreach (string strRemArr in strColGrp.Split(','))
                {
                    query = "select parameter from reportcontrolmaster where controlid='" + strRemArr.Replace("'", "''") + "'";
                    // ReturnScaler runs this lookup on the configured connection string, not on
                    // con.
                    ctrlName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    if (!lstRows.Items.Contains(new ListItem(ctrlName)))
                    {
                        lstGroup.SelectedValue = ctrlName;
                        btnAddRows_Click(null, null);
                    }
                }
                // The COL: values are used directly as lstGroup values and go to lstColumns. This
                // runs after the rows because btnAddCol_Click compares the selection with the
                // current rows for alias clashes.
                foreach (string strArr in strRowGrp.Split(','))
                {
                    lstGroup.SelectedValue = strArr;
                    btnAddCol_Click(null, null);
                }
                // Order-by entries are selected in lstRows, so they can only be restored after
                // lstRows is filled above.
                foreach (string strArr in strOrderBy.Split(','))
                {
                    lstRows.SelectedValue = strArr;
                    btnOrderBy_Click(null, null);
                }
                // Split always returns at least one element, even for an empty string, so an
                // empty SUBTOTAL is skipped here; only the first subtotal entry is restored.
                string[] strC = strSubTotal.Split(',');
                if (strC.Length > 0 && strC[0] != "")
                {
                    lstRows.SelectedValue = strC[0];
                    btnSubTotalBy_Click(null, null);
                }
                // The first placeholder pattern found decides the period option, so the order of
                // these checks matters. Each match replays the option-change handler; the custom
                // range in the final branch does not.
                if (strCriteriaWhereClause.Contains(@"{frmn} and VoucherDate<={tomn}"))
                {
                    cmbOption.SelectedIndex = 0;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{fryr} and VoucherDate<={toyr}"))
                {
                    cmbOption.SelectedIndex = 1;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{frpmn} and VoucherDate<={topmn}"))
                {
                    cmbOption.SelectedIndex = 2;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{frpyr} and VoucherDate<={topyr}"))
                {
                    cmbOption.SelectedIndex = 3;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{frndt,-"))
                {
                    cmbOption.SelectedIndex = 4;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{frwk} and VoucherDate<={towk}"))
                {
                    cmbOption.SelectedIndex = 5;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains(@"{frpwk} and VoucherDate<={topwk}"))
                {
                    cmbOption.SelectedIndex = 6;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else if (strCriteriaWhereClause.Contains("day(voucherdate)<="))
                {
                    cmbOption.SelectedIndex = 7;
                    cmbOption_SelectedIndexChanged(null, null);
                }
                else
                {
                    // With no placeholder, the where text holds literal dates. The from date is
                    // the 11 characters starting 3 past ">=", and the to date is the 11 characters
                    // starting 4 past "<=". Option 8 is selected and the dates go straight to the
                    // labels.
                    strDateFrom = strCriteriaWhereClause.Substring(strCriteriaWhereClause.IndexOf(">=") + 3, 11);
                    strDateTo = strCriteriaWhereClause.Substring(strCriteriaWhereClause.IndexOf("<=") + 4, 11);
                    cmbOption.SelectedIndex = 8;
                    lblFromDt.Text = strDateFrom;
                    lblToDt.Text = strDateTo;
                }

                txtHaving.Text = strHavingClause;
                // Only these four values change ddlDataClause. "SALE-FREE" is stored with a hyphen
                // but selected as "SALEFREE", and any other text leaves the current selection.
                if (strDataClause == "SALE") { ddlDataClause.SelectedValue = "SALE"; }
                else if (strDataClause == "FREE") { ddlDataClause.SelectedValue = "FREE"; }
                else if (strDataClause == "SALE-FREE") { ddlDataClause.SelectedValue = "SALEFREE"; }
                else if (strDataClause == "RETURN") { ddlDataClause.SelectedValue = "RETURN"; }

                // Setting SelectedValue to a value not among a list's items throws, which ends the
                // restore through the catch. The same holds for the lstGroup and lstRows
                // selections made above.
                ddlInvTP.SelectedValue = strInvTP;
                TextBox7.Text = strTopClause;
                ddlValueQty.SelectedValue = strValueQty;
                ddlTransfer.SelectedValue = strTransferClause;
                ddlActive.SelectedValue = strActive;
                // Boolean.Parse accepts only "True" or "False" in any case. Anything else throws
                // FormatException and ends the restore through the catch.
                chkAdditionalDetails.Checked = Boolean.Parse(strAddDetailsCheck);
                chkIncludeDateValidation.Checked = Boolean.Parse(strIncludeValidationCheck);
                chkIncludePromotion.Checked = Boolean.Parse(strIncludePromotionCheck);
                ddlSalesfor.SelectedValue = strSaleDataFor;
                // For listview
                if (con.State == System.Data.ConnectionState.Closed)
                    con.Open();
                // Stored control values look like "Name:id1,id2<>Name:id3", with one entry per
                // criteria control, separated by "<>".
                if ((strFavCriteriaControlValue != null) && (strFavCriteriaControlValue != ""))
                {
                    string[] strArrchar = strFavCriteriaControlValue.Split(new string[] { "<>" },
                                           StringSplitOptions.None);
                    for (int i = 0; i < strArrchar.Length; i++)
                    {
                        ctrlName = strArrchar[i].Substring(0, strArrchar[i].IndexOf(':'));
                        strDataForQText = strArrchar[i].Substring(strArrchar[i].IndexOf(':') + 1);
                        // DIVISION entries are stored under the control id, so they are matched on
                        // CONTROLID; every other entry is matched on CONTROLNAME. An entry whose
                        // lookup returns an empty string is skipped.
                        if (ctrlName.ToUpper() == "DIVISION")
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLID='" + ctrlName.Replace("'", "''") + "'";
                        }
                        else
                        {
                            query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + ctrlName.Replace("'", "''") + "'";
                        }

                        string ctrlId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        if (ctrlId != "")
                        {
                            // Reassigning strDataForQText inside this loop does not disturb it,
                            // because Split has already produced the array being walked.
                            foreach (string strArr in strDataForQText.Split(','))
                            {
                                // search the dscription by {ctrlname,id}
                                string strFound = FindNameById(ctrlId, strArr);
                                // add it list view
                                if (strFound != "")
                                {
                                    // The found text is split on ':'. Its first part is kept as
                                    // the id, with quotes stripped before it is stored, and its
                                    // second part as the display name.
                                    string[] strCriteria = strFound.Split(':');
                                    strDataForQText = strCriteria[0].ToString();
                                    strFound = strCriteria[1].ToString();
                                    lstCriteria.Items.Add(ctrlName + ":  " + strFound);
                                    // Rows are appended to the table already in
                                    // Session["grpList"], which must exist with GroupID, Name and
                                    // id columns. The table is written back after each row.
                                    dataTable = (DataTable)Session["grpList"];
                                    DataRow dr = dataTable.NewRow();
                                    dr["GroupID"] = ctrlId;
                                    dr["Name"] = ctrlName + ":  " + strFound;
                                    dr["id"] = strDataForQText.Replace("'", "");
                                    dataTable.Rows.Add(dr);
                                    Session["grpList"] = dataTable;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no control values, the criteria rows come from scanning the whole saved
                    // criteria string. The resulting table replaces whatever Session["grpList"]
                    // held.
                    Session["grpList"] = (CreateCriteriaFromWhere(strFavCriteria));
                }
            }
            catch (Exception err)
            {
                // Only logged; no message is shown on the page.
                exp.WriteToLog("SalesAnalysis.aspx.cs :FillSalesControlsFromFavCriteria()", err.ToString());
            }
        }

    /// <summary>
    /// Rebuilds criteria rows from saved where text: each id is a quoted 15-character value
    /// starting with "00", named through a table chosen by the segment's keyword, and also added to
    /// lstCriteria. Nothing is caught here. ExecuteScalar returns null when no row matches, so
    /// ToString throws out to the caller. con must already be open.
    /// </summary>
    public DataTable CreateCriteriaFromWhere(string CriteriaWhereClause)
    {
        string whereClause = CriteriaWhereClause;
        string cmpXclause = "";
        String strTemp = "";
        String SubGrpId = "";
        String distributorid = "";
        String itemId = "";
        String customerId = "";
        String areaId = "";
        String strLevel = "";

        // Creating the grplist
        DataTable dtGrpList = new DataTable();
        // These three columns match the ones FillSalesControlsFromFavCriteria writes into the
        // session table.
        dtGrpList.Columns.Add("GroupID", typeof(string));
        dtGrpList.Columns.Add("Name", typeof(string));
        dtGrpList.Columns.Add("id", typeof(string));

        // Splits on the lowercase text "and" only, case-sensitively. Each piece is handled by the
        // first keyword test below that matches it, so the order of the tests decides which lookup
        // a segment gets.
        string[] strWhereClauseArray = whereClause.Split(new string[] { "and" },
                       StringSplitOptions.None);

        for (int i = 0; i < strWhereClauseArray.Length; i++)
        {
            if (strWhereClauseArray[i].ToUpper().Contains("DETAILS"))//COMPANY,BRANCH
            {
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                // COMPANYDETAILS,
                while (cmpXclause.Contains("\"00"))
                {
                    // The level is the segment's text before its first '.'. It is used below to tell a
                    // customer branch from a distributor branch.
                    strLevel = strWhereClauseArray[i].Substring(0, strWhereClauseArray[i].IndexOf(".")).Trim();
                    // Id extraction, shared by every branch: if the quote before "00" sits at
                    // position p, the id is the 15 characters from p+1. The text is then cut at
                    // p+17, past the quote, the id and one more character, so the next pass finds
                    // the following id. The loop ends when no quoted "00" remains.
                    SubGrpId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    // cmpXclause and whereClause are equal when the loop starts and are cut at the
                    // same offset, so they stay equal.
                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    // The same id is queried twice: the group id decides the label and the Name is
                    // what gets displayed.
                    OdbcCommand tempCmd = new OdbcCommand("select GroupId from SUBGROUPMASTER where id=?", con);
                    tempCmd.Parameters.AddWithValue("@id", SubGrpId);
                    strTemp = tempCmd.ExecuteScalar().ToString();
                    tempCmd = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    tempCmd.Parameters.AddWithValue("@id", SubGrpId);
                    String strName = tempCmd.ExecuteScalar().ToString();
                    // A BRANCH group is relabelled by the table named before the segment's first
                    // '.', so customer and distributor branches get separate group ids.
                    if (strTemp.ToUpper() == "BRANCH")
                    {
                        if (strLevel.ToUpper().Contains("PCUSTOMER"))
                        {
                            strTemp = "CUSTBRANCH";
                        }
                        else if (strLevel.ToUpper().Contains("PDISTRIBUTOR"))
                        {
                            strTemp = "DISTBRANCH";
                        }
                        else { strTemp = "BRANCH"; }

                    }
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = strTemp;
                    dr["Name"] = strTemp + ":  " + strName;
                    dr["id"] = SubGrpId;
                    dtGrpList.Rows.Add(dr);
                    // AcceptChanges marks each added row as unchanged right away.
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add(strTemp + ": " + strName);
                }
            }
            else if (strWhereClauseArray[i].ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
            {
                //manager
                OdbcCommand tempCmd = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='MANAGER'", con);
                // The control name is looked up once, before the loop, and shared by every id
                // found in this segment.
                String strTemp1 = tempCmd.ExecuteScalar().ToString();
                String strName = "";

                // search for "00"
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                while (cmpXclause.Contains("\"00"))
                {
                    customerId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    tempCmd = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    tempCmd.Parameters.AddWithValue("@id", customerId);
                    strName = tempCmd.ExecuteScalar().ToString();
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = strTemp1;
                    dr["Name"] = strTemp1 + ":  " + strName;
                    dr["id"] = customerId;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add(strTemp1 + ": " + strName);
                }
            }
            else if (strWhereClauseArray[i].ToUpper().Contains("BRANCHDIVISIONITEM"))
            {
                //division
                OdbcCommand tempCmd = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='DIVISION'", con);
                // DIVISION's control name labels every id in this segment; each id is named from
                // SUBGROUPMASTER, as in the manager branch.
                String strTemp1 = tempCmd.ExecuteScalar().ToString();
                String strName = "";

                // search for "00"
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                while (cmpXclause.Contains("\"00"))
                {
                    customerId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    tempCmd = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    tempCmd.Parameters.AddWithValue("@id", customerId);
                    strName = tempCmd.ExecuteScalar().ToString();
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = strTemp1;
                    dr["Name"] = strTemp1 + ": " + strName;
                    dr["id"] = customerId;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add(strTemp1 + ": " + strName);
                }
            }
            else if (strWhereClauseArray[i].ToLower().Contains("vw_customerareatree"))
            {
                //loop for AREA,CITY,DISTRICT,STATE,COUNTRY,SUBZONE,ZONE
                String strLevels = "";
                // Every level name found in the segment overwrites strTemp1, so the last match in
                // this list order labels all rows; e.g. a segment naming both AREA and ZONE is
                // labelled with ZONE's control name. If no level matches, GroupID stays empty.
                strLevels = "AREA,CITY,DISTRICT,STATE,COUNTRY,SUBZONE,ZONE";
                string[] strlev = strLevels.Split(',');
                String strTemp1 = "";
                whereClause = strWhereClauseArray[i];
                String strName = "";
                for (int j = 0; j < strlev.Length; j++)
                {
                    if (whereClause.Contains(strlev[j]))
                    {
                        // The level names come from the fixed list above, not from the saved text.
                        OdbcCommand tempCmd1 = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='" + strlev[j] + "'", con);
                        strTemp1 = tempCmd1.ExecuteScalar().ToString();
                    }
                }
                // search for "00"
                cmpXclause = whereClause;
                while (cmpXclause.Contains("\"00"))
                {
                    areaId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    OdbcCommand tempCmd1 = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    tempCmd1.Parameters.AddWithValue("@id", areaId);
                    strName = tempCmd1.ExecuteScalar().ToString();
                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = strTemp1;
                    dr["Name"] = strTemp1 + ": " + strName;
                    dr["id"] = areaId;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add(strTemp1 + ": " + strName);
                }
            }
            else if (strWhereClauseArray[i].ToUpper().Contains("PDISTRIBUTOR"))
            {
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                while (cmpXclause.Contains("\"00"))
                {
                    distributorid = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    // Distributor, item and customer segments look their names up in their own
                    // tables and use the fixed group ids DISTRIBUTOR, ITEM and CUSTOMER.
                    OdbcCommand tempCmd = new OdbcCommand("select Distributor from PDistributor where Distributorid=?", con);
                    tempCmd.Parameters.AddWithValue("@id", distributorid);
                    string strDistributor = tempCmd.ExecuteScalar().ToString();

                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = "DISTRIBUTOR";
                    dr["Name"] = "DISTRIBUTOR: " + strDistributor; ;
                    dr["id"] = distributorid;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add("DISTRIBUTOR: " + strDistributor);
                }
            }
            else if (strWhereClauseArray[i].ToUpper().Contains("PITEM"))
            {
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                while (cmpXclause.Contains("\"00"))
                {
                    itemId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    OdbcCommand tempCmd = new OdbcCommand("select Item from PItem where Itemid=?", con);
                    tempCmd.Parameters.AddWithValue("@id", itemId);
                    String itemName = tempCmd.ExecuteScalar().ToString();

                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = "ITEM";
                    dr["Name"] = "ITEM: " + itemName;
                    dr["id"] = itemId;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add("ITEM: " + itemName);
                }
            }
            else if (strWhereClauseArray[i].ToUpper().Contains("PCUSTOMER"))
            {
                // Reached only when no earlier keyword matched, so a segment that also contains
                // DETAILS or CUSTOMERDIVISIONSALESMAN is handled by those branches instead.
                whereClause = strWhereClauseArray[i];
                cmpXclause = whereClause;

                while (cmpXclause.Contains("\"00"))
                {
                    customerId = cmpXclause.Substring(cmpXclause.IndexOf("\"00") + 1, 15);
                    OdbcCommand tempCmd = new OdbcCommand("select Party from PCustomer where Customerid=?", con);
                    tempCmd.Parameters.AddWithValue("@id", customerId);
                    String temp = tempCmd.ExecuteScalar().ToString();

                    cmpXclause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    whereClause = whereClause.Substring(whereClause.IndexOf("\"00") + 17);
                    DataRow dr = dtGrpList.NewRow();
                    dr["GroupID"] = "CUSTOMER";
                    dr["Name"] = "CUSTOMER:  " + temp;
                    dr["id"] = customerId;
                    dtGrpList.Rows.Add(dr);
                    dtGrpList.AcceptChanges();
                    lstCriteria.Items.Add("CUSTOMER:  " + temp);
                }
            }
        }
        return dtGrpList;
    }
    /// <summary>
    /// Moves the selected lstGroup item into lstRows unless it is SALESVALUE or forms an alias pair
    /// with a current column, meaning one text equals the other plus "ALIAS".
    /// FillSalesControlsFromFavCriteria calls it with null arguments after setting the selection.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        // getColumns returns the current columns as comma-separated text, which is used only for
        // the alias check.
        String strRows = getColumns();
        string[] garrRows = null;
        Boolean blnPresent = false;
        if (strRows != null)
            garrRows = strRows.Split(',');

        // The selected value is appended to tempRowGroup and saved to Session["tempRowGroup"]
        // whether or not the move succeeds. With no selection, SelectedValue is empty and only a
        // comma is added.
        tempRowGroup = tempRowGroup + lstGroup.SelectedValue.ToString() + ",";
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem objList = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            if (lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
            }
            else
            {
                for (int j = 0; j < garrRows.Length; j++)
                {
                    // E.g. a column "CUSTOMER" blocks adding "CUSTOMERALIAS", and a column
                    // "CUSTOMERALIAS" blocks adding "CUSTOMER".
                    if ((garrRows[j] + "ALIAS" == lstGroup.SelectedItem.Text) || (garrRows[j] == lstGroup.SelectedItem.Text + "ALIAS"))
                    {
                        lblDateMessage.Text = garrRows[j] + " Column Control can not Contain alias of same column ";
                        blnPresent = true;
                    }
                }
                if (!blnPresent)
                {
                    lstRows.Items.Add(objList);
                    // A new ListItem with the same text and value is passed in. ListItem equality
                    // compares text and value, so Remove finds the original item.
                    lstGroup.Items.Remove(objList);
                }
            }
        }
        Session["tempRowGroup"] = tempRowGroup;
    }
    /// <summary>
    /// Moves the selected lstGroup item into lstColumns. It rejects CHALAN, VOUCHER, SURGEON and
    /// any value containing PARTY; SALESVALUE when any column exists; any other item once
    /// SALESVALUE is a column; and alias pairs of current rows. As a result, SALESVALUE can only be
    /// the single column.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        lblDateMessageGrp.Text = "";
        String strRows = getRows();
        String strColumns = getColumns();
        string[] garrRows = null;
        string[] garrColumns = null;

        Boolean blnPresent = false;
        if (strRows != null)
            garrRows = strRows.Split(',');
        if (strColumns != null)
            garrColumns = strColumns.Split(',');

        // As with rows, the value is recorded in tempColGroup and Session["tempColGroup"] whether
        // or not the move succeeds.
        tempColGroup = tempColGroup + lstGroup.SelectedValue.ToString() + ",";
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem objList = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);

            if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER" || lstGroup.SelectedItem.Value.Contains("PARTY") || lstGroup.SelectedItem.Value == "SURGEON")
            {
                lblDateMessageGrp.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                blnPresent = true;
            }
            else if (lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                if (lstColumns.Items.Count > 0)
                {
                    lblDateMessageGrp.Text = "No other controls are allowed with " + lstGroup.SelectedItem.Text + ".";
                    blnPresent = true;
                }
            }
            else
            {
                for (int i = 0; i < garrColumns.Length; i++)
                {
                    if (garrColumns[i] == "SALESVALUE")
                    {
                        lblDateMessageGrp.Text = "No other controls are allowed with " + garrColumns[i] + ".";
                        blnPresent = true;
                    }
                }
                for (int i = 0; i < garrRows.Length; i++)
                {
                    if ((garrRows[i] + "ALIAS" == lstGroup.SelectedItem.Text) || (garrRows[i] == lstGroup.SelectedItem.Text + "ALIAS"))
                    {
                        lblDateMessageGrp.Text = garrRows[i] + " Column Control can not Contain alias of same column ";
                        blnPresent = true;
                    }
                }
            }
            if (!blnPresent)
            {
                lstColumns.Items.Add(objList);
                lstGroup.Items.Remove(objList);
            }
        }
        Session["tempColGroup"] = tempColGroup.ToString();
    }
    /// <summary>
    /// Moves the selected lstRows item back to lstGroup and re-sorts lstGroup by text. It also
    /// drops the item from lstOrderBy and lstSubTotalBy, since entries there are chosen from
    /// lstRows.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem objList = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            String strColumns = lstRows.SelectedItem.Value;
            string[] garrColumns = strColumns.Split(',');

            lstRows.Items.Remove(objList);
            lstGroup.Items.Add(objList);

            System.Data.DataTable dt1 = new System.Data.DataTable();

            dt1.Columns.Add("ControlName", typeof(string));
            dt1.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
            {
                dt1.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            // Binding a DataTable binds its DefaultView, so this sort makes lstGroup list
            // alphabetically by ControlName after DataBind.
            dt1.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt1;
            lstGroup.DataBind();

            // Removing an item that is absent leaves a list unchanged, so the repeats for each
            // comma part of the value do nothing beyond the first pass.
            for (int i = 0; i < garrColumns.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(objList);
                }
                if (lstSubTotalBy.Items.Count > 0)
                {
                    lstSubTotalBy.Items.Remove(objList);
                }
            }
        }
    }
    /// <summary>
    /// Works like removing a row, but leaves lstOrderBy and lstSubTotalBy untouched because they
    /// are filled only from lstRows.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem objList = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(objList);
            lstColumns.Items.Remove(objList);

            System.Data.DataTable dt1 = new System.Data.DataTable();

            dt1.Columns.Add("ControlName", typeof(string));
            dt1.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
            {
                dt1.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            dt1.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt1;
            lstGroup.DataBind();
        }
    }
    #endregion UDF
}
