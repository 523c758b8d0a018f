-- eFiscali 01.01.00.00: ricarica aliquote IVA (aggiunta aliquota 5)
DELETE FROM Aliquote
GO
INSERT INTO Aliquote (Codice, Descrizione, Percentuale) VALUES ('22', 'Aliquota ordinaria', 22)
INSERT INTO Aliquote (Codice, Descrizione, Percentuale) VALUES ('10', 'Aliquota ridotta', 10)
INSERT INTO Aliquote (Codice, Descrizione, Percentuale) VALUES ('5', 'Aliquota ridotta 5', 5)
INSERT INTO Aliquote (Codice, Descrizione, Percentuale) VALUES ('4', 'Aliquota minima', 4)
GO
