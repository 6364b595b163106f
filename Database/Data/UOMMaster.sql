INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase, UOMKey) VALUES (1, 'Units', 1, '1', '1')
