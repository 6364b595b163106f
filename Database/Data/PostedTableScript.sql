INSERT INTO PostedTableScript (TableName, Script) VALUES ('PDATE', 'prCreatePDate @FromDate,@ToDate')
