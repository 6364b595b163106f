-- Posts the customer master into PCustomer, the flat customer table the reports read: one row a customer of
-- CustomerMaster not yet in PCustomer, with its user's name, ERP code, fax and active flag (UserMaster), its firm,
-- licence, flags and default distributor, and each of its groups (CustomerDetails: AREA, BRANCH, CUSTOMERCLASS,
-- CUSTOMERCLASS2, CUSTOMERGROUP, LICENCETYPE, OCTROIZONE, CUSTOMERSEGMENT, CUSTOMERSUBSEGMENT) with its SubGroupMaster
-- name. 135's ImportCustomerMasterCSV empties PCustomer and calls it after an import.
CREATE PROCEDURE prPostCustomerMaster
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PCustomer (CustomerId, Party, ERPCode, UserId, IsActive, Fax, GroupFirmId, FirmName, LICENCENO,
        Transfer, OnConsignmentSale, DefaultDistributorId, CreationDate, LASTEDITDATE,
        AreaId, Area, BranchId, Branch, CustomerClassId, CustomerClass, CustomerClass2Id, CustomerClass2,
        CustomerGroupId, CustomerGroup, LicenceTypeId, LICENCETYPE, OctroiZoneId, OctroiZone,
        CustomerSegmentId, CustomerSegment, CustomerSubSegmentId, CustomerSubSegment)
    SELECT c.Id, u.Name, u.ERPCode, c.UserId, u.IsActive, u.Fax, c.GroupFirmId, f.Name, c.LICENCENO,
        c.Transfer, c.OnConsignmentSale, c.DefaultDistributorId, c.CreationDate, c.LASTEDITDATE,
        ar.Id, ar.Name, br.Id, br.Name, cl.Id, cl.Name, c2.Id, c2.Name,
        cg.Id, cg.Name, lt.Id, lt.Name, oz.Id, oz.Name,
        sg.Id, sg.Name, ss.Id, ss.Name
    FROM CustomerMaster c
    LEFT JOIN UserMaster u ON u.Id = c.UserId
    LEFT JOIN GroupFirmMaster f ON f.Id = c.GroupFirmId
    LEFT JOIN CustomerDetails dar ON dar.CustomerId = c.Id AND dar.GroupId = 'AREA'
    LEFT JOIN SubGroupMaster ar ON ar.Id = dar.SubGroupId AND ar.GroupId = 'AREA'
    LEFT JOIN CustomerDetails dbr ON dbr.CustomerId = c.Id AND dbr.GroupId = 'BRANCH'
    LEFT JOIN SubGroupMaster br ON br.Id = dbr.SubGroupId AND br.GroupId = 'BRANCH'
    LEFT JOIN CustomerDetails dcl ON dcl.CustomerId = c.Id AND dcl.GroupId = 'CUSTOMERCLASS'
    LEFT JOIN SubGroupMaster cl ON cl.Id = dcl.SubGroupId AND cl.GroupId = 'CUSTOMERCLASS'
    LEFT JOIN CustomerDetails dc2 ON dc2.CustomerId = c.Id AND dc2.GroupId = 'CUSTOMERCLASS2'
    LEFT JOIN SubGroupMaster c2 ON c2.Id = dc2.SubGroupId AND c2.GroupId = 'CUSTOMERCLASS2'
    LEFT JOIN CustomerDetails dcg ON dcg.CustomerId = c.Id AND dcg.GroupId = 'CUSTOMERGROUP'
    LEFT JOIN SubGroupMaster cg ON cg.Id = dcg.SubGroupId AND cg.GroupId = 'CUSTOMERGROUP'
    LEFT JOIN CustomerDetails dlt ON dlt.CustomerId = c.Id AND dlt.GroupId = 'LICENCETYPE'
    LEFT JOIN SubGroupMaster lt ON lt.Id = dlt.SubGroupId AND lt.GroupId = 'LICENCETYPE'
    LEFT JOIN CustomerDetails doz ON doz.CustomerId = c.Id AND doz.GroupId = 'OCTROIZONE'
    LEFT JOIN SubGroupMaster oz ON oz.Id = doz.SubGroupId AND oz.GroupId = 'OCTROIZONE'
    LEFT JOIN CustomerDetails dsg ON dsg.CustomerId = c.Id AND dsg.GroupId = 'CUSTOMERSEGMENT'
    LEFT JOIN SubGroupMaster sg ON sg.Id = dsg.SubGroupId AND sg.GroupId = 'CUSTOMERSEGMENT'
    LEFT JOIN CustomerDetails dss ON dss.CustomerId = c.Id AND dss.GroupId = 'CUSTOMERSUBSEGMENT'
    LEFT JOIN SubGroupMaster ss ON ss.Id = dss.SubGroupId AND ss.GroupId = 'CUSTOMERSUBSEGMENT'
    WHERE c.Id NOT IN (SELECT CustomerId FROM PCustomer)
END
