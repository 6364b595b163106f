-- A distributor's primary (purchase from the company) target of a brand for a month (1-12) of a calendar year.
CREATE TABLE DistributorPrimaryTarget (
    DistributorId varchar(15) NOT NULL,
    BrandId varchar(15) NOT NULL,
    Year int NOT NULL,
    Month int NOT NULL,
    Quantity numeric(18,3) NULL
)
