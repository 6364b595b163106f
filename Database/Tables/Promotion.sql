-- The promotions a TSM finds running at an outlet (the outlet survey records them for a brand).
CREATE TABLE Promotion (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    -- The outlets it is offered at (170's TSM Survey Entry): 1 ON trade, 2 OFF trade, 3 both.
    LicType int NULL
)
