-- DSR launch (DSRLaunch's Submit): saves a TSM's launch entry of a brand for a day ('dd-MMM-yyyy') with its outlets
-- planned and reached, and its sizes' planned and actual volumes, given as the DataTable "mytable" written as XML
-- (<DocumentElement><mytable><ID/><PQTY/><AQTY/></mytable>...</DocumentElement>).
CREATE PROCEDURE DSRLAUNCH_INSERT
    @Date varchar(20),
    @UserId varchar(15),
    @BrandId varchar(15),
    @OutletPlan varchar(20),
    @OutletActual varchar(20),
    @Xml varchar(max)
AS
BEGIN
    DECLARE @Id varchar(15)
    SELECT @Id = CONVERT(varchar(15), ISNULL(MAX(CONVERT(int, Id)), 0) + 1) FROM DSRLaunch
    INSERT INTO DSRLaunch (Id, Date, UserId, BrandId, OutletPlan, OutletActual)
    VALUES (@Id, CONVERT(datetime, @Date), @UserId, @BrandId, CONVERT(int, @OutletPlan), CONVERT(int, @OutletActual))

    DECLARE @Row varchar(max), @Start int, @End int
    SET @Start = CHARINDEX('<mytable>', @Xml)
    WHILE @Start > 0
    BEGIN
        SET @End = CHARINDEX('</mytable>', @Xml, @Start)
        SET @Row = SUBSTRING(@Xml, @Start, @End - @Start)
        INSERT INTO DSRLaunchDetail (DSRLaunchId, ItemSizeId, PlannedQty, ActualQty)
        VALUES (@Id,
            SUBSTRING(@Row, CHARINDEX('<ID>', @Row) + 4, CHARINDEX('</ID>', @Row) - CHARINDEX('<ID>', @Row) - 4),
            CONVERT(decimal(18,2), SUBSTRING(@Row, CHARINDEX('<PQTY>', @Row) + 6, CHARINDEX('</PQTY>', @Row) - CHARINDEX('<PQTY>', @Row) - 6)),
            CONVERT(decimal(18,2), SUBSTRING(@Row, CHARINDEX('<AQTY>', @Row) + 6, CHARINDEX('</AQTY>', @Row) - CHARINDEX('<AQTY>', @Row) - 6)))
        SET @Start = CHARINDEX('<mytable>', @Xml, @End)
    END
END
