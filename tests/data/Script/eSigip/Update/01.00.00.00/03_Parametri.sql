-- eSigip 01.00.00.00: parametri di sistema (inserimento o aggiornamento)
IF NOT EXISTS (SELECT 1 FROM ParameterSysStd WHERE ParameterSysId = 'Menu') INSERT INTO ParameterSysStd (ParameterSysId, ValueP) VALUES ('Menu', '{MENU}')
UPDATE ParameterSysStd SET ValueP = '{MENU}' WHERE ParameterSysId = 'Menu'
GO
IF NOT EXISTS (SELECT 1 FROM ParameterSysStd WHERE ParameterSysId = 'eDBName') INSERT INTO ParameterSysStd (ParameterSysId, ValueP) VALUES ('eDBName', '{DB_AZIENDA_E}')
UPDATE ParameterSysStd SET ValueP = '{DB_AZIENDA_E}' WHERE ParameterSysId = 'eDBName'
GO
IF NOT EXISTS (SELECT 1 FROM ParameterSysStd WHERE ParameterSysId = 'eCompanyName') INSERT INTO ParameterSysStd (ParameterSysId, ValueP) VALUES ('eCompanyName', '{COD_AZIENDA_E}')
UPDATE ParameterSysStd SET ValueP = '{COD_AZIENDA_E}' WHERE ParameterSysId = 'eCompanyName'
GO
