-- The administrator may open every menu entry.
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (2.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (500.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (501.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (570.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (571.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (572.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (573.000, '000000000000001', 0)
