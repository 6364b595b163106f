-- The first financial year the program holds data for (the year lists start from it).
INSERT INTO FinancialYear (FromDate, ToDate) VALUES ('2020-04-01', '2021-03-31')
