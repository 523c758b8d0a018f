-- ESASession 01.00.00.00: tabelle di base della sessione
IF OBJECT_ID('FW_SESSION_VERSION') IS NULL CREATE TABLE FW_SESSION_VERSION (version varchar(20) NULL)
GO
IF OBJECT_ID('FW_Sessions') IS NULL CREATE TABLE FW_Sessions (SessionId varchar(50) NOT NULL PRIMARY KEY, UserId varchar(50) NULL)
GO
IF OBJECT_ID('FW_Licensors') IS NULL CREATE TABLE FW_Licensors (Code varchar(50) NOT NULL PRIMARY KEY)
GO
