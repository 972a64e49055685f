using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace DiagnoserMessages.Tests
{
    public class PopupTests
    {
        /// <summary>
        /// Throws if the test assembly carries no metadata entry with this key.
        /// </summary>
        static string Setting(string key)
        {
            return typeof(PopupTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
        }

        // A temp copy of the program beside a Data/backup.db made from the shipped schema.
        static string MakeProgram(string sql)
        {
            string program = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(Setting("Program")))
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(program, "Data"));
            // The schema and the test rows run as one batch, so the rows go into freshly created
            // tables.
            Query(program, File.ReadAllText(Setting("Schema")) + sql);
            return program;
        }

        static string Query(string program, string sql)
        {
            using SqliteConnection store = new SqliteConnection("Data Source=" + Path.Combine(program, "Data", "backup.db") + ";Pooling=False");
            store.Open();
            using SqliteCommand command = new SqliteCommand(sql, store);
            // Returns null when the first value is not a string, as with the setup batch, which
            // returns no rows.
            return command.ExecuteScalar() as string;
        }

        // As the README starts it; returns how long the popup stayed.
        static TimeSpan Run(string program)
        {
            Stopwatch clock = Stopwatch.StartNew();
            using Process popup = Process.Start("xvfb-run", new[] { "-a", "mono", Path.Combine(program, "DiagnoserMessages.exe") });
            Assert.True(popup.WaitForExit(60000), "the popup did not close");
            Assert.Equal(0, popup.ExitCode);
            return clock.Elapsed;
        }

        [Fact]
        public void ShowsEachNoticeOfItsKindForItsTimeThenDeletesIt()
        {
            string program = MakeProgram(
                "insert into Messages (Message, MessageType, TimeToShow, IsSingle) values " +
                "('Respaldo terminado', 0, 1, 1), ('Sin espacio en la nube', 1, 2, 1), ('Para otro proceso', 3, 1, 0);");

            TimeSpan shown = Run(program);

            // The two notices for this process last 1 s + 2 s, so the run takes at least 3 s. The
            // type 3 row belongs to another process and must stay.
            Assert.True(shown >= TimeSpan.FromSeconds(3), "shown for " + shown);
            Assert.Equal("Para otro proceso", Query(program, "select group_concat(Message) from Messages"));
        }

        [Fact]
        public void ClosesAtOnceWithoutAnEntryForItsProcess()
        {
            string program = MakeProgram(
                "delete from ProcessMessageTypes; insert into Messages (Message, MessageType, TimeToShow) values ('Respaldo terminado', 0, 5);");

            TimeSpan shown = Run(program);

            // With ProcessMessageTypes empty, the popup must close before the row's 5 s and leave
            // the row in place.
            Assert.True(shown < TimeSpan.FromSeconds(5), "shown for " + shown);
            Assert.Equal("Respaldo terminado", Query(program, "select group_concat(Message) from Messages"));
        }
    }
}
