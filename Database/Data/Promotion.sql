-- 170's TSM Survey Entry starts each promotion choice at 'None' (offered at every outlet, LicType 3).
INSERT INTO Promotion (Id, Name, LicType) VALUES (0, 'None', 3)
