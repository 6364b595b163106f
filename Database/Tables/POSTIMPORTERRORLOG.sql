-- AltaTec's posting (PostData) notes here, by position, a step, when, a number (0) and a message: the UnlinkedSales and
-- UNLINKEDSALES_DEL counts before and after prPostLinkedDiffSales.
CREATE TABLE POSTIMPORTERRORLOG (
    Step varchar(100) NULL,
    LogDate datetime NULL,
    ErrorNumber int NULL,
    Message varchar(500) NULL
)
