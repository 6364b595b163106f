-- The wall bays (assets) posted for the asset reports, one row an asset: the outlet it stands in, the outlet's region,
-- state and city (the area levels that the AssetRegionSequence, AssetStateSequence and AssetCitySequence settings name;
-- each level's id and name), its executive, description, type, installation date, value and monthly payout, and
-- whether it was verified. 170's Asset Reports reads it (prWallBayAssetReports).
CREATE TABLE PostedTransactionWallBay (
    AssetId varchar(15) NOT NULL,
    AssetType varchar(100) NULL,
    CustomerId varchar(15) NULL,
    Customer varchar(200) NULL,
    RegionId varchar(15) NULL,
    Region varchar(100) NULL,
    StateId varchar(15) NULL,
    State varchar(100) NULL,
    CityId varchar(15) NULL,
    City varchar(100) NULL,
    SalesmanId varchar(15) NULL,
    Salesman varchar(200) NULL,
    WallBayDescription varchar(200) NULL,
    InstallationDate datetime NULL,
    AssetValue numeric(18,2) NULL,
    MonthlyPayout numeric(18,2) NULL,
    IsVerified bit NULL
)
