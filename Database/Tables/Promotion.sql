-- The promotions a TSM finds running at an outlet (the outlet survey records them for a brand).
CREATE TABLE Promotion (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
