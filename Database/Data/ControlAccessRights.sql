-- The administrator may open every menu entry.
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (2.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (500.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (501.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (510.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (511.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (512.000, '000000000000001', 0)
INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (513.000, '000000000000001', 0)
