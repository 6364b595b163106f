-- The password policy's settings (KeyName, Value), edited on the password policy settings page.
CREATE TABLE PPASSWORDPOLICYSETTINGS (
    KeyName varchar(100) NOT NULL PRIMARY KEY,
    Value varchar(500) NULL
)
