INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity) VALUES (1, 'Units', 1)
