-- Database di E/ (ERP) per la modalita integrata; eseguito su master.
-- eDEMO volutamente NON creato: il wizard deve escludere azienda demo1.
CREATE DATABASE eSESSIONI
GO
use eSESSIONI
GO
CREATE TABLE TS_LICENZIATARI (cod_licenziatario varchar(50) NOT NULL PRIMARY KEY, ragione_sociale varchar(100) NULL, nome_server varchar(100) NULL, nome_dbsistema varchar(100) NULL)
INSERT INTO TS_LICENZIATARI (cod_licenziatario, ragione_sociale, nome_server, nome_dbsistema) VALUES ('LICENZIATARIO_BASE', 'Licenziatario base', '{SERVER}', 'eSYS')
GO
-- Utente unico: login e password presenti, flg_utenteunico_db assente (lo abilita il wizard)
CREATE TABLE TS_PARAMETRI_GLOBALI (cod_parametro varchar(50) NOT NULL PRIMARY KEY, des_valore varchar(200) NULL, des_descrizione varchar(200) NULL, flg_standard varchar(1) NULL, flg_personalizza varchar(1) NULL)
INSERT INTO TS_PARAMETRI_GLOBALI (cod_parametro, des_valore, des_descrizione, flg_standard, flg_personalizza) VALUES ('cod_utenteunico_db', 'eunico', 'Utente unico di database', '1', '1')
INSERT INTO TS_PARAMETRI_GLOBALI (cod_parametro, des_valore, des_descrizione, flg_standard, flg_personalizza) VALUES ('des_passwordunico_db', 'xx', 'Password utente unico di database', '1', '1')
GO
CREATE DATABASE eSYS
GO
use eSYS
GO
CREATE TABLE TS_AZIENDE (cod_azienda varchar(50) NOT NULL PRIMARY KEY, des_azienda varchar(100) NULL, des_database varchar(100) NULL, des_database_com varchar(100) NULL)
INSERT INTO TS_AZIENDE (cod_azienda, des_azienda, des_database, des_database_com) VALUES ('AZ01', 'Azienda uno', 'eAZ01', 'eCOM')
INSERT INTO TS_AZIENDE (cod_azienda, des_azienda, des_database, des_database_com) VALUES ('AZ02', 'Azienda due', 'eAZ02', 'eCOM')
INSERT INTO TS_AZIENDE (cod_azienda, des_azienda, des_database, des_database_com) VALUES ('demo1', 'Azienda demo', 'eDEMO', 'eCOM')
GO
CREATE TABLE TS_VERSIONE (num_versione varchar(20) NULL)
INSERT INTO TS_VERSIONE (num_versione) VALUES ('09.05.00.00')
CREATE TABLE TS_AZIENDE_INFO (cod_azienda varchar(50) NOT NULL)
GO
-- Database aziendali di E/ (vuoti)
CREATE DATABASE eAZ01
GO
CREATE DATABASE eAZ02
GO
