-- A TSM's days of a month (MonthYear) spent off the outlets; its positional insert (302's and 308's TSM Productivity)
-- fixes the order. 170's TSM Survey Entry asks for last month's when it has none.
CREATE TABLE TSMPRODUCTIVITY (
    TSMID varchar(15) NOT NULL,
    MonthYear datetime NULL,
    MISCUNAVAILABLEDAYS decimal(18, 2) NULL,
    PLANNINGADMINDAYS decimal(18, 2) NULL,
    GOVERMENTADMINDAYS decimal(18, 2) NULL,
    PROJECTSDAYS decimal(18, 2) NULL,
    SICKDAYS decimal(18, 2) NULL,
    TRAININGDEVELOPMENTDAYS decimal(18, 2) NULL
)
