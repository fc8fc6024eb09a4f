-- Stand-in for the host's competition database (an Access .mdb, here a SQLite file): only the
-- tables and columns that the program reads or writes. AutoNumber is INTEGER PRIMARY KEY, Long is
-- INT, Integer is SMALLINT, Yes/No is BIT (Yes is -1), Date is DATETIME, Double is DOUBLE and
-- Currency is CURRENCY.
CREATE TABLE Wettkampf (ID INTEGER PRIMARY KEY AUTOINCREMENT, Bezeichnung TEXT, Bezeichnung2 TEXT, Ort TEXT, MeytonKZ TEXT, RefDatum DATETIME, SortedKombi SMALLINT);
CREATE TABLE Kombination_Name (ID INTEGER PRIMARY KEY AUTOINCREMENT, KombinationsName TEXT, CmdIndex SMALLINT, SPOID INT);
CREATE TABLE Kombination_SQ (ID INTEGER PRIMARY KEY AUTOINCREMENT, KombiID INT, Export BIT, Waffe TEXT, ScheibenTyp TEXT,
  EinzelSerie INT, AufteilungSerie INT, AnzeigeErgebnis SMALLINT, AnzeigeTeiler BIT, UebergabeIntervall SMALLINT,
  WettkampfDauer INT, ProbeDauer INT, Probeschuss INT, ProbeUmschaltung BIT, Disziplinausblenden BIT, Zentrumverschieben BIT,
  FarbeAussen INT, FarbeInnen INT, FarbeBildschirm INT, KasseVerbuchen SMALLINT, KasseDisziplinAnzeige SMALLINT,
  KasseAnzahlKauefe INT, Ringeinteilunganzeigen BIT);
CREATE TABLE Kombination_Klassen (ID INTEGER PRIMARY KEY AUTOINCREMENT, KombiID INT, KlassenID INT);
CREATE TABLE Kombination_Diszi (ID INTEGER PRIMARY KEY AUTOINCREMENT, KombiID INT, DisziID INT);
CREATE TABLE Disziplin (ID INTEGER PRIMARY KEY AUTOINCREMENT, Ringe SMALLINT, Teiler SMALLINT, RingSerie SMALLINT,
  Zusatzteiler SMALLINT, bMaxWert SMALLINT, dblMaxWert DOUBLE, Ringzentel SMALLINT, Ring05Zehntel SMALLINT,
  Ring0xZehntel SMALLINT, RingXXZehntel SMALLINT, DSBTeilerGrenze SMALLINT, DSBTeilerGrenzwert DOUBLE, dblMaxSerieDSB DOUBLE);
CREATE TABLE MeldeDisziplin (ID INTEGER PRIMARY KEY AUTOINCREMENT, MeldeDisziplin TEXT, MeldeKZ TEXT, ScheibenKZ TEXT, TeilerfaktorESA DOUBLE);
CREATE TABLE Schützen (ID INTEGER PRIMARY KEY AUTOINCREMENT, Startnummer TEXT, Name TEXT, Nachname TEXT, Vorname TEXT,
  AusweisNr TEXT, Geschlecht TEXT, Gebdat DATETIME, bGebDat SMALLINT, KlassenID INT, Auflage BIT, VereinsID INT,
  bVerein SMALLINT, lMannID INT, Meistbeteiligung SMALLINT);
CREATE TABLE Schuetzen_SPO_Anmeldungen (ID INTEGER PRIMARY KEY AUTOINCREMENT, SchuetzeID INT, SPOID INT);
CREATE TABLE Verein (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Kurzname TEXT);
CREATE TABLE Mannschaften (ID INTEGER PRIMARY KEY AUTOINCREMENT, MannName TEXT);
CREATE TABLE Schützenklassen (ID INTEGER PRIMARY KEY AUTOINCREMENT, Klasse TEXT, KZ TEXT, SPO TEXT, Auflage BIT,
  [Alter von] SMALLINT, [Alter bis] SMALLINT, Geschlecht SMALLINT);
CREATE TABLE Schuss (ID INTEGER PRIMARY KEY AUTOINCREMENT, Startnummer TEXT, MannID INT, KlassenID INT, DisziID INT,
  WTyp TEXT, Art TEXT, Ergebnis DOUBLE, Ring SMALLINT, x DOUBLE, y DOUBLE, SchussXY TEXT, Datum DATETIME, DSBTeiler DOUBLE,
  DSBRinge DOUBLE, OriginalDSBTeiler DOUBLE, SiusclubTargetID TEXT, MeytonTargetID TEXT, OriginalErgebnis DOUBLE);
CREATE TABLE SchussSerien (ID INTEGER PRIMARY KEY AUTOINCREMENT, Ergebnis DOUBLE, Startnummer TEXT, MannID INT, KlassenID INT,
  DisziID INT, Anz TEXT, Folge TEXT, Einzelfolge TEXT, Einzelfolge2 TEXT, VorMannID INT, EinzelfolgeTeiler TEXT,
  SerieXY TEXT, Datum DATETIME, Wtyp TEXT, OriginalErgebnis DOUBLE, EinzelfolgeRadius TEXT, BesterTeiler DOUBLE,
  LetzterTeiler DOUBLE, SiusclubTargetID TEXT, MeytonTargetID TEXT, SPOWertung TEXT, Anz10er9erWertung TEXT,
  LetzterEinzelschussWertung TEXT, Innen10erWertung TEXT);
CREATE TABLE Grafik_Scheibe (ID INTEGER PRIMARY KEY AUTOINCREMENT, StartNr TEXT, Name TEXT, ManuellerCode TEXT, ScheibenTyp TEXT,
  AnzScheiben SMALLINT, AnzEinschuesse SMALLINT, Bezeichnung TEXT, Datum DATETIME, Verein TEXT, Ringem DOUBLE, Ringeo DOUBLE);
CREATE TABLE Grafik_Schuss (ID INTEGER PRIMARY KEY AUTOINCREMENT, ScheibenID INT, SchussNr SMALLINT, X DOUBLE, Y DOUBLE,
  Ringwert DOUBLE, Teiler DOUBLE);
CREATE TABLE Kasse_DisziKombi (ID INTEGER PRIMARY KEY AUTOINCREMENT, DisziKombiID INT, EinlageID INT);
CREATE TABLE Kasse_Verwaltung (ID INTEGER PRIMARY KEY AUTOINCREMENT, Betrag CURRENCY);
CREATE TABLE Kasse_Eingang (ID INTEGER PRIMARY KEY AUTOINCREMENT, Startnummer TEXT, Offen BIT, Betrag CURRENCY,
  DatumEingang DATETIME, Gruppe TEXT, KasseID INT);
