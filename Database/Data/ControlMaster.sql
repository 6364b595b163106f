-- The menu: 'Main Menu' is the root; its tiles (Main_Menu_Id 1) are screens (Url) or groups whose screens
-- carry the group's Id in Main_Menu_Id. MenuId ending in .00 marks a group. Tile_Color is "r,g,b". Rows come
-- in with the screens they lead to, as those join the build.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1.000, 'Main Menu', 0, NULL, '00.00', '', 0, 'Main Menu', '', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (2.000, 'Welcome', 0, 'Welcome.aspx', '01.01', '0,120,215', 1, 'Welcome', 'Favourite reports and distributor status', '')
-- The MVC portal's (161_JALTELIO, under /portal) entries: Selected 1 marks them (the Web Forms menu leaves them
-- out); Url is the portal's controller/action.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (500.000, 'Portal', 1, NULL, '50.00', '', 0, 'Portal', 'The MVC portal', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (501.000, 'Home', 1, 'Home/Index', '50.01', '', 500, 'Home', 'The portal''s home', '')
-- The portal's dealer reports (161_JALTELIO: Dealer, HeatMap, DealerHeatMap, DSRVsDealer); type is the report's menu
-- type, which its filters read. 'Dealer Info' is a name the portal's menu keeps for its own dealer picker.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (510.000, 'Dealer Information', 1, 'Dealer/Index?type=Dealer', '50.10', '', 500, 'Dealer Information', 'Dealers by franchise and region, with their sales', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (511.000, 'Heat Map', 1, 'HeatMap/Index?type=HeatMap', '50.11', '', 500, 'Heat Map', 'Dealerwise data status by day or month', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (512.000, 'Dealer Heat Map', 1, 'DealerHeatMap/DealerHeatMap?type=DealerHeatMap', '50.12', '', 500, 'Dealer Heat Map', 'Dealerwise data status of the last twelve months', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (513.000, 'DSR Vs Dealer Purchases', 1, 'DSRVsDealer/Index?type=DSRVsDealer', '50.13', '', 500, 'DSR Vs Dealer Purchases', 'Dealers'' sales against their purchases', '')
