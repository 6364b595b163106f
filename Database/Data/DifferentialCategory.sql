INSERT INTO DifferentialCategory (ChangeCategory) VALUES ('Customer Link')
INSERT INTO DifferentialCategory (ChangeCategory) VALUES ('Item Link')
