CREATE TABLE ControlAccessRights (
    ControlId numeric(18,3) NOT NULL,
    UserId varchar(15) NOT NULL,
    IsFavoriteMenu bit NULL
)
