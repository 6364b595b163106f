-- A TSM's days of a month (MonthYear) spent off the outlets, in whole days (TSM Productivity adds up the ones it shows
-- with int.Parse); its positional insert (302's and 308's TSM Productivity) fixes the order. 170's TSM Survey Entry
-- asks for last month's when it has none.
CREATE TABLE TSMPRODUCTIVITY (
    TSMID varchar(15) NOT NULL,
    MonthYear datetime NULL,
    MISCUNAVAILABLEDAYS int NULL,
    PLANNINGADMINDAYS int NULL,
    GOVERMENTADMINDAYS int NULL,
    PROJECTSDAYS int NULL,
    SICKDAYS int NULL,
    TRAININGDEVELOPMENTDAYS int NULL
)
