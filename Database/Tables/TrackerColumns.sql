-- The columns of a tracked table (Tracker); the tracker screen reads the column name third (SELECT *).
CREATE TABLE TrackerColumns (
    ID int IDENTITY(1,1) NOT NULL,
    TrackerID int NOT NULL,
    ColumnName varchar(100) NOT NULL,
    DataType varchar(50) NULL,
    DataValues varchar(4000) NULL,
    IsSearch bit NULL,
    IsHyperLink bit NULL,
    Sequence int NULL,
    DefaultReport bit NULL,
    ShowOnCommentPopup bit NULL,
    EditSequence int NULL
)
