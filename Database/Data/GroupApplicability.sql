INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERGROUP', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('CUSTOMERSEGMENT', 'CUSTOMER')
INSERT INTO GroupApplicability (GroupId, Applicable) VALUES ('DIVISION', 'ITEM')
