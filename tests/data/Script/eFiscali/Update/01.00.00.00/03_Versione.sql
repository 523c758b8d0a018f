-- Registrazione dell'applicazione nel framework e della release
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_Applications (Code, Description, DBName, ApplicationType) SELECT '{COD_APPL}', '{DES_APPL}', '{DB_APPL}', 'eFiscali' WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_Applications WHERE Code = '{COD_APPL}')
GO
IF NOT EXISTS (SELECT 1 FROM EFiscaliRelease WHERE Release = '01.00.00.00') INSERT INTO EFiscaliRelease (Release) VALUES ('01.00.00.00')
GO
