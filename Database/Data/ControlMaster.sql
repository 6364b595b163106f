-- The menu: 'Main Menu' is the root; its tiles (Main_Menu_Id 1) are screens (Url) or groups whose screens
-- carry the group's Id in Main_Menu_Id. A group has Url NULL and MenuId 'GG.00'; a screen in group GG has MenuId
-- 'GG.<sortable>.00' (GenClass.getPageHeading finds a page's title by Url and MenuId like '%.00'); a tile shows
-- only with a Tile_Color ("r,g,b"). Rows come in with the screens they lead to, as those join the build.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1.000, 'Main Menu', 0, NULL, '00.00', '', 0, 'Main Menu', '', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (2.000, 'Welcome', 0, 'Welcome.aspx', '01.01', '0,120,215', 1, 'Welcome', 'Favourite reports and distributor status', '')
-- The groups (Url NULL): Menu shows each as a tile (MenuBtn-<Id>) that opens SubMenu.aspx?MenuId=<Id>&Menu=<Alias>,
-- which lists the rows whose Main_Menu_Id is the group's Id and that have a Tile_Color.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (10.000, 'Masters', 0, NULL, '10.00', '0,153,188', 1, 'Masters', 'Customers, items, distributors and other masters', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (20.000, 'Linking', 0, NULL, '20.00', '0,138,0', 1, 'Linking', 'Links between distributors, customers and items', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (30.000, 'Imports', 0, NULL, '30.00', '96,60,186', 1, 'Imports', 'Distributors'' Excel and CSV files', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (35.000, 'Reports', 0, NULL, '35.00', '227,162,26', 1, 'Reports', 'Sales and distribution reports', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (40.000, 'Dashboards', 0, NULL, '40.00', '218,83,44', 1, 'Dashboards', 'Charts and summaries', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (45.000, 'Transactions', 0, NULL, '45.00', '0,171,169', 1, 'Transactions', 'Orders, schemes and targets', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (60.000, 'Administration', 0, NULL, '60.00', '122,122,122', 1, 'Administration', 'Users, access rights and settings', '')
-- The MVC portal's (161_JALTELIO, under /portal) entries: Selected 1 marks them (the Web Forms menu leaves them
-- out); Url is the portal's controller/action.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (500.000, 'Portal', 1, NULL, '50.00', '', 0, 'Portal', 'The MVC portal', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (501.000, 'Home', 1, 'Home/Index', '50.01', '', 500, 'Home', 'The portal''s home', '')
-- Part 008: Scheme Slab (Transactions), a scheme's quantity slab; it takes the scheme from its address (?schemeId=…&disType=…&id=).
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1080.000, 'Scheme Slab', 0, 'SchemeSlab.aspx', '45.0080.00', '0,171,169', 45, 'Scheme Slab', 'A quantity slab of a scheme', '')
