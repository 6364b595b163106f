-- The tables that the Table View screen (SelsalixTableView) offers, one row a filter field: its column, the label
-- shown, a dropdown (its lookup statement, Id and Name, may name @UserId and @AreaId) or a textbox.
CREATE TABLE ZylemTableView (
    TableName varchar(128) NOT NULL,
    DisplayColumnName varchar(100) NULL,
    ColumnName varchar(128) NULL,
    ExecStatement varchar(2000) NULL,
    DataType varchar(20) NULL,
    IsMandatory bit NULL
)
