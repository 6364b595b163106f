-- 207's HelpDesk: the values the client's task takes, in order (VariableName, VariableValue, DataValues), each with
-- the task's statement (TaskForExecution) that the values are appended to.
CREATE PROCEDURE PrGetTaskVariablesDetails
    @ClientAlias varchar(50),
    @TaskId varchar(15)
AS
BEGIN
    SELECT v.VariableName, v.VariableValue, v.DataValues, t.TaskForExecution
    FROM TaskVariablesForClient v
    INNER JOIN TaskMasterForClient t ON t.TaskMasterId = v.TaskMasterId
    WHERE t.ClientAlias = @ClientAlias AND CAST(t.TaskMasterId AS varchar(15)) = @TaskId
    ORDER BY v.VariableSequence
END
