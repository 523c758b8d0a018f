-- eSigip: dati di base (caricati solo su richiesta)
IF NOT EXISTS (SELECT 1 FROM Company WHERE CompanyId = '{COD_COMPANY}') INSERT INTO Company (CompanyId, Description) VALUES ('{COD_COMPANY}', '{DES_COMPANY}')
GO
IF NOT EXISTS (SELECT 1 FROM Division WHERE CompanyId = '{COD_COMPANY}' AND DivisionId = '{COD_COMPANY}') INSERT INTO Division (CompanyId, DivisionId, Description) VALUES ('{COD_COMPANY}', '{COD_COMPANY}', 'Divisione principale')
GO
