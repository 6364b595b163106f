-- The distributors' own reporting cut off day (321's Reporting Cut Off Date, when no global day applies).
CREATE TABLE AutoImposeCutOffDistributors (
    DistributorId varchar(15) NOT NULL,
    DayOfMonthForCutOff varchar(10) NULL,
    LastEditdate datetime NULL
)
