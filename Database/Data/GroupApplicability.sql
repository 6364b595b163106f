-- The classifications of items and customers: each is a column <GroupId>Id of PItem or PCustomer.
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'DIVISION')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'MAJOR')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'MINOR')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERGROUP')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERSEGMENT')
