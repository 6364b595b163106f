/*
 * Plain data holders for purchase orders, with no behaviour of their own. A master record carries
 * a list of detail lines. An approval variant repeats the master's fields and adds approval time,
 * approver name and a remark. A separate record describes a scheme for an item.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection.Emit;

public class PurchaseOrderMaster
{
    public int Id { get; set; }
    public string DistributorId { get; set; }
    public string OrderDate { get; set; }
    public string OrderNumber { get; set; }
    public string CreatedDate { get; set; }
    public string CreatedBy { get; set; }
    public string LastEditDate { get; set; }
    public string LastEditedBy { get; set; }
    public bool Isdelete { get; set; }
    public string DeletedDate { get; set; }
    public string DeletedBy { get; set; }
    /// <summary>
    /// IsApproved is an int, unlike the bool flags Isdelete and IsLocked, so it can hold more than
    /// two states.
    /// </summary>
    public int IsApproved { get; set; }
    public string NextApprovarId { get; set; }
    public bool IsLocked { get; set; }
    /// <summary>
    /// Not initialized here, so this is null until a caller assigns a list.
    /// </summary>
    public List<PurchaseOrderDetail> PurchaseOrderDetails { get; set; }

}

/// <summary>
/// Fields are copied, not inherited, from PurchaseOrderMaster, so a change to one class must be
/// repeated in the other by hand.
/// </summary>
public class PurchaseOrderMasterApproval
{
    public int Id { get; set; }
    public string DistributorId { get; set; }
    public string OrderDate { get; set; }
    public string OrderNumber { get; set; }
    public string CreatedDate { get; set; }
    public string CreatedBy { get; set; }
    public string LastEditDate { get; set; }
    public string LastEditedBy { get; set; }
    public bool Isdelete { get; set; }
    public string DeletedDate { get; set; }
    public string DeletedBy { get; set; }
    public int IsApproved { get; set; }
    public string NextApprovarId { get; set; }
    public string ApprovedDateTime { get; set; }
    public string ApprovedByName { get; set; }
    public bool IsLocked { get; set; }
    public string remark { get; set; }
    public List<PurchaseOrderDetail> PurchaseOrderDetails { get; set; }

}
public class PurchaseOrderDetail
{
    public int Id { get; set; }
    public int PurchaseOrderMasterId { get; set; }
    public string ItemId { get; set; }
    /// <summary>
    /// Quantity and value are kept as strings and must be parsed before any arithmetic.
    /// </summary>
    public string OrderQuantity { get; set; }
    public string OrderValue { get; set; }

}

public class ScheameDetails
{
    public string itemName { get; set; }
    public string schemeName { get; set; }
    public string fromDate { get; set; }
    public string toDate { get; set; }
    public string schemeRule { get; set; }
    public string benefits { get; set; }
}
