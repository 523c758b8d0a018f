-- ESAFramework 01.00.00.00: tabelle del framework
-- ATTENZIONE: ordine delle colonne vincolante (la duplicazione azienda fa INSERT ... SELECT senza elenco colonne)
IF OBJECT_ID('FW_VERSION') IS NULL CREATE TABLE FW_VERSION (version varchar(20) NULL)
GO
IF OBJECT_ID('FW_Applications') IS NULL CREATE TABLE FW_Applications (Code varchar(50) NOT NULL PRIMARY KEY, Description varchar(100) NULL, DBName varchar(100) NULL, ApplicationType varchar(50) NULL, ECompanyCodeLink varchar(50) NULL)
IF OBJECT_ID('FW_Companies') IS NULL CREATE TABLE FW_Companies (Code varchar(50) NOT NULL PRIMARY KEY, Description varchar(100) NULL, ActivationKey varchar(200) NULL, DBName varchar(100) NULL, ECompanyCodeLink varchar(50) NULL)
IF OBJECT_ID('FW_ApplicationsCompanies') IS NULL CREATE TABLE FW_ApplicationsCompanies (ApplicationCode varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL)
GO
-- Tabelle per azienda copiate dalla duplicazione
IF OBJECT_ID('FW_SubModuleCompany') IS NULL CREATE TABLE FW_SubModuleCompany (ApplicationCode varchar(50) NOT NULL, SubModuleId varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL, State int NULL)
IF OBJECT_ID('FW_CompanyConfigurations') IS NULL CREATE TABLE FW_CompanyConfigurations (Name varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL, ConfigurationValue varchar(200) NULL)
IF OBJECT_ID('FW_CompanyMenu') IS NULL CREATE TABLE FW_CompanyMenu (MenuCode varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL)
IF OBJECT_ID('FW_CompanyPreferred') IS NULL CREATE TABLE FW_CompanyPreferred (PreferredCode varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL)
IF OBJECT_ID('FW_ProcessLinkerItem') IS NULL CREATE TABLE FW_ProcessLinkerItem (ApplicationCode varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL, FormId varchar(100) NULL, ProcessId varchar(50) NULL, Parameters varchar(1000) NULL)
IF OBJECT_ID('FW_LinkedForm') IS NULL CREATE TABLE FW_LinkedForm (ApplicationCode varchar(50) NOT NULL, BusinessName varchar(100) NULL, ElementAlias varchar(100) NULL, FieldAlias varchar(100) NULL, Standard bit NULL, FormIdentity varchar(100) NULL, CompanyCode varchar(50) NOT NULL, UserId varchar(50) NULL, Data nvarchar(1000) NULL)
IF OBJECT_ID('FW_QueryLookUp') IS NULL CREATE TABLE FW_QueryLookUp (ApplicationCode varchar(50) NOT NULL, BusinessName varchar(100) NULL, ElementAlias varchar(100) NULL, FieldAlias varchar(100) NULL, Standard bit NULL, FormIdentity varchar(100) NULL, CompanyCode varchar(50) NOT NULL, UserId varchar(50) NULL, Data nvarchar(1000) NULL)
GO
-- Utenti
IF OBJECT_ID('FW_Users') IS NULL CREATE TABLE FW_Users (UserId varchar(50) NOT NULL PRIMARY KEY)
IF OBJECT_ID('FW_UsersCompanies') IS NULL CREATE TABLE FW_UsersCompanies (UserId varchar(50) NOT NULL, CompanyCode varchar(50) NOT NULL)
GO
