-- A wall bay (an asset) and the outlet it is installed at: AssetAllocatedFromDate is the installation date,
-- CustomerId the outlet; the Reason* columns hold 'Yes' or 'No'.
CREATE TABLE PWallBay (
    AssetId varchar(15) NOT NULL PRIMARY KEY,
    AllocatedToID int NULL,
    AssetAllocatedFromDate datetime NULL,
    CustomerId varchar(15) NULL,
    WallBayDescription varchar(200) NULL,
    WallBaySize numeric(18,2) NULL,
    ExistingWOWConverted varchar(10) NULL,
    DiscontinuedWOWConverted varchar(10) NULL,
    NewWallBayOutlet varchar(10) NULL,
    MonthlyPayout numeric(18,2) NULL,
    ReasonVolume varchar(10) NULL,
    ReasonMarketShare varchar(10) NULL,
    ReasonImage varchar(10) NULL
)
