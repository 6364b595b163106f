-- Template 8: where 126's UnknownPartyListExcel writes an unknown party that the user has named: a user and a customer
-- (its default distributor the one it came from), the customer's name and octroi zone (and the zone's alias), its
-- OCTROIZONE detail, and the distributor's link (DistributorId and CustomerCode find it), moved to the new customer.
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'CustomerName', 'UserMaster', 'Name', NULL, NULL, 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'DistributorId', 'CustomerMaster', 'DefaultDistributorId', NULL, NULL, 1)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'CustomerName', 'PCustomer', 'Party', NULL, NULL, 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'Infra', 'PCustomer', 'OctroiZone', NULL, NULL, 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'InfraId', 'PCustomer', 'OctroiZoneId', 'SubGroupMaster', 'Id', 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'InfraAlias', 'PCustomer', 'OctroiZoneAlias', NULL, NULL, 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'Infra', 'CustomerDetails', 'SubGroupId', NULL, NULL, 0)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'CustomerCode', 'CustomerLink', 'Code', NULL, NULL, 1)
INSERT INTO AltaTecDetails (TemplateMasterId, ColumnName, BaseTable, BaseColumn, ReferenceTable, ReferenceColumn, IsDuplicate) VALUES (8, 'CustomerLinkId', 'CustomerLink', 'Id', NULL, NULL, 0)
