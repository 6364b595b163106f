/*
 * Restores a saved favourite report into this page's selection controls and rebuilds its filter
 * list. FillSalesControlsFromFavCriteria takes the favourite's criteria text and cuts it into
 * tagged fields in a fixed order. It then replays each row, column, order-by and subtotal choice
 * by setting a list selection and calling the same click handler a user would. Its filters go to
 * lstCriteria and Session["grpList"], either from a stored control-value string or, when that is
 * empty, by CreateCriteriaFromWhere. CreateCriteriaFromWhere reads the quoted ids in the WHERE
 * text and looks up a name for each on the shared open connection con. The add and remove handlers
 * move items between lstGroup and lstRows or lstColumns, refusing some combinations.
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
using System.Data.Odbc;
using CLImport;
using System.Collections.Generic;

public partial class ReportCriterias : System.Web.UI.Page
{
    /// <summary>
    /// Finds the favourite whose Id equals strPassedFavId and pushes every stored setting into the
    /// page controls. Any exception, including one from a missing tag or an unknown list value, is
    /// written to the log and not rethrown. Controls already set before the failure keep their new
    /// values.
    /// </summary>
    private void FillSalesControlsFromFavCriteria(string strPassedFavId)
        {

        string strDataFor = string.Empty;
        string strTransfer = string.Empty;
        string strHaveClause = string.Empty;
        string strData = string.Empty;
        int startPos = 0;
        int endPos = 0;
        String control = "";
        string startDate = "";
        string endDate = "";
        string strRows = "";
        string strColl = "";
        string strIv = "";
        string strValueQty = "";

        string strTopClause = "";
        string strOrderBy = "";
        string strSubTtl ="";
        string strSearch = "";
        string strData2 = "";
        string strActive = "";
        string strAddDetails="";
        string strIncludedVldtn = "";
        string strIncldPromo = "";

        string strFavCriteria = "";
        string strOutputQuery = "";
        string strFilter = "";
        string strId = "";

        try
        {
            // CreateCriteriaFromWhere runs its OdbcCommands on con without opening it, so con has
            // to be open before that call further down.
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            CLImport.ImportXmlData.FavouriteReport objFavorite = new CLImport.ImportXmlData.FavouriteReport();
            CLImport.ImportXmlData objReader = new CLImport.ImportXmlData();

            List<CLImport.ImportXmlData.FavouriteReport> lstFavReport = new List<CLImport.ImportXmlData.FavouriteReport>();
            lstFavReport = objReader.ReadToFavouriteReportXml();

            string strCriteriaString = "";
            string strCriteriaControlValue = "";

            // Every entry is checked, so if several favourites share the id, the last one wins. If
            // none matches, both strings stay empty and the first Substring below throws, which
            // ends the restore in the catch.
            foreach (CLImport.ImportXmlData.FavouriteReport listFavObj in lstFavReport)
            {
                if (strPassedFavId.Equals(listFavObj.Id))
                {
                    strCriteriaString = listFavObj.Criteria;
                    strCriteriaControlValue = listFavObj.CriteriaControlValue.Trim();
                }
            }

            // The full criteria text is kept here because strCriteriaString is cut down field by
            // field and the fallback at the end needs the whole string.
            strFavCriteria = strCriteriaString;
            // Each field runs from just after the first colon to the first space, so stored values
            // cannot contain spaces. Example: for "X:A,B COL:C ..." startPos is 2, the space is at
            // 5, the length is 3, and the value is "A,B".
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strRows = strCriteriaString.Substring(startPos, endPos).Trim();
            // Drops everything before the next tag so the following IndexOf calls see that tag's
            // colon first. If a tag is absent, IndexOf returns -1 and Remove throws.
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("COL:"));

            String[] arrRows = strRows.Split(',');

            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;


            strColl = strCriteriaString.Substring(startPos, endPos).Trim();
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("WHERE:"));

            String[] arrCols = strColl.Split(',');

            startPos = strCriteriaString.IndexOf(":") + 1;
            // The WHERE value ends at "ORDER:" rather than at a space, because the clause itself
            // contains spaces. The clause must not contain the text "ORDER:".
            endPos = strCriteriaString.IndexOf("ORDER:") - startPos;
            strData2 = strCriteriaString.Substring(startPos, endPos).Trim();
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("ORDER:"));

            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strOrderBy = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("HAVING:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strHaveClause = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("DATA:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strDataFor = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("INVTP:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strIv = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("TOPCLAUSE:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strTopClause = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("SUBTOTAL:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strSubTtl = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("ORDERBY:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            // strOrderBy now holds the ORDERBY: value, and this is what the order-by loop below
            // replays.
            strOrderBy = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("VALUEQTY:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strValueQty = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("SALESMAN:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strSearch = strCriteriaString.Substring(startPos, endPos).Trim();

            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("TRANSFER:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strTransfer = strCriteriaString.Substring(startPos, endPos).Trim();
            
            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("ACTIVE:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strActive = strCriteriaString.Substring(startPos, endPos).Trim();

            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("ADDDETAILS:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strAddDetails = strCriteriaString.Substring(startPos, endPos).Trim();

            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("INCLUDEVALIDATION:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strIncludedVldtn = strCriteriaString.Substring(startPos, endPos).Trim();

            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("INCLUDEPROMOTION:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            endPos = strCriteriaString.IndexOf(" ") - startPos;
            strIncldPromo = strCriteriaString.Substring(startPos, endPos).Trim();

            strCriteriaString = strCriteriaString.Remove(0, strCriteriaString.IndexOf("SALEDATAFOR:"));
            startPos = strCriteriaString.IndexOf(":") + 1;
            // SALEDATAFOR is the last field, so it takes the rest of the string untrimmed,
            // trailing spaces included.
            strData = strCriteriaString.Remove(0, startPos);

            strCriteriaString = "";

            String[] arrRow = strRows.Split(',');
            // Each stored row is a control id. Its parameter is looked up and then selected in
            // lstGroup, so that btnAddRows_Click moves it exactly as a user click would.
            foreach (string row in arrRow)
            {
                query = "select parameter from reportcontrolmaster where controlid='" + row.Replace("'", "''") + "'";
                control = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                // Skipped when lstRows already holds an item equal to a ListItem whose text and
                // value are both this parameter.
                if (!lstRows.Items.Contains(new ListItem(control)))
                {
                   // The SelectedValue setter throws when the value is not in lstGroup. That ends
                   // the restore in the catch.
                   lstGroup.SelectedValue = control;
                   btnAddRows_Click(null, null);
                }
            }

            String[] arrCol = strColl.Split(',');
            // Columns are stored as lstGroup values and are selected directly, with no lookup and
            // no duplicate check.
            foreach (string col in arrCol)
            {

                 lstGroup.SelectedValue = col;
                 btnAddCol_Click(null, null);
            }

            String[] outPutOrderRes = strOrderBy.Split(',');
            // Order-by entries are selected in lstRows, so they only restore if the row loop above
            // already added them.
            foreach (string _subTotal in outPutOrderRes)
            {

                lstRows.SelectedValue = _subTotal;
                btnOrderBy_Click(null, null);
            }
            // Split always returns at least one element, so an empty SUBTOTAL value is skipped
            // here.
            String[] outPutSubRes = strSubTtl.Split(',');

            if (outPutSubRes.Length > 0 && outPutSubRes[0] != "")
            {
                lstRows.SelectedValue = outPutSubRes[0];  /*we can subtotal against only one column*/
                btnSubTotalBy_Click(null, null);
            }

            //for date
            if (strData2.Contains("{frmn} and VoucherDate<={tomn}"))
            {
                // The first placeholder pair found in the WHERE text picks the preset period, and
                // the order of the checks decides ties. Calling cmbOption_SelectedIndexChanged
                // directly makes the page react as if the user had chosen the option.
                cmbOption.SelectedIndex = 0;
                this.cmbOption_SelectedIndexChanged(null,null);
            }

            else if (strData2.Contains("{fryr} and VoucherDate<={toyr}"))
            {
                cmbOption.SelectedIndex = 1;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("{frpmn} and VoucherDate<={topmn}"))
            {
                cmbOption.SelectedIndex = 2;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("{frpyr} and VoucherDate<={topyr}"))
            {
                cmbOption.SelectedIndex = 3;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("{frndt,-"))
            {
                cmbOption.SelectedIndex = 4;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("{frwk} and VoucherDate<={towk}"))
            {
                cmbOption.SelectedIndex = 5;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("{frpwk} and VoucherDate<={topwk}"))
            {
                cmbOption.SelectedIndex = 6;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else if (strData2.Contains("day(voucherdate)<="))
            {
                cmbOption.SelectedIndex = 7;
                this.cmbOption_SelectedIndexChanged(null, null);
            }
            else
            {
                // A fixed range takes the 11 characters that begin one character past ">=" and the
                // 11 that begin two characters past "<=". Option 8 is set without calling the
                // change handler, and the labels are filled directly instead.
                startDate = strData2.Substring(strData2.IndexOf(">=") + 3, 11);
                endDate = strData2.Substring(strData2.IndexOf("<=") + 4, 11);
                cmbOption.SelectedIndex = 8;

                lblFromDt.Text = startDate;
                lblToDt.Text = endDate;
            }

            txtHaving.Text = strHaveClause;

            // "SALE-FREE" in the criteria maps to the list value "SALEFREE". Any other unmatched
            // value leaves ddlDataClause as it was.
            if (strDataFor == "SALE")
            {
                ddlDataClause.SelectedValue = "SALE";
            }

            else if (strDataFor == "FREE")
            {
                ddlDataClause.SelectedValue = "FREE";
            }
            else if (strDataFor == "SALE-FREE")
            {
                ddlDataClause.SelectedValue = "SALEFREE";
            }
            else if (strDataFor == "RETURN")
            {
                ddlDataClause.SelectedValue = "RETURN";
            }

            // These stored strings must exactly match existing list values, or the setter throws.
            ddlInvTP.SelectedValue = strIv;

            TextBox7.Text = strTopClause;

            ddlValueQty.SelectedValue = strValueQty;

            ddlTransfer.SelectedValue = strTransfer;

            ddlActive.SelectedValue = strActive;

            // Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
            // on other text, including an empty string.
            chkAdditionalDetails.Checked = Convert.ToBoolean(strAddDetails);

            chkIncludeDateValidation.Checked = Convert.ToBoolean(strIncludedVldtn);

            chkIncludePromotion.Checked = Convert.ToBoolean(strIncldPromo);

            ddlSalesfor.SelectedValue = strData;

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            string strQuery = "";

            // The stored control values look like "NAME:id1,id2<>NAME2:id3". Each entry adds one
            // criteria row per id that resolves to a name.
            if (strCriteriaControlValue != null && strCriteriaControlValue != "")
            {
                strOutputQuery = strCriteriaControlValue;

                string[] SplitCtrl;
                string[] SplitCtrlVal;
                SplitCtrl = strOutputQuery.Split(new string[] { "<>" }, StringSplitOptions.None);
                for (int j = 0; j < SplitCtrl.Length; j++)
                {
                    // The text before the first colon is the control name shown to the user, and
                    // the text after it is the comma-separated id list.
                    strQuery = SplitCtrl[j].Substring(0,SplitCtrl[j].IndexOf(':'));
                    strOutputQuery = SplitCtrl[j].Substring(SplitCtrl[j].IndexOf(':')+1);
                    // DIVISION, in any case, is matched on CONTROLID and every other entry on
                    // CONTROLNAME. Either way the query returns the control id used as GroupID.
                    if (strQuery.ToUpper() == "DIVISION")
                    {
                        query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLID='" + strQuery.Replace("'", "''") + "'";
                    }
                    else
                    {
                        query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + strQuery.Replace("'", "''") + "'";
                    }
                    strFilter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    // An empty result means the control name is unknown, and the whole entry is
                    // skipped.
                    if (strFilter != "")
                    {
                        SplitCtrlVal = strOutputQuery.Split(new char[] { ',' });
                        for (int i = 0; i < SplitCtrlVal.Length; i++)
                        {
                            // The code expects FindNameById to return "id:name" or an empty
                            // string. With two ids, as in "CITY:a,b", it is called twice and can
                            // add two rows.
                            strOutputQuery = FindNameById(strFilter, SplitCtrlVal[i]);
                            if (strOutputQuery != "")
                            {
                                string[] NameValSplitAry;
                                NameValSplitAry = strOutputQuery.Split(new char[] { ':' });
                                strId = NameValSplitAry[0].ToString();
                                strOutputQuery = NameValSplitAry[1].ToString();
                                lstCriteria.Items.Add(strQuery + ":  " + strOutputQuery);
                                // Session["grpList"] must already hold a DataTable with GroupID,
                                // Name and id columns. Rows are appended to it and the table is
                                // stored back each time.
                                dataTable = ((DataTable)(Session["grpList"]));
                                DataRow setRow_Grid = dataTable.NewRow();

                                setRow_Grid["GroupID"] = strFilter;
                                setRow_Grid["Name"] = strQuery + ":  " + strOutputQuery;

                                // Quotes are stripped so the stored id is the bare value.
                                strId = strId.Replace("'", "");
                                setRow_Grid["id"] = strId;
                                dataTable.Rows.Add(setRow_Grid);
                                Session["grpList"] = dataTable;
                            }
                        }
                        
                    }
                }
            }

            else
            {
                // The whole favourite criteria string is passed, not only the WHERE part. The
                // method finds its pieces by keyword anyway.
                Session["grpList"] = CreateCriteriaFromWhere(strFavCriteria);
            }
        }
        catch (Exception ex)
        {
            // The log label is kept as it stands. No error reaches the user.
            exp.WriteToLog("SalesAnalysis.aspx.cs :FillSalesControlsFromFavCriteria()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds a GroupID/Name/id table of filters from WHERE text and adds a matching line to
    /// lstCriteria for each. Ids are recognised as 15-character values that start with "00" and sit
    /// inside double quotes. con must be open. A lookup that finds no row makes ExecuteScalar
    /// return null and ToString throw, and this method has no catch.
    /// </summary>
    public DataTable CreateCriteriaFromWhere(string CriteriaWhereClause)
    {
        string strString = CriteriaWhereClause;
        string strControl;
        string strSubGroupItem = "";
        string strDistributor = "";
        string strItem = "";
        string strCustomer = "";
        string strPmItem = "";
        string strDvItem = "";
        string strCtrlName = "";
        string strFilterID = string.Empty;
        DataTable dgrdCriteria = new DataTable();
        dgrdCriteria.Columns.Add("GroupID", typeof(string));
        dgrdCriteria.Columns.Add("Name", typeof(string));
        dgrdCriteria.Columns.Add("id", typeof(string));

        // Splits on every occurrence of the lowercase text "and". Each piece is then classified on
        // its own.
        string[] arrWhere = strString.Split(new string[] { "and" }, StringSplitOptions.None);

        for (int i = 0; i < arrWhere.Length; i++)
        {
            #region  DIvision
            // A piece goes to the first branch whose keyword it contains, tested in this order:
            // DETAILS, CUSTOMERDIVISIONSALESMAN, BRANCHDIVISIONITEM, vw_customerareatree,
            // PDISTRIBUTOR, PITEM, PCUSTOMER. Pieces matching none are ignored.
            if (arrWhere[i].ToUpper().Contains("DETAILS"))
            {
                 strString = arrWhere[i];
                 strControl = strString;

                // Each pass reads one id and moves past it. If the quote is at index 10, the id is
                // characters 11 to 25, and scanning resumes at index 27, just past the closing
                // quote. strControl and strString are kept equal.
                while (strControl.Contains("\"00"))
                {

                    // The text before the first dot in the piece is its table or alias prefix. It
                    // is used only to tell branch kinds apart.
                    strCtrlName = arrWhere[i].Substring(0, arrWhere[i].IndexOf(".")).Trim();
                    strSubGroupItem = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);


                    // Both the group and the display name come from SUBGROUPMASTER for the same
                    // id, in two separate queries.
                    OdbcCommand comm = new OdbcCommand("select GroupId from SUBGROUPMASTER where id=?", con);
                    comm.Parameters.AddWithValue("@id", strSubGroupItem);
                    String strGroupName = comm.ExecuteScalar().ToString();
                    comm = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    comm.Parameters.AddWithValue("@id", strSubGroupItem);
                    String strName = comm.ExecuteScalar().ToString();

                    // A BRANCH group is renamed by the table it filters. A prefix containing
                    // PCUSTOMER gives CUSTBRANCH, PDISTRIBUTOR gives DISTBRANCH, and any other
                    // prefix stays BRANCH.
                    if (strGroupName.ToUpper() == "BRANCH")
                    {
                        if (strCtrlName.ToUpper().Contains("PCUSTOMER"))
                        {
                            strGroupName = "CUSTBRANCH";
                        }
                        else if (strCtrlName.ToUpper().Contains("PDISTRIBUTOR"))
                        {
                            strGroupName = "DISTBRANCH";
                        }
                        else
                        {
                            strGroupName = "BRANCH";
                        }
                    }

                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = strGroupName;
                    setRow1["Name"] = strGroupName + ":  " + strName;

                    setRow1["id"] = strSubGroupItem;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add(strGroupName + ": " + strName);

                }

                #endregion
            }
            #region Manager
            else if (arrWhere[i].ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
            {
                //getting alex name for MANAGER
                OdbcCommand comm2 = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='MANAGER'", con);
                // The MANAGER control's display name is read once per piece and labels every id
                // found in it.
                String strPmCtrlName = comm2.ExecuteScalar().ToString();

                strString = arrWhere[i];
                strControl = strString;

                while (strControl.Contains("\"00"))
                {

                    strPmItem = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);

                    comm2 = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    comm2.Parameters.AddWithValue("@id", strPmItem);
                    String strPmName = comm2.ExecuteScalar().ToString();

                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = strPmCtrlName;
                    setRow1["Name"] = strPmCtrlName + ":  " + strPmName;

                    setRow1["id"] = strPmItem;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add(strPmCtrlName + ": " + strPmName);

                }

            }
            #endregion
            #region Branch
            else if (arrWhere[i].ToUpper().Contains("BRANCHDIVISIONITEM"))
            {
                //getting alex name for DIVISION
                OdbcCommand comm2 = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='DIVISION'", con);
                // The DIVISION control's display name labels every id in this piece. Each id's own
                // name comes from SUBGROUPMASTER.
                String strDvCtrlName = comm2.ExecuteScalar().ToString();

                strString = arrWhere[i];
                strControl = strString;

                while (strControl.Contains("\"00"))
                {

                    strDvItem = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);

                    comm2 = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    comm2.Parameters.AddWithValue("@id", strDvItem);
                    String strDvName = comm2.ExecuteScalar().ToString();

                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = strDvCtrlName;
                    setRow1["Name"] = strDvCtrlName + ": " + strDvName;

                    setRow1["id"] = strDvItem;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add(strDvCtrlName + ": " + strDvName);

                }

            }
            #endregion
            #region Location
            else if (arrWhere[i].ToLower().Contains("vw_customerareatree"))
            {
                // The location level is found by searching the piece for these seven uppercase
                // names. The search is case-sensitive.
                string strListLoc = "AREA,CITY,DISTRICT,STATE,COUNTRY,SUBZONE,ZONE";
                string[] arrLoc = strListLoc.Split(',');
                string strLocCtrlName = "";
                string strLocName = "";
                strString = arrWhere[i];


                // Every listed name found in the piece triggers a lookup, and the last one in list
                // order wins. A piece naming both CITY and STATE is labelled with STATE's control
                // name. If none is found, the label stays empty.
                for (int j = 0; j < arrLoc.Length; j++)
                {
                    if (strString.Contains(arrLoc[j]))
                    {
                        //getting alex name for LOCATION
                        OdbcCommand comm2 = new OdbcCommand("select controlname from REPORTCONTROLMASTER where controlid='" + arrLoc[j] + "'", con);
                        strLocCtrlName = comm2.ExecuteScalar().ToString();
                    }
                }

                strControl = strString;



                // Each id in a location piece gets its own name, looked up by that id.
                while (strControl.Contains("\"00"))
                {
                    // Each id is found exactly as in the other branches. Here the name lookup
                    // happens before the scan moves on.
                    strFilterID = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    OdbcCommand comm2 = new OdbcCommand("select Name from SUBGROUPMASTER where id=?", con);
                    comm2.Parameters.AddWithValue("@id", strFilterID);
                    strLocName = comm2.ExecuteScalar().ToString();

                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);


                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = strLocCtrlName;
                    setRow1["Name"] = strLocCtrlName + ": " + strLocName;

                    setRow1["id"] = strFilterID;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add(strLocCtrlName + ": " + strLocName);

                }

            }
            #endregion
            #region Distributor
            else if (arrWhere[i].ToUpper().Contains("PDISTRIBUTOR"))
            {
                strString = arrWhere[i];
                strControl = strString;
                while (strControl.Contains("\"00"))
                {

                    // Distributor ids are resolved to names through PDistributor, under the fixed
                    // label DISTRIBUTOR.
                    strDistributor = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    OdbcCommand comm = new OdbcCommand("select Distributor from PDistributor where Distributorid=?", con);
                    comm.Parameters.AddWithValue("@id", strDistributor);
                    String strPartyCtrlName = comm.ExecuteScalar().ToString();
                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);

                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = "DISTRIBUTOR";
                    setRow1["Name"] = "DISTRIBUTOR" + ": " + strPartyCtrlName;

                    setRow1["id"] = strDistributor;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add("DISTRIBUTOR" + ": " + strPartyCtrlName);

                }

            }

            #endregion
            #region  Item
            else if (arrWhere[i].ToUpper().Contains("PITEM"))
            {
                strString = arrWhere[i];
                strControl = strString;

                while (strControl.Contains("\"00"))
                {

                    // Item ids are resolved through PItem, under the fixed label ITEM.
                    strItem = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    OdbcCommand comm = new OdbcCommand("select Item from PItem where Itemid=?", con);
                    comm.Parameters.AddWithValue("@id", strItem);
                    String strItemCtrlName = comm.ExecuteScalar().ToString();
                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);

                    DataRow setRow1 = dgrdCriteria.NewRow();

                    setRow1["GroupID"] = "ITEM";
                    setRow1["Name"] = "ITEM" + ": " + strItemCtrlName;

                    setRow1["id"] = strItem;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add("ITEM" + ": " + strItemCtrlName);

                }

            }
            #endregion
            #region  Customer
            else if (arrWhere[i].ToUpper().Contains("PCUSTOMER"))
            {

                strString = arrWhere[i];
                strControl = strString;
                string strPartyCtrlName;
                while (strControl.Contains("\"00"))
                {

                    // Customer ids are resolved through PCustomer, under the fixed label CUSTOMER.
                    strCustomer = strControl.Substring(strControl.IndexOf("\"00") + 1, 15);

                    OdbcCommand comm = new OdbcCommand("select Party from PCustomer where Customerid=?", con);
                    comm.Parameters.AddWithValue("@id", strCustomer);
                    strPartyCtrlName = comm.ExecuteScalar().ToString();
                    strControl = strString.Substring(strString.IndexOf("\"00") + 17);
                    strString = strString.Substring(strString.IndexOf("\"00") + 17);

                    DataRow setRow1 = dgrdCriteria.NewRow();


                    setRow1["GroupID"] = "CUSTOMER";
                    setRow1["Name"] = "CUSTOMER" + ":  " + strPartyCtrlName;

                    setRow1["id"] = strCustomer;
                    dgrdCriteria.Rows.Add(setRow1);
                    dgrdCriteria.AcceptChanges();
                    lstCriteria.Items.Add("CUSTOMER" + ":  " + strPartyCtrlName);
                }

            }

            #endregion
        }
        // The caller stores this table as Session["grpList"], and its columns match the ones the
        // control-value path appends to.
        return dgrdCriteria;
    }
    #region Transfer from Criteria List 
    /// <summary>
    /// Moves the selected lstGroup item into lstRows unless it is SALESVALUE or clashes with an
    /// alias of a current column. FillSalesControlsFromFavCriteria calls it with null arguments
    /// after setting the selection.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
         String columns = getColumns();
         String[] colArray = null;
         bool flag = false;
         if (columns != null)
         {
             colArray = columns.Split(',');
         }
         // The selected value and a comma are appended before any check. A refused choice is still
         // recorded, and an empty selection adds just a comma.
         tempRowGroup = tempRowGroup + lstGroup.SelectedValue.ToString() + ",";
         
         if (lstGroup.SelectedIndex != -1)
          {
               ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
               if (lstGroup.SelectedItem.Value == "SALESVALUE")
               {
                   lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
               }
               else
               {
                   //To match col alias and rows
                   for (int i = 0; i < colArray.Length; i++)
                   {
                       // A row and a column may not be a control and its alias. With column
                       // "CITY", a row whose text is "CITYALIAS" is refused, and the reverse case
                       // is refused too.
                       if ((colArray[i] + "ALIAS" == lstGroup.SelectedItem.Text) || colArray[i] == lstGroup.SelectedItem.Text + "ALIAS")
                       {
                           lblDateMessage.Text = colArray[i] + " Column Control can not Contain alias of same column ";
                           flag = true;
                       }
                   }
                   // The new ListItem equals the selected one in text and value, so Remove takes
                   // the original out of lstGroup.
                   if (!flag)
                   {
                        lstRows.Items.Add(item);
                        lstGroup.Items.Remove(item);
                   }
               }
           }
         // The running list is kept in session so that it survives postbacks.
         Session["tempRowGroup"] = tempRowGroup;
    }
    /// <summary>
    /// Moves the selected lstGroup item into lstColumns unless a rule refuses it. When a rule
    /// refuses it, lblDateMessageGrp gets the reason and the lists stay unchanged.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        lblDateMessageGrp.Text = "";
        String rows = getRows();
        String columns = getColumns();
        String[] rowArray = null;
        String[] colArray = null;
        bool flag = false;
        if (rows != null)
        {
            rowArray = rows.Split(',');
        }
        if (columns != null)
        {
            colArray = columns.Split(',');
        }
        tempColGroup = tempColGroup + lstGroup.SelectedValue.ToString() + ",";
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            // Chalan, voucher, surgeon and any value containing PARTY can only be rows.
            if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER" || lstGroup.SelectedItem.Value.Contains("PARTY") || lstGroup.SelectedItem.Value == "SURGEON")
            {
                lblDateMessageGrp.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                flag = true;
            }
            else if (lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                // SALESVALUE is accepted only while lstColumns is empty.
                if (lstColumns.Items.Count > 0)
                {
                    lblDateMessageGrp.Text = "No other controls are allowed with " + lstGroup.SelectedItem.Text + ".";
                    flag = true;
                }
            }
            else
            {
                // If SALESVALUE is already among the columns, no other control can join it.
                for (int i = 0; i < colArray.Length; i++)
                {
                    if (colArray[i] == "SALESVALUE")
                    {
                        lblDateMessageGrp.Text = "No other controls are allowed with " + colArray[i] + ".";
                        flag = true;
                    }
                }
                // Applies the same alias rule as btnAddRows_Click, this time checked against the
                // current rows.
                for (int i = 0; i < rowArray.Length; i++)
                {
                    if ((rowArray[i] + "ALIAS" == lstGroup.SelectedItem.Text) || rowArray[i] == lstGroup.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessageGrp.Text = rowArray[i] + " Column Control can not Contain alias of same column ";
                        flag = true;
                    }
                }
            }
            if (!flag)
            {
                lstColumns.Items.Add(item);
                lstGroup.Items.Remove(item);
            }
        }
        Session["tempColGroup"] = tempColGroup.ToString();
    }
    /// <summary>
    /// Returns the selected row to lstGroup and also drops it from the order-by and subtotal lists,
    /// which only hold chosen rows.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            String[] irem = lstRows.SelectedItem.Value.Split(',');
            lstRows.Items.Remove(item);
            lstGroup.Items.Add(item);
            DataTable dtlstGroup = new DataTable();

            dtlstGroup.Columns.Add("ControlName", typeof(string));
            dtlstGroup.Columns.Add("Parameter", typeof(string));
            foreach (ListItem item1 in lstGroup.Items)
            {
                dtlstGroup.Rows.Add(item1.Text.ToString(), item1.Value.ToString());
            }
            // lstGroup is rebuilt from a table sorted by ControlName, so returned items land in
            // alphabetical order rather than at the end. DataBind reads the table's default view,
            // which applies the sort.
            dtlstGroup.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dtlstGroup;
            lstGroup.DataBind();
            // The same item is removed on each pass. ListItemCollection.Remove does nothing once
            // the item is gone, so extra passes have no effect.
            for (int i = 0; i < irem.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(item);
                }
                if (lstSubTotalBy.Items.Count > 0)
                {
                    lstSubTotalBy.Items.Remove(item);
                }
            }

        }
    }
    /// <summary>
    /// Returns the selected column to lstGroup and re-sorts it the same way. Columns never feed the
    /// order-by or subtotal lists, so there is nothing more to clear.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(item);
            lstColumns.Items.Remove(item);
            DataTable dtlstGroup = new DataTable();

            dtlstGroup.Columns.Add("ControlName", typeof(string));
            dtlstGroup.Columns.Add("Parameter", typeof(string));
            foreach (ListItem item1 in lstGroup.Items)
            {
                dtlstGroup.Rows.Add(item1.Text.ToString(), item1.Value.ToString());
            }
            dtlstGroup.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dtlstGroup;
            lstGroup.DataBind();
        }


    }
    #endregion
}
