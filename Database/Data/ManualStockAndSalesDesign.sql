-- The manual stock and sales sheet's layout (114's ManualStockSalesExcel): the distributor's linked items (ItemLink,
-- their company item and name), and its columns: the opening stock, the month's purchases and the sales entered.
INSERT INTO ManualStockAndSalesDesign (Id, Type, [Key], Target, Visible, Description, Size, DisplayData, BoundData, Source) VALUES (1, 'ITEM', 'ITEM', '', 1, 'Items', 40, 'Name', 'TargetId', 'ItemLink')
INSERT INTO ManualStockAndSalesDesign (Id, Type, [Key], Target, Visible, Description, Size, DisplayData, BoundData, Source) VALUES (2, 'NUMBER', 'OPENING', 'OpeningStock', 1, 'Opening Stock', 10, '', '', '')
INSERT INTO ManualStockAndSalesDesign (Id, Type, [Key], Target, Visible, Description, Size, DisplayData, BoundData, Source) VALUES (3, 'NUMBER', 'PURCHASE', 'PurchaseQuantity', 1, 'Purchases', 10, '', '', '')
INSERT INTO ManualStockAndSalesDesign (Id, Type, [Key], Target, Visible, Description, Size, DisplayData, BoundData, Source) VALUES (4, 'NUMBER', 'SALE', 'SaleQuantity', 1, 'Sales', 10, '', '', '')
