-- The lists of the customer links' exception template (100's ImportCustomerLinkingExceptionTemplate), written from its
-- page, which writes each list's first column into its hidden Data sheet: the territories (the Territory Name column's
-- choices), the territories again and their regions (the sheet looks a territory's region up there), Yes/No for
-- Provided GST Number and for Provided PAN Number, and the customer classes (the Customer Class column's choices).
CREATE PROCEDURE prGetCustLinkingExceptionExcelRawData
AS
BEGIN
    SELECT Area AS Territory FROM AreaLevelMaster WHERE ISNULL(Area, '') <> '' ORDER BY Area, AreaId
    SELECT Area AS Territory FROM AreaLevelMaster WHERE ISNULL(Area, '') <> '' ORDER BY Area, AreaId
    SELECT ISNULL(Region, '') AS Region FROM AreaLevelMaster WHERE ISNULL(Area, '') <> '' ORDER BY Area, AreaId
    SELECT 'Yes' AS ProvidedGSTNumber UNION ALL SELECT 'No'
    SELECT 'Yes' AS ProvidedPANNumber UNION ALL SELECT 'No'
    SELECT Name AS CustomerClass FROM SubGroupMaster WHERE GroupId = 'CUSTOMERCLASS' ORDER BY Name
END
