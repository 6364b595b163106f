CREATE TABLE FavouriteReportUsers (
    FavouriteId varchar(15) NOT NULL,
    UserId varchar(15) NOT NULL,
    IsDashBoard bit NULL,
    GraphType varchar(50) NULL,
    IsPreProcessed bit NULL,
    DisplayOrder int NULL
)
