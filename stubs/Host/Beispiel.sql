-- A small plain example competition: clubs, a team, age classes, shooters with registrations,
-- a ring, a divider and a DSB combination marked for export (one more that is not), entry fees.
INSERT INTO Wettkampf VALUES (1, 'Kreismeisterschaft 2026', 'Luftdruckwaffen', 'Musterstadt', '', '2026-12-31 00:00:00', 0);
INSERT INTO Verein VALUES (1, 'SV Musterstadt', 'SV Musterstadt'), (2, 'SG Beispielheim', 'SG Beispielheim');
INSERT INTO Mannschaften VALUES (1, 'SV Musterstadt I');
INSERT INTO Schützenklassen VALUES
  (1, 'Schützenklasse', '10', '1.10', 0, 21, 40, 1),
  (2, 'Damenklasse', '11', '1.10', 0, 21, 40, 2),
  (3, 'Jugendklasse', '20', '1.10', 0, 15, 16, 0),
  (4, 'Senioren Auflage', '50', '1.11', -1, 41, 99, 0);
INSERT INTO Schützen VALUES
  (1, '1', 'Huber, Anna', 'Huber', 'Anna', '0815', 'W', '1995-03-04 00:00:00', 1, 2, 0, 1, 1, 1, 1),
  (2, '2', 'Maier, Josef', 'Maier', 'Josef', '4711', 'M', '1980-11-20 00:00:00', 1, 1, 0, 2, 1, 0, 1),
  (3, '3', 'Schmid, Lena', 'Schmid', 'Lena', '1234', 'W', '2010-06-15 00:00:00', 1, 3, 0, 1, 1, 1, 1),
  (4, '12', 'Wagner, Paul', 'Wagner', 'Paul', '5555', 'M', '1985-01-01 00:00:00', 1, 1, 0, 2, 1, 0, 1);
INSERT INTO MeldeDisziplin VALUES (1, 'Luftgewehr', '1.10', 'LG', 1), (2, 'Luftpistole', '2.10', 'LP', 2);
INSERT INTO Schuetzen_SPO_Anmeldungen (SchuetzeID, SPOID) VALUES (1, 1), (2, 1), (2, 2), (4, 2);
-- 1 Ringe, 2 Teiler, 3 DSB-Wertung (Ringe und Teiler), je Serie 10 Schuss
INSERT INTO Disziplin VALUES
  (1, -1, 0, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (2, 0, -1, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3, -1, -1, 10, 0, 0, 0, 0, 0, 0, 0, 1, 100, 100);
INSERT INTO Kombination_Name VALUES (1, 'LG 20 Schuss', 2, 1), (2, 'LG Teiler', 1, 1), (3, 'LP DSB-Wertung', 3, 2), (4, 'LG Probe', 4, 1);
INSERT INTO Kombination_SQ (KombiID, Export, Waffe, ScheibenTyp, EinzelSerie, AufteilungSerie, AnzeigeErgebnis,
  AnzeigeTeiler, UebergabeIntervall, WettkampfDauer, ProbeDauer, Probeschuss, ProbeUmschaltung, Disziplinausblenden,
  Zentrumverschieben, FarbeAussen, FarbeInnen, FarbeBildschirm, KasseVerbuchen, KasseDisziplinAnzeige, KasseAnzahlKauefe,
  Ringeinteilunganzeigen) VALUES
  (1, -1, 'LG', 'LG10', 10, 2, 1, 0, 0, 30, 15, -1, -1, 0, 0, 16777215, 0, 255, 1, 0, -1, -1),
  (2, -1, 'LG', 'LG10', 1, 10, 0, -1, 1, 15, 10, 5, 0, 0, -1, 65280, 0, 16711680, 2, 1, 3, 0),
  (3, -1, 'LP', 'LP10', 10, 2, 2, 0, 2, 45, 15, -1, -1, -1, 0, 16777215, 0, -1, 0, 2, -1, -1),
  (4, 0, 'LG', 'LG10', 10, 1, 0, 0, 0, 15, 15, -1, -1, 0, 0, 16777215, 0, 0, 0, 0, -1, -1);
INSERT INTO Kombination_Diszi (KombiID, DisziID) VALUES (1, 1), (2, 2), (3, 3), (4, 1);
INSERT INTO Kombination_Klassen (KombiID, KlassenID) VALUES (1, 1), (1, 2), (1, 3), (2, 3), (3, 1), (4, 1);
INSERT INTO Kasse_Verwaltung VALUES (1, 8.5), (2, 5);
INSERT INTO Kasse_DisziKombi (DisziKombiID, EinlageID) VALUES (1, 1), (2, 2), (3, 1);
