-- The menu: 'Main Menu' is the root; its tiles (Main_Menu_Id 1) are screens (Url) or groups whose screens
-- carry the group's Id in Main_Menu_Id. MenuId ending in .00 marks a group. Tile_Color is "r,g,b". Rows come
-- in with the screens they lead to, as those join the build.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (1.000, 'Main Menu', 0, NULL, '00.00', '', 0, 'Main Menu', '', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (2.000, 'Welcome', 0, 'Welcome.aspx', '01.01', '0,120,215', 1, 'Welcome', 'Favourite reports and distributor status', '')
-- The MVC portal's (161_JALTELIO, under /portal) entries: Selected 1 marks them (the Web Forms menu leaves them
-- out); Url is the portal's controller/action.
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (500.000, 'Portal', 1, NULL, '50.00', '', 0, 'Portal', 'The MVC portal', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (501.000, 'Home', 1, 'Home/Index', '50.01', '', 500, 'Home', 'The portal''s home', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (570.000, 'Retailing (Transaction Bank)', 1, 'TransactionBank1/TBank1?type=tr', '50.70', '', 500, 'Retailing (Transaction Bank)', 'The dealers'' sales to their customers', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (571.000, 'Stock and Sales (SNS)', 1, 'SNS/TBank?type=ts', '50.71', '', 500, 'Stock and Sales (SNS)', 'The dealers'' stock, purchases and sales', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (572.000, 'Purchase and Sales Index', 1, 'PurchaseAndSales/Index?type=tps', '50.72', '', 500, 'Purchase and Sales Index', 'The dealers'' purchases against their sales', '')
INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage) VALUES (573.000, 'Purchases', 1, 'Purchases/Index?type=pr', '50.73', '', 500, 'Purchases', 'The dealers'' purchase invoices', '')
