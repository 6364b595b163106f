-- The sales analysis's controls (ReportCriterias_Trans): rows/columns and filters.
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('DISTRIBUTOR', 'DISTRIBUTOR', 'DISTRIBUTOR', 1, 1)
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('ITEM', 'ITEM', 'ITEM', 1, 1)
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('AREA', 'AREA', 'AREA', 1, 1)
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('BRAND', 'BRAND', 'BRAND', 1, 1)
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('PARTY', 'PARTY', 'PARTY', 1, 1)
INSERT INTO ReportControlMaster_Inter (ControlName, ControlId, Parameter, IsApplicable, IsCriteria) VALUES ('MONTH', 'MONTH', 'MONTH', 1, 0)
