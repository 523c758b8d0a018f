-- ESASession 01.01.00.00: configurazioni di sessione
IF OBJECT_ID('FW_SessionConfigurations') IS NULL CREATE TABLE FW_SessionConfigurations (Name varchar(50) NOT NULL PRIMARY KEY, Value varchar(200) NULL)
GO
IF NOT EXISTS (SELECT 1 FROM FW_SessionConfigurations WHERE Name = 'Framework') INSERT INTO FW_SessionConfigurations (Name, Value) VALUES ('Framework', '{DB_ESAFRAMEWORK}')
GO
