-- The menu: 'Main Menu' is the root; its tiles (Main_Menu_Id 1) are screens (Url) or groups whose screens
-- carry the group's Id in Main_Menu_Id. MenuId ending in .00 marks a group. Tile_Color is "r,g,b". Rows come
-- in with the screens they lead to, as those join the build.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1.000, 'Main Menu', 0, NULL, '00.00', '', 0, 'Main Menu', '', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (2.000, 'Welcome', 0, 'Welcome.aspx', '01.01', '0,120,215', 1, 'Welcome', 'Favourite reports and distributor status', '')
-- The MVC portal's (161_JALTELIO, under /portal) entries: Selected 1 marks them (the Web Forms menu leaves them
-- out); Url is the portal's controller/action.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (500.000, 'Portal', 1, NULL, '50.00', '', 0, 'Portal', 'The MVC portal', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (501.000, 'Home', 1, 'Home/Index', '50.01', '', 500, 'Home', 'The portal''s home', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (550.000, 'Retailing', 1, 'Retailing/Index?type=Retailing', '50.50', '', 500, 'Retailing', 'Account wise and product wise retailing', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (551.000, 'Dealer Wise Retailing', 1, 'RetailingDealer/Index?type=RetailingDealer', '50.51', '', 500, 'Dealer Wise Retailing', 'Retailing by dealer', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (552.000, 'No Business Report', 1, 'NoBusinessReport/Index?type=NoBusiness', '50.52', '', 500, 'No Business Report', 'Dealers with no sales in a period', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (553.000, 'Dump Report', 1, 'DumpReport/Index?type=Dump', '50.53', '', 500, 'Dump Report', 'Every sales or purchase line of the dealers', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (554.000, 'Exception Report', 1, 'ExceptionReport/Index?type=Exception', '50.54', '', 500, 'Exception Report', 'Sales with unmapped accounts or products', '')
