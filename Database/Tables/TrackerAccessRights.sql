-- What a user may do on a tracker's rows (TrackingDetails): add, edit, comment on, delete.
CREATE TABLE TrackerAccessRights (
    UserId varchar(15) NOT NULL,
    TrackerId int NOT NULL,
    IsAdd bit NULL,
    IsEdit bit NULL,
    IsComment bit NULL,
    IsDelete bit NULL
)
