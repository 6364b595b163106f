-- The security questions a user picks one of.
CREATE TABLE pPasswordSecurityQuestion (
    Id int NOT NULL PRIMARY KEY,
    Question varchar(500) NULL
)
