/*
 * Gives each test instance its own temporary folder and database path, points the shared
 * connection string at it and sets a 24-hour machine culture; Dispose removes the folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using MilaBex.Core;
using MilaBex.Data;
using Xunit;

// The repositories share ConnectionClass.strConnectionString, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MilaBex.Tests
{
    /// <summary>
    /// Points the program at a fresh database made from the shipped schema, with the culture App.OnStartup sets.
    /// </summary>
    public abstract class TestDatabase : IDisposable
    {
        protected readonly string DatabaseFolder;
        protected readonly string DatabasePath;

        protected TestDatabase()
        {
            // The culture is cloned because the current culture can be read-only, and setting its
            // formats would then throw.
            CultureInfo machineCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            machineCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            machineCulture.DateTimeFormat.TimeSeparator = ":";
            GeneralDeclaration.UserMachineCultureInfo = machineCulture;
            // A new GUID in "N" form (32 hex digits) keeps each instance's files apart.
            DatabaseFolder = Path.Combine(Path.GetTempPath(), "MilaBexTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DatabaseFolder);
            DatabasePath = Path.Combine(DatabaseFolder, "Evmeria.mdb");
            // This is static, so it is the setting that stops tests from running in parallel.
            ConnectionClass.strConnectionString = ConnectionStringFor(DatabasePath);
        }

        protected static string ConnectionStringFor(string path)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=True; Jet OLEDB:Database Password=";
        }

        public void Dispose()
        {
            // An IOException, such as a file still being held open, leaves the folder behind
            // instead of failing the test.
            try { Directory.Delete(DatabaseFolder, true); } catch (IOException) { }
        }
    }
}
