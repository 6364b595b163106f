-- Template 1: the unknown-party list that 126's UnknownPartyListExcel exports (prUnknownPartyList's columns, Sequence from 0)
-- and reads back: the distributor's link, its sales by division (DivisionWiseSales: one column a division, [Level, ids;
-- 0 all]), and what the user fills in for the new customer: its name and its octroi zone (Infra, a drop-down of the zones).
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'CustomerLinkId', 'CustomerLinkId', 0, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'DistributorId', 'DistributorId', 1, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'Distributor', 'Distributor', 2, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional, IsExist) VALUES (1, 'CustomerCode', 'CustomerCode', 3, 1, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'PartyName', 'PartyName', 4, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'Address', 'Address', 5, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, 'CustomerId', 'CustomerId', 6, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsOptional) VALUES (1, '[DivisionWiseSales,0]', 'DivisionWiseSales', 7, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsEditable, IsOptional) VALUES (1, 'CustomerName', 'CustomerName', 8, 1, 0)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsCombo, TableClause, IsEditable, Names, IsOptional, ColumnId) VALUES (1, 'Infra', 'Infra', 9, 1, 'SELECT Alias AS Name, Id FROM SubGroupMaster WHERE GroupId = ''''OCTROIZONE'''' ORDER BY Alias', 1, 'InfraId', 0, 'InfraId')
-- Template 2: the new customers' workbook that 286's CustomerMasterCSV checks (ColumnNameAlias is the workbook's column):
-- the outlet's name and licence number filled in, its city one of AreaLevelMaster's (the level that pdistributorcity names)
-- and its category one of SubGroupMaster's CUSTOMERCLASS names.
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsMandatory) VALUES (2, 'PCustomer.Party', 'outlet/customer name', 0, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsMandatory, IsExist) VALUES (2, 'AreaLevelMaster.City', 'City', 1, 1, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsMandatory, IsExist) VALUES (2, 'SubGroupMaster.CUSTOMERCLASS', 'Customer Category', 2, 1, 1)
INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence, IsMandatory) VALUES (2, 'PCustomer.LICENCENO', 'Licence Number', 3, 1)
