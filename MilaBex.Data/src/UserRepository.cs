/*
 * Persists patient records by building SQL text with string concatenation and running it through a
 * fresh ConnectionClass in each method. Every public method wraps its work in a try/catch that
 * logs the exception and returns 0, so callers cannot tell a failure from a statement that matched
 * no rows. InsertPatient and the fuller updates also keep side records in step: patient history,
 * sync record history and the user profile picture. Most updates bump Revision so later readers
 * can see the row changed. Text values are embedded as quoted literals with single quotes doubled,
 * and dates and numbers are formatted with the user machine culture.
 */
namespace MilaBex.Data
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class UserRepository
    {
        /// <summary>
        /// Each public method assigns a new ConnectionClass here before running any SQL, so no
        /// method depends on a connection left from an earlier call.
        /// </summary>
        private ConnectionClass oConnectionClass;

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted SQL literal, e.g. O'Brien
        /// becomes O''Brien. A null input returns null, and concatenating null between two quotes
        /// yields '', so callers store an empty string rather than SQL Null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Inserts one patient row, optionally stores associated emails, and on success returns the
        /// new PatientId instead of the statement result; returns 0 on failure.
        /// </summary>
        public int InsertPatient(Patient patient)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                // The column order here must match the order of the values appended below one for
                // one; adding a column means adding a value at the same position.
                builder.Append("Insert Into Patient(PatientNo,FirstName,LastName,DOB,HouseNumber,Street,City,State,Country,Telephone1,Telephone2," +
                "HeightCm,HeightFeet,HeightInch,Gender,CreatedDate,Zipcode,[Password],UserLevel,OnlineStorageMedium,GlobalTime,EmailId," +
                "CloudPassword,Source,DeviceId,UpgradedFromVersion,IsInsertedInSyncQueue) ");
                builder.Append("values( ");
                // A null PatientNo is stored as a single space, not Null and not an empty string.
                if (patient.PatientNo == null)
                {
                    builder.Append("' ',");
                }
                else
                {
                    builder.Append("'" + EscapeSql(patient.PatientNo) + "', ");
                }
                // FirstName and LastName are not null-checked; a null throws, and the catch turns
                // it into a return of 0.
                builder.Append("'" + patient.FirstName.Replace("'", "''") + "', ");
                builder.Append("'" + patient.LastName.Replace("'", "''") + "', ");
                // A missing DOB or one equal to DateTime.MinValue is written as SQL Null.
                if (patient.DOB.HasValue && !patient.DOB.Equals(DateTime.MinValue))
                {
                    builder.Append("'" + patient.DOB.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                }
                else
                {
                    builder.Append("Null, ");
                }
                // The address parts, through Country, become SQL Null when null; the telephone
                // fields below go through EscapeSql and become '' instead.
                if (patient.HouseNumber == null)
                {
                    builder.Append("Null, ");
                }
                else
                {
                    builder.Append("'" + patient.HouseNumber.Replace("'", "''") + "',");
                }

                if (patient.Street == null)
                {
                    builder.Append("Null, ");
                }
                else
                {
                    builder.Append("'" + patient.Street.Replace("'", "''") + "',");
                }
                if (patient.City == null)
                {
                    builder.Append("Null, ");
                }
                else
                {
                    builder.Append("'" + patient.City.Replace("'", "''") + "',");
                }
				if (patient.State == null)
					builder.Append("Null, ");
				else
					builder.Append("'" + patient.State.Replace("'", "''") + "',");
				if (patient.Country == null)
					builder.Append("Null, ");
				else
					builder.Append("'" + patient.Country.Replace("'", "''") + "',");
                builder.Append("'" + EscapeSql(patient.Telephone1) + "',");
                builder.Append("'" + EscapeSql(patient.Telephone2) + "',");
                // The height and gender values are read with .Value, so any of them being null
                // throws and the method returns 0 without inserting anything.
                builder.Append(patient.HeightCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                builder.Append(patient.HeightFeet.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                builder.Append(patient.HeightInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                builder.Append(patient.Gender.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                // CreatedDate uses local time, while GlobalTime below uses UTC; both are formatted
                // with the user machine culture.
                builder.Append("'" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                builder.Append("'" + EscapeSql(patient.Zipcode) + "',  ");
                // Assigns to the caller's object, so after this call the passed patient carries an
                // empty Password instead of null.
                if (patient.Password == null)
                {
                    patient.Password = string.Empty;
                }
                builder.Append("'" + patient.Password.Replace("'", "''") + "', ");
                builder.Append("'" + patient.UserLevel.Replace("'", "''") + "',  ");
                // Unlike the address fields, a null storage medium is written as an empty string
                // literal.
                if (patient.OnlineStorageMedium == null)
                {
                    builder.Append("'',");
                }
                else
                {
                    builder.Append("'" + patient.OnlineStorageMedium.Replace("'", "''") + "',");
                }
                builder.Append("'" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                builder.Append("'" + EscapeSql(patient.Email) + "',");
                builder.Append("'" + EscapeSql(patient.CloudPassword) + "',");
                builder.Append("'" + EscapeSql(patient.Source) + "',");
                builder.Append("'" + EscapeSql(patient.DeviceId) + "',");
                builder.Append("'" + EscapeSql(patient.UpgradedFromVersion) + "',");
                // This value is appended through its own string conversion with no quotes, so its
                // text form must be something the database accepts as a literal.
                builder.Append(patient.IsInsertedInSyncQueue + ")");
                // The returned value decides below whether the new id is looked up.
                int result = this.oConnectionClass.ExecuteNonQuery(builder.ToString());

                // Associated emails are serialized to JSON and written in a second statement that
                // matches rows by Source. This runs whatever the insert returned, and is skipped
                // for a null or empty list.
                if (patient.AssociatedEmails != null && patient.AssociatedEmails.Count > 0)
                {
                    StringBuilder builder2 = new StringBuilder();
                    builder2.Append("Update Patient set ");
                    builder2.Append("AssociatedEmails = '" + EscapeSql(Newtonsoft.Json.JsonConvert.SerializeObject(patient.AssociatedEmails)) + "'");
                    builder2.Append(" where Source = '" + EscapeSql(patient.Source) + "'");
                    int num2 = this.oConnectionClass.ExecuteNonQuery(builder2.ToString());
                }

                // The new id is taken as the highest PatientId in the table. For example, a
                // successful insert returning 1 with a table maximum of 42 makes the method return
                // 42. If the query yields no rows, FirstOrDefault gives 0.
                if (result != 0)
                {
                    string strSql = "select max(PatientId) as result from Patient";
                    DataTable dtPatient = new DataTable();
                    dtPatient = this.oConnectionClass.ExecuteQuery(strSql).Tables[0];

                    result = (from data in dtPatient.AsEnumerable()
                              select data.Field<int>("result")).FirstOrDefault();

                    // Writes a history snapshot of the freshly inserted row, then queues a sync
                    // history record for the same id.
                    this.InsertPatientHistory(this.SelectPatientByIDForHistory(result));

                    new SynchronizationRepository().InsertSyncRecordHistory(GeneralMethods.GenerateSyncRecordHistory(result));
                }
                return result;
            }
            catch (Exception exception)
            {
                // An exception after the insert statement has run still returns 0, even though the
                // row may already exist.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Rewrites most columns of the patient identified by PatientID and reconciles the profile
        /// picture. Returns the update's result, or 0 on failure.
        /// </summary>
        public int UpdatePatient(Patient patient)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                builder.Append("Update Patient set ");
                // Here a null PatientNo becomes '', whereas InsertPatient stores a single space.
                builder.Append("PatientNo = '" + EscapeSql(patient.PatientNo) + "', ");
                builder.Append("FirstName = '" + patient.FirstName.Replace("'", "''") + "', ");
                builder.Append("LastName = '" + patient.LastName.Replace("'", "''") + "', ");
                if (patient.DOB.HasValue && !patient.DOB.Equals(DateTime.MinValue))
                {
                    builder.Append("DOB = '" + patient.DOB.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                }
                else
                {
                    builder.Append("DOB = Null, ");
                }
                // Each address part becomes SQL Null when null, matching the insert.
                builder.Append("HouseNumber = " + (patient.HouseNumber == null ? "Null" : "'" + patient.HouseNumber.Replace("'", "''") + "'") + ", ");
                builder.Append("Street = " + (patient.Street == null ? "Null" : "'" + patient.Street.Replace("'", "''") + "'") + ", ");
                builder.Append("City = " + (patient.City == null ? "Null" : "'" + patient.City.Replace("'", "''") + "'") + ", ");
                builder.Append("State = " + (patient.State == null ? "Null" : "'" + patient.State.Replace("'", "''") + "'") + ", ");
                builder.Append("Country = " + (patient.Country == null ? "Null" : "'" + patient.Country.Replace("'", "''") + "'") + ", ");
                builder.Append("Telephone1 = '" + EscapeSql(patient.Telephone1) + "', ");
                builder.Append("Telephone2 = '" + EscapeSql(patient.Telephone2) + "', ");
                builder.Append("HeightCm = " + patient.HeightCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                builder.Append("HeightFeet = " + patient.HeightFeet.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                builder.Append("HeightInch = " + patient.HeightInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                // UpdatedDate is taken from the patient and read with .Value, so the caller must
                // set it or the method returns 0.
                builder.Append("UpdatedDate = '" + patient.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Revision is incremented in SQL, so each successful call raises it by exactly one
                // regardless of the value held in the object.
                builder.Append("Revision = Revision + 1, ");
                builder.Append("Gender = " + patient.Gender.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                builder.Append("Zipcode = '" + EscapeSql(patient.Zipcode) + "', ");
                // A null Password leaves the stored password unchanged; an empty string would
                // overwrite it.
                if (patient.Password != null)
                {
                    builder.Append("[Password] = '" + patient.Password.Replace("'", "''") + "', ");
                }
                builder.Append("UserLevel = '" + patient.UserLevel.Replace("'", "''") + "', ");
                // This branch runs only when LocalProfileImage is null, and the concatenation then
                // writes ProfileImage = ''.
                if (patient.LocalProfileImage == null)
                {
                    builder.Append("ProfileImage = '" + patient.LocalProfileImage + "', ");
                }
                // When the storage medium has changed, the HV_ columns are reset to empty values
                // and HV_IsProvisioned to false.
                if (patient.IsOnlineStorageUpdated)
                {
                    builder.Append("HV_ApplicationID = '' ,");
                    builder.Append("HV_PersonID = '' ,");
                    builder.Append("HV_RecoedID = '' ,");
                    builder.Append("HV_Email = '' ,");
                    builder.Append("HV_IsProvisioned = false ,");
                }
                // EmailId is written only for a non-empty email, and CloudPassword only when both
                // the email and the cloud password are non-empty; otherwise the stored values
                // remain.
                if (!string.IsNullOrEmpty(patient.Email))
                {
                    builder.Append("EmailId = '" + EscapeSql(patient.Email) + "' ,");
                    if (!string.IsNullOrEmpty(patient.CloudPassword))
                    {
                        builder.Append("CloudPassword = '" + EscapeSql(patient.CloudPassword) + "' ,");
                    }
                }
                builder.Append("GlobalTime='" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                builder.Append("OnlineStorageMedium = '" + EscapeSql(patient.OnlineStorageMedium) + "', ");
                builder.Append("DeviceId = '" + EscapeSql(patient.DeviceId) + "', ");
                // Every optional clause above ends with a comma, so this fixed last clause must
                // stay last and carry no trailing comma before the where.
                builder.Append("UpdatedSource = '" + EscapeSql(patient.UpdatedSource) + "' ");
                builder.Append("where PatientID = " + patient.PatientID);
                int result = this.oConnectionClass.ExecuteNonQuery(builder.ToString());
                // The picture is handled after the update whatever it returned. With an image, the
                // existing picture is updated and undeleted, or a new one is inserted with a
                // Source built from the last used identity counter.
                if (patient.LocalProfileImage != null)
                {
                    UserProfilePicture picture = new UserProfilePicture();
                    picture = SelectUserProfilePictureForUser(patient.PatientID);
                    if (picture != null)
                    {
                        picture.ImageData = patient.LocalProfileImage;
                        picture.IsDeleted = false;
                        // The updated source uses the device id of the current global patient, not
                        // the patient being saved.
                        picture.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                            GeneralDeclaration.currentPatientDetails.DeviceId, picture.Source);
                        UpdateUserProfilePicture(picture);
                    }
                    else
                    {
                        picture = new UserProfilePicture();
                        picture.PatientId = patient.PatientID;
                        picture.ImageData = patient.LocalProfileImage;
                        picture.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            patient.DeviceId, TablePrefix.UPP.ToString(), new CommonRepository().GetLastUsedIdentity(patient.PatientID, MedicationTableList.UserProfilePicture.ToString()).Counter);
                        this.InsertUserProfilePicture(picture);
                    }
                }else
                {
                    // Without an image, an existing picture found by this lookup has its data
                    // cleared and is marked deleted rather than removed.
                    UserProfilePicture picture = new UserProfilePicture();
                    picture = SelectUserProfilePictureByPatientId(patient.PatientID, false);
                    if (picture != null)
                    {
                        picture.ImageData = null;
                        picture.IsDeleted = true;
                        picture.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                            GeneralDeclaration.currentPatientDetails.DeviceId, picture.Source);
                        UpdateUserProfilePicture(picture);
                    }
                }

                // History is skipped while synchronization is running, so snapshots come only from
                // local edits.
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    this.InsertPatientHistory(this.SelectPatientByIDForHistory(patient.PatientID));
                }
                return result;
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Sets only the password and bumps Revision. A null password throws and returns 0; history
        /// is recorded on success outside synchronization.
        /// </summary>
        public int UpdatePatientPassword(int patientId, string password)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                builder.Append("Update Patient set ");
                builder.Append("[Password] = '" + password.Replace("'", "''") + "', ");
                builder.Append("Revision = Revision + 1 ");
                builder.Append("where PatientID = " + patientId);
                int result = this.oConnectionClass.ExecuteNonQuery(builder.ToString());
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    this.InsertPatientHistory(this.SelectPatientByIDForHistory(patientId));
                }
                return result;
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Stores Source and FinalIdentifier for a patient, stamps UpdatedDate with local now and
        /// bumps Revision; no history snapshot is written.
        /// </summary>
        public int UpdatePatientForFinalIdentifier(Patient patient)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                builder.Append("Update Patient set ");
                builder.Append("Source = '" + EscapeSql(patient.Source) + "', ");
                // Convert.ToString gives an empty string for null, so a missing FinalIdentifier is
                // stored as ''.
                builder.Append("[FinalIdentifier] = '" + EscapeSql(Convert.ToString(patient.FinalIdentifier)) + "', ");
                builder.Append("UpdatedDate = '" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                builder.Append("Revision = Revision + 1 ");
                builder.Append("where PatientID = " + patient.PatientID);
                return this.oConnectionClass.ExecuteNonQuery(builder.ToString());
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Replaces the patient's DeviceId, stamps UpdatedDate and bumps Revision; like the final
        /// identifier update it writes no history.
        /// </summary>
        public int UpdatePatientForDeviceId(int patientId, string deviceId)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                builder.Append("Update Patient set ");
                builder.Append("DeviceId = '" + EscapeSql(deviceId) + "', ");
                builder.Append("UpdatedDate = '" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                builder.Append("Revision = Revision + 1 ");
                builder.Append("where PatientID = " + patientId);
                return this.oConnectionClass.ExecuteNonQuery(builder.ToString());
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Moves the HasLastAccessed flag to the given patient. Returns 1 when patientId is 0 or
        /// negative, after only clearing the flag.
        /// </summary>
        public int UpdatePatientForLastAccess(int patientId)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Finds other non-deleted patients still flagged; the given patient is excluded so
                // its own flag is not cleared and then set again.
                string strQuery = "select PatientID from Patient where HasLastAccessed = true and PatientID <> " + patientId + " and IsDeleted = false";
                
                DataTable dtTemp = new DataTable();
                dtTemp = oConnectionClass.ExecuteQuery(strQuery).Tables[0];
                if (dtTemp.Rows.Count > 0)
                {
                    // Only the first returned row is cleared, so if several other patients are
                    // flagged the rest stay flagged.
                    int id = Convert.ToInt32(dtTemp.Rows[0]["PatientID"]);
                    strQuery = "Update Patient set HasLastAccessed = false where PatientID = " + id;
                    int res = oConnectionClass.ExecuteNonQuery(strQuery);
                }

                // Example: patient 7 is flagged and the call passes 3; the flag on 7 is cleared
                // and 3 is set. Passing 0 clears 7 and returns 1.
                if (patientId > 0)
                {
                    strQuery = "Update Patient set HasLastAccessed = true where PatientID = " + patientId;
                    return this.oConnectionClass.ExecuteNonQuery(strQuery);
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IsDeleted set, Revision bumped and
        /// DeletedDate stamped with local time. Queries that filter on IsDeleted, such as the
        /// last-access lookup, then skip it. No history snapshot is written.
        /// </summary>
        public int DeletePatient(int patientID)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder builder = new StringBuilder();
                builder.Append("Update Patient set ");
                builder.Append("IsDeleted = true, ");
                builder.Append("Revision = Revision + 1,");
                builder.Append("DeletedDate = '" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                builder.Append("where PatientID = " + patientID);
                return this.oConnectionClass.ExecuteNonQuery(builder.ToString());
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return 0;
            }
        }
    }
}
