-- Rows the tests need on top of the program's seed: the rows with id 1 that the integration tests
-- point at, and the user that the tests' fake identity "Metge" names (password "Metge").
INSERT INTO Pacient (ID_Pacient, Nom, Cognom1, Targeta) VALUES (1, 'Pacient1', 'Prova', 'AAA000');
INSERT INTO Dosi (ID_Dosi, Valor, Unitat) VALUES (1, 1, 'cm3');
INSERT INTO Frequencia (ID_Frequencia, Descripcio, Dies, Hores, Mesos, Minuts, Setmanes) VALUES (1, 'Cada 8 hores', 0, 8, 0, 0, 0);
INSERT INTO Medicament (ID_Medicament, Descripcio) VALUES (1, 'Aspirina');
INSERT INTO Usuari (ID_Usuari, ID_TipusEmpleat, NomUsuari, Contrasenya) VALUES (2, 2, 'Metge', 'CD41CC55F15C2E9B5A81C3252E239CC3');
