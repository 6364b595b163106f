-- The table type of prPostFavouriteReport's @FavUsers: the favourite reports' users as the mailer's
-- FavouriteReportUsers.xml holds them, in the order of CLImport.ImportXmlData.FavouriteReportUsers' properties.
CREATE TYPE FavouriteReportUsersType AS TABLE (
    FavouriteId varchar(15) NULL,
    UserId varchar(15) NULL,
    IsDashboard varchar(10) NULL,
    GraphType varchar(50) NULL,
    IsPreProcessed varchar(10) NULL,
    DisplayOrder varchar(10) NULL
)
