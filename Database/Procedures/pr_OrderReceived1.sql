-- Orders received (Report1.aspx?REPORT=RECV): the lines of the orders whose indent date is @Date
-- (OrderReceivedMaster, OrderReceivedDetails), of the distributor @DistributorId ('' all), with the cases ordered.
CREATE PROCEDURE pr_OrderReceived1
    @Date varchar(30),
    @DistributorId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime
    SET @From = CONVERT(datetime, @Date)
    SET @DistributorId = ISNULL(@DistributorId, '')

    SELECT u.Name AS DISTRIBUTOR, m.Id AS [ORDER NO], CONVERT(varchar(11), m.IndentDate, 106) AS [INDENT DATE],
           CONVERT(varchar(11), m.DispatchDate, 106) AS [DISPATCH DATE], i.Name AS ITEM, d.Qty AS CASES, m.Remarks AS REMARKS
    FROM OrderReceivedMaster m
    INNER JOIN OrderReceivedDetails d ON d.OrderId = m.Id
    LEFT JOIN ItemMaster i ON i.Id = d.ItemId
    LEFT JOIN DistributorMaster dm ON dm.Id = m.DistributorId
    LEFT JOIN UserMaster u ON u.Id = dm.UserId
    WHERE m.IndentDate >= @From AND m.IndentDate < DATEADD(day, 1, @From)
      AND (@DistributorId = '' OR m.DistributorId = @DistributorId)
    ORDER BY u.Name, m.Id, i.Name
END
