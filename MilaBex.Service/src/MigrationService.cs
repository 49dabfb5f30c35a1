/*
 * Holds a data migration repository instance and defines no methods.
 */
using MilaBex.Core.Entity;
using MilaBex.Data;

namespace MilaBex.Service
{
    public class MigrationService
    {
        DataMigrationRepository oDataMigrationRepository = new DataMigrationRepository();
    }
}
