using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLiteConnection = Mono.Data.Sqlite.SqliteConnection;
using SQLiteCommand = Mono.Data.Sqlite.SqliteCommand;
using SQLiteDataReader = Mono.Data.Sqlite.SqliteDataReader;
using SQLiteParameter = Mono.Data.Sqlite.SqliteParameter;
using SQLiteTransaction = Mono.Data.Sqlite.SqliteTransaction;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployService.com.lanmeno.deploy.wjip.@record
{
    /// <summary>
    /// One queued file in t_WJIPTable: the path is the primary key, EventTime is the earliest time
    /// it may be processed, and FailCount counts failed attempts.
    /// </summary>
    public class WJIPFileRecord
    {
        public String f_Filename;
        public DateTime f_EventTime;
        public int f_FailCount;

        /// <summary>
        /// Creates t_WJIPTable when it is missing; returns 0 on success and -1 after logging any
        /// database error.
        /// </summary>
        public static int checkTable(SQLiteConnection connection)
        {
            SQLiteCommand sqlCmd = connection.CreateCommand();

            try
            {
                sqlCmd.CommandText = "select name from sqlite_master where type='table' and name='t_WJIPTable';";

                SQLiteDataReader sr = sqlCmd.ExecuteReader();

                bool found = sr.Read();

                sr.Close();

                if (found == false)
                {
                    sqlCmd.CommandText = generateCreateTableStr();
                    sqlCmd.ExecuteNonQuery();
                }

                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
            finally
            {
                sqlCmd.Dispose();
            }
        }

        public static string generateCreateTableStr()
        {
            return "" +
                "Create Table t_WJIPTable ( " +
                "f_Filename                     NVARCHAR(512)           PRIMARY KEY NOT NULL, " +
                "f_EventTime                   DATETIME                  NOT NULL, " +
                "f_FailCount                     INTEGER                     DEFAULT 0 " +
                "); ";
        }

        public WJIPFileRecord(SQLiteDataReader sr)
        {
            f_Filename = sr.GetString(0);
            f_EventTime = sr.GetDateTime(1);
            f_FailCount = sr.GetInt32(2);
        }

        public WJIPFileRecord(string filename)
        {
            // Paths are lowercased so the same file in different letter case maps to one primary
            // key row.
            f_Filename = filename.ToLower();
            f_EventTime = DateTime.Now;
            f_FailCount = 0;
        }

        public static void prepareInsertOrReplaceStr(SQLiteCommand sqlCmd)
        {
            // Insert or replace keeps one row per file; queueing a file again resets its time and
            // FailCount to the values in the new record.
            sqlCmd.CommandText = "insert or replace into t_WJIPTable values( ?, ?, ? ); ";
            sqlCmd.Parameters.Clear();
            sqlCmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.String));
            sqlCmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.DateTime));
            sqlCmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int32));
        }

        /// <summary>
        /// The parameter order must match the column order of t_WJIPTable, because the insert names
        /// no columns.
        /// </summary>
        public static void preparedInsertOrReplace(SQLiteCommand sqlCmd, WJIPFileRecord record)
        {
            sqlCmd.Parameters[0].Value = record.f_Filename;
            sqlCmd.Parameters[1].Value = record.f_EventTime;
            sqlCmd.Parameters[2].Value = record.f_FailCount;
        }

        /// <summary>
        /// Database errors are logged and swallowed, so a caller cannot tell whether the row was
        /// written.
        /// </summary>
        public void insertOrUpdate(WJIPMgr mgr)
        {
            try
            {
                using (SQLiteCommand cmd = mgr.wjipConn.CreateCommand())
                {
                    prepareInsertOrReplaceStr(cmd);
                    preparedInsertOrReplace(cmd, this);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void delete(WJIPMgr mgr)
        {
            try
            {
                using (SQLiteCommand cmd = mgr.wjipConn.CreateCommand())
                {
                    cmd.CommandText = "delete from t_WJIPTable where f_Filename = ? ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.String));
                    cmd.Parameters[0].Value = f_Filename;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// Returns a record whose EventTime has passed and whose FailCount is under the retry
        /// limit, or null when there is none or the query fails. There is no ORDER BY, so which due
        /// row comes back is up to SQLite.
        /// </summary>
        public static WJIPFileRecord queryFirstRecord(WJIPMgr mgr)
        {
            try
            {
                using (SQLiteCommand cmd = mgr.wjipConn.CreateCommand())
                {
                    // Rows with FailCount at or above the limit are never selected again, even if
                    // they stay in the table.
                    cmd.CommandText = "select * from t_WJIPTable where f_FailCount < ? and f_EventTime < ? limit 1;";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int32));
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.DateTime));
                    cmd.Parameters[0].Value = WJIPMgr.WJIPFailRetryCount;
                    cmd.Parameters[1].Value = DateTime.Now;

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new WJIPFileRecord(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

            return null;
        }

        /// <summary>
        /// Same filter as queryFirstRecord, but returns up to batchSize rows; on error the rows
        /// read so far are returned.
        /// </summary>
        public static List<WJIPFileRecord> queryTopRecord(WJIPMgr mgr, int batchSize)
        {
            List<WJIPFileRecord> result = new List<WJIPFileRecord>();

            try
            {
                using (SQLiteCommand cmd = mgr.wjipConn.CreateCommand())
                {
                    cmd.CommandText = "select * from t_WJIPTable where f_FailCount < ? and f_EventTime < ? limit ?;";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int32));
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.DateTime));
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int32));
                    cmd.Parameters[0].Value = WJIPMgr.WJIPFailRetryCount;
                    cmd.Parameters[1].Value = DateTime.Now;
                    cmd.Parameters[2].Value = batchSize;

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(new WJIPFileRecord(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

            return result;
        }

        /// <summary>
        /// Writes all records in one transaction on batchConn; any failure rolls back the whole
        /// batch and is only logged.
        /// </summary>
        public static void batch_InsertOrUpdate(WJIPMgr mgr, List<WJIPFileRecord> list)
        {
            try
            {
                using (SQLiteTransaction tr = mgr.batchConn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = mgr.batchConn.CreateCommand())
                    {
                        prepareInsertOrReplaceStr(cmd);

                        foreach (WJIPFileRecord r in list)
                        {
                            preparedInsertOrReplace(cmd, r);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void updateRetryCount(WJIPMgr wjipMgr)
        {
            f_FailCount += 1;
            // With an interval of 5 and a failure at 10:00, the record becomes due again at 10:05.
            f_EventTime = DateTime.Now.AddMinutes(WJIPMgr.WJIPFailRetryInterval);

            this.insertOrUpdate(wjipMgr);
        }

        /// <summary>
        /// Pushes the due time forward without counting a failure.
        /// </summary>
        public void updateEventTime(WJIPMgr wjipMgr)
        {
            f_EventTime = DateTime.Now.AddMinutes(WJIPMgr.WJIPFailRetryInterval);
            this.insertOrUpdate(wjipMgr);
        }
    }
}
