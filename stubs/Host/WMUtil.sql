-- Stand-in for the host's WMUtil.mdb: the weapon table with its codes.
CREATE TABLE Waffen (ID INTEGER PRIMARY KEY AUTOINCREMENT, KZ TEXT);
INSERT INTO Waffen (KZ) VALUES ('LG'), ('LP'), ('KK');
