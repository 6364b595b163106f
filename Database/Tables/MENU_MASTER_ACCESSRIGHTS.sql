-- The MENU_MASTER tiles (ControlId) each user may open.
CREATE TABLE MENU_MASTER_ACCESSRIGHTS (
    ControlId varchar(15) NOT NULL,
    UserId varchar(15) NOT NULL
)
