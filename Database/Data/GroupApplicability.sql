-- The classifications of items and customers: each is a column <GroupId>Id of PItem or PCustomer.
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'DIVISION')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'MAJOR')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'MINOR')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERGROUP')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERSEGMENT')
-- The customer groups that the customer reports filter by.
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'BRANCH')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'LICENCETYPE')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERCLASS')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERCLASS2')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'CUSTOMERSUBSEGMENT')
INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('CUSTOMER', 'OCTROIZONE')
