-- eFiscali 01.00.00.00: tabelle (rieseguibile: le tabelle possono gia esistere)
IF OBJECT_ID('EFiscaliRelease') IS NULL CREATE TABLE EFiscaliRelease (Release varchar(20) NULL)
IF OBJECT_ID('Aliquote') IS NULL CREATE TABLE Aliquote (Codice varchar(10) NOT NULL PRIMARY KEY, Descrizione varchar(100) NULL, Percentuale int NULL)
GO
