/*
 * Reads and deletes rows in a local SQLite database of diagnostic messages and per-process message
 * types, opening a new connection on each call through DBConnect, which takes its file location
 * from getPath and the executable's directory. GetMessage depends on GetTypeProcess having filled
 * the shared static ProcessTypeMessage, and calls it itself when the cache is empty or holds
 * ProcessId 0. It then filters messages by that record's IsSingle value. SQLite errors are caught
 * and written to the console, and callers see them only as null, false or a record with ProcessId
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace DiagnoserMessages
{
    public class DBContext
    {
        /// <summary>
        /// Shared cache that GetTypeProcess writes and GetMessage reads; it stays null until the
        /// first lookup.
        /// </summary>
        public static ProcessMessageTypes ProcessTypeMessage;

        /// <summary>
        /// Each call opens a new SQLite version 3 connection to the file from getPath, and the
        /// caller is responsible for closing it.
        /// </summary>
        public static System.Data.SQLite.SQLiteConnection DBConnect()
        {
            String connectionString = getPath();
            System.Data.SQLite.SQLiteConnection sql_con = new System.Data.SQLite.SQLiteConnection("Data Source=" + connectionString + ";Version=3;");
            sql_con.Open();
            return sql_con;
        }

        public static String getPath()
        {
            String path;
            try
            {
                // Without a debugger the base is the executable's folder, e.g.
                // C:\S\DiagnoserMessages\bin\Release, giving
                // C:\S\DiagnoserMessages\bin\Release\Data\backup.db, which the Release branch
                // below shortens to C:\S\Data\backup.db. Under a debugger the base is already four
                // levels up (C:\S), so no branch matches.
                path = System.IO.Path.Combine(System.IO.Path.Combine(Utils.GetSpecifiedDirectory(), "Data"), "backup.db");
                // Each branch deletes one known build-output folder chain from the path, and only
                // the first matching branch applies.
                if (path.Contains(@"\App\DiagnoserMessageBuild"))
                {
                    path = path.Replace(@"App\DiagnoserMessageBuild\", "");
                }
                else if (path.Contains(@"\bin"))
                {
                    if (path.Contains(@"\Release"))
                        path = path.Replace(@"DiagnoserMessages\bin\Release\", "");
                    else
                        path = path.Replace(@"DiagnoserMessages\bin\Debug\", "");
                }
                else if (path.Contains(@"\QuabeTix.Backup.App\DiagnoserMessageBuild"))
                    path = path.Replace(@"QuabeTix.Backup.App\DiagnoserMessageBuild\", "");
            }
            catch (Exception e)
            {
                throw e;
            }
            return path;
        }

        public static List<DiagnoserMessageModelo> GetMessage(int processId)
        {
            try
            {
                // The lookup runs only when nothing usable is cached. Once a nonzero ProcessId is
                // cached, later calls reuse it and the processId argument is not consulted.
                if (ProcessTypeMessage == null || ProcessTypeMessage.ProcessId == 0)
                {
                    GetTypeProcess(processId);
                }

                // GetTypeProcess leaves ProcessId at 0 when no row matches or the query fails, and
                // in that case the method falls through and returns null.
                if (ProcessTypeMessage.ProcessId != 0)
                {
                    System.Data.SQLite.SQLiteConnection sql_con = DBConnect();

                    if (sql_con.State == System.Data.ConnectionState.Open)
                    {
                        System.Data.SQLite.SQLiteDataReader sqlite_datareader = null;
                        List<DiagnoserMessageModelo> listado = new List<DiagnoserMessageModelo>();
                        // Ordering by MessageID with LIMIT 1 means the list holds at most the
                        // lowest-numbered active message whose IsSingle equals the cached value.
                        // An empty list means no message matched.
                        System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("select MessageID, Message, MessageType, TimeToShow from Messages where IsActive = 1 and IsSingle = @isSingle order by MessageID limit 1", sql_con);
                        cmd.Parameters.AddWithValue("@isSingle", ProcessTypeMessage.IsSingle);
                        sqlite_datareader = cmd.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            // The ordinals follow the select list: MessageID, Message,
                            // MessageType, TimeToShow.
                            listado.Add(new DiagnoserMessageModelo(sqlite_datareader.GetInt32(0), sqlite_datareader.GetString(1), sqlite_datareader.GetInt32(2), sqlite_datareader.GetInt32(3)));
                        }
                        sqlite_datareader.Close();
                        sql_con.Close();
                        return listado;
                    }
                }                
            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                Console.WriteLine(e.ToString());
            }
            // Reached when no process type was found, the connection did not open, or a
            // SQLiteException occurred.
            return null;
        }
        
        public static ProcessMessageTypes GetTypeProcess(int processId)
        {
            // Resetting first means that a missing row or a failed query returns a record with
            // ProcessId 0 and IsSingle 0, which GetMessage treats as not found.
            ProcessTypeMessage = new ProcessMessageTypes();
            try
            {
                System.Data.SQLite.SQLiteConnection sql_con = DBConnect();

                if (sql_con.State == System.Data.ConnectionState.Open)
                {
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("select * from ProcessMessageTypes where ProcessId = @processId", sql_con);
                    cmd.Parameters.AddWithValue("@processId", processId);
                    System.Data.SQLite.SQLiteDataReader sqlite_datareader = cmd.ExecuteReader();

                    while (sqlite_datareader.Read())
                    {
                        // Because select * is read by position, this assumes ProcessId is column 0
                        // and IsSingle is column 1. When several rows match, the last one read
                        // wins.
                        ProcessTypeMessage = new ProcessMessageTypes() { ProcessId = sqlite_datareader.GetInt32(0), IsSingle = sqlite_datareader.GetInt32(1) };
                    }
                    sqlite_datareader.Close();
                    cmd.Dispose();
                    sql_con.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                Console.WriteLine(e.ToString());
            }
            return ProcessTypeMessage;
        }

        public static bool IsShowMessageSingle()
        {
            // Starts as true, which is also the result when the connection is not open or SQLite
            // throws. Otherwise true means at least one ProcessMessageTypes row, for any process,
            // has IsSingle = 1.
            bool Results = true;
            try
            {
                System.Data.SQLite.SQLiteConnection sql_con = DBConnect();

                if (sql_con.State == System.Data.ConnectionState.Open)
                {
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("select * from ProcessMessageTypes where IsSingle = 1", sql_con);
                    System.Data.Common.DbDataReader sqlite_datareader = cmd.ExecuteReader();
                    Results = sqlite_datareader.HasRows;
                    sqlite_datareader.Close();
                    cmd.Dispose();
                    sql_con.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                Results = true;
                Console.WriteLine(e.ToString());
            }
            return Results;
        }



        public static bool UpdateMessage(int messageId_)
        {
            // Removes the Messages row with this ID. ExecuteNonQuery returns the number of
            // affected rows, so deleting nothing still yields true. False comes only from a
            // negative count or a SQLiteException.
            bool Results = true;
            try
            {
                System.Data.SQLite.SQLiteConnection sql_con = DBConnect();

                if (sql_con.State == System.Data.ConnectionState.Open)
                {
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("delete from Messages where MessageID = @messageId", sql_con);
                    cmd.Parameters.AddWithValue("@messageId", messageId_);
                    var er = cmd.ExecuteNonQuery();

                    if (er < 0)
                        Results = false;
                    sql_con.Close();
                }

            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                Results = false;
                Console.WriteLine(e.ToString());
            }
            return Results;
        }

        public static bool DeleteProcessMessage(int processId)
        {
            // Removes the ProcessMessageTypes rows for processId. The cached ProcessTypeMessage is
            // not cleared here, so GetMessage keeps using any record it already holds.
            bool Results = true;
            try
            {
                System.Data.SQLite.SQLiteConnection sql_con = DBConnect();

                if (sql_con.State == System.Data.ConnectionState.Open)
                {
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("delete from ProcessMessageTypes where ProcessId = @processId", sql_con);
                    cmd.Parameters.AddWithValue("@processId", processId);
                    var er = cmd.ExecuteNonQuery();
                    if (er < 0)
                        Results = false;
                    sql_con.Close();
                }

            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                Results = false;
                Console.WriteLine(e.ToString());
            }
            return Results;
        }
    }
}
