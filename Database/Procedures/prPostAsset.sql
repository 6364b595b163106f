-- After AssetDetails saves an asset: gives the asset a row in AssetDetails (empty value) for each classification of
-- its type (AssetTypeClassificationMapping) that it has none for, so that later changes find a row to update.
-- An empty @AssetTypeId takes the asset's own type.
CREATE PROCEDURE prPostAsset
    @AssetTypeId varchar(15), @AssetId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    IF @AssetTypeId = '' SELECT @AssetTypeId = AssetType FROM AssetMaster WHERE Id = @AssetId
    INSERT INTO AssetDetails (AssetTypeID, AssetID, ClassificationID, ClassificationValue, CreationDate, IsActive)
    SELECT m.AssetTypeId, @AssetId, m.AssetClassificationId, '', GETDATE(), 1
    FROM AssetTypeClassificationMapping m
    WHERE m.AssetTypeId = @AssetTypeId
      AND NOT EXISTS (SELECT 1 FROM AssetDetails d WHERE d.AssetID = @AssetId AND d.ClassificationID = m.AssetClassificationId)
END
