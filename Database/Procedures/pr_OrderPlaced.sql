-- Orders placed (Report1.aspx?REPORT=PLACE): the lines placed on the distillery @DistilleryId on @Date
-- (OrderPlacedMaster, OrderPlacedDetails) for the received orders of the distributor @DistributorId ('' all).
CREATE PROCEDURE pr_OrderPlaced
    @Date varchar(30),
    @DistributorId varchar(15),
    @DistilleryId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime
    SET @From = CONVERT(datetime, @Date)
    SET @DistributorId = ISNULL(@DistributorId, '')

    SELECT du.Name AS DISTRIBUTOR, p.OrderReceivedId AS [ORDER NO], p.Id AS [PLACED NO], i.Name AS ITEM, d.Qty AS CASES, p.Remarks AS REMARKS
    FROM OrderPlacedMaster p
    INNER JOIN OrderPlacedDetails d ON d.OrderId = p.Id
    LEFT JOIN OrderReceivedMaster r ON r.Id = p.OrderReceivedId
    LEFT JOIN ItemMaster i ON i.Id = d.ItemId
    LEFT JOIN DistributorMaster dm ON dm.Id = r.DistributorId
    LEFT JOIN UserMaster du ON du.Id = dm.UserId
    WHERE p.Date >= @From AND p.Date < DATEADD(day, 1, @From) AND p.DistilleryId = @DistilleryId
      AND (@DistributorId = '' OR r.DistributorId = @DistributorId)
    ORDER BY du.Name, p.OrderReceivedId, i.Name
END
