-- Registrazione release
IF NOT EXISTS (SELECT 1 FROM EFiscaliRelease WHERE Release = '01.00.00.00') INSERT INTO EFiscaliRelease (Release) VALUES ('01.00.00.00')
GO
