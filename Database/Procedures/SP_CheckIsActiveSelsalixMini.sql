-- Whether the user has access now: true when the user's latest access row (given or taken away) gives it.
CREATE PROCEDURE SP_CheckIsActiveSelsalixMini
    @UserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT CAST(CASE WHEN a.Name = 'Accessprovided' THEN 1 ELSE 0 END AS bit) AS IsActive
    FROM AssetActivityDetails d INNER JOIN ActivityMaster a ON a.Id = d.ActivityId
    WHERE d.Id = (SELECT MAX(x.Id) FROM AssetActivityDetails x INNER JOIN ActivityMaster y ON y.Id = x.ActivityId
                  WHERE x.UserId = @UserId AND y.Name IN ('Accessprovided', 'AccessRemoved'))
END
