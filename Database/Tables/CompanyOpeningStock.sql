-- A distributor's opening-stock corrections as the company counts them (companyopeningstockentry.aspx): Stock is the
-- counted quantity less the stock shown for Date (prPostedDailyStockAndSalesDistItemCompanyPurchases). The page
-- inserts DistributorId, ItemId, Date, Stock, EntryDate (010's copy positionally, in this order).
CREATE TABLE CompanyOpeningStock (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Date datetime NULL,
    Stock numeric(18,3) NULL,
    EntryDate datetime NULL
)
