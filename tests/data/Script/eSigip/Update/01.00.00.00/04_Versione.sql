-- Registrazione release
IF NOT EXISTS (SELECT 1 FROM eSigipVersion WHERE version = '01.00.00.00') INSERT INTO eSigipVersion (version) VALUES ('01.00.00.00')
GO
