-- The menu: 'Main Menu' is the root; its tiles (Main_Menu_Id 1) are screens (Url) or groups whose screens
-- carry the group's Id in Main_Menu_Id. MenuId ending in .00 marks a group. Tile_Color is "r,g,b". Rows come
-- in with the screens they lead to, as those join the build.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1.000, 'Main Menu', 0, NULL, '00.00', '', 0, 'Main Menu', '', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (2.000, 'Welcome', 0, 'Welcome.aspx', '01.01', '0,120,215', 1, 'Welcome', 'Favourite reports and distributor status', '')
-- The MVC portal's (161_JALTELIO, under /portal) entries: Selected 1 marks them (the Web Forms menu leaves them
-- out); Url is the portal's controller/action.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (500.000, 'Portal', 1, NULL, '50.00', '', 0, 'Portal', 'The MVC portal', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (501.000, 'Home', 1, 'Home/Index', '50.01', '', 500, 'Home', 'The portal''s home', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (530.000, 'SSP Usage Log', 1, 'SSPUsageLog/Index', '50.30', '', 500, 'SSP Usage Log', 'The portal''s usage log', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (531.000, 'Upload Status', 1, 'UploadStatus/Index', '50.31', '', 500, 'Upload Status', 'Dealers'' uploads between two dates', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (532.000, 'Upload Status (old)', 1, 'UploadStatusOld/Index', '50.32', '', 500, 'Upload Status (old)', 'Dealers'' uploads between two dates, the earlier screen', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (533.000, 'Invoice Enquiry', 1, 'InvoiceEnquiry/Index', '50.33', '', 500, 'Invoice Enquiry', 'A dealer''s invoices', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (534.000, 'Security Answer', 1, 'Account/EditSecurityAnswer', '50.34', '', 500, 'Security Answer', 'The answer to the password policy''s security question', '')
