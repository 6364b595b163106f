-- The columns of a tracked table (Tracker).
CREATE TABLE TrackerColumns (
    TrackerID int NOT NULL,
    ColumnName varchar(100) NOT NULL
)
