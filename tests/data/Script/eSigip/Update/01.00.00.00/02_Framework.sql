-- eSigip 01.00.00.00: registrazione applicazione e azienda nel database del framework
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_Applications (Code, Description, DBName, ApplicationType) SELECT 'eSigip', 'Applicazione eSigip', '{DB_APPL}', 'eSigip' WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_Applications WHERE Code = 'eSigip')
GO
-- Azienda: inserita se assente, altrimenti aggiornati collegamento a E/ e descrizione
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_Companies (Code, Description, ActivationKey, DBName, ECompanyCodeLink) SELECT '{COD_COMPANY}', '{DES_COMPANY}', NULL, '{DB_COMPANY}', '{COD_AZIENDA_E}' WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_Companies WHERE Code = '{COD_COMPANY}')
UPDATE [{DB_ESAFRAMEWORK}].dbo.FW_Companies SET ECompanyCodeLink = '{COD_AZIENDA_E}', Description = '{DES_COMPANY}' WHERE Code = '{COD_COMPANY}'
GO
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_ApplicationsCompanies (ApplicationCode, CompanyCode) SELECT 'eSigip', '{COD_COMPANY}' WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_ApplicationsCompanies WHERE ApplicationCode = 'eSigip' AND CompanyCode = '{COD_COMPANY}')
GO
-- Righe per azienda (copiate dalla duplicazione azienda)
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_SubModuleCompany (ApplicationCode, SubModuleId, CompanyCode, State) SELECT 'eSigip', 'Produzione', '{COD_COMPANY}', 1 WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_SubModuleCompany WHERE ApplicationCode = 'eSigip' AND SubModuleId = 'Produzione' AND CompanyCode = '{COD_COMPANY}')
INSERT INTO [{DB_ESAFRAMEWORK}].dbo.FW_CompanyConfigurations (Name, CompanyCode, ConfigurationValue) SELECT 'Menu', '{COD_COMPANY}', '{MENU}' WHERE NOT EXISTS (SELECT 1 FROM [{DB_ESAFRAMEWORK}].dbo.FW_CompanyConfigurations WHERE Name = 'Menu' AND CompanyCode = '{COD_COMPANY}')
GO
