-- A TSM's (territory sales manager's) WOD target of a brand for a fiscal year (MonthYearType 'Y', 1 April to 31 March)
-- or a month ('M'): 273's WOD Target Brand imports it from its template.
CREATE TABLE TSMWODTarget (
    TSMId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    Target numeric(18,2) NULL,
    MonthYearType char(1) NULL
)
