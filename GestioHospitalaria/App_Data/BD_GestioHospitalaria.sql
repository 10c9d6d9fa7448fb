-- Schema and seed of the GestioHospitalaria database (SQLite).
PRAGMA journal_mode = WAL;
PRAGMA foreign_keys = ON;

CREATE TABLE TipusEmpleat (
    ID_TipusEmpleat INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE TipusOrdre (
    ID_TipusOrdre INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE EstatReserva (
    ID_EstatReserva INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE Habitacio (
    ID_Habitacio INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE Quirofan (
    ID_Quirofan INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE Medicament (
    ID_Medicament INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL
);
CREATE TABLE Dosi (
    ID_Dosi INTEGER PRIMARY KEY AUTOINCREMENT,
    Valor INTEGER NOT NULL,
    Unitat TEXT NOT NULL
);
CREATE TABLE Frequencia (
    ID_Frequencia INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcio TEXT NOT NULL,
    Dies INTEGER NOT NULL,
    Hores INTEGER NOT NULL,
    Mesos INTEGER NOT NULL,
    Minuts INTEGER NOT NULL,
    Setmanes INTEGER NOT NULL
);
CREATE TABLE Pacient (
    ID_Pacient INTEGER PRIMARY KEY AUTOINCREMENT,
    Nom TEXT NOT NULL,
    Cognom1 TEXT,
    Cognom2 TEXT,
    Direccio TEXT,
    Ciutat TEXT,
    CodiPostal TEXT,
    Nif TEXT,
    Targeta TEXT NOT NULL
);
CREATE TABLE Usuari (
    ID_Usuari INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_TipusEmpleat INTEGER NOT NULL REFERENCES TipusEmpleat (ID_TipusEmpleat),
    NomUsuari TEXT NOT NULL,
    Contrasenya TEXT NOT NULL,
    Nom TEXT,
    Cognom1 TEXT,
    Cognom2 TEXT,
    Direccio TEXT,
    Ciutat TEXT,
    CodiPostal TEXT,
    Nif TEXT
);
CREATE TABLE Ordre (
    ID_Ordre INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_TipusOrdre INTEGER NOT NULL REFERENCES TipusOrdre (ID_TipusOrdre),
    DataHoraInici DATETIME NOT NULL,
    Durada INTEGER NOT NULL,
    ID_Usuari INTEGER NOT NULL REFERENCES Usuari (ID_Usuari),
    ID_Pacient INTEGER NOT NULL REFERENCES Pacient (ID_Pacient)
);
CREATE TABLE Ingres (
    ID_Ingres INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_Ordre INTEGER NOT NULL REFERENCES Ordre (ID_Ordre),
    ID_Habitacio INTEGER NOT NULL REFERENCES Habitacio (ID_Habitacio),
    ID_Usuari INTEGER NOT NULL REFERENCES Usuari (ID_Usuari),
    DataInici DATETIME NOT NULL,
    DataFi DATETIME
);
CREATE TABLE Reserva (
    ID_Reserva INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_Quirofan INTEGER NOT NULL REFERENCES Quirofan (ID_Quirofan),
    ID_EstatReserva INTEGER NOT NULL REFERENCES EstatReserva (ID_EstatReserva),
    ID_Usuari INTEGER NOT NULL REFERENCES Usuari (ID_Usuari),
    ID_Ordre INTEGER NOT NULL REFERENCES Ordre (ID_Ordre),
    DataHoraInici DATETIME NOT NULL,
    DataHoraFi DATETIME NOT NULL
);
CREATE TABLE Tractament (
    ID_Tractament INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_Pacient INTEGER NOT NULL REFERENCES Pacient (ID_Pacient),
    ID_Usuari INTEGER NOT NULL REFERENCES Usuari (ID_Usuari),
    ID_Medicament INTEGER NOT NULL REFERENCES Medicament (ID_Medicament),
    DataInici DATETIME NOT NULL,
    DataFi DATETIME NOT NULL,
    ID_Frequencia INTEGER NOT NULL REFERENCES Frequencia (ID_Frequencia),
    ID_Dosi INTEGER NOT NULL REFERENCES Dosi (ID_Dosi)
);
CREATE TABLE AdministrarFarmac (
    ID_AdministrarFarmac INTEGER PRIMARY KEY AUTOINCREMENT,
    ID_Habitacio INTEGER NOT NULL REFERENCES Habitacio (ID_Habitacio),
    ID_Medicament INTEGER NOT NULL REFERENCES Medicament (ID_Medicament),
    ID_Dosi INTEGER NOT NULL REFERENCES Dosi (ID_Dosi),
    ID_Usuari INTEGER NOT NULL REFERENCES Usuari (ID_Usuari),
    DataHora DATETIME NOT NULL
);
CREATE TABLE sysdiagrams (
    diagram_id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT NOT NULL,
    principal_id INTEGER NOT NULL,
    version INTEGER,
    definition BLOB
);

-- What the program needs to be used at all: the employee types as Login numbers them, the order
-- types (1 hospitalisation, 2 operation), the three booking states that the program reserves
-- (bookings start in state 1), and the first Administrador (password "Administrador", stored as
-- Auxiliar.EncodeMD5 of it).
INSERT INTO TipusEmpleat (ID_TipusEmpleat, Descripcio) VALUES
    (1, 'Administrador'), (2, 'Metge'), (3, 'Infermera'), (4, 'Recepcionista');
INSERT INTO TipusOrdre (ID_TipusOrdre, Descripcio) VALUES (1, 'Hospitalització'), (2, 'Operació');
INSERT INTO EstatReserva (ID_EstatReserva, Descripcio) VALUES (1, 'Reservat'), (2, 'Realitzat'), (3, 'Anul·lat');
INSERT INTO Usuari (ID_Usuari, ID_TipusEmpleat, NomUsuari, Contrasenya, Nom)
    VALUES (1, 1, 'Administrador', '2A2E9A58102784CA18E2605A4E727B5F', 'Administrador');
