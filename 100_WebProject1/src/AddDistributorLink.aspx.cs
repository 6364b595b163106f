/*
 * Lets a user link items to a distributor for a chosen distillery. On the first request it fills
 * the distillery and distributor dropdowns. Choosing a distributor fills two checkbox lists with
 * the brand subgroups and the items not yet linked to that distributor. The select button ticks,
 * in the item list, every item that belongs to the ticked subgroups. The add button inserts one
 * link row per ticked item and then closes the browser window. Before each database step the page
 * records its current step in Session["ErrorLocation"] and Session["ErrorPosition"], and ODBC
 * exceptions are written to a log and not rethrown.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class AddDistributorLink : System.Web.UI.Page
{
    /// <summary>
    /// Used here only through Fill, which supplies the rows for the distillery and distributor
    /// dropdowns.
    /// </summary>
    private CDistributorItemLink dist = new CDistributorItemLink();
    /// <summary>
    /// Used only to write caught ODBC exceptions to the log.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Used only to write audit log entries around each insert.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    private void Page_Load(object sender, EventArgs e)
    {
        // Binding happens only on the first request. On postbacks, view state keeps the list items
        // and the selections that the handlers read, and rebinding here would reset SelectedValue
        // before the handlers run.
        if (!IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AddDistributorLink.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before select Query";
            try
            {
                // The value of each entry is distillerymaster.id and the text shown is the name of
                // the linked user. No placeholder is added, so the first distillery is selected
                // unless the user picks another.
                cmbDistillery.DataSource = dist.Fill("select distillerymaster.id,usermaster.name from usermaster,distillerymaster where distillerymaster.userid=usermaster.id order by usermaster.name");
                cmbDistillery.DataTextField = "name";
                cmbDistillery.DataValueField = "id";
                cmbDistillery.DataBind();


                // The columns are aliased to id and name so the same DataTextField and
                // DataValueField settings work as for the distillery list.
                cmbDistributor.DataSource = dist.Fill("select PDistributor.DistributorId id,USERMASTER.name from USERMASTER,Pdistributor where PDistributor.UserId=USERMASTER.id order by USERMASTER.Name");
                cmbDistributor.DataTextField = "name";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The placeholder is inserted after DataBind so the bind does not remove it. It
                // sits at index 0, which the SelectedIndexChanged handler treats as "nothing
                // chosen".
                cmbDistributor.Items.Insert(0, "Select Distributor");
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                exp.WriteToLog(@"AddDistributorLink.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Handlers are attached before base.OnInit. Page_Load is private and runs only because
    /// InitializeComponent adds it to the Load event.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        cmbDistributor.SelectedIndexChanged += new EventHandler(cmbDistributor_SelectedIndexChanged);
        btSelect.Click += new EventHandler(btSelect_Click);
        btAdd.Click += new EventHandler(btAdd_Click);
        this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Rebinds both checkbox lists for the newly chosen distributor. Any ticks made for a previous
    /// distributor are lost.
    /// </summary>
    private void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 is the placeholder, so no query runs and the lists keep their old contents.
        if (cmbDistributor.SelectedIndex > 0)
        {
            Session["ErrorLocation"] = "Error in AddDistributorLink.aspx.cs:In cmbDistributor_SelectedIndexChanged()";
            Session["ErrorPosition"] = "Before select Query";
            try
            {
                // The single ? is a positional ODBC placeholder filled by FillByDistributor.
                // DISTINCT collapses subgroups that are shared by several unlinked items, so each
                // brand subgroup appears once.
                string sQuery = "select distinct subgroupmaster.name,subgroupmaster.id from subgroupmaster,itemdetails,PItem where PItem.ItemId=itemdetails.itemid and itemdetails.subgroupid=subgroupmaster.id and itemdetails.groupid='BRAND' and PItem.ItemId not in(select itemid from distributoritemlink where distributorid=?) order by subgroupmaster.name";

                CheckBoxList1.DataSource = FillByDistributor(sQuery, cmbDistributor.SelectedValue);
                CheckBoxList1.DataTextField = "name";
                CheckBoxList1.DataValueField = "id";
                CheckBoxList1.DataBind();

                Session["ErrorPosition"] = "After select Query";

                // This list holds every unlinked PItem, whatever its group. btSelect_Click ticks
                // entries in this list and btAdd_Click inserts from it.
                sQuery = "select ItemId id,Item name from PItem where ItemId not in(select itemid from distributoritemlink where distributorid=?) order by name";
                CheckBoxList2.DataSource = FillByDistributor(sQuery, cmbDistributor.SelectedValue);
                CheckBoxList2.DataTextField = "name";
                CheckBoxList2.DataValueField = "id";
                CheckBoxList2.DataBind();
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                exp.WriteToLog(@"AddDistributorLink.aspx.cs:cmbDistributor_SelectedIndexChanged()", ex.ToString());
            }
        }
    }

    private DataSet FillByDistributor(string sQuery, string distributorId)
    {
        System.Data.Odbc.OdbcConnection odbcCon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        System.Data.Odbc.OdbcDataAdapter myDataAdapter = new System.Data.Odbc.OdbcDataAdapter(sQuery, odbcCon);
        myDataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorId);
        DataSet odbcData = new DataSet();
        myDataAdapter.Fill(odbcData);
        return odbcData;
    }


    /// <summary>
    /// Inserts one distributoritemlink row per ticked item in CheckBoxList2. If no distributor was
    /// chosen, that list was never bound and nothing is inserted, but the window still closes.
    /// </summary>
    private void btAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddDistributorLink.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {

            string s = "";
            // One connection and one command are reused for every inserted row.
            System.Data.Odbc.OdbcConnection myConnection = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();
            System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand();
            myCommand.Connection = myConnection;

            foreach (ListItem li in CheckBoxList2.Items)
            {
                if (li.Selected)
                {
                    Session["ErrorPosition"] = "Before Insert";

                    // Each insert is bracketed by a "before" and a "Record Inserted" audit entry,
                    // stamped as MM/dd/yyyy HH:mm:ss. A failed insert leaves only the "before"
                    // entry.
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into distributoritemlink", (System.DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                    // No column list is given, so the three values must match the table's column
                    // order: distributor, item, distillery.
                    s = "insert into distributoritemlink values(?,?,?)";
                    myCommand.CommandText = s;
                    // The command is reused across items, so without this the second item would
                    // carry six parameters.
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue);
                    myCommand.Parameters.AddWithValue("@ItemId", li.Value);
                    myCommand.Parameters.AddWithValue("@DistilleryId", cmbDistillery.SelectedValue);
                    myCommand.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into distributoritemlink", (System.DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            myCommand.Dispose();
            myConnection.Close();
            {
                // The script is written straight into the response, so the popup closes once the
                // page is rendered.
                s = "<script language=javascript>window.close();</script>";
                Response.Write(s);
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog(@"AddDistributorLink.aspx.cs:btAdd_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds an IN list with one ? per ticked subgroup. For example, ticking three subgroups gives
    /// "?,?,?" and itemValues holds their three ids in the same order, which is the order in which
    /// they are later bound.
    /// </summary>
    private void btSelect_Click(object sender, EventArgs e)
    {
        string strQuery = "";
        string strItem = "";
        ArrayList itemValues = new ArrayList();
        foreach (ListItem li in CheckBoxList1.Items)
        {
            if (li.Selected)
            {
                strItem = strItem + "?,";
                itemValues.Add(li.Value);
            }
        }
        if (strItem.Length > 0)
        {
            // Removes the trailing comma, so "?,?,?," becomes "?,?,?".
            strItem = strItem.Substring(0, strItem.Length - 1);
        }
        // If no subgroup is ticked, the query is skipped entirely.
        if (strItem.Length > 0)
        {
            Session["ErrorLocation"] = "Error in AddDistributorLink.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection";
            try
            {
                System.Data.Odbc.OdbcConnection odbcCon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                strQuery = "select itemid from itemdetails where groupid='BRAND' and subgroupid in (" + strItem + ")";
                System.Data.Odbc.OdbcDataAdapter myDataAdapter = new System.Data.Odbc.OdbcDataAdapter(strQuery, odbcCon);
                DataSet odbcData = new System.Data.DataSet();
                // A CommandTimeout of 0 lets the query run without a time limit.
                myDataAdapter.SelectCommand.CommandTimeout = 0;
                for (int index = 0; index < itemValues.Count; index++)
                {
                    // Parameters are added in the same order as the placeholders, because ODBC
                    // binds them by position and ignores the generated names.
                    myDataAdapter.SelectCommand.Parameters.AddWithValue("@SubGroupId" + index, itemValues[index]);
                }
                myDataAdapter.Fill(odbcData, "item");
                Session["ErrorPosition"] = "After OdbcConnection";
                // Each returned item id is compared with every checkbox value. Matches are ticked
                // and nothing is ever unticked, so manual ticks survive. Ids that are absent from
                // CheckBoxList2, such as items already linked, are skipped.
                foreach (System.Data.DataRow dr in odbcData.Tables["item"].Rows)
                {
                    foreach (ListItem li in CheckBoxList2.Items)
                    {
                        if (li.Value == dr["itemid"].ToString())
                        {
                            li.Selected = true;
                        }
                    }
                }
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                exp.WriteToLog(@"AddDistributorLink.aspx.cs:btSelect_Click()", ex.ToString());
            }
        }
    }
}
