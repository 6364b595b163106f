-- The customer links' exception template (100's ImportCustomerLinkingExceptionTemplate), written from its page. The
-- distributors' customers (CustomerLink) of the chosen distributors (@Distributors: 'id','id', empty for all those under
-- the login's areas), state (@State: the distributor's RegionId, the 'pdistributorstate' level; empty for all) and
-- executives (@Users: 'id','id', their distributors in DistributorDivisionSalesman; empty for all). @GroupId 1: the new
-- customers (linked to the distributor's unknown customer, or to none); 0: the linked ones. Each row's sale value is
-- its sales at the distributor (quantity by price); MaxSalevalueIndex is 1 for the row with the highest sale value of
-- those sharing a GST number (and for every row without one), 0 for the others (the page hides them). The columns from
-- Proposed_Selsalix_ID on are the user's to fill. Then the count of fixed (locked) columns, and the columns the sheet
-- hides (0-based, comma separated).
CREATE PROCEDURE prCustomerLinkingExceptionTemplateData
    @UserId varchar(15),
    @State varchar(15),
    @Users varchar(max),
    @Distributors varchar(max),
    @GroupId int
AS
BEGIN
    SELECT d.DistributorId AS Distributor_Id, d.Distributor AS Distributor_Name, cl.Id AS KeyId,
        cl.Code AS Distributor_Customer_Code, ISNULL(cl.PAN, '') AS PAN, cl.Name AS Distributor_Customer_Name,
        ISNULL(cl.Address, '') AS Customer_Address, ISNULL(cl.GSTNumber, '') AS GST_No,
        ISNULL(cl.TargetId, '') AS Existing_Selsalix_ID, ISNULL(c.Party, '') AS Existing_Selsalix_Customer_Name,
        ISNULL(d.Branch, '') AS Distributor_Branch, ISNULL(d.Region, '') AS Distributor_Region,
        ISNULL(cl.LicenceType, '') AS Licence_Type, ISNULL(cl.LicenceNo, '') AS Licence_No,
        '' AS Proposed_Selsalix_ID, '' AS Proposed_Selsalix_Customer_Name, '' AS Territory_Name,
        'No' AS Provided_GST_Number, '' AS Proposed_GST_Number, 'No' AS Provided_PAN_Number, '' AS Proposed_PAN_Number,
        '' AS [Presto_/SFDC_ID], '' AS Customer_Class, '' AS Customer_Class2, '' AS Territory_Region, '' AS Region_Branch,
        '' AS Sales_Executive_Name,
        ISNULL((SELECT SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) FROM Sales s
                WHERE s.DistributorId = cl.DistributorId AND s.CustomerCode = cl.Code), 0) AS Sale_Value,
        '' AS Sales_Executive_EmailId,
        CASE WHEN @GroupId = 1 THEN 'New' ELSE 'Linked' END AS Exception_Filter,
        1 AS MaxSalevalueIndex
    INTO #Links
    FROM CustomerLink cl
    INNER JOIN PDistributor d ON d.DistributorId = cl.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = cl.TargetId
    WHERE (@Distributors = '' OR CHARINDEX('''' + d.DistributorId + '''', @Distributors) > 0)
      AND (@State = '' OR d.RegionId = @State)
      AND (@Users = '' OR d.DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman WHERE CHARINDEX('''' + UserId + '''', @Users) > 0))
      AND d.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')
      AND ((@GroupId = 1 AND (ISNULL(cl.TargetId, '') = '' OR cl.TargetId = d.UnkCustomerId))
        OR (@GroupId = 0 AND ISNULL(cl.TargetId, '') <> '' AND cl.TargetId <> ISNULL(d.UnkCustomerId, '')))

    UPDATE #Links SET MaxSalevalueIndex = 0
    WHERE GST_No <> '' AND EXISTS (SELECT 1 FROM #Links o WHERE o.GST_No = #Links.GST_No
        AND (o.Sale_Value > #Links.Sale_Value OR (o.Sale_Value = #Links.Sale_Value AND o.KeyId < #Links.KeyId)))

    SELECT * FROM #Links ORDER BY Distributor_Name, Distributor_Customer_Name
    SELECT 14 AS FixColumnCount
    SELECT '0,2,30' AS HideColumnNames
END
