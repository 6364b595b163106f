-- Gives sales their rate (Sales.PriceToStockiest) from the price lists linked to their distributor
-- (AreaPriceList, group DISTRIBUTOR, on the sale's date; ToDate 1900-01-01 is open-ended) that apply to sales
-- (Applicability 1 SALE or 3 BOTH), the first in the lists' Sequence holding the item; none when no list holds it.
-- @Flag 0 (a link added) or 1 (a link or list changed): the sales of the distributors linked to price list @PriceListID; @Flag 2: the sales of item @ItemID
-- (taken out of a list); none (321's Price List Sequence): every sale. Answers one row: 1 done, 0 failed.
CREATE PROCEDURE prUpdateTransactionTableForPriceList
    @Flag varchar(1) = NULL,
    @PriceListID varchar(15) = NULL,
    @ItemID varchar(15) = NULL
AS
BEGIN
    BEGIN TRY
        UPDATE Sales SET PriceToStockiest = (SELECT TOP 1 d.RatePerUnit
                FROM PriceListDetails d
                INNER JOIN PriceListMaster m ON m.ID = d.PriceListID
                INNER JOIN AreaPriceList a ON a.PriceListID = d.PriceListID
                WHERE d.ItemID = Sales.ItemId AND m.Applicability IN ('1', '3') AND a.GroupId = 'DISTRIBUTOR'
                    AND a.SubGroupId = Sales.DistributorId AND Sales.VoucherDate >= a.FromDate
                    AND (a.ToDate = '19000101' OR Sales.VoucherDate <= a.ToDate)
                ORDER BY m.Sequence)
        WHERE (@Flag IN ('0', '1') AND DistributorId IN (SELECT SubGroupId FROM AreaPriceList WHERE GroupId = 'DISTRIBUTOR' AND PriceListID = @PriceListID))
            OR (@Flag = '2' AND ItemId = @ItemID) OR @Flag IS NULL
        SELECT 1
    END TRY
    BEGIN CATCH
        SELECT 0
    END CATCH
END
