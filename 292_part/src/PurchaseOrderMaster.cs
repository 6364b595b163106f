/*
 * Plain data shapes for the purchase-order API's JSON. Json.NET fills them from responses or
 * serializes them into request bodies. The page deserializes an order master from the first
 * response section, into one of two shapes depending on whether approval details are present. It
 * reads scheme rows and document lists from other endpoints. It posts an approval or rejection
 * record back.
 */
using System.Collections.Generic;
using System.Web;

/// <summary>
/// Master shape used when the response has no approver name. Dates stay as strings, and the page
/// parses them itself with en-US rules.
/// </summary>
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
    /// The page treats the value 3 as rejected when choosing its captions.
    /// </summary>
    public int IsApproved { get; set; }
    public string NextApprovarId { get; set; }
    public bool IsLocked { get; set; }
    public string Remark { get; set; }
    public string BillingTo { get; set; }
    public string ShippingTo { get; set; }
    public List<PurchaseOrderDetail> PurchaseOrderDetails { get; set; }
}
/// <summary>
/// Master shape used when "approvedByName" appears in the payload. It adds the approval time and
/// the approver's display name, but has no billing or shipping fields.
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
    public string Remark { get; set; }
    public List<PurchaseOrderDetail> PurchaseOrderDetails { get; set; }
}

public class PurchaseOrderDetail
{
    public int Id { get; set; }
    public int PurchaseOrderMasterId { get; set; }
    public string ItemId { get; set; }
    public string OrderQuantity { get; set; }
    public string OrderValue { get; set; }
}

/// <summary>
/// The JSON property names are camel-cased to match, but Json.NET also matches names
/// case-insensitively when deserializing.
/// </summary>
public class ScheameDetails
{
    public string schemeId { get; set; }
    public string itemName { get; set; }
    public string schemeName { get; set; }
    public string fromDate { get; set; }
    public string toDate { get; set; }
    public string schemeRule { get; set; }
    public string benefits { get; set; }
    public int SchemeDocument { get; set; }    
    public int PriceListDocument { get; set; }
}
/// <summary>
/// FileName holds a comma-separated list of names. Path is the base folder on disk that the
/// download subfolders are appended to.
/// </summary>
public class Document
{
    public string FileName { get; set; }
    public string Path { get; set; }
}
/// <summary>
/// Serialized with these exact property names as the approve and reject request body. The page
/// sends the id as a string and leaves the mapping, step and date fields empty.
/// </summary>
public class PurchaseOrderApprovalDetails
{
    public string DistributorOrderMasterId { get; set; }
    public string DistributorHierachyMappingId { get; set; }
    public string ApprovalStepId { get; set; }
    public bool ApprovalStatus { get; set; }
    public string Remark { get; set; }
    public string ApprovedBy { get; set; }
    public string ApprovedDateTime { get; set; }
    public string ApproverIpAddress { get; set; }
}
