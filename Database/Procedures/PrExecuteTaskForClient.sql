-- 207's HelpDesk, after saving a request: hands the user's requests of the client's task that are not yet handed on
-- to the task engine (Status 'Submitted', from where and when).
CREATE PROCEDURE PrExecuteTaskForClient
    @UserId varchar(15),
    @ClientAlias varchar(50),
    @TaskMasterId varchar(15),
    @SubmittedFrom varchar(50)
AS
BEGIN
    UPDATE TaskEngineTransactionsForClient
    SET SubmittedFrom = @SubmittedFrom, SubmittedOn = GETDATE(), Status = 'Submitted'
    WHERE ClientAlias = @ClientAlias AND TaskMasterId = @TaskMasterId
      AND ISNULL(UserId, '') = ISNULL(@UserId, '') AND Status IS NULL
END
