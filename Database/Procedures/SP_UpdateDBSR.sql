-- Distributor DBSR Linking's Update: the chosen distributor's customers that its chosen sales representatives (@DBSR)
-- serve, narrowed by the chosen parties, areas, licence types, octroi zones and customer classes (each list the ids
-- quoted, comma separated; empty: all), are moved to the new sales representative (@NewDBSR), who is marked as
-- edited by @LoginId. The rows changed tell the page whether anything was updated.
CREATE PROCEDURE SP_UpdateDBSR
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @Customer varchar(max),
    @Area varchar(max),
    @License varchar(max),
    @DBSR varchar(max),
    @Octroi varchar(max),
    @CustomerClass varchar(max),
    @NewDBSR varchar(15)
AS
BEGIN
    UPDATE DistributorSalesRepresentativeCustomerMapping SET DistributorSalesRepresentativeMasterId = @NewDBSR
    WHERE DistributorSalesRepresentativeMasterId IN (SELECT Id FROM DistributorSalesRepresentativeMaster
            WHERE DistributorId = @DistributorId AND (@DBSR = '' OR CHARINDEX('''' + CONVERT(varchar(15), Id) + '''', @DBSR) > 0))
      AND CustomerId IN (SELECT CustomerId FROM PCustomer
            WHERE (@Customer = '' OR CHARINDEX('''' + CustomerId + '''', @Customer) > 0)
              AND (@Area = '' OR CHARINDEX('''' + AreaId + '''', @Area) > 0)
              AND (@License = '' OR CHARINDEX('''' + LicenceTypeId + '''', @License) > 0)
              AND (@Octroi = '' OR CHARINDEX('''' + OctroiZoneId + '''', @Octroi) > 0)
              AND (@CustomerClass = '' OR CHARINDEX('''' + CustomerClassId + '''', @CustomerClass) > 0))

    IF @@ROWCOUNT > 0
        UPDATE DistributorSalesRepresentativeMaster SET EditedById = @LoginId, EditedDateTime = GETDATE() WHERE Id = @NewDBSR
END
