-- Where a customer's id is kept: distributors' codes linked to the customer, and the sales made to it.
INSERT INTO DuplicateCustomerMapping (TableName, ColumnName) VALUES ('CustomerLink', 'TargetId')
INSERT INTO DuplicateCustomerMapping (TableName, ColumnName) VALUES ('Sales', 'CustomerId')
