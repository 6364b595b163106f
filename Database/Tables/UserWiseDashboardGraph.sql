-- The graphs each user's dashboard shows, tab by tab, in GraphSequence order (203's DashBoardGraph, 271's DashboardGraphsAccessRights).
CREATE TABLE UserWiseDashboardGraph (
    UserId varchar(15) NULL,
    TabId int NULL,
    GraphId int NULL,
    GraphSequence int NULL
)
