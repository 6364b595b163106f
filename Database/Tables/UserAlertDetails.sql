-- A user's alert settings; 211's CustomerDetails deletes a deleted customer's user's rows.
CREATE TABLE UserAlertDetails (
    UserId varchar(15) NULL
)
