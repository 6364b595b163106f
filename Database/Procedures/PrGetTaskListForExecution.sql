-- 207's HelpDesk: the tasks of the client (ClientAlias) that the user type may run (TaskMasterForClient.UserTypes
-- lists it, or is empty): TaskMasterId, [Task Name], ActivityType, ClientId, ClientAlias.
CREATE PROCEDURE PrGetTaskListForExecution
    @ClientAlias varchar(50),
    @UserType varchar(10)
AS
BEGIN
    SELECT TaskMasterId, TaskName AS [Task Name], ActivityType, ClientId, ClientAlias
    FROM TaskMasterForClient
    WHERE ClientAlias = @ClientAlias
      AND (ISNULL(UserTypes, '') = '' OR ',' + UserTypes + ',' LIKE '%,' + @UserType + ',%')
    ORDER BY TaskName
END
