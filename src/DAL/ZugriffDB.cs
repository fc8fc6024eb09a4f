/*
 * Reads a competition's Access database through the Jet OLE DB provider. It turns shooters, weapon
 * registrations, disciplines and allowed age groups into DataSets, model objects and JSON for
 * export. The constructor stores the database path, derives a competition code from the file name
 * and then loads the competition header once; that header is stamped onto shooter exports and onto
 * serialized DataSets. Query methods share one connection, opening it with Connect before filling
 * a DataSet through an OleDbDataAdapter and closing it with Disconnect. Schuetzenliste links
 * shooters to weapon registrations by start number, and WettkampfExport links exported disciplines
 * to their allowed age groups by discipline id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace WM_SportQuantum.DAL
{
    //the DAL(Data Access Layer) class that contains all the data access code
    internal class ZugriffDB
    {
		/// <summary>
		/// Single connection shared by every query in the class; each query method opens it and
		/// closes it again, so it stays closed between public calls.
		/// </summary>
		private OleDbConnection _connect;
		/// <summary>
		/// Holds the database file path as passed to the constructor; the file-name fallback for
		/// the competition code is derived from it.
		/// </summary>
		private string sWettkampfname;
		/// <summary>
		/// Competition code: first taken from the file name, then replaced by the database's
		/// competition label when that label is non-empty.
		/// </summary>
		private string sWettkampfkennzeichen;

        /// <summary>
        /// Header row of the Wettkampf table, read once in the constructor and reused by
        /// ShooterExportData and WriteJsonFromDataSet without querying again.
        /// </summary>
        private competition competitionobject;

        //constructor

        public ZugriffDB(string sWettkampf)
		{
			sWettkampfname = sWettkampf;
			_connect = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sWettkampf);
            // Must run after sWettkampfname is set, because the code is derived from that path.
            sWettkampfkennzeichen = GetWettkampfkennzeichenFromFilename();

            // Runs after the connection is created because Wettkampf queries through it; it may
            // also overwrite sWettkampfkennzeichen with the stored label.
            competitionobject = Wettkampf();
        }

        /// <summary>
        /// Takes the file name without folder or extension, removes all spaces and cuts at the
        /// first underscore. Example: "Kreis Meister_2.mdb" becomes "KreisMeister_2", the
        /// underscore sits at index 12, so the result is "KreisMeister". An underscore at index 0
        /// is kept, because only positions above 0 trigger the cut.
        /// </summary>
        private string GetWettkampfkennzeichenFromFilename()
        {
            string s = Path.GetFileNameWithoutExtension(sWettkampfname);
			s = s.Replace(" ", "");
            if (s.IndexOf('_') > 0)
            {
                s = s.Remove(s.IndexOf('_'));
            }
            return s;
        }

        /// <summary>
        /// Returns the code as last set: the database label if one exists, otherwise the
        /// name-derived value.
        /// </summary>
        public string WettkampfKennzeichen()
		{
			return sWettkampfkennzeichen;
		}

        /// <summary>
        /// Lists weapon registrations joined to their discipline and shooter, one row per
        /// registration, in a table named "weaponregistrations". A null or empty start number
        /// returns the registrations of all shooters.
        /// </summary>
        public DataSet SPOAnmeldungen(string startnummer)
        {
            var sql = "";
            sql += " SELECT Schützen.Startnummer as startnumber, MeldeDisziplin.MeldeKZ as weaponkey, MeldeDisziplin.MeldeDisziplin as weaponname, MeldeDisziplin.ScheibenKZ as weapon";
            sql += " FROM (Schuetzen_SPO_Anmeldungen INNER JOIN MeldeDisziplin ON Schuetzen_SPO_Anmeldungen.SPOID = MeldeDisziplin.ID) INNER JOIN Schützen ON Schuetzen_SPO_Anmeldungen.SchuetzeID = Schützen.ID";
            // The WHERE clause and the parameter below are both added under the same condition, so
            // the single "?" placeholder always has exactly one value.
            if (!string.IsNullOrEmpty(startnummer))
            {
                sql = sql + " WHERE Schützen.Startnummer = ?";
            }
            Connect();
            DataSet resultSet = new DataSet();
            var adapter = new OleDbDataAdapter(sql, this._connect);
            if (!string.IsNullOrEmpty(startnummer))
            {
                // OLE DB binds parameters by position, not by name, so the "?" name here carries
                // no meaning.
                adapter.SelectCommand.Parameters.AddWithValue("?", startnummer);
            }
            adapter.Fill(resultSet, "weaponregistrations");
            Disconnect();

            return resultSet;
        }

        /// <summary>
        /// Builds the shooter export model from Schuetzenliste. Each shooter gets the weapons whose
        /// registration rows carry the same start number, and the competition header loaded in the
        /// constructor is copied on top.
        /// </summary>
        public Model.ShooterExport ShooterExportData()
        {
            Model.ShooterExport resultData = new Model.ShooterExport();

            List<Model.Shooter> shooters = new List<Model.Shooter>();
            DataSet shooterList = Schuetzenliste();
            // Column lookups below use names such as "ageGroupName", while the query alias is
            // "agegroupname"; DataColumnCollection falls back to a case-insensitive match, so they
            // resolve.
            foreach (DataRow row in shooterList.Tables["shooters"].Rows)
            {
                Model.Shooter s = new Model.Shooter();
                s.startnumber = row["startnumber"].ToString();
                s.firstname = row["firstname"].ToString();
                s.lastname = row["lastname"].ToString();
				s.sportpassid = row["sportpassid"].ToString();
				s.team = row["team"].ToString();
				s.club = row["club"].ToString();
				s.birthday = row["birthday"].ToString();
				s.gender = row["gender"].ToString();
				s.ageGroupName = row["ageGroupName"].ToString();
				s.weapons = new List<Model.Weapon>();
                // Scans the registrations table for rows whose start number equals this shooter's,
                // as a quoted string comparison. A shooter with no registrations gets an empty
                // weapons list, never null.
                var weaponRows = shooterList.Tables["weaponregistrations"].Select($"startnumber = '{s.startnumber}'").ToList();
				foreach (DataRow wrow in weaponRows)
				{
                    Model.Weapon w = new Model.Weapon();
					// Only the target key column is carried into the model; the weapon key and
					// name from the registration row are not copied.
					w.weapon = wrow["weapon"].ToString();
					s.weapons.Add(w);
				}
                shooters.Add(s);
            }
            resultData.shooters = shooters;

            resultData.name1 = competitionobject.name1;
            resultData.name2 = competitionobject.name2;
            resultData.location = competitionobject.location;
            resultData.competitionlabel = competitionobject.competitionlabel;
            // Fixed version label written into every export; WriteJsonFromDataSet writes the same
            // literal.
            resultData.Version = "2026.1";

            return resultData;
        }

        /// <summary>
        /// Returns a DataSet with a "shooters" table (one row per shooter, with club, team and age
        /// group resolved through left joins) and a copy of all weapon registrations, related by
        /// start number.
        /// </summary>
        public DataSet Schuetzenliste()
        {

            var sql = "";
            sql = sql + "";
            sql = sql + " SELECT";
            sql = sql + " Schützen.Startnummer AS startnumber, ";
            sql = sql + " Schützen.Nachname as lastname, ";
            sql = sql + " Schützen.Vorname as firstname, ";
            sql = sql + " Schützen.AusweisNr as sportpassid, ";
            sql = sql + " Schützen.Geschlecht as gender, ";
            // Format with "yyyy-mm-dd" makes Jet return the birth date as ISO-style text rather
            // than a date value.
            sql = sql + " Format(Schützen.Gebdat, \"yyyy-mm-dd\") as birthday, ";
            sql = sql + " Schützenklassen.Klasse as agegroupname, ";
            sql = sql + " Verein.[Name] as club, ";
            sql = sql + " Mannschaften.MannName AS team";
            sql = sql + " FROM ";
            // Jet SQL requires each further join to wrap the previous ones in parentheses. Left
            // joins keep shooters that have no club, team or class, leaving those columns null.
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " Schützen ";
            sql = sql + " LEFT JOIN Verein ON Schützen.VereinsID = Verein.ID ";
            sql = sql + " ) ";
            sql = sql + " LEFT JOIN Mannschaften ON Schützen.lMannID = Mannschaften.ID ";
            sql = sql + " ) ";
            sql = sql + " LEFT JOIN Schützenklassen ON Schützen.KlassenID = Schützenklassen.id ";
            sql = sql + " ) ";
            sql = sql + " ) ";
            Connect();
            DataSet shooterList = new DataSet();
            var adapter = new OleDbDataAdapter(sql, this._connect);
            adapter.Fill(shooterList, "shooters");
            shooterList.Tables["shooters"].PrimaryKey = new DataColumn[] { shooterList.Tables["shooters"].Columns["ID"] };
            Disconnect();

			// The table belongs to the DataSet that SPOAnmeldungen created, and a DataTable can
			// sit in only one DataSet, so a copy is added here. An empty start number asks for
			// every registration.
			DataTable weapReg = this.SPOAnmeldungen("").Tables["weaponregistrations"].Copy();
			shooterList.Tables.Add(weapReg);
			// The final false creates no constraints, so duplicate start numbers among shooters,
			// or registrations without a matching shooter, do not make the relation throw.
			DataRelation rel = new DataRelation("shooterweaponrelation", shooterList.Tables["shooters"].Columns["startnumber"], weapReg.Columns["startnumber"], false);
			shooterList.Relations.Add(rel);

			return shooterList;
        }

        /// <summary>
        /// Returns shooters and their registrations flattened in one table, sorted by start number.
        /// Through the left joins, a shooter with several registrations appears once per
        /// registration, and a shooter with none appears once with null weapon columns.
        /// </summary>
        public DataSet SchuetzenListe_ALT()
        {
            var sql = "";
            sql = sql + "";
            sql = sql + " SELECT";
            sql = sql + " Schützen.Startnummer AS startnumber, ";
            sql = sql + " Schützen.Nachname as lastname, ";
            sql = sql + " Schützen.Vorname as firstname, ";
            sql = sql + " Schützen.AusweisNr as sportpassid, ";
            sql = sql + " Schützen.Geschlecht as gender, ";
            sql = sql + " Format(Schützen.Gebdat, \"yyyy-mm-dd\") as birthday, ";
            sql = sql + " Schützenklassen.Klasse as agegroupname, ";
            sql = sql + " Schuetzen_SPO_Anmeldungen.SPOKey as sponumber, ";
            sql = sql + " MeldeDisziplin.MeldeKZ as weaponkey, ";
            sql = sql + " MeldeDisziplin.MeldeDisziplin as weaponname, ";
            sql = sql + " Verein.[Name] as club, ";
            sql = sql + " Mannschaften.MannName AS team";
            sql = sql + " FROM ";
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " ( ";
            sql = sql + " Schützen ";
            sql = sql + " LEFT JOIN Verein ON Schützen.VereinsID = Verein.ID ";
            sql = sql + " )";
            sql = sql + " LEFT JOIN Mannschaften ON Schützen.lMannID = Mannschaften.ID ";
            sql = sql + " ) ";
            sql = sql + " LEFT JOIN Schützenklassen ON Schützen.KlassenID = Schützenklassen.id ";
            sql = sql + " ) ";
            sql = sql + " LEFT JOIN Schuetzen_SPO_Anmeldungen ON Schützen.ID = Schuetzen_SPO_Anmeldungen.SchuetzeID ";
            sql = sql + " ) ";
            sql = sql + " LEFT JOIN MeldeDisziplin ON Schuetzen_SPO_Anmeldungen.SPOID = MeldeDisziplin.ID ";
            Connect();
            DataSet resultSet = new DataSet();
            var adapter = new OleDbDataAdapter(sql + " ORDER BY Schützen.Startnummer", this._connect);
            adapter.Fill(resultSet, "shooters");
            Disconnect();

            return resultSet;
        }

        /// <summary>
        /// Combines the exported disciplines and their allowed age groups into one DataSet, linked
        /// by discipline id.
        /// </summary>
        public DataSet WettkampfExport()
        {
            DataSet resultData = new DataSet();

            // SQDisziplinen's table already belongs to a DataSet created inside that method, so it
            // is copied before being added. The age-group table belongs to no DataSet and is added
            // directly.
            var disciplineTable = SQDisziplinen().Copy();
            var disciplineClassesTable = SQDisziplinenKlassen();
            
            resultData.Tables.Add(disciplineTable);
            resultData.Tables.Add(disciplineClassesTable);

			// Created without constraints, so age-group rows need no unique parent key to be
			// added.
			DataRelation rel = new DataRelation("disciplineclassesrelation", disciplineTable.Columns["disciplineid"], disciplineClassesTable.Columns["disciplineid"], false);
			resultData.Relations.Add(rel);

            return resultData;
        }

        /// <summary>
        /// Returns one row per pair of exported combination and allowed age group, as disciplineid
        /// and age group name. Through the inner joins, a combination with no linked classes yields
        /// no rows at all.
        /// </summary>
        public DataTable SQDisziplinenKlassen()
        {
			var sql = "";
            sql = sql + "";
            sql = sql + " SELECT ";
            sql = sql + " Kombination_SQ.KombiID, ";
            sql = sql + " Schützenklassen.Klasse, ";
            sql = sql + " Schützenklassen.KZ, ";
            sql = sql + " Schützenklassen.SPO, ";
            sql = sql + " Schützenklassen.Auflage ";
            sql = sql + " FROM ";
            sql = sql + " ( ";
            sql = sql + " Kombination_SQ ";
            sql = sql + " INNER JOIN Kombination_Klassen ON Kombination_SQ.KombiID = Kombination_Klassen.KombiID ";
            sql = sql + " ) ";
            sql = sql + " INNER JOIN Schützenklassen ON Kombination_Klassen.KlassenID = Schützenklassen.id ";
            sql = sql + " WHERE ";
            // Only combinations flagged for export are listed, the same filter SQDisziplinen uses,
            // so the ids on both sides of the relation come from the same set.
            sql = sql + " (((Kombination_SQ.Export) = True)) ";
            Connect();
            DataSet resultSet = new DataSet();
            var adapter = new OleDbDataAdapter(sql, this._connect);
            adapter.Fill(resultSet, "wmKombinationKlassen");
            Disconnect();

			DataTable wmKombinationKlassenTable = resultSet.Tables["wmKombinationKlassen"];

			DataTable resultTable = new DataTable("disciplinesallowedagegroups");
			resultTable.Columns.Add("disciplineid", typeof(int));
			resultTable.Columns.Add("allowedagegroupname", typeof(string));
            // Only the combination id and the class name are copied; the other selected class
            // columns are dropped.
            foreach (DataRow row in wmKombinationKlassenTable.Rows)
            {
                DataRow newRow = resultTable.NewRow();
                newRow["disciplineid"] = row["KombiID"];
                newRow["allowedagegroupname"] = row["Klasse"];
                resultTable.Rows.Add(newRow);
            }
            return resultTable;
        }

		/// <summary>
		/// Builds the "disciplines" table from exported combinations, translating stored codes into
		/// the strings and flags the export format uses. Row order depends on the SortedKombi
		/// setting in the Wettkampf table.
		/// </summary>
		public DataTable SQDisziplinen()
		{
			DataSet resultData = new DataSet();
            var disciplineTable = new DataTable("disciplines");
			disciplineTable.Columns.Add("disciplineid", typeof(int));
            disciplineTable.Columns.Add("disciplinename", typeof(string));
            disciplineTable.Columns.Add("weapons", typeof(string));
			disciplineTable.Columns.Add("cardName", typeof(string));
			disciplineTable.Columns.Add("scoreComputing", typeof(string));
			disciplineTable.Columns.Add("completeseries", typeof(int));
			disciplineTable.Columns.Add("seriesNumber", typeof(int));
			disciplineTable.Columns.Add("maxsales", typeof(int));
			disciplineTable.Columns.Add("testshotcount", typeof(int));
			disciplineTable.Columns.Add("testtime", typeof(int));
			disciplineTable.Columns.Add("showCardRings", typeof(bool));
			disciplineTable.Columns.Add("canManuallySwitchToMatch", typeof(bool));
			disciplineTable.Columns.Add("disciplinetime", typeof(int));
			disciplineTable.Columns.Add("dividervisible", typeof(bool));
			disciplineTable.Columns.Add("centermove", typeof(bool));
			disciplineTable.Columns.Add("card_background", typeof(string));
			disciplineTable.Columns.Add("device_background", typeof(string));
			disciplineTable.Columns.Add("target_zone_color", typeof(string));
			disciplineTable.Columns.Add("disciplinevisible", typeof(bool));
			disciplineTable.Columns.Add("disciplineopennosale", typeof(bool));
			disciplineTable.Columns.Add("createresultfileafter", typeof(string));
			// The table is added to a local DataSet, which is why WettkampfExport has to copy it
			// before adding it elsewhere.
			resultData.Tables.Add(disciplineTable);
			
			var order = "";
            DataTable cmdIndexOrderSetting = new DataTable();
			// No Connect here: DataAdapter.Fill opens a closed connection itself and closes it
			// again afterwards.
			OleDbDataAdapter wettkampfAdapter = new OleDbDataAdapter("Select * from Wettkampf", this._connect);
			wettkampfAdapter.Fill(cmdIndexOrderSetting);
			// With an empty Wettkampf table the order string stays empty and the combinations come
			// back in no defined order.
			if (cmdIndexOrderSetting.Rows.Count > 0)
			{
				// Value "1" sorts by name only; any other value sorts by CmdIndex first and uses
				// the name only to break ties.
				if (cmdIndexOrderSetting.Rows[0]["SortedKombi"].ToString() == "1")
				{
					order = " ORDER BY KombinationsName";
				}
				else
				{
					order = " ORDER BY CmdIndex, KombinationsName";
				}
			}

            var wmKombinationSql = "";
            wmKombinationSql = wmKombinationSql + "";
            wmKombinationSql = wmKombinationSql + " SELECT ";
            wmKombinationSql = wmKombinationSql + " Kombination_Name.ID, ";
            wmKombinationSql = wmKombinationSql + " Kombination_Name.KombinationsName, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Export, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Waffe, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.ScheibenTyp, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.EinzelSerie, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.AufteilungSerie, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.AnzeigeErgebnis, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.AnzeigeTeiler, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.UebergabeIntervall, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.WettkampfDauer, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.ProbeDauer, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Probeschuss, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.ProbeUmschaltung, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Disziplinausblenden, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Zentrumverschieben, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.FarbeAussen, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.FarbeInnen, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.FarbeBildschirm, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.KasseVerbuchen, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.KasseDisziplinAnzeige, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.KasseAnzahlKauefe, ";
            wmKombinationSql = wmKombinationSql + " Kombination_SQ.Ringeinteilunganzeigen ";
            wmKombinationSql = wmKombinationSql + " FROM ";
            wmKombinationSql = wmKombinationSql + " Kombination_Name ";
            wmKombinationSql = wmKombinationSql + " INNER JOIN Kombination_SQ ON Kombination_Name.ID = Kombination_SQ.KombiID ";
            wmKombinationSql = wmKombinationSql + " WHERE (Kombination_SQ.Export) = True " + order;
            Connect();
            DataSet wmKombinationResult = new DataSet();
            var wmKombinationAdapter = new OleDbDataAdapter(wmKombinationSql, this._connect);
            wmKombinationAdapter.Fill(wmKombinationResult, "wmKombination");
            Disconnect();

            DataTable wmKombinationTable = wmKombinationResult.Tables["wmKombination"];

            foreach (DataRow kombiRow in wmKombinationTable.Rows)
			{
				DataRow newRow = disciplineTable.NewRow();
				newRow["disciplineid"] = kombiRow["ID"];
				newRow["disciplinename"] = kombiRow["KombinationsName"];
				newRow["weapons"] = kombiRow["Waffe"];
				newRow["cardName"] = kombiRow["ScheibenTyp"];
				newRow["completeseries"] = kombiRow["EinzelSerie"];
				newRow["seriesNumber"] = kombiRow["AufteilungSerie"];
                // Maps the result display code: 0 becomes "number", 1 "tenth", 2 "none". Any other
                // value leaves an empty string.
                var displaykind = Convert.ToInt16(kombiRow["AnzeigeErgebnis"]);
                var scoreComputing = "";
                if (displaykind == 0)
				{
					scoreComputing = "number";
				}
				if (displaykind == 1)
				{
					scoreComputing = "tenth";
				}
				if (displaykind == 2)
				{
					scoreComputing = "none";
				}
				newRow["scoreComputing"] = scoreComputing;
				newRow["showCardRings"] = Convert.ToBoolean(kombiRow["Ringeinteilunganzeigen"]);
				// Stored flag and exported flag are inverted: a stored true gives dividervisible
				// false.
				newRow["dividervisible"] = !Convert.ToBoolean(kombiRow["AnzeigeTeiler"]);

				// Maps the handover interval: 0 becomes "series", 1 "singleshot", 2 "none". Any
				// other value exports "---".
				var evaluationinterval = Convert.ToInt16(kombiRow["UebergabeIntervall"]);
				var createresultfileafter = "---";
				if (evaluationinterval == 0)
				{
                    createresultfileafter = "series";
                }
				if (evaluationinterval == 1)
				{
					createresultfileafter = "singleshot";
				}
				if (evaluationinterval == 2)
				{
					createresultfileafter = "none";
				}
				newRow["createresultfileafter"] = createresultfileafter;

				// Stored value means "hide", so it is inverted into a visibility flag.
				newRow["disciplinevisible"] = !Convert.ToBoolean(kombiRow["Disziplinausblenden"]);
				newRow["centermove"] = kombiRow["Zentrumverschieben"];

                // Each stored integer colour is passed through Utils.VB6ColorToHTMLColor, and the
                // string it returns is what gets exported.
                newRow["card_background"] = Utils.VB6ColorToHTMLColor(Convert.ToInt32(kombiRow["FarbeAussen"]));
				newRow["target_zone_color"] = Utils.VB6ColorToHTMLColor(Convert.ToInt32(kombiRow["FarbeInnen"]));
				newRow["device_background"] = Utils.VB6ColorToHTMLColor(Convert.ToInt32(kombiRow["FarbeBildschirm"]));

				newRow["disciplinetime"] = kombiRow["WettkampfDauer"];
				newRow["testshotcount"] = kombiRow["Probeschuss"];
				newRow["testtime"] = kombiRow["ProbeDauer"];
				newRow["canManuallySwitchToMatch"] = kombiRow["ProbeUmschaltung"];

				// Only the value 1 turns this flag off; 0 or any other number leaves it true.
				var tempDisciplineOpenNoSale = Convert.ToInt32(kombiRow["KasseDisziplinAnzeige"]);
				bool disciplineOpenNoSale = true;
				if (tempDisciplineOpenNoSale == 1){
					disciplineOpenNoSale = false;
                }

				newRow["disciplineopennosale"] = disciplineOpenNoSale;
				newRow["maxsales"] = kombiRow["KasseAnzahlKauefe"];

				disciplineTable.Rows.Add(newRow);
			}

			return disciplineTable;
		}

        /// <summary>
        /// Builds the same "disciplines" columns from combinations joined to their registered
        /// discipline. Most settings are fixed defaults, and series size, score type and divider
        /// visibility are derived from the disciplines linked to each combination.
        /// </summary>
        public DataTable SQDisziplinen_ALT()
		{
			DataSet resultData = new DataSet();
			var disciplineTable = new DataTable("disciplines");
			disciplineTable.Columns.Add("disciplineid", typeof(int));
			disciplineTable.Columns.Add("disciplinename", typeof(string));
			disciplineTable.Columns.Add("weapons", typeof(string));
			disciplineTable.Columns.Add("cardName", typeof(string));
			disciplineTable.Columns.Add("scoreComputing", typeof(string));
			disciplineTable.Columns.Add("completeseries", typeof(int));
			disciplineTable.Columns.Add("seriesNumber", typeof(int));
			disciplineTable.Columns.Add("maxsales", typeof(int));
			disciplineTable.Columns.Add("testshotcount", typeof(int));
			disciplineTable.Columns.Add("testtime", typeof(int));
			disciplineTable.Columns.Add("unlimitedSighting", typeof(bool));
			disciplineTable.Columns.Add("canManuallySwitchToMatch", typeof(bool));
			disciplineTable.Columns.Add("disciplinetime", typeof(int));
			disciplineTable.Columns.Add("dividervisible", typeof(bool));
			disciplineTable.Columns.Add("centermove", typeof(bool));
			disciplineTable.Columns.Add("card_background", typeof(string));
			disciplineTable.Columns.Add("device_background", typeof(string));
			disciplineTable.Columns.Add("target_zone_color", typeof(string));
			disciplineTable.Columns.Add("disciplinevisible", typeof(bool));
			disciplineTable.Columns.Add("disciplineopennosale", typeof(bool));
			disciplineTable.Columns.Add("createresultfileafter", typeof(string));
			resultData.Tables.Add(disciplineTable);

			var wmKombinationSql = "";
			wmKombinationSql = wmKombinationSql + "";
			// Left joins keep combinations without a registered discipline or an SQ row, leaving
			// ScheibenKZ or ScheibenTyp null.
			wmKombinationSql = wmKombinationSql + " SELECT Kombination_Name.ID, Kombination_Name.KombinationsName, MeldeDisziplin.ScheibenKZ, MeldeDisziplin.MeldeKZ, MeldeDisziplin.MeldeDisziplin, MeldeDisziplin.TeilerfaktorESA, Kombination_SQ.ScheibenTyp ";
			// The card name comes from the combination's Kombination_SQ row, as in SQDisziplinen.
			wmKombinationSql = wmKombinationSql + " FROM (Kombination_Name LEFT JOIN MeldeDisziplin ON Kombination_Name.SPOID = MeldeDisziplin.ID) LEFT JOIN Kombination_SQ ON Kombination_Name.ID = Kombination_SQ.KombiID ";
			Connect();
            DataSet wmKombinationResult = new DataSet();
			var wmKombinationAdapter = new OleDbDataAdapter(wmKombinationSql, this._connect);
			wmKombinationAdapter.Fill(wmKombinationResult, "wmKombination");
			Disconnect();

			DataTable wmKombinationTable = wmKombinationResult.Tables["wmKombination"];

			// All disciplines are loaded once, so the loop below can look them up without a query
			// per discipline.
			var wmDisziplinenSql = "";
			wmDisziplinenSql = wmDisziplinenSql + "";
			wmDisziplinenSql = wmDisziplinenSql + " SELECT * FROM Disziplin";
			Connect();
			DataSet wmDisziplinenResult = new DataSet();
			var wmDisziplinenAdapter = new OleDbDataAdapter(wmDisziplinenSql, this._connect);
			wmDisziplinenAdapter.Fill(wmDisziplinenResult, "wmDisziplinen");
			Disconnect();
			DataTable wmDisziplinenTable = wmDisziplinenResult.Tables["wmDisziplinen"];

			foreach (DataRow kombiRow in wmKombinationTable.Rows)
			{
				DataRow newRow = disciplineTable.NewRow();
				newRow["disciplineid"] = kombiRow["ID"];
				newRow["disciplinename"] = kombiRow["KombinationsName"];
				newRow["weapons"] = kombiRow["ScheibenKZ"];
				newRow["cardName"] = kombiRow["ScheibenTyp"];
				// Fixed defaults, not read from the database. The string "true" values are
				// converted to bool by the typed columns when set.
				newRow["seriesNumber"] = 0;
				newRow["testshotcount"] = 0;
				newRow["testtime"] = 15;
				newRow["disciplinetime"] = 60;
				newRow["maxsales"] = -1;
				newRow["card_background"] = "white";
				newRow["device_background"] = "white";
				newRow["target_zone_color"] = "black";
				newRow["centermove"] = "true";
				newRow["disciplinevisible"] = "true";
				newRow["disciplineopennosale"] = "true";
				newRow["createresultfileafter"] = "series";

				string wmKombinationDiszis = "";
				wmKombinationDiszis = wmKombinationDiszis + "";
				// Reads the disciplines linked to this combination, one query per combination.
				wmKombinationDiszis = wmKombinationDiszis + " SELECT * FROM Kombination_Diszi WHERE KombiID = " + kombiRow["ID"].ToString();
				Connect();
				DataSet wmQWmKombinationDiszis = new DataSet();
				var wmQWmKombinationDiszisAdapter = new OleDbDataAdapter(wmKombinationDiszis, this._connect);
				wmQWmKombinationDiszisAdapter.Fill(wmQWmKombinationDiszis, "wmKombiDiszi");
				Disconnect();
				DataTable wmQWmKombinationDiszisTable = wmQWmKombinationDiszis.Tables["wmKombiDiszi"];
				int ringSerie = 0;
				bool dividerRowsExists = false;
				string scoreComputing = "";
				// Every linked discipline is matched to its Disziplin row by comparing the two ids
				// as strings.
				foreach (DataRow kombidisziRow in wmQWmKombinationDiszisTable.Rows)
				{
					foreach (DataRow wmDisziRow in wmDisziplinenTable.Rows)
					{
						if (wmDisziRow["ID"].ToString() == kombidisziRow["DisziID"].ToString())
						{
							// Keeps the largest shots-per-series of all linked disciplines.
							// Example: linked values 10 and 20 give completeseries 20; no linked
							// discipline leaves 0.
							if (Convert.ToInt32(wmDisziRow["RingSerie"]) > ringSerie)
							{
								ringSerie = Convert.ToInt32(wmDisziRow["RingSerie"]);
							}
							if (Convert.ToBoolean(wmDisziRow["Teiler"]))
							{
								dividerRowsExists = true;
							}
							// "tenth" wins whenever any linked discipline scores rings with
							// tenths. "number" is set only while nothing has been chosen yet.
							// Example: a whole-ring discipline followed by a tenth one gives
							// "tenth"; in reverse order, "tenth" stays as well.
							if (Convert.ToBoolean(wmDisziRow["Ringe"]) && Convert.ToBoolean(wmDisziRow["RingZentel"]))
							{
								scoreComputing = "tenth";
							}
							else if (Convert.ToBoolean(wmDisziRow["Ringe"]) && string.IsNullOrEmpty(scoreComputing))
							{
								scoreComputing = "number";
							}
						}
					}
				}

				newRow["scoreComputing"] = scoreComputing;
				newRow["completeseries"] = ringSerie;
				newRow["dividervisible"] = dividerRowsExists;

				disciplineTable.Rows.Add(newRow);
			}

			return disciplineTable;
		}

		/// <summary>
		/// Reads the first row of the Wettkampf table into the header object, and also settles the
		/// competition code. At least one row is required, since Rows[0] is read without checking
		/// the count.
		/// </summary>
		private competition Wettkampf()
		{
			var competitionInfoSql = "";
			competitionInfoSql = competitionInfoSql + "";
			competitionInfoSql = competitionInfoSql + " SELECT";
			competitionInfoSql = competitionInfoSql + " Bezeichnung as name1, ";
			competitionInfoSql = competitionInfoSql + " Bezeichnung2 as name2, ";
			competitionInfoSql = competitionInfoSql + " Ort as location, ";
			competitionInfoSql = competitionInfoSql + " MeytonKZ as competitionlabel";
			competitionInfoSql = competitionInfoSql + " FROM Wettkampf";
            Connect();
            DataSet competitionInfoResult = new DataSet();
            var competitionInfoAdapter = new OleDbDataAdapter(competitionInfoSql, this._connect);
            competitionInfoAdapter.Fill(competitionInfoResult, "competition");
            Disconnect();

            competition c = new competition();
			c.name1 = competitionInfoResult.Tables["competition"].Rows[0]["name1"].ToString();
			c.name2 = competitionInfoResult.Tables["competition"].Rows[0]["name2"].ToString();
			c.location = competitionInfoResult.Tables["competition"].Rows[0]["location"].ToString();
			c.competitionlabel = competitionInfoResult.Tables["competition"].Rows[0]["competitionlabel"].ToString();
			// A non-empty stored label replaces the name-derived code. Otherwise the code is
			// derived again from the file name, in the same steps as
			// GetWettkampfkennzeichenFromFilename.
			if (!string.IsNullOrEmpty(competitionInfoResult.Tables["competition"].Rows[0]["competitionlabel"].ToString())){
				sWettkampfkennzeichen = competitionInfoResult.Tables["competition"].Rows[0]["competitionlabel"].ToString();
			}else{
                string s = Path.GetFileNameWithoutExtension(sWettkampfname);
                s = s.Replace(" ", "");
                if (s.IndexOf('_') > 0)
                {
                    s = s.Remove(s.IndexOf('_'));
                }
                sWettkampfkennzeichen = s;
            }
            // The header never keeps an empty label: it falls back to the code just settled above.
            if (string.IsNullOrEmpty(c.competitionlabel))
            {
                c.competitionlabel = sWettkampfkennzeichen;
            }

            return c;
        }

		/// <summary>
		/// Reads Disziplin rows, filtered by a comma-separated list of ids when one is given; an
		/// empty filter returns every row.
		/// </summary>
		private DataTable Disziplinen(string filter = "")
		{
            var sql = "";
            sql += " SELECT * ";
            sql += " FROM Disziplin";
            string[] ids = new string[0];
			if (!string.IsNullOrEmpty(filter))
			{
				ids = filter.Split(',');
				// One "?" placeholder is written per id, in the same order in which the values are
				// bound below. Example: "3, 7" gives "WHERE ID IN (?,?)" with the values "3" and
				// "7" once trimmed.
				sql = sql + " WHERE ID IN (" + string.Join(",", ids.Select(id => "?")) + ")";
			}
			Connect();
            DataSet resultSet = new DataSet();
            var adapter = new OleDbDataAdapter(sql, this._connect);
            foreach (var id in ids)
            {
                adapter.SelectCommand.Parameters.AddWithValue("?", id.Trim());
            }
            adapter.Fill(resultSet, "Disziplin");
            Disconnect();

            return resultSet.Tables[0];
        }

        /// <summary>
        /// Same pattern as Disziplinen, filtering Kombination_Diszi by a comma-separated list of
        /// KombiID values, with placeholders bound in order.
        /// </summary>
        private DataTable Kombination_Diszi(string filter = "")
        {
            var sql = "";
            sql += " SELECT * ";
            sql += " FROM Kombination_Diszi";
            string[] ids = new string[0];
            if(!string.IsNullOrEmpty(filter))
            {
                ids = filter.Split(',');
                sql = sql + " WHERE KombiID IN (" + string.Join(",", ids.Select(id => "?")) + ")";
            }
            Connect();
            DataSet resultSet = new DataSet();
            var adapter = new OleDbDataAdapter(sql, this._connect);
            foreach (var id in ids)
            {
                adapter.SelectCommand.Parameters.AddWithValue("?", id.Trim());
            }
            adapter.Fill(resultSet, "Kombination_Diszi");
            Disconnect();

            return resultSet.Tables[0];
        }

        //method to open connection
        public OleDbConnection Connect()
		{
			// Opens only when not already open, so nested or repeated calls do not throw; the same
			// connection object is returned.
			if (this._connect.State != ConnectionState.Open)
			{
				this._connect.Open();
			}

			return this._connect;
		}
		//method to close connection
		public void Disconnect()
		{
			// Closes whenever the state is anything but Closed, so calling it twice is harmless.
			if (this._connect.State != ConnectionState.Closed)
			{
				this._connect.Close();
			}
		}

		/// <summary>
		/// Json.NET writes a DataTable as a JSON array with one object per row, keyed by column
		/// name.
		/// </summary>
		public string WriteJsonFromTable(DataTable table)
		{
			try
			{
				return JsonConvert.SerializeObject(table);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Serializes the DataSet as an object with one array per table, then round-trips it into a
		/// dynamic JSON object so the header fields can be added as extra top-level properties.
		/// </summary>
		public string WriteJsonFromDataSet(DataSet dataSet)
		{
			try
			{
				dynamic oData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(dataSet));
				oData.name1 = competitionobject.name1;
				oData.name2 = competitionobject.name2;
				oData.location = competitionobject.location;
				oData.competitionlabel = competitionobject.competitionlabel;
				// Same fixed version literal as in ShooterExportData.
				oData.Version = "2026.1";

				return JsonConvert.SerializeObject(oData);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Fingerprints a table by serializing it to XML with DataContractSerializer and hashing
		/// those bytes with SHA-256. Two tables give the same string only when their serialized
		/// bytes match, so schema or table-name differences change it too.
		/// </summary>
		public string GetTableHash(DataTable table)
		{
            DataContractSerializer dcs = new DataContractSerializer(typeof(DataTable));

            using (MemoryStream ms = new MemoryStream())
            {
                dcs.WriteObject(ms, table);

                var content = ms.ToArray();

                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(content);

                    var sb = new StringBuilder(hash.Length * 2);

                    foreach (byte b in hash)
                    {
                        // Each of the 32 hash bytes becomes two lowercase hex digits, giving a
                        // 64-character string.
                        sb.Append(b.ToString("x2"));
                    }

                    return sb.ToString();
                }
            }
        }
    }
}
