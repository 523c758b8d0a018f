-- eSigip 01.01.00.00: magazzini e parametro ERP
IF OBJECT_ID('Warehouse') IS NULL CREATE TABLE Warehouse (CompanyId varchar(50) NOT NULL, WarehouseId varchar(50) NOT NULL, Description varchar(100) NULL)
GO
IF NOT EXISTS (SELECT 1 FROM ParameterSysStd WHERE ParameterSysId = 'ERP') INSERT INTO ParameterSysStd (ParameterSysId, ValueP) VALUES ('ERP', '{ERP}')
UPDATE ParameterSysStd SET ValueP = '{ERP}' WHERE ParameterSysId = 'ERP'
GO
