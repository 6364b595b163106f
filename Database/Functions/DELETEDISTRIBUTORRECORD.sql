-- Whether a distributor may be deleted: 1 while other tables still name it (its customers linked to it, or its
-- sales), 0 when none do. 226's DistributorDetails (its Delete) asks it before it deletes the distributor's rows.
CREATE FUNCTION DELETEDISTRIBUTORRECORD (@Id varchar(15))
RETURNS int
AS
BEGIN
    IF EXISTS (SELECT 1 FROM CustomerLink WHERE DistributorId = @Id) OR EXISTS (SELECT 1 FROM Sales WHERE DistributorId = @Id)
        RETURN 1
    RETURN 0
END
