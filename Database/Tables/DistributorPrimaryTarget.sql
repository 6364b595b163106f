-- A distributor's primary (purchase from the company) target of a brand for a month (1-12) of a year: the financial
-- year's label ('2024-2025') as the primary target screens write it; the primary achievement report asks for a calendar
-- year's ('2025').
CREATE TABLE DistributorPrimaryTarget (
    DistributorId varchar(15) NOT NULL,
    BrandId varchar(15) NOT NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity numeric(18,3) NULL,
    -- The primary sale of the month that 113's InsertSale (opened from 188's PrimarySale) enters, and the month's date it
    -- gives it (the TARGETDAY setting's day, or the month's last).
    SaleQuantity numeric(18,3) NULL,
    Date datetime NULL
)
