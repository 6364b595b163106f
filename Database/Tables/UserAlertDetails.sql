-- A user's alert settings; 211's CustomerDetails deletes a deleted customer's user's rows. 301's UserAlertDetails
-- writes one row an alert type (GroupId: SubGroupMaster's Alias of the AlertType group) with its value.
CREATE TABLE UserAlertDetails (
    UserId varchar(15) NULL,
    GroupId varchar(50) NULL,
    Value varchar(200) NULL
)
