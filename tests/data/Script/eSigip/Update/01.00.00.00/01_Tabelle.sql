-- eSigip 01.00.00.00: tabelle del database aziendale E/Manufacturing
IF OBJECT_ID('eSigipVersion') IS NULL CREATE TABLE eSigipVersion (version varchar(20) NULL)
IF OBJECT_ID('eSigipOrtems') IS NULL CREATE TABLE eSigipOrtems (DBUsrName varchar(100) NULL, EnvName varchar(100) NULL, ConfName varchar(100) NULL)
IF OBJECT_ID('ParameterSysStd') IS NULL CREATE TABLE ParameterSysStd (ParameterSysId varchar(50) NOT NULL PRIMARY KEY, ValueP varchar(200) NULL)
GO
IF OBJECT_ID('Company') IS NULL CREATE TABLE Company (CompanyId varchar(50) NOT NULL PRIMARY KEY, Description varchar(100) NULL)
IF OBJECT_ID('Division') IS NULL CREATE TABLE Division (CompanyId varchar(50) NOT NULL, DivisionId varchar(50) NOT NULL, Description varchar(100) NULL)
GO
