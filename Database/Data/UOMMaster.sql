INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (1, 'Units', 1, '1')
