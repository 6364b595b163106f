-- The distributors that 095's quality-check reports cover (prPurchaseQualityCheck and its three siblings): the
-- comma-separated ids of @DistributorId ('' for all; @ExceptionDist 1: all but these), narrowed by @BranchId and by
-- the executives of @ExecutiveId (DistributorDivisionSalesman), each '' for all.
CREATE FUNCTION fnQualityCheckDistributors (@DistributorId varchar(8000), @ExceptionDist int, @BranchId varchar(8000), @ExecutiveId varchar(8000))
RETURNS TABLE
AS
RETURN
    SELECT DistributorId, Distributor, Branch FROM PDistributor
    WHERE (@DistributorId = '' OR CASE WHEN CHARINDEX(',' + CAST(CAST(DistributorId AS int) AS varchar(15)) + ',', ',' + @DistributorId + ',') > 0 THEN 1 ELSE 0 END <> @ExceptionDist)
      AND (@BranchId = '' OR CHARINDEX(',' + CAST(CAST(BranchId AS int) AS varchar(15)) + ',', ',' + @BranchId + ',') > 0)
      AND (@ExecutiveId = '' OR DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman
                                                  WHERE CHARINDEX(',' + CAST(CAST(UserId AS int) AS varchar(15)) + ',', ',' + @ExecutiveId + ',') > 0))
