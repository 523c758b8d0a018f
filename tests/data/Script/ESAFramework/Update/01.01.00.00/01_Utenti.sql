-- ESAFramework 01.01.00.00: descrizione utente e utente amministratore
ALTER TABLE FW_Users ADD Description varchar(100)
GO
IF NOT EXISTS (SELECT 1 FROM FW_Users WHERE UserId = 'admin') INSERT INTO FW_Users (UserId, Description) VALUES ('admin', 'Amministratore')
GO
