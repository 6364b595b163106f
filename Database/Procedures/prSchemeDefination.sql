-- 245's Scheme Defination: the definition of the schemes of an area whose name is @SPRName (or starts with
-- @SPRName + ';', the page's list shows the name before the ';'), laid out as the page draws it: column 0 (the scheme)
-- is not shown, the last column is the row's style ('1' heading, '2' bold, else plain). A scheme's rows: its name,
-- area and dates and its lists (caption and value), then the 'Slabs' heading and a row a slab (its columns side by
-- side), then an empty caption, which ends the slabs and draws a blank row.
CREATE PROCEDURE prSchemeDefination
    @SPRName varchar(200),
    @SchemeArea varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #Def (SchemeId int, Section int, Slab int, Caption varchar(200), Value1 varchar(1000), Value2 varchar(200), Value3 varchar(200), RowType varchar(1))
    SELECT Id, Name, FromDate, ToDate, SchemeArea INTO #Schemes FROM SchemeMaster
    WHERE SchemeArea = @SchemeArea AND (Name = @SPRName OR Name LIKE @SPRName + ';%')

    INSERT INTO #Def SELECT Id, 1, 0, 'Scheme Name', Name, '', '', '1' FROM #Schemes
    INSERT INTO #Def SELECT s.Id, 2, 0, 'Scheme Area', ISNULL(g.Name, s.SchemeArea), '', '', '0' FROM #Schemes s LEFT JOIN SubGroupMaster g ON g.Id = s.SchemeArea
    INSERT INTO #Def SELECT Id, 3, 0, 'From Date', CONVERT(varchar(11), FromDate, 106), '', '', '0' FROM #Schemes
    INSERT INTO #Def SELECT Id, 4, 0, 'To Date', CONVERT(varchar(11), ToDate, 106), '', '', '0' FROM #Schemes
    INSERT INTO #Def SELECT s.Id, 5, 0, d.ControlId, d.ControlValue, '', '', '0' FROM #Schemes s INNER JOIN SchemeDetails d ON d.SchemeId = s.Id
    INSERT INTO #Def SELECT Id, 6, 0, 'Slabs', 'Lifting Quantity', 'Discount Type', 'Discount Rate', '1' FROM #Schemes
    INSERT INTO #Def SELECT s.Id, 7, l.Slab, 'Slab ' + CAST(l.Slab AS varchar(10)), CAST(CAST(l.LiftingQuantity AS decimal(18,2)) AS varchar(30)),
           ISNULL(l.DiscountType, ''), CAST(CAST(l.DiscountRate AS decimal(18,2)) AS varchar(30)), '0'
    FROM #Schemes s INNER JOIN SchemeSlabs l ON l.SchemeId = s.Id
    INSERT INTO #Def SELECT Id, 8, 0, '', '', '', '', '0' FROM #Schemes

    SELECT SchemeId, Caption, Value1, Value2, Value3, RowType FROM #Def ORDER BY SchemeId, Section, Slab
    DROP TABLE #Def
    DROP TABLE #Schemes
END
