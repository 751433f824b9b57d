/*
 * Puts a local SQLite cache in front of an IRadioProgramGeter2 source. GetPrograms reads a day's
 * programmes from the cache and, on a miss, fetches from the wrapped source and stores the result
 * together with the expiry the source reports. GetProgram first tries the cache for the programme
 * on air at the given moment, then falls back to GetPrograms for that day and the day before.
 * Every database step opens its own connection to the file named by CashFileName. InitDB creates
 * the schema before the first write. Expired rows are purged at most about once a day. Database
 * errors are swallowed, so the wrapped source's data is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// Subclasses supply the wrapped source through a constructor and nothing else. The dialog and
    /// frequency lookup pass straight through to that source.
    /// </summary>
    public abstract class DBRadioProgramGeter :IRadioProgramGeter
    {
        /// <summary>
        /// A null source is rejected here, because every later call dereferences _geter.
        /// </summary>
        public DBRadioProgramGeter(IRadioProgramGeter2 geter)
        {
            if (geter == null)
            {
                throw new ArgumentNullException("geter");
            }
            this._geter = geter;
            // GetType() gives the runtime subclass, so its Guid attribute fixes the file name. The
            // name has no directory, so it is resolved against the current working directory.
            CashFileName = GetType().GUID.ToString() + ".db";
        }
        public string CashFileName
        {
            get;
            private set;
        }
        /// <summary>
        /// The chained constructor first sets the GUID-based name, and this one then overrides it.
        /// A null or empty name is rejected with ArgumentNullException.
        /// </summary>
        public DBRadioProgramGeter(IRadioProgramGeter2 geter, string cashFileName)
            : this(geter)
        {
            if (string.IsNullOrEmpty(cashFileName))
            {
                throw new ArgumentNullException("cashFileName");
            }
            CashFileName = cashFileName;
        }
        private IRadioProgramGeter2 _geter;
        /// <summary>
        /// Starting at MinValue makes the first GetPrograms call on each instance run the cleanup.
        /// </summary>
        DateTime _lastDelete = DateTime.MinValue;
        public RadioProgram[] GetPrograms(string id, DateTime date)
        {
            RadioProgram[] result;
            if (!string.IsNullOrEmpty(id))
            {

                // false asks for every unexpired cached programme that begins on the day of date.
                // null means a miss, which covers both "no rows" and a database error.
                result = ReadDatabasePrograms(id, date, false);
                if (result == null)
                {
                    DateTime expirationDate;
                    result = _geter.GetPrograms(id, date, out expirationDate);
                    // An empty fetch becomes a single placeholder, so the day is stored and a
                    // later read finds rows instead of fetching again.
                    if (result.Length == 0)
                    {
                        RadioProgram rp = new RadioProgram();
                        // Begin equals End, so the placeholder's range is empty and the in-range
                        // test in GetProgram never selects it.
                        rp.Begin = rp.End = date.Date;
                        rp.Title = "番組情報が存在しません。";
                        result = new RadioProgram[] { rp };
                    }
                    // Writing the cache is best effort: a DbException is caught and ignored, and
                    // the fetched result is returned either way. Errors from the source itself are
                    // not caught and reach the caller.
                    try
                    {
                        using (DbConnection con = CreateConnection())
                        {

                            con.ConnectionString = string.Format("Data Source={0}", CashFileName);
                            con.Open();
                            // InitDB runs before each write. It only succeeds on a file that has
                            // no tables yet.
                            InitDB(con);
                            WriteDatabasePrograms(con, id, date, result, expirationDate);
                        }
                    }
                    catch (DbException) { }
                }


            }
            else
            {
                // With no ID there is no cache key, so the source is called directly and nothing
                // is stored.
                DateTime expirationDate;
                result = _geter.GetPrograms(id, date, out expirationDate);

            }

            // Cleanup runs when more than one day has passed since the last run on this instance,
            // so it happens at most about once a day per instance.
            if ((DateTime.Now - _lastDelete).TotalDays > 1)
            {
                _lastDelete = DateTime.Now;
                DeleteOldData();
            }


            return result;
        }

        public RadioProgram GetProgram(string id, DateTime date)
        {
            if (!string.IsNullOrEmpty(id))
            {

                // true asks for the cached programme that is on air at date, meaning Begin <= date
                // < End.
                RadioProgram[] cash = ReadDatabasePrograms(id, date, true);
                if (cash != null)
                {
                    // When several rows overlap date, the first row the query returns is used.
                    return cash[0];
                }
            }

            // On a cache miss the two-day search is repeated here through this class's
            // GetPrograms, so both days can be fetched and cached.
            RadioProgram[] result = GetPrograms(id, date);

            foreach (RadioProgram p in result)
            {
                if (date >= p.Begin && date < p.End)
                {
                    return p;
                }
            }

            // The previous day is checked as well, for a programme that started before midnight
            // and is still running at date.
            result = GetPrograms(id, date.AddDays(-1));
            foreach (RadioProgram p in result)
            {
                if (date >= p.Begin && date < p.End)
                {
                    return p;
                }
            }

            return null;
        }


        public System.Windows.Forms.DialogResult EditRadioStation(System.Windows.Forms.IWin32Window dialogOwner, ref string arg)
        {
            return _geter.EditRadioStation(dialogOwner, ref arg);
        }

        public string FreqToArg(int freq)
        {
            return _geter.FreqToArg(freq);
        }
        /// <summary>
        /// Every connection is a new SQLite connection. Callers set the connection string and open
        /// it themselves.
        /// </summary>
        DbConnection CreateConnection()
        {
            return new System.Data.SQLite.SQLiteConnection();
        }
        /// <summary>
        /// Removes stale cache rows inside one transaction. If a database error occurs, both
        /// deletes are rolled back together.
        /// </summary>
        void DeleteOldData()
        {
            try
            {
                using (DbConnection con = CreateConnection())
                {

                    con.ConnectionString = string.Format("Data Source={0}", CashFileName);
                    con.Open();
                    using (DbTransaction tran = con.BeginTransaction())
                    {

                        try
                        {
                            using (DbCommand com = con.CreateCommand())
                            {

                                com.Transaction = tran;
                                // Runs before the expired programmes are deleted, so a station
                                // left with no programmes by this pass is removed on the next
                                // pass.
                                com.CommandText =
                                    "DELETE FROM StationIDs WHERE NOT ID IN(SELECT StationID FROM Programs GROUP BY StationID)";
                                com.ExecuteNonQuery();

                                com.Parameters.Clear();
                                // Deletes every programme whose expiry is at or before the current
                                // time.
                                com.CommandText =
                                    "DELETE FROM Programs WHERE ExpirationDate<=? ";
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters[0].Value = DateTime.Now;
                                com.ExecuteNonQuery();
                                com.Parameters.Clear();
                            }
                            tran.Commit();
                        }
                        catch (DbException)
                        {
                            // Database errors are rolled back and swallowed. Any other exception
                            // is rolled back and rethrown.
                            tran.Rollback();

                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }
                }
            }
            catch (DbException) { }
        }
        /// <summary>
        /// Returns null both when no rows match and when the file, tables or query fail, so callers
        /// treat every failure as a cache miss.
        /// </summary>
        RadioProgram[] ReadDatabasePrograms(string sid, DateTime date, bool time)
        {

            try
            {
                using (DbConnection con = CreateConnection())
                {

                    con.ConnectionString = string.Format("Data Source={0}", CashFileName);
                    con.Open();
                    using (DbCommand com = con.CreateCommand())
                    {
                        // Day mode: programmes whose Begin falls in [midnight of date, next
                        // midnight), for the given station, with expiry still in the future.
                        if (!time)
                        {
                            com.CommandText = @"SELECT Title,Personality,Comment,URL,Begin,End FROM Programs 
                                                WHERE (Begin>=? AND Begin<?)
                                                        AND(StationID=(SELECT ID FROM StationIDs WHERE StationID=?)
                                                        AND ExpirationDate>?)";
                        }
                        else
                        {
                            // Point mode: programmes on air at date. Begin <= date and End > date
                            // matches the half-open range used elsewhere.
                            com.CommandText = @"SELECT Title,Personality,Comment,URL,Begin,End FROM Programs 
                                                WHERE (Begin<=? AND End>?)
                                                        AND(StationID=(SELECT ID FROM StationIDs WHERE StationID=?)
                                                        AND ExpirationDate>?)";
                        }

                        // The ? placeholders are positional. Parameters 0 to 3 bind in order to
                        // the two time bounds, the station ID and the current time.
                        com.Parameters.Add(com.CreateParameter());
                        com.Parameters.Add(com.CreateParameter());
                        com.Parameters.Add(com.CreateParameter());
                        com.Parameters.Add(com.CreateParameter());

                        if (!time)
                        {
                            com.Parameters[0].Value = date.Date;
                            com.Parameters[1].Value = date.AddDays(1).Date;
                        }
                        else
                        {
                            // Both bounds take the same instant: one is compared with Begin and
                            // the other with End.
                            com.Parameters[0].Value = date;
                            com.Parameters[1].Value = date;
                        }
                        com.Parameters[2].Value = sid;
                        // Binding the current time excludes rows whose expiry has passed, even
                        // before DeleteOldData removes them.
                        com.Parameters[3].Value = DateTime.Now;
                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            List<RadioProgram> ps = new List<RadioProgram>();
                            while (reader.Read())
                            {
                                RadioProgram p = new RadioProgram();
                                p.Title = reader[0] as string;
                                p.Personality = reader[1] as string;
                                p.Comment = reader[2] as string;
                                p.URL = reader[3] as string;
                                // The casts assume SQLite hands back the DATE columns as DateTime
                                // values.
                                p.Begin = (DateTime)reader[4];
                                p.End = (DateTime)reader[5];
                                ps.Add(p);
                            }
                            // An empty result is reported as null rather than as an empty array,
                            // so the caller's null check can detect a miss.
                            if (ps.Count == 0)
                            {
                                return null;
                            }
                            return ps.ToArray();
                        }
                    }
                }
            }
            catch (DbException)
            { }
            return null;
        }

        void WriteDatabasePrograms(DbConnection con, string sid, DateTime date, RadioProgram[] programs, DateTime expirationDate)
        {
            // Nothing is stored when the expiry is already past. A MinValue expiry, used for
            // recent days, therefore never reaches the cache.
            if (expirationDate >= DateTime.Now)
            {
                using (DbTransaction tran = con.BeginTransaction())
                {

                    try
                    {
                        using (DbCommand com = con.CreateCommand())
                        {

                            com.Transaction = tran;
                            // Looks up the integer key for the station ID string, which is stored
                            // once in StationIDs.
                            com.CommandText = "SELECT ID FROM StationIDs WHERE StationID=?";
                            com.Parameters.Add(com.CreateParameter());
                            com.Parameters[0].Value = sid;
                            object stationid = com.ExecuteScalar();
                            com.Parameters.Clear();
                            // When the station is new, it is inserted and then selected again to
                            // get its generated key.
                            if (stationid == null)
                            {
                                com.CommandText = "INSERT INTO StationIDs(StationID) VALUES (?)";
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters[0].Value = sid;
                                com.ExecuteNonQuery();
                                com.Parameters.Clear();

                                com.CommandText = "SELECT ID FROM StationIDs WHERE StationID=?";
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters[0].Value = sid;
                                stationid = com.ExecuteScalar();
                                com.Parameters.Clear();
                            }

                            // Counts unexpired rows already cached for this station and day, using
                            // the same conditions as the day-mode read.
                            com.CommandText = @"SELECT Count(*) FROM Programs 
                                                WHERE (Begin>=? AND Begin<?)
                                                        AND(StationID=(SELECT ID FROM StationIDs WHERE StationID=?)
                                                        AND ExpirationDate>?)";
                            com.Parameters.Add(com.CreateParameter());
                            com.Parameters.Add(com.CreateParameter());
                            com.Parameters.Add(com.CreateParameter());
                            com.Parameters.Add(com.CreateParameter());
                            com.Parameters[0].Value = date.Date;
                            com.Parameters[1].Value = date.AddDays(1).Date;
                            com.Parameters[2].Value = sid;
                            com.Parameters[3].Value = DateTime.Now;
                            // The scalar is converted through its string form, so the parse does
                            // not depend on the numeric type the provider returns.
                            long count = long.Parse(com.ExecuteScalar().ToString());
                            com.Parameters.Clear();
                            // Rows are inserted only when none are cached for this day yet, so
                            // repeated writes for the same day add no duplicates.
                            if (count == 0)
                            {

                                // Eight parameters are created once and then rebound for each
                                // programme in the loop.
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                com.Parameters.Add(com.CreateParameter());
                                foreach (RadioProgram p in programs)
                                {

                                    com.CommandText = "INSERT INTO Programs(Title,Personality,Comment,URL,Begin,End,ExpirationDate,StationID)VALUES (?,?,?,?,?,?,?,?)";
                                    com.Parameters[0].Value = p.Title;
                                    com.Parameters[1].Value = p.Personality;
                                    com.Parameters[2].Value = p.Comment;
                                    com.Parameters[3].Value = p.URL;
                                    com.Parameters[4].Value = p.Begin;
                                    com.Parameters[5].Value = p.End;
                                    // Every programme of the batch shares the same expiry, the one
                                    // the source returned for the day.
                                    com.Parameters[6].Value = expirationDate;
                                    com.Parameters[7].Value = stationid;
                                    com.ExecuteNonQuery();
                                }
                            }
                        }
                        tran.Commit();
                    }
                    catch (DbException)
                    {
                        // A database error undoes the whole batch, so a day is cached either
                        // completely or not at all.
                        tran.Rollback();

                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }


                }
            }
        }

        /// <summary>
        /// Creates the tables and the view in one transaction. If the tables already exist, the
        /// first CREATE fails, the whole transaction rolls back and the DbException is swallowed,
        /// so an existing cache is left unchanged.
        /// </summary>
        void InitDB(DbConnection con)
        {
            using (DbTransaction tran = con.BeginTransaction())
            {

                try
                {
                    using (DbCommand com = con.CreateCommand())
                    {

                        com.Transaction = tran;
                        // Maps each station ID string to an integer key. UNIQUE keeps one row per
                        // station.
                        com.CommandText = @"CREATE TABLE StationIDs(
                                                            ID INTEGER PRIMARY KEY, 
                                                            StationID TEXT INT NOT NULL UNIQUE
                                                            )";
                        com.ExecuteNonQuery();

                        // Each programme row keeps its own expiry and points to its station by the
                        // integer key.
                        com.CommandText = @"CREATE TABLE Programs(
                                                            ID INTEGER PRIMARY KEY, 
                                                            Title TEXT,
                                                            Personality TEXT,
                                                            Comment TEXT,
                                                            URL TEXT,

                                                            Begin DATE NOT NULL,
                                                            End DATE NOT NULL,
                                                            ExpirationDate DATE NOT NULL,

                                                            StationID INT NOT NULL,

                                                            FOREIGN KEY(StationID) REFERENCES StationIDs(ID)
                                                            )";
                        com.ExecuteNonQuery();

                        // The view joins programmes to their station ID strings in station and
                        // start order. This class never reads from it.
                        com.CommandText = @"CREATE VIEW Standard AS
                                            SELECT StationIDs.StationID, Programs.Title, Programs.Begin, Programs.End,Programs.Personality, Programs.Comment, Programs.URL
                                            FROM  Programs,StationIDs
                                            WHERE Programs.StationID=StationIDs.ID
                                            ORDER BY StationIDs.StationID ASC,Programs.Begin ASC";
                        com.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (DbException)
                {
                    // Rollback keeps a partial schema from being left behind when a later
                    // statement fails.
                    tran.Rollback();

                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }


            }
        }
    }
}
