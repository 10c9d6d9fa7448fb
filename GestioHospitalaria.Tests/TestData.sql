-- Rows the tests need on top of the program's seed: the rows with id 1 that the integration tests
-- point at, and the user that the tests' fake identity "Metge" names (password "Metge").
INSERT INTO Pacient (ID_Pacient, Nom, Cognom1, Targeta) VALUES (1, 'Pacient1', 'Prova', 'AAA000');
INSERT INTO Dosi (ID_Dosi, Valor, Unitat) VALUES (1, 1, 'cm3');
INSERT INTO Frequencia (ID_Frequencia, Descripcio, Dies, Hores, Mesos, Minuts, Setmanes) VALUES (1, 'Cada 8 hores', 0, 8, 0, 0, 0);
INSERT INTO Medicament (ID_Medicament, Descripcio) VALUES (1, 'Aspirina');
INSERT INTO Usuari (ID_Usuari, ID_TipusEmpleat, NomUsuari, Contrasenya) VALUES (2, 2, 'Metge', 'CD41CC55F15C2E9B5A81C3252E239CC3');
-- For the rules of admissions, bookings and giving medicine: eleven rooms (so that the room list
-- has a second page), a theatre, a second patient, orders (1 and 2 hospitalisation, 3 operation),
-- an open admission of patient 1 in room 1 (so order 1 is in use), and a treatment of patient 1
-- with medicine 1 and dose 1 every 8 hours (frequency 1) from 2026-01-01 08:00 to 2026-01-02 08:00.
INSERT INTO Habitacio (ID_Habitacio, Descripcio) VALUES (1, 'Habitació 1-1'), (2, 'Habitació 1-2'),
    (3, 'Habitació 1-3'), (4, 'Habitació 1-4'), (5, 'Habitació 1-5'), (6, 'Habitació 1-6'),
    (7, 'Habitació 1-7'), (8, 'Habitació 1-8'), (9, 'Habitació 1-9'), (10, 'Habitació 1-10'), (11, 'Habitació 1-11');
INSERT INTO Quirofan (ID_Quirofan, Descripcio) VALUES (1, 'Quiròfan 1');
INSERT INTO Pacient (ID_Pacient, Nom, Cognom1, Targeta) VALUES (2, 'Pacient2', 'Prova', 'AAA001');
INSERT INTO Ordre (ID_Ordre, ID_TipusOrdre, DataHoraInici, Durada, ID_Usuari, ID_Pacient) VALUES
    (1, 1, '2026-01-01 08:00:00', 24, 2, 1), (2, 1, '2026-01-01 08:00:00', 24, 2, 2),
    (3, 2, '2026-01-05 09:00:00', 3, 2, 2);
INSERT INTO Ingres (ID_Ingres, ID_Ordre, ID_Habitacio, ID_Usuari, DataInici) VALUES (1, 1, 1, 1, '2026-01-01 08:00:00');
INSERT INTO Tractament (ID_Tractament, ID_Pacient, ID_Usuari, ID_Medicament, DataInici, DataFi, ID_Frequencia, ID_Dosi)
    VALUES (1, 1, 2, 1, '2026-01-01 08:00:00', '2026-01-02 08:00:00', 1, 1);
