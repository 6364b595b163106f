-- The units a user type may report in (AllowedUOM: UOMMaster ids separated by commas) and its default unit.
-- A user type without a row may use every quantity unit.
CREATE TABLE UserTypeWiseUOM (
    UserType varchar(10) NOT NULL,
    AllowedUOM varchar(500) NULL,
    DefaultUOM varchar(15) NULL
)
