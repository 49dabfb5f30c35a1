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
        /// When there is no Easyfit database at easyfitDatabasePath there is nothing to import.
        /// </summary>
        public void EasyfitMigartion(CultureInfo cultureInfo, string easyfitDatabasePath, string tempDatabasePath, string dataBasePath)
        {
            new DataMigrationRepository().ExportAccessData(cultureInfo, easyfitDatabasePath, dataBasePath, tempDatabasePath, Enums1.MigrationMode.DataMigrationMode.ToString());
        }
    }
}
