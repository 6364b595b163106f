-- Failed log ins (the login's name and password tried, when, from which address), in the password policy's
-- database (PasswordPolicyDbConnStrNameKey); UnAuthorizedLoginAttempt.aspx reports them.
CREATE TABLE UnAuthorizedLoginAttempt (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserName varchar(100) NULL,
    Password varchar(100) NULL,
    LastLoginFailTime datetime NULL,
    IPAddress varchar(50) NULL
)
