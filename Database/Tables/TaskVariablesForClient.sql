-- The values a task of the task engine takes (207's HelpDesk), in order: the name, a default value, and the
-- choices ('A|B') when the value is picked from a list.
CREATE TABLE TaskVariablesForClient (
    TaskMasterId int NOT NULL,
    VariableSequence int NULL,
    VariableName varchar(100) NULL,
    VariableValue varchar(500) NULL,
    DataValues varchar(1000) NULL
)
