IF EXISTS (SELECT 1 FROM ParameterSysStd WHERE ParameterSysId = 'Menu') RAISERROR('{SKIP_FILE}',16,1)
GO
-- Eseguito solo se il parametro Menu non esiste: con {SKIP_FILE} la riga marcatore non deve comparire
INSERT INTO ParameterSysStd (ParameterSysId, ValueP) VALUES ('NonEseguito', '1')
GO
