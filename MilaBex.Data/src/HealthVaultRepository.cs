using System;
using System.Text;
using MilaBex.Core.Entity;
using MilaBex.Core;
using System.Linq;
using System.Data;

namespace MilaBex.Data
{
    /// <summary>
    /// Reads and writes the HealthVault columns of Patient and the ApplicationId of OnlineStorage
    /// by building SQL text and running it through ConnectionClass. Each public method creates its
    /// own ConnectionClass, and any exception is logged and swallowed, returning 0, Guid.Empty or
    /// nothing instead.
    /// </summary>
    public class HealthVaultRepository
    {
        #region Declaration

        /// <summary>
        /// Each method replaces this with a new instance before querying, so the instance made in
        /// the constructor is not the one queries run on.
        /// </summary>
        private ConnectionClass oConnectionClass;
        #endregion

        #region Constructor

        /// <summary>
        /// Initialize new instance of HealthVaultRepository
        /// </summary>
        public HealthVaultRepository()
        {
            this.oConnectionClass = new ConnectionClass();
        }

        #endregion

        #region Public Methods   

        /// <summary>
        /// Update healthVaults information based on user
        /// </summary>
        public int UpdatePatientForHV(Patient hvUser)
        {
            // A null patient, or a PatientID of 0 or less, writes nothing and returns 0, the same
            // value returned after a logged exception.
            if (hvUser != null && hvUser.PatientID > 0)
            {
                try
                {
                    oConnectionClass = new ConnectionClass();
                    var sbQuery = new StringBuilder();

                    sbQuery.Append("Update Patient set ");
                  
                    sbQuery.Append("HV_ApplicationID = '" + HelperMethods.GetEmptyGUIDIfNull(hvUser.HV_ApplicationID) + "', ");
                    sbQuery.Append("HV_PersonID = '" + HelperMethods.GetEmptyGUIDIfNull(hvUser.HV_PersonID) + "', ");
                    sbQuery.Append("HV_RecoedID = '" + HelperMethods.GetEmptyGUIDIfNull(hvUser.HV_RecordID) + "', ");
                    // Concatenating a bool writes its ToString text, so the SQL holds True or
                    // False.
                    sbQuery.Append("HV_IsProvisioned = " + hvUser.HV_IsProvisioned + ", ");
                    // The update raises Revision by one each time it runs, so repeated saves of
                    // the same values still change the row.
                    sbQuery.Append("Revision= Revision + 1, ");
                    sbQuery.Append("HV_Email = '" + (hvUser.HV_Email ?? string.Empty).Replace("'", "''") + "' ");
                    sbQuery.Append("where PatientID = " + hvUser.PatientID);
                    // The caller gets whatever ExecuteNonQuery returns.
                    return oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
                }
                catch (Exception ex)
                {
                    // The error goes to the log file named in GeneralDeclaration, and the caller
                    // sees 0.
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Remove healthVaults information based on user
        /// </summary>
        public void RemoveHealthVaultInformation(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                var sbQuery = new StringBuilder();

                sbQuery.Append("Update Patient set ");
                // The three IDs are cleared to empty strings, whereas UpdatePatientForHV writes
                // the value returned by GetEmptyGUIDIfNull.
                sbQuery.Append("HV_ApplicationID = '', ");
                sbQuery.Append("HV_PersonID = '', ");
                sbQuery.Append("HV_RecoedID = '', ");
                sbQuery.Append("HV_IsProvisioned = " + false + ", ");
                sbQuery.Append("Revision= Revision + 1, ");
                sbQuery.Append("HV_Email = ''");
                // Only this patient's row is reset, and patientId is not range-checked the way
                // UpdatePatientForHV checks PatientID.
                sbQuery.Append("where PatientID = " + patientId);
                oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller cannot tell whether the reset happened.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }

        /// <summary>
        /// Get ApplicationId from OnlineStorage table
        /// </summary>
        public Guid GetHealthVaultApplicationId()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string sSelectQuery = "select ApplicationId From OnlineStorage";
                DataTable dtStoredData = new DataTable();
                // Only the first result table is read. If ExecuteQuery throws or returns no
                // tables, the catch returns Guid.Empty.
                dtStoredData = oConnectionClass.ExecuteQuery(sSelectQuery).Tables[0];
                // Takes ApplicationId from the first row as a string. FirstOrDefault gives null
                // when the table has no rows.
                string hvApplicationId = dtStoredData.AsEnumerable().
                    Select(data => data.Field<string>("ApplicationId")).
                    FirstOrDefault();
                // The string, or null, is turned into the Guid that is returned.
                return HelperMethods.GetEmptyGUIDIfNull(hvApplicationId);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Create health vault applicationid
        /// </summary>
        public int CreateHealthVaultApplicationId(Guid HVApplicationId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                var sbQuery = new StringBuilder();
                sbQuery.Append("Update OnlineStorage set ");
                // With no where clause, every OnlineStorage row gets this id. The Guid is written
                // in its default hyphenated 8-4-4-4-12 hex form.
                sbQuery.Append("ApplicationId = '" + HVApplicationId + "' ");
                return oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// to remove all users healthvault information in the database
        /// </summary>
        public void RemoveHealthVaultInformationForAllUsers()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                var sbQuery = new StringBuilder();

                // This builds the same reset as RemoveHealthVaultInformation, but with no where
                // clause, so it applies to every Patient row.
                sbQuery.Append("Update Patient set ");
                sbQuery.Append("HV_ApplicationID = '', ");
                sbQuery.Append("HV_PersonID = '', ");
                sbQuery.Append("HV_RecoedID = '', ");
                sbQuery.Append("HV_IsProvisioned = " + false + ", ");
                sbQuery.Append("Revision= Revision + 1, ");
                sbQuery.Append("HV_Email = ''");
                oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);

            }
        }
        #endregion
    }
}
