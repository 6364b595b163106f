-- The customer groups that the customer reports filter by.
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('BRANCH', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERGROUP', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('LICENCETYPE', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERCLASS', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERCLASS2', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERSEGMENT', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERSUBSEGMENT', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('OCTROIZONE', 'CUSTOMER')
