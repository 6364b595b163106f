-- The favourite reports posted to run (042's ImportPostProcess reads them back as POSTFAVOURITEREPORTS; 271's
-- EditFavorites calls it with no tables after taking a changed favourite's waiting posts out). A post's script is the
-- report's query that the criteria engine (CLImport.TestMailImport) builds in code, which no SQL holds: the procedure
-- makes no posts of its own and gives the posts that wait to run (not yet Executed), the columns its callers read.
CREATE PROCEDURE prPostFavouriteReport
    @Fav FavouriteReportType READONLY,
    @FavUsers FavouriteReportUsersType READONLY
AS
BEGIN
    SELECT Id, cdate, script, format, Executed, ExecutedOn, Outputfilename, mailto, copyfileto, SendMailAs, ControlId
    FROM PostFavouriteReportMaster
    WHERE ISNULL(Executed, 0) = 0
    ORDER BY cdate, Id
END
