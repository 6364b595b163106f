/*
 * Lets a user collect asset type and classification pairs in a DataTable kept in
 * Session["AssetTypeTable"], then save every collected pair into AssetTypeClassificationMapping at
 * once. Page_Load reads the TypeId query value to choose add mode (empty) or edit mode. On first
 * load it fills the asset type list and stores an empty four-column table. On every request it
 * enables the Add and Delete buttons from the text nodes of the user's role-access XML file.
 * Picking an asset type loads only classifications not yet mapped to it in the database.
 * btnAddNew_Click checks the choices and rejects duplicates, then AddNewRow appends the pair, and
 * btAdd_Click inserts each row. Each insert and each window close is written to a month-named
 * audit table.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.UI.DataVisualization.Charting;
using System.Xml;

public partial class AssetTypecClassificationInfo : System.Web.UI.Page
{
    /// <summary>
    /// Page_Load sets this on every request, before any button handler runs, so btAdd_Click reads a
    /// filled value.
    /// </summary>
    string connectionString = string.Empty;

    GenClass genClass = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    OdbcDataReader odbcDataReader;
    /// <summary>
    /// Id holds the TypeId query value, with a missing value turned into "". Every add or edit
    /// decision on this page compares it with "".
    /// </summary>
    string Id, ValueId;
    string strQuery = string.Empty;
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Filled with a label prefix and copied into session only in edit mode on first load. The
    /// close handlers remove that session entry.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    string strLoginId;
    protected void Page_Load(object sender, EventArgs e)
    {
        Id = Request.QueryString["TypeId"] ?? "";
        ValueId = Request.QueryString["ValueId"];
        // The ToString call throws when the ConnectionString app setting is missing, so the page
        // fails to load without it.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        lblErrorMsg.Text = "";
        // The login id names the role-access file read below and becomes the UserId column of
        // audit rows.
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            ddlAssetType.Focus();
            BindComboData(Id, ValueId);

            // A missing TypeId query parameter counts as an empty one, which hides Delete.
            if (Id != "")
            {
                valuesBeforeOperation = "Before Changes In AssetTypeClassification Record with Name=";
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
            else
            {
                btDelete.Visible = false;
            }
            // The grid is bound to an empty table with the same four columns that AddNewRow fills.
            // Building it only on first load keeps rows added on later postbacks.
            DataTable tblClasific = new DataTable();
            tblClasific.Columns.Add("AssetTypeId");
            tblClasific.Columns.Add("AssetType");
            tblClasific.Columns.Add("ClassificationId");
            tblClasific.Columns.Add("Classification");
            Session["AssetTypeTable"] = tblClasific;
            dgBrand.DataSource = tblClasific;
            dgBrand.DataBind();
        }
        // The role file is read on every request, postbacks included, so button enabling is
        // applied again each time. The path is treeimgs\ plus the login id plus RoleAccess.XML,
        // and a missing file makes Load throw. With XmlResolver set to null, no external resource
        // named in the file is resolved.
        XmlTextReader reader = new XmlTextReader(Context.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;

        // Starts the recursive walk that puts every text value of the XML tree into lbNodes. The
        // switch below matches those values as whole strings.
        AddWithChildren(node, 1);

        // Only an exact match to one of the three strings changes anything. Add rights enable
        // btAdd in add mode, Edit rights enable the same button in edit mode, and Delete rights
        // enable btDelete in edit mode. Any other item is ignored, and buttons keep the state the
        // markup gives them.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "AssetTypeClassificationMapping - Add":
                    if (Id == "")
                    {
                        btAdd.Enabled = true;
                    }

                    continue;
                case "AssetTypeClassificationMapping - Edit":
                    if (Id != "")
                    {
                        btAdd.Enabled = true;
                    }

                    continue;
                case "AssetTypeClassificationMapping - Delete":
                    if (Id != "")
                    {
                        btDelete.Enabled = true;
                    }

                    continue;
            }
        }
        // An expiry date in the past plus no-cache headers keep the browser from showing a stored
        // copy of the page after changes.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Fills the asset type list from SUBGROUPMASTER rows whose GROUPID is ASSETTYPE. It also puts
    /// a placeholder at index 0 in both lists, which is why other methods treat index 0 as nothing
    /// chosen. The placeholder drops the label's last two characters, so "Asset Type :" gives
    /// "Select Asset Type". A label shorter than two characters makes Substring throw.
    /// </summary>
    private void BindComboData(string strTypeId, string strClassificationId)
    {
        ddlAssetType.DataSource = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT ID,NAME FROM SUBGROUPMASTER WHERE GROUPID = 'ASSETTYPE'");
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "id";
        ddlAssetType.DataBind();
        ddlAssetType.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));

        ddlClassification.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));
    }

    /// <summary>
    /// Appends the current pair only when both lists have a real choice. Otherwise focus moves to
    /// the first list still on its placeholder. Both ids are left-padded with zeros to 15
    /// characters, so a value of 42 is stored as "000000000000042". That padded form is what
    /// btnAddNew_Click compares against and what btAdd_Click inserts.
    /// </summary>
    private void AddNewRow()
    {
        DataTable dt;
        if (Session["AssetTypeTable"] != null)
        {
            dt = (DataTable)Session["AssetTypeTable"];
            if (dt != null)
            {
                if (ddlAssetType.SelectedIndex > 0)
                {
                    if (ddlClassification.SelectedIndex > 0)
                    {
                        dt.Rows.Add(ddlAssetType.SelectedValue.ToString().PadLeft(15, '0'), ddlAssetType.SelectedItem, ddlClassification.SelectedValue.ToString().PadLeft(15, '0'), ddlClassification.SelectedItem);
                        dt.AcceptChanges();
                        dgBrand.DataSource = dt;
                        dgBrand.DataBind();
                        Session["AssetTypeTable"] = dt;
                    }
                    else
                    {
                        ddlClassification.Focus();
                    }
                }
                else
                {
                    ddlAssetType.Focus();
                }
            }
        }

        // Both lists go back to the placeholder after every attempt, whether or not a row was
        // added.
        ddlAssetType.SelectedIndex = 0;
        ddlClassification.SelectedIndex = 0;
    }

    /// <summary>
    /// Walks the tree depth first. Each node's Value is added when it is not null, and only element
    /// nodes are descended into. Elements have a null Value, so only their text content ends up in
    /// the list. intLevel grows by one per level of depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strIndent = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlAttributeCollection myAttributeCollection = xnod.Attributes;

            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking = xnod.FirstChild;
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }

    protected void dgBrand_DeleteCommand(object source, DataGridCommandEventArgs e)
    {
    }

    /// <summary>
    /// Loads classifications whose group id contains ASSETCLASSIFICATION, leaving out those already
    /// mapped to the chosen asset type in the database. TryParse leaves 0 when the value is not a
    /// number, for example on the placeholder, so the filter then uses AssetTypeId=0. Pairs held
    /// only in the session table are not excluded here; btnAddNew_Click catches those as
    /// duplicates.
    /// </summary>
    protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
    {
        long assetTypeId;
        long.TryParse(ddlAssetType.SelectedValue, out assetTypeId);
        ddlClassification.DataSource = genClass.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Id,Name from subgroupmaster where groupid like '%ASSETCLASSIFICATION%' and id not in(select cast(AssetClassificationId as int) from AssetTypeClassificationMapping where AssetTypeId=" + assetTypeId + ")");
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "id";
        ddlClassification.DataBind();
        ddlClassification.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));
    }

    /// <summary>
    /// The asset type is checked first, so at most one message is shown and the classification is
    /// checked only after an asset type is chosen.
    /// </summary>
    private bool Validation()
    {
        if (ddlAssetType.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Asset type not selected!!";
            return false;
        }

        if (ddlClassification.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Asset Classification not selected!!";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares the padded ids of the current choice with every row in the session table and stops
    /// at the first match. For example, choosing 42 and 7 again matches "000000000000042" and
    /// "000000000000007" and shows the duplicate message. An empty table skips the scan, and both
    /// branches then show the grid and buttons and call AddNewRow.
    /// </summary>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        DataTable dt;
        dt = (DataTable)Session["AssetTypeTable"];
        bool blnStatus = true;
        if (Validation())
        {
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row["AssetTypeId"].ToString() == ddlAssetType.SelectedValue.ToString().PadLeft(15, '0') && row["ClassificationId"].ToString() == ddlClassification.SelectedValue.ToString().PadLeft(15, '0'))
                    {
                        lblErrorMsg.Text = "This record already inserted";
                        blnStatus = false;
                        break;
                    }
                }

                if (blnStatus == true)
                {
                    dgBrand.Visible = true;
                    btAdd.Visible = true;
                    btCancel.Visible = true;
                    AddNewRow();
                }
            }
            else
            {
                dgBrand.Visible = true;
                btAdd.Visible = true;
                btCancel.Visible = true;
                AddNewRow();
            }
        }
    }

    /// <summary>
    /// Logs the close, then writes a script into the response that closes the browser window, and
    /// drops the stored before-values from session.
    /// </summary>
    protected void btCancel_Click(object sender, EventArgs e)
    {
        WriteToSelsalixAuditLog("Close Asset Details page");
        string strscript;
        strscript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strscript);
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// For each session row, looks up the classification name and stores it as LabelName, with
    /// DataType fixed at 'varchar(1000)', and logs the full insert text. blnStatus is overwritten
    /// on each row, so after the loop it holds the last insert's result. An exception ends the
    /// loop, and rows already inserted stay in the table. With no rows, blnStatus stays true and
    /// the window closes without inserting anything.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        bool blnStatus = true;
        string strClassificationName = string.Empty;
        DataTable dt = (DataTable)Session["AssetTypeTable"];
        if (dt.Rows.Count > 0)
        {
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    strClassificationName = genClass.ReturnScaler(connectionString, "Select Name from SUBGROUPMASTER where Id='" + SqlEscape(row["ClassificationId"].ToString()) + "'");

                    strQuery = "insert into AssetTypeClassificationMapping(AssetTypeId," +
                              "AssetClassificationId,LabelName,DataType)" +
                              "values('" + SqlEscape(row["AssetTypeId"].ToString()) + "','" +
                               SqlEscape(row["ClassificationId"].ToString()) + "','" + SqlEscape(strClassificationName) + "','varchar(1000)')";

                    blnStatus = genClass.ExecuteSQLQuery(connectionString, strQuery);
                    WriteToSelsalixAuditLog("insert record into AssetTypeClassificationMapping" + strQuery);
                }
            }
            catch (Exception e2)
            {
                blnStatus = false;
            }
        }

        if (blnStatus == true)
        {
            WriteToSelsalixAuditLog("Close Asset Details page");
            string strscript;
            strscript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strscript);
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Checks INFORMATION_SCHEMA for the current month's SelsalixAuditLog table and runs
    /// prCreateMonthWiseTables when the count is "0". It then inserts one row into that table.
    /// MasterId comes from the query value Id, not TypeId. Operation type, before and after values
    /// are written empty. Any exception is passed to exp.WriteToLog and swallowed, so a failed
    /// audit never stops the calling handler.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // Builds the year-month suffix from the database clock, for example March 2024 gives
            // "202403", so each month writes to its own table SelsalixAuditLog_yyyyMM.
            string sdate = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string tblExists = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + sdate + "'");
            if (tblExists == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            strQuery = "insert into SelsalixAuditLog_" + sdate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
             "values('" + SqlEscape(strLoginId) + "','" + SqlEscape(Request.QueryString["Id"]) + "',getdate(),'" + SqlEscape(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlEscape(ChangeDescription) + "','','','','" + SqlEscape((string)Session["IPAddress"]) + "','" + SqlEscape(Session.SessionID) + "')";

            cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value stays one quoted SQL literal, for example O'Neil
    /// becomes O''Neil. A null input returns null, which string concatenation in the callers turns
    /// into an empty literal ''.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
