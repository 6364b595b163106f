-- A scheme's particulars, for the text export of a list of schemes.
CREATE VIEW View_SchemeInfo AS
SELECT Id AS SchemeId, Name AS Scheme, FromDate, ToDate, SchemeArea FROM SchemeMaster
