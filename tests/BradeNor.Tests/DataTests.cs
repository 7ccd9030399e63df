/*
 * Tests the data layer against a local PostgreSQL database through ODBC, plus one SQL Server actor
 * pointed at a port where nothing listens. Two class fixtures run first. PostgreSqlItems rebuilds
 * the table and functions used by the stored procedure and data object tests. MonoSettingsFile
 * makes the application settings readable under Mono for the factory tests. ItemsBetween, AddItem
 * and ItemData wrap the two functions as stored procedures and as a data object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using BradeNor;
using BradeNor.Data;
using Xunit;

namespace BradeNor.Tests
{
    /// <summary>Table bn_items (1 one, 2 two, 3 three) and its two functions on the test database.</summary>
    public sealed class PostgreSqlItems
    {
        public PostgreSqlItems()
        {
            // DROP TABLE IF EXISTS and CREATE OR REPLACE let every run start from the same three
            // rows and functions.
            using (var actor = new OdbcDataActor(DataTests.ConnectString))
                actor.ExecuteSql(
                    "DROP TABLE IF EXISTS bn_items; CREATE TABLE bn_items (id int, name text); " +
                    "INSERT INTO bn_items VALUES (1, 'one'), (2, 'two'), (3, 'three'); " +
                    "CREATE OR REPLACE FUNCTION bn_items_between(lo int, hi int) RETURNS TABLE (item_id int, item_name text) " +
                    "AS 'SELECT id, name FROM bn_items WHERE id BETWEEN lo AND hi ORDER BY id' LANGUAGE sql; " +
                    "CREATE OR REPLACE FUNCTION bn_add_item(new_id int, new_name text) RETURNS void " +
                    "AS 'INSERT INTO bn_items VALUES (new_id, new_name)' LANGUAGE sql");
        }
    }

    /// <summary>
    /// Mono's settings provider reads the application settings from the entry assembly's config
    /// file, and the test host's domain has none (it falls back to System.dll's); so under Mono
    /// the settings of App.config are copied, as user settings, into the per-user local file that
    /// provider reads last (its roaming file's values are lost when the local level inherits them).
    /// </summary>
    public sealed class MonoSettingsFile : IDisposable
    {
        private readonly string _path;

        public MonoSettingsFile()
        {
            // The type exists only in Mono's System.Configuration. On other runtimes it is null,
            // and nothing is written.
            Type provider = typeof(LocalFileSettingsProvider).Assembly.GetType("System.Configuration.CustomizableFileSettingsProvider");
            if (provider == null) return;
            // The provider's static members are reached only through reflection; the property
            // lookup includes NonPublic.
            provider.GetMethod("setCreate").Invoke(null, null);
            _path = (string)provider.GetProperty("UserLocalFullPath", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            // Every occurrence of applicationSettings is replaced, which renames both the section
            // declaration and the section.
            File.WriteAllText(_path, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("applicationSettings", "userSettings"));
        }

        public void Dispose()
        {
            // Only a file this fixture created is deleted.
            if (_path != null) File.Delete(_path);
        }
    }

    public class DataTests : IClassFixture<PostgreSqlItems>, IClassFixture<MonoSettingsFile>
    {
        /// <summary>
        /// The factory test compares the settings actor's connect string with this value, so
        /// App.config must hold the same text.
        /// </summary>
        internal const string ConnectString =
            "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=bradenor_test;Uid=bradenor;Pwd=bradenor";

        private sealed class ItemsBetween : StoredProcedureBase
        {
            public ItemsBetween(StoredProcedureResultType result)
                : base("{call bn_items_between(?,?)}", new OdbcDataProvider(), result) { }

            protected override void CreateParameters()
            {
                // lo is added with false and hi without that argument.
                // StoredProcedureRunsAPostgreSqlFunction expects only lo to raise
                // ParameterDataRequest when it is set to null.
                AddParameter("lo", DbType.Int32, false);
                AddParameter("hi", DbType.Int32);
            }
        }

        private sealed class AddItem : StoredProcedureBase
        {
            public AddItem() : base("{call bn_add_item(?,?)}", new OdbcDataProvider(), StoredProcedureResultType.None) { }

            protected override void CreateParameters()
            {
                AddParameter("id", DbType.Int32);
                AddParameter("name", DbType.String);
            }
        }

        /// <summary>Items as (id, name); Read takes the id.</summary>
        private sealed class ItemData : DataObjectBase<Tuple<int, string>>
        {
            protected override bool CreateNewRecordData(DataActorBase data, Tuple<int, string> item)
            {
                var add = new AddItem();
                add["id"] = item.Item1;
                add["name"] = item.Item2;
                return data.ExecuteStoredProcedure(add).Success;
            }

            protected override DataTable ReadRecordData(DataActorBase data, Tuple<int, string> item)
            {
                var find = new ItemsBetween(StoredProcedureResultType.DataTable);
                // Both bounds take the same id, so only rows with that id come back.
                find[0] = find[1] = item.Item1;
                return data.ExecuteStoredProcedure(find).DataTableResult;
            }

            /// <summary>
            /// Update, delete and populate are not used by the tests, so they do nothing or report
            /// false.
            /// </summary>
            protected override bool UpdateRecordData(DataActorBase data, Tuple<int, string> old, Tuple<int, string> item) { return false; }
            protected override bool DeleteRecordData(DataActorBase data, Tuple<int, string> item) { return false; }
            protected override void PopulateData(DataTable source, ref Tuple<int, string> item) { }
            protected override void PopulateData(DataTable source, ref Tuple<int, string>[] items) { }
        }

        [Fact]
        public void OdbcActorRunsSqlOnPostgreSql()
        {
            using (var actor = new OdbcDataActor(ConnectString))
            {
                int successes = 0;
                IDbConnection opened = null;
                actor.ConnectionSuccess += (s, e) => { successes++; opened = e.Connection; };
                actor.ExecuteSql("DROP TABLE IF EXISTS bn_actor; CREATE TABLE bn_actor (id int, name text)");
                // ExecuteSql returns the affected row count, 2 for the two inserted rows.
                Assert.Equal(2, actor.ExecuteSql("INSERT INTO bn_actor VALUES (1, 'one'), (2, 'two')"));

                DataTable table = actor.GetTable("SELECT id, name FROM bn_actor ORDER BY id");
                Assert.Equal(new object[] { 1, "one", 2, "two" },
                    new[] { table.Rows[0][0], table.Rows[0][1], table.Rows[1][0], table.Rows[1][1] });
                Assert.Equal(2, actor.GetDataset("SELECT id FROM bn_actor").Tables[0].Rows.Count);
                using (IDataReader reader = actor.GetReader("SELECT name FROM bn_actor WHERE id = 2"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("two", reader.GetString(0));
                }
                // The connection is closed after the reader is disposed.
                Assert.Equal(ConnectionState.Closed, opened.State);
                Assert.True(actor.TestConnectivity());
                // Six calls were made (two ExecuteSql, GetTable, GetDataset, GetReader,
                // TestConnectivity), and each raised ConnectionSuccess once.
                Assert.Equal(6, successes);
            }
            // psqlODBC's Servername= form has no Server key, so there is just no background socket.
            using (var actor = new OdbcDataActor(ConnectString.Replace("Server=", "Servername=")))
                Assert.Equal(1, actor.GetTable("SELECT 1").Rows.Count);
        }

        [Fact]
        public void FailingStatementsRaiseTheErrorEventAndReturnEmpty()
        {
            using (var actor = new OdbcDataActor(ConnectString))
            {
                var errors = new List<Exception>();
                IDbConnection opened = null;
                actor.ExceptionCaught += (s, e) => errors.Add(e.ExceptionInstance);
                actor.ConnectionSuccess += (s, e) => opened = e.Connection;
                // Failures come back as 0 or null instead of an exception, and each raises
                // ExceptionCaught.
                Assert.Equal(0, actor.ExecuteSql("INSERT INTO bn_no_such_table VALUES (1)"));
                Assert.Null(actor.GetTable("SELECT * FROM bn_no_such_table"));
                Assert.Null(actor.GetReader("SELECT * FROM bn_no_such_table"));
                Assert.Equal(ConnectionState.Closed, opened.State);
                Assert.Equal(3, errors.Count);
                // Empty SQL throws instead of being reported through the event.
                Assert.Throws<ArgumentNullException>(() => actor.ExecuteSql(""));
            }
        }

        [Fact]
        public void WrongPasswordFailsTheConnection()
        {
            using (var actor = new OdbcDataActor(ConnectString.Replace("Pwd=bradenor", "Pwd=wrong")))
            {
                int failures = 0;
                actor.ConnectionFailure += (s, e) => failures++;
                Assert.False(actor.TestConnectivity());
                Assert.Null(actor.GetDataset("SELECT 1"));
                // The test expects four ConnectionFailure events from these two calls.
                Assert.Equal(4, failures);
            }
        }

        [Fact]
        public void SqlActorReturnsFailureValuesWhenNothingListens()
        {
            // Port 1 has no listener, and Connect Timeout=2 keeps each failed attempt short.
            using (var actor = new SqlDataActor("Server=127.0.0.1,1;Database=none;User Id=none;Password=none;Connect Timeout=2"))
            {
                int failures = 0;
                actor.ConnectionFailure += (s, e) => failures++;
                Assert.False(actor.TestConnectivity());
                Assert.Equal(0, actor.ExecuteSql("SELECT 1"));
                Assert.Null(actor.GetTable("SELECT 1"));
                StoredProcedureResult result = actor.ExecuteStoredProcedure(new SqlStoredProcedure("bn_none"));
                Assert.False(result.Success);
                Assert.IsType<DataException>(result.LastException);
                // Four calls produce eight ConnectionFailure events.
                Assert.Equal(8, failures);
            }
        }

        [Fact]
        public void ProviderParameterGetsItsTypeButNoValue()
        {
            // The parameter gets its type and direction, and its Value stays null.
            IDataParameter parameter = new SqlDataProvider().CreateParameterInstance("@id", DbType.Int64, ParameterDirection.Output);
            Assert.Equal(new object[] { DbType.Int64, ParameterDirection.Output, null },
                new object[] { parameter.DbType, parameter.Direction, parameter.Value });
        }

        [Fact]
        public void FactoryBuildsTheActorOfTheApplicationSettings()
        {
            using (DataActorBase actor = ApplicationDatabaseFactory.CreateDataActor())
            {
                // The actor type and connect string come from the application settings, which
                // MonoSettingsFile makes readable under Mono.
                Assert.IsType<OdbcDataActor>(actor);
                Assert.Equal(ConnectString, actor.ConnectString);
            }
            Assert.True(ApplicationDatabaseFactory.TestConnectivitySettings());
        }

        [Fact]
        public void StoredProcedureRunsAPostgreSqlFunction()
        {
            using (var actor = new OdbcDataActor(ConnectString))
            using (var procedure = new ItemsBetween(StoredProcedureResultType.DataTable))
            {
                // Parameters can be set by index or by name, so this call asks for ids 2 to 3.
                procedure[0] = 2;
                procedure["hi"] = 3;
                DataTable table = actor.ExecuteStoredProcedure(procedure).DataTableResult;
                Assert.Equal(new object[] { 2, "two", 3, "three" },
                    new[] { table.Rows[0][0], table.Rows[0][1], table.Rows[1][0], table.Rows[1][1] });

                procedure.ResultType = StoredProcedureResultType.DataSet;
                StoredProcedureResult result = actor.ExecuteStoredProcedure(procedure);
                Assert.True(result.Success, result.LastException?.Message);
                Assert.Equal(2, result.DatasetResult.Tables[0].Rows.Count);

                procedure.ResultType = StoredProcedureResultType.RowCount;
                // RowCount reports the 2 rows the function returned.
                Assert.Equal(2, actor.ExecuteStoredProcedure(procedure).RowsAffected);

                var requested = new List<string>();
                procedure.ParameterDataRequest += (s, e) => { requested.Add(e.Name); e.ParameterData = 1; };
                procedure.ResultType = StoredProcedureResultType.DataTable;
                // A null lo raises ParameterDataRequest, and the handler supplies 1, so ids 1 to 3
                // give three rows.
                procedure[0] = null;
                Assert.Equal(3, actor.ExecuteStoredProcedure(procedure).DataTableResult.Rows.Count);
                Assert.Equal(new[] { "lo" }, requested);

                // A failed call rolls back and raises TransactionRollback once.
                int rollbacks = 0;
                procedure.TransactionRollback += (s, e) => rollbacks++;
                // "x" cannot be bound as an int parameter, so the call fails.
                procedure[0] = "x";
                Assert.False(actor.ExecuteStoredProcedure(procedure).Success);
                Assert.Equal(1, rollbacks);
            }
        }

        [Fact]
        public void DataObjectCreatesAndReadsThroughTheSettingsActor()
        {
            using (var items = new ItemData())
            {
                // Create goes through AddItem, and Read through ItemsBetween with both bounds 10.
                // The column is named item_name, as in the function's RETURNS TABLE.
                Assert.True(items.Create(Tuple.Create(10, "ten")));
                Assert.Equal("ten", items.Read(Tuple.Create(10, "")).Rows[0]["item_name"]);

                // "yes" and "No" are read regardless of case, and null reads as false.
                Assert.Equal(new object[] { "Y", "N", true, false, false },
                    new object[] { items.TranslateToYN(true), items.TranslateToYN(false),
                        items.TranslateFromYN("yes"), items.TranslateFromYN("No"), items.TranslateFromYN(null) });
                // The date becomes the integer of its year, month and day digits with the time
                // dropped. 0 reads back as DateTime.MinValue.
                Assert.Equal(20240305, items.TranslateToDateInteger(new DateTime(2024, 3, 5, 13, 0, 0)));
                Assert.Equal(new DateTime(2024, 3, 5), items.TranslateFromDateInteger(20240305));
                Assert.Equal(DateTime.MinValue, items.TranslateFromDateInteger(0));
            }
        }

        [Fact]
        public void TableRowReaderWalksAndReadsATable()
        {
            var table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("flag", typeof(bool));
            table.Columns.Add("small", typeof(short));
            table.Columns.Add("count", typeof(int));
            table.Columns.Add("big", typeof(long));
            table.Columns.Add("price", typeof(decimal));
            table.Columns.Add("ratio", typeof(float));
            table.Columns.Add("when", typeof(DateTime));
            table.Rows.Add("first", true, (short)7, 70, 700L, 7.5m, 0.5f, new DateTime(2024, 3, 5));
            // The second row's flag is DBNull, which ReadBoolean turns into false.
            table.Rows.Add("last", DBNull.Value, (short)8, 80, 800L, 8.5m, 1.5f, new DateTime(2025, 1, 2));

            using (var reader = new TableRowReader(table))
            {
                Assert.Equal(new object[] { "first", true, (short)7, 70, 700L, 7.5m, 0.5f, new DateTime(2024, 3, 5) },
                    new object[] { reader.ReadString(0), reader.ReadBoolean(1), reader.ReadInt16(2), reader.ReadInt32("count"),
                        reader.ReadInt64("big"), reader.ReadDecimal(5), reader.ReadSingle(6), reader.ReadDateTime(7) });
                reader.MoveNext();
                Assert.Equal(new object[] { "last", false, 8.5m, 1.5f, new DateTime(2025, 1, 2), null },
                    new object[] { reader.ReadString("name"), reader.ReadBoolean("flag"), reader.ReadDecimal("price"),
                        reader.ReadSingle("ratio"), reader.ReadDateTime("when"), reader.ReadString("nothing") });
                reader.MoveNext();
                // Moving past the last row sets Eof and leaves no current row, and MovePrevious
                // returns to the last row.
                Assert.True(reader.Eof);
                Assert.Null(reader.CurrentRow);
                reader.MovePrevious();
                Assert.Equal("last", reader.ReadString(0));
                reader.MoveFirst();
                Assert.Equal(0, reader.Position);
                reader.MoveLast();
                Assert.Equal(1, reader.Position);
            }

            using (var empty = new TableRowReader(table.Clone()))
            {
                // An empty table starts at position -1 with Eof set, and every read gives its
                // type's default value.
                Assert.True(empty.Eof);
                Assert.Equal(-1, empty.Position);
                Assert.Equal(new object[] { null, null, false, 0, 0L, 0m, 0f, DateTime.MinValue },
                    new object[] { empty.ReadString(0), empty.ReadString("name"), empty.ReadBoolean("flag"), empty.ReadInt32("count"),
                        empty.ReadInt64("big"), empty.ReadDecimal("price"), empty.ReadSingle("ratio"), empty.ReadDateTime("when") });
            }
        }
    }
}
