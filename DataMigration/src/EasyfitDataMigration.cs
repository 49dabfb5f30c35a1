using System.Data.OleDb;
using System.Globalization;

namespace DataMigration
{
    /// <summary>
    /// Imports the database of the older program (Easyfit, version 2.x) into the temp database of
    /// the startup migration, the same way an older database of this program is migrated.
    /// </summary>
    public class EasyfitDataMigration
    {
        /// <summary>
        /// When there is no Easyfit database at easyfitDatabasePath there is nothing to import. Only a
        /// temp database without users takes Easyfit's: after a later upgrade they are among the migrated users.
        /// </summary>
        public void EasyfitMigartion(CultureInfo cultureInfo, string easyfitDatabasePath, string tempDatabasePath, string dataBasePath)
        {
            OleDbConnection tempDatabase = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + tempDatabasePath + ";Persist Security Info=True; Jet OLEDB:Database Password=" + DataMigrationDefaultValues.password);
            tempDatabase.Open();
            int? users = new DataMigrationRepository().GetTableData(tempDatabase, Enums1.tableName.Patient.ToString())?.Rows.Count;
            tempDatabase.Close();
            if (users == 0)
                new DataMigrationRepository().ExportAccessData(cultureInfo, easyfitDatabasePath, dataBasePath, tempDatabasePath, Enums1.MigrationMode.DataMigrationMode.ToString());
        }
    }
}
