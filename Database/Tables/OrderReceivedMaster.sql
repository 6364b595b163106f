-- An order received from a distributor (its indent); OrderRecieveExcel inserts (id, distributorid, indentdate, dispatchdate, remarks, contact).
CREATE TABLE OrderReceivedMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    IndentDate datetime NULL,
    DispatchDate datetime NULL,
    Remarks varchar(500) NULL,
    Contact varchar(100) NULL
)
