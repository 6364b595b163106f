-- The schemes that match a search (173's SchemeMaster; 258's DownloadSchemeTemplate lists them to choose from): a row a
-- scheme, its Id, Name and dates. Each criterion '' is any. @SchemeName is part of the name; @FromDate alone is a day the
-- scheme runs on, with @ToDate a period it overlaps (the pages' dd-MMM-yyyy text); @AreaId takes the schemes of that area
-- and the areas under it; @LicenceTypeId and @ItemId a scheme whose lists (SchemeDetails) name them; @BrandId the brands
-- quoted and comma separated ('a','b'), a scheme whose brand list names any of them. @SchemeApplicable (0 or '' from the
-- pages seen) is not read: SchemeMaster keeps no such column.
CREATE PROCEDURE prLoadScheme
    @LoginId varchar(15),
    @SchemeName varchar(200),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @AreaId varchar(15),
    @LicenceTypeId varchar(15),
    @BrandId varchar(8000),
    @SchemeApplicable varchar(10),
    @ItemId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    IF ISNULL(@FromDate, '') <> ''
        SET @From = CONVERT(datetime, @FromDate)
    IF ISNULL(@ToDate, '') <> ''
        SET @To = CONVERT(datetime, @ToDate)
    ELSE
        SET @To = @From

    SELECT s.Id, s.Name, CONVERT(varchar(11), s.FromDate, 106) AS FromDate, CONVERT(varchar(11), s.ToDate, 106) AS ToDate
    FROM SchemeMaster s
    WHERE (ISNULL(@SchemeName, '') = '' OR s.Name LIKE '%' + @SchemeName + '%')
      AND (@From IS NULL OR (s.FromDate <= @To AND s.ToDate >= @From))
      AND (ISNULL(@AreaId, '') = '' OR s.SchemeArea IN (SELECT AreaCode FROM fnGetAreaChildren(@AreaId)))
      AND (ISNULL(@LicenceTypeId, '') = '' OR EXISTS (SELECT 1 FROM SchemeDetails d WHERE d.SchemeId = s.Id AND d.ControlId = 'LICENCETYPE' AND d.ControlValue LIKE '%' + @LicenceTypeId + '%'))
      AND (ISNULL(@ItemId, '') = '' OR EXISTS (SELECT 1 FROM SchemeDetails d WHERE d.SchemeId = s.Id AND d.ControlId = 'ITEM' AND d.ControlValue LIKE '%' + @ItemId + '%'))
      AND (ISNULL(@BrandId, '') = '' OR EXISTS (SELECT 1 FROM SchemeDetails d INNER JOIN SubGroupMaster b ON b.GroupId = 'BRAND'
               AND CHARINDEX('''' + b.Id + '''', d.ControlValue) > 0 AND CHARINDEX('''' + b.Id + '''', @BrandId) > 0
           WHERE d.SchemeId = s.Id AND d.ControlId = 'BRAND'))
    ORDER BY s.Name
END
