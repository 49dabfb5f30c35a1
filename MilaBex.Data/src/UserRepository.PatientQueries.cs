/*
 * Loads patient records from the Patient table into Patient entities as part of the partial
 * UserRepository. Each query method puts a new ConnectionClass in the shared oConnectionClass
 * field, runs one SQL string, takes the first table of the result and maps each DataRow with
 * Field<T>, so the column names and nullability in the table must match the mapping.
 * SelectPatient, SelectPatientByID, SelectPatientByIDForHistory and SelectPatientFullName then
 * call SelectUserProfilePictureByPatientId for each patient. A non-empty stored picture replaces
 * the ProfileImage column, and the ProfilePicture and DefaultPicture flags are set to match.
 * SelectLastAccessedPatient finds one id and hands the full load to SelectPatientByID, and
 * failures in the outer try blocks are logged and returned as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MilaBex.Core.Entity;
using UserInRole = MilaBex.Core.Entity.UserInRole;
using MilaBex.Core;
using System.Data.SqlTypes;
using Newtonsoft.Json;
using static MilaBex.Core.Enums;

namespace MilaBex.Data
{
    public partial class UserRepository
    {
        /// <summary>
        /// Returns every non-deleted patient with address, health targets, height, account fields
        /// and a resolved profile picture. Roles, the e-mail fields, FinalIdentifier and
        /// AssociatedEmails are not set, because this query does not read them. Each patient costs
        /// one extra picture lookup after the main query. An empty table gives an empty list, and
        /// any error in the main query or the mapping gives null.
        /// </summary>
        public List<Patient> SelectPatient()
        {
            // The outer try covers the query and the mapping. Picture errors are caught per
            // patient further down and never reach it.
            try
            {
                // Each call replaces the shared oConnectionClass, so this method's query runs
                // through this new instance.
                oConnectionClass = new ConnectionClass();
                // Every column named in the mapping below must appear in this select list, because
                // Field<T> throws for a column the result set lacks.
                string query = "select PatientID, PatientNo, FirstName, LastName, Gender, DOB, HouseNumber, Street, City, State, Country," +
                                " Zipcode, Telephone1, Telephone2, TargetSystolic,TargetDiastolic, HeightCm, HeightFeet, HeightInch, Unit, HV_ApplicationID, HV_PersonID," +
                                " WeightKg, WeightPound, BMI, HV_RecoedID, HV_IsProvisioned, HV_Email,UserLevel, [Password], OnlineStorageMedium, ProfileImage from Patient where IsDeleted = false";
                DataTable dt = new DataTable();
                // Only the first table of the returned result is read, and it replaces the empty
                // DataTable created just before.
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Field<T> maps DBNull to null only for nullable types. PatientID and
                // HV_IsProvisioned must never be NULL in the table, or the whole list fails.
                var records = dt.AsEnumerable().Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
                    PatientNo = data.Field<string>("PatientNo"),
                    FirstName = data.Field<string>("FirstName"),
                    LastName = data.Field<string>("LastName"),
                    DOB = data.Field<DateTime?>("DOB"),
                    HouseNumber = data.Field<string>("HouseNumber"),
                    Street = data.Field<string>("Street"),
                    City = data.Field<string>("City"),
                    State = data.Field<string>("State"),
                    Country = data.Field<string>("Country"),
                    Telephone1 = data.Field<string>("Telephone1"),
                    Telephone2 = data.Field<string>("Telephone2"),
                    TargetSystolic = data.Field<int?>("TargetSystolic"),
                    TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                    HeightCm = data.Field<int?>("HeightCm"),
                    HeightFeet = data.Field<int?>("HeightFeet"),
                    HeightInch = data.Field<int?>("HeightInch"),
                    Gender = data.Field<short?>("Gender"),
                    Zipcode = data.Field<string>("Zipcode"),
                    Unit = data.Field<short?>("Unit"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    Password = data.Field<string>("Password"),
                    UserLevel = data.Field<string>("UserLevel"),
                    LocalProfileImage = data.Field<byte[]>("ProfileImage"),
                    OnlineStorageMedium = data.Field<string>("OnlineStorageMedium")
                    
                }).ToList();

                //GetProfileOfEachPatient
                if (records != null)
                {
                    // Pictures are resolved after the list is built, one
                    // SelectUserProfilePictureByPatientId call per patient. The cost grows with
                    // the number of patients: 50 patients mean 50 picture lookups after the single
                    // list query.
                    foreach (var patient in records)
                    {
                        // The try sits inside the loop, so one failing lookup does not stop the
                        // pictures of the remaining patients.
                        try
                        {
                            // A picture in the separate profile-picture store takes priority over
                            // the ProfileImage column. It replaces LocalProfileImage only when it
                            // holds at least one byte.
                            UserProfilePicture dataObj = SelectUserProfilePictureByPatientId(patient.PatientID, false);
                            // All three checks are needed. A missing record, a null ImageData or a
                            // zero-length array each fall through to the else branch and keep the
                            // column image.
                            if (dataObj != null && dataObj.ImageData != null && dataObj.ImageData.Length > 0)
                            {
                                // The stored array replaces the column bytes outright; the two
                                // images are not merged or compared.
                                patient.LocalProfileImage = dataObj.ImageData;
                                // ProfilePicture and DefaultPicture are always opposites. With a
                                // non-empty image this gives true and false.
                                patient.ProfilePicture = patient.LocalProfileImage != null ? (patient.LocalProfileImage.Length > 0) ? true : false : false;
                                patient.DefaultPicture = patient.LocalProfileImage == null ? true : (patient.LocalProfileImage.Length > 0) ? false : true;
                            }
                            else
                            {
                                // When no usable stored picture exists, the image mapped from the
                                // row is kept and the flags follow it.
                                patient.LocalProfileImage = patient.LocalProfileImage;
                                // Null or zero-length column bytes give ProfilePicture false and
                                // DefaultPicture true. For example, a 1200-byte ProfileImage gives
                                // true and false, and an empty byte array gives false and true,
                                // the same as null.
                                patient.ProfilePicture = patient.LocalProfileImage != null ? (patient.LocalProfileImage.Length > 0) ? true : false : false;
                                patient.DefaultPicture = patient.LocalProfileImage == null ? true : (patient.LocalProfileImage.Length > 0) ? false : true;
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failed picture lookup affects only this patient. It falls back to
                            // the default picture instead of failing the whole list.
                            patient.LocalProfileImage = null;
                            patient.ProfilePicture = false;
                            patient.DefaultPicture = true;
                        }
                    }
                }
                // An empty Patient table yields an empty list here, so callers can tell no
                // patients (empty list) from a failure (null).
                return records;
            }
            catch (Exception ex)
            {
                // Every failure, including a column missing from the result set or a type mismatch
                // in Field<T>, is logged and reported to the caller as null, not as an empty list.
                // Callers must handle null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Loads one non-deleted patient with roles, associated e-mails and profile picture.
        /// Returns null when no row matches or on any error.
        /// </summary>
        public Patient SelectPatientByID(int patientId)
        {
            // The tries are nested. Image read errors are caught and logged on their own, while
            // errors in the main query, the mapping, the role lookup or the JSON and Guid parsing
            // reach the outer catch.
            try
            {
                oConnectionClass = new ConnectionClass();
                // patientId is an int, so the appended text is always digits, for example "and
                // PatientID = 42". This select adds FinalIdentifier, EmailId, CloudPassword,
                // Source, DeviceId and AssociatedEmails to the SelectPatient column list, and the
                // mapping below reads each of them.
                string query = "select PatientID, PatientNo, FirstName, LastName, Gender, DOB, HouseNumber, Street, City, State, Country," +
                                " Zipcode, Telephone1, Telephone2, TargetSystolic,TargetDiastolic, HeightCm, HeightFeet, HeightInch, Unit, HV_ApplicationID, HV_PersonID," +
                                " WeightKg, WeightPound, BMI, HV_RecoedID, HV_IsProvisioned, HV_Email,UserLevel, [Password], OnlineStorageMedium, ProfileImage,FinalIdentifier,EmailId,CloudPassword,Source,DeviceId,AssociatedEmails from Patient where IsDeleted = false and PatientID = " + patientId;
                // The same id filter as the main query keeps the image lookup on the same row.
                string queryImage = "select [ProfileImage] from Patient where IsDeleted = false and PatientID = " + patientId;
                DataTable dt = new DataTable();
                // If no row matches, this table is empty and the method returns null without
                // running the image query.
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // dataImage stays null when the row has no image, when the image query fails, or
                // when the patient does not exist. It is the LocalProfileImage value before the
                // picture store is consulted.
                byte[] dataImage = null;
                // When the column is non-empty, the image query runs twice: once for the emptiness
                // test and once for the cast.
                try
                {
                    // The image is looked up only when the patient row exists, so an unknown id
                    // does not throw here.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The image is fetched separately so that a DBNull column, whose
                        // ToString() is an empty string, leaves dataImage null instead of failing
                        // the byte[] cast. Any failure here is logged and the patient still loads
                        // without an image.
                        if (!oConnectionClass.ExecuteQuery(queryImage).Tables[0].Rows[0][0].ToString().Equals(string.Empty))
                            dataImage = (byte[])oConnectionClass.ExecuteQuery(queryImage).Tables[0].Rows[0][0];
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged but not rethrown, so an image failure becomes "no column
                    // image" rather than a failed load.
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    dataImage = null;
                }
                // In the mapping, FinalIdentifier must be NULL, empty or a string the Guid
                // constructor accepts. AssociatedEmails must be NULL, empty or JSON that
                // deserializes to a list of AssociatedEmails. Any other value throws, and the
                // outer catch turns the whole call into null. FullName is FirstName + " " +
                // LastName, so Ann and Lee give "Ann Lee", and a NULL LastName gives "Ann ".
                if (dt != null && dt.Rows.Count > 0)
                {
                    // PatientID is the filter, so FirstOrDefault sees at most the rows for that
                    // one id.
                    Patient record = dt.AsEnumerable().Select(data => new Patient
                    {
                        PatientID = data.Field<int>("PatientID"),
                        PatientNo = data.Field<string>("PatientNo"),
                        FirstName = data.Field<string>("FirstName"),
                        LastName = data.Field<string>("LastName"),
                        FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                        Gender = data.Field<short?>("Gender"),
                        DOB = data.Field<DateTime?>("DOB"),
                        HouseNumber = data.Field<string>("HouseNumber"),
                        Street = data.Field<string>("Street"),
                        City = data.Field<string>("City"),
                        State = data.Field<string>("State"),
                        Country = data.Field<string>("Country"),
                        Zipcode = data.Field<string>("Zipcode"),
                        Telephone1 = data.Field<string>("Telephone1"),
                        Telephone2 = data.Field<string>("Telephone2"),
                        TargetSystolic = data.Field<int?>("TargetSystolic"),
                        TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                        HeightCm = data.Field<int?>("HeightCm"),
                        HeightFeet = data.Field<int?>("HeightFeet"),
                        HeightInch = data.Field<int?>("HeightInch"),
                        Unit = data.Field<short?>("Unit"),
                        HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                        HV_PersonID = data.Field<string>("HV_PersonID"),
                        HV_RecordID = data.Field<string>("HV_RecoedID"),
                        HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                        HV_Email = data.Field<string>("HV_Email"),
                        Password = data.Field<string>("Password"),
                        UserLevel = data.Field<string>("UserLevel"),
                        CloudPassword = data.Field<string>("CloudPassword"),
                        LocalProfileImage = dataImage,
                        OnlineStorageMedium = data.Field<string>("OnlineStorageMedium"),
                        FinalIdentifier = string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) || string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) ? Guid.Empty :
                                                                   new Guid(data.Field<string>("FinalIdentifier")),
                        UserRoles = new List<UserInRole>(),
                        DeviceId = data.Field<string>("DeviceId"),
                        Source = data.Field<string>("Source"),
                        Email = data.Field<string>("EmailId"),
                        AssociatedEmails = data.Field<string>("AssociatedEmails") == string.Empty || data.Field<string>("AssociatedEmails") == null ? null : JsonConvert.DeserializeObject<List<AssociatedEmails>>(data.Field<string>("AssociatedEmails")),
                    }).FirstOrDefault();
                    //Roles
                    record.UserRoles = GetUserInRoleByPatientID(patientId);

                    //GetProfileOfEachPatient
                    if (record != null)
                    {
                        // Roles are already loaded at this point, and a picture failure below
                        // leaves them in place.
                        try
                        {
                            // This runs after the separately fetched column image, so a non-empty
                            // stored picture overrides it.
                            UserProfilePicture dataObj = SelectUserProfilePictureByPatientId(record.PatientID, false);
                            // A stored record with an empty ImageData array counts as no picture,
                            // so the column image held from dataImage survives.
                            if (dataObj != null && dataObj.ImageData != null && dataObj.ImageData.Length > 0)
                            {
                                record.LocalProfileImage = dataObj.ImageData;
                                record.ProfilePicture = record.LocalProfileImage != null ? (record.LocalProfileImage.Length > 0) ? true : false : false;
                                record.DefaultPicture = record.LocalProfileImage == null ? true : (record.LocalProfileImage.Length > 0) ? false : true;
                            }
                            else
                            {
                                // With no usable stored picture, the image from the separate
                                // ProfileImage query stays, and the flags follow it: null gives
                                // false and true.
                                record.LocalProfileImage = record.LocalProfileImage;
                                record.ProfilePicture = record.LocalProfileImage != null ? (record.LocalProfileImage.Length > 0) ? true : false : false;
                                record.DefaultPicture = record.LocalProfileImage == null ? true : (record.LocalProfileImage.Length > 0) ? false : true;
                            }

                        }
                        catch (Exception ex)
                        {
                            // A picture failure keeps the patient but clears the image.
                            record.LocalProfileImage = null;
                            record.ProfilePicture = false;
                            record.DefaultPicture = true;
                        }
                    }
                    //End GetProfileOfEachPatient
                    return record;
                }
                else
                {
                    // An id with no non-deleted row, including a deleted patient, returns null
                    // without any role or picture lookup.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Errors from GetUserInRoleByPatientID, JSON parsing or Guid parsing end here too.
                // A caller therefore gets null for both a missing patient and a failed load and
                // cannot tell them apart.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the first non-deleted patient whose EmailId matches exactly. Returns null when
        /// there is no match or on error. Profile pictures and roles are not loaded here.
        /// </summary>
        public Patient SelectPatientByEmailId(string email)
        {
            // Unlike SelectPatientByID, this method reads no roles, Source, DeviceId or
            // AssociatedEmails, and it does not set LocalProfileImage or the picture flags.
            try
            {
                oConnectionClass = new ConnectionClass();
                // Single quotes in the value are doubled so that it stays inside the SQL string
                // literal: O'Neil becomes 'O''Neil'. A null email becomes an empty string, so it
                // matches only rows whose EmailId is an empty string, never rows where EmailId is
                // NULL.
                string query = "select PatientID, PatientNo, FirstName, LastName, Gender, DOB, HouseNumber, Street, City, State, Country," +
                                " Zipcode, Telephone1, Telephone2, TargetSystolic,TargetDiastolic, HeightCm, HeightFeet, HeightInch, Unit, HV_ApplicationID, HV_PersonID," +
                                " WeightKg, WeightPound, BMI, HV_RecoedID, HV_IsProvisioned, HV_Email,UserLevel, [Password], OnlineStorageMedium, ProfileImage,FinalIdentifier,EmailId,CloudPassword from Patient where IsDeleted = false and EmailId = '" + (email ?? string.Empty).Replace("'", "''") + "'";
                DataTable dt = new DataTable();
                // An empty result makes FirstOrDefault return null, the same value the catch
                // returns on error.
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // When several rows share the e-mail, the database's row order decides which one
                // is returned.
                return dt.AsEnumerable().Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
                    PatientNo = data.Field<string>("PatientNo"),
                    FirstName = data.Field<string>("FirstName"),
                    LastName = data.Field<string>("LastName"),
                    DOB = data.Field<DateTime?>("DOB"),
                    HouseNumber = data.Field<string>("HouseNumber"),
                    Street = data.Field<string>("Street"),
                    City = data.Field<string>("City"),
                    State = data.Field<string>("State"),
                    Country = data.Field<string>("Country"),
                    Telephone1 = data.Field<string>("Telephone1"),
                    Telephone2 = data.Field<string>("Telephone2"),
                    TargetSystolic = data.Field<int?>("TargetSystolic"),
                    TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                    HeightCm = data.Field<int?>("HeightCm"),
                    HeightFeet = data.Field<int?>("HeightFeet"),
                    HeightInch = data.Field<int?>("HeightInch"),
                    Gender = data.Field<short?>("Gender"),
                    Zipcode = data.Field<string>("Zipcode"),
                    Unit = data.Field<short?>("Unit"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    Password = data.Field<string>("Password"),
                    UserLevel = data.Field<string>("UserLevel"),
                    OnlineStorageMedium = data.Field<string>("OnlineStorageMedium"),
                    FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                    FinalIdentifier = string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) || string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) ? Guid.Empty :
                                                                   new Guid(data.Field<string>("FinalIdentifier")),
                    CloudPassword = data.Field<string>("CloudPassword"),
                    Email = data.Field<string>("EmailId")
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Errors such as a malformed FinalIdentifier in the matched row are logged and
                // reported as null, just like a missing match.
                return null;
            }
        }

        /// <summary>
        /// Returns every non-deleted patient without pictures or roles. This is lighter than
        /// SelectPatient but includes the e-mail and identifier fields.
        /// </summary>
        public List<Patient> GetAllPatientList()
        {
            // A single row with a malformed FinalIdentifier or AssociatedEmails value throws
            // inside ToList. The whole result then becomes null, not a shorter list.
            try
            {
                oConnectionClass = new ConnectionClass();
                // This list carries AssociatedEmails and EmailId, which SelectPatient lacks, but
                // it sets neither LocalProfileImage nor the picture flags.
                string query = "select PatientID, PatientNo, FirstName, LastName, Gender, DOB, HouseNumber, Street, City, State, Country," +
                                " Zipcode, Telephone1, Telephone2, TargetSystolic,TargetDiastolic, HeightCm, HeightFeet, HeightInch, Unit, HV_ApplicationID, HV_PersonID," +
                                " WeightKg, WeightPound, BMI, HV_RecoedID, HV_IsProvisioned, HV_Email,UserLevel, [Password], OnlineStorageMedium, ProfileImage,FinalIdentifier,EmailId,CloudPassword,AssociatedEmails from Patient where IsDeleted = false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Rows come back in whatever order the database returns them, because the query
                // has no order by and nothing here sorts them.
                return dt.AsEnumerable().Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
                    PatientNo = data.Field<string>("PatientNo"),
                    FirstName = data.Field<string>("FirstName"),
                    LastName = data.Field<string>("LastName"),
                    Gender = data.Field<short?>("Gender"),
                    DOB = data.Field<DateTime?>("DOB"),
                    HouseNumber = data.Field<string>("HouseNumber"),
                    Street = data.Field<string>("Street"),
                    City = data.Field<string>("City"),
                    State = data.Field<string>("State"),
                    Country = data.Field<string>("Country"),
                    Zipcode = data.Field<string>("Zipcode"),
                    Telephone1 = data.Field<string>("Telephone1"),
                    Telephone2 = data.Field<string>("Telephone2"),
                    TargetSystolic = data.Field<int?>("TargetSystolic"),
                    TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                    HeightCm = data.Field<int?>("HeightCm"),
                    HeightFeet = data.Field<int?>("HeightFeet"),
                    HeightInch = data.Field<int?>("HeightInch"),
                    Unit = data.Field<short?>("Unit"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    Password = data.Field<string>("Password"),
                    UserLevel = data.Field<string>("UserLevel"),
                    OnlineStorageMedium = data.Field<string>("OnlineStorageMedium"),
                    AssociatedEmails = data.Field<string>("AssociatedEmails") == string.Empty || data.Field<string>("AssociatedEmails") == null ? null : JsonConvert.DeserializeObject<List<AssociatedEmails>>(data.Field<string>("AssociatedEmails")),
                    FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                    FinalIdentifier = string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) || string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) ? Guid.Empty :
                                                                   new Guid(data.Field<string>("FinalIdentifier")),
                    CloudPassword = data.Field<string>("CloudPassword"),
                    Email = data.Field<string>("EmailId")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Unlike SelectPatientByID, this has no IsDeleted filter, so deleted patients can still be
        /// loaded for history views.
        /// </summary>
        public Patient SelectPatientByIDForHistory(int patientId)
        {
            // A missing row does not end this method early. The image query fails on Rows[0] and
            // is logged, and the main mapping then sees an empty table.
            try
            {
                oConnectionClass = new ConnectionClass();
                // select * must still return every column named in the mapping below, or Field<T>
                // throws.
                string query = "select * from Patient where   PatientID = " + patientId;
                // Like the main query, this image query ignores IsDeleted, so a deleted patient's
                // column image is still read.
                string queryImage = "select [ProfileImage] from Patient where  PatientID = " + patientId;
                DataTable dt = new DataTable();
                // Because the query selects all columns, a column added to the Patient table is
                // fetched here with no change, but only the columns named in the mapping are read.
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Starts null, so a NULL or unreadable ProfileImage leaves the record without a
                // column image.
                byte[] dataImage = null;
                // The emptiness test and the cast each run the image query, so a patient with a
                // column image costs two extra queries.
                try
                {
                    // Rows[0] throws when no row matches the id, and the catch below turns that
                    // into a null image. The patient query itself still runs.
                    if (!oConnectionClass.ExecuteQuery(queryImage).Tables[0].Rows[0][0].ToString().Equals(string.Empty))
                        dataImage = (byte[])oConnectionClass.ExecuteQuery(queryImage).Tables[0].Rows[0][0];
                }
                catch (Exception ex)
                {
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    dataImage = null;
                }
                // UserLevel is not mapped from the row. FullName, Email, DeviceId, UserRoles and
                // AssociatedEmails are not set here, so history callers get only the listed fields
                // plus the picture.
                Patient record = dt.AsEnumerable().Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
                    PatientNo = data.Field<string>("PatientNo"),
                    FirstName = data.Field<string>("FirstName"),
                    LastName = data.Field<string>("LastName"),
                    Gender = data.Field<short?>("Gender"),
                    DOB = data.Field<DateTime?>("DOB"),
                    HouseNumber = data.Field<string>("HouseNumber"),
                    Street = data.Field<string>("Street"),
                    City = data.Field<string>("City"),
                    State = data.Field<string>("State"),
                    Country = data.Field<string>("Country"),
                    Zipcode = data.Field<string>("Zipcode"),
                    Telephone1 = data.Field<string>("Telephone1"),
                    Telephone2 = data.Field<string>("Telephone2"),
                    TargetSystolic = data.Field<int?>("TargetSystolic"),
                    TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                    HeightCm = data.Field<int?>("HeightCm"),
                    HeightFeet = data.Field<int?>("HeightFeet"),
                    HeightInch = data.Field<int?>("HeightInch"),
                    Unit = data.Field<short?>("Unit"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    Password = data.Field<string>("Password"),
                    CloudPassword = data.Field<string>("CloudPassword"),
                    Source = data.Field<string>("Source"),
                    LocalProfileImage = dataImage,
                    OnlineStorageMedium = data.Field<string>("OnlineStorageMedium"),
                    FinalIdentifier = string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) || string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) ? Guid.Empty :
                                                                   new Guid(data.Field<string>("FinalIdentifier"))
                }).FirstOrDefault();
                // History views always show the patient with Advanced level, whatever is stored
                // in UserLevel.
                record.UserLevel = UserLevel.Advanced.ToString();

                //GetProfileOfEachPatient
                if (record != null)
                {
                    try
                    {
                        // The picture lookup receives only the id; the patient's deleted state is
                        // not passed to it.
                        UserProfilePicture dataObj = SelectUserProfilePictureByPatientId(record.PatientID, false);
                        // A non-empty stored image wins over the ProfileImage column, the same
                        // priority the other patient loaders use.
                        if (dataObj != null && dataObj.ImageData != null && dataObj.ImageData.Length > 0)
                        {
                            record.LocalProfileImage = dataObj.ImageData;
                            record.ProfilePicture = record.LocalProfileImage != null ? (record.LocalProfileImage.Length > 0) ? true : false : false;
                            record.DefaultPicture = record.LocalProfileImage == null ? true : (record.LocalProfileImage.Length > 0) ? false : true;
                        }
                        else
                        {
                            // Keeps the column image from queryImage. For a patient with no
                            // picture anywhere, this gives ProfilePicture false and DefaultPicture
                            // true.
                            record.LocalProfileImage = record.LocalProfileImage;
                            record.ProfilePicture = record.LocalProfileImage != null ? (record.LocalProfileImage.Length > 0) ? true : false : false;
                            record.DefaultPicture = record.LocalProfileImage == null ? true : (record.LocalProfileImage.Length > 0) ? false : true;
                        }

                    }
                    catch (Exception ex)
                    {
                        // A picture failure keeps the history record but shows it with the default
                        // picture.
                        record.LocalProfileImage = null;
                        record.ProfilePicture = false;
                        record.DefaultPicture = true;
                    }
                }
                //End GetProfileOfEachPatient

                return record;
            }
            catch (Exception ex)
            {
                // Failures in the main query, the Guid parse or the mapping are logged here and
                // returned as null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Builds the patient picker list. The rows are sorted by first name, then last name, in
        /// memory, which replaces the SQL order by PatientID.
        /// </summary>
        public List<Patient> SelectPatientFullName()
        {
            // A row with a NULL HasLastAccessed or HV_IsProvisioned, or an unparseable
            // FinalIdentifier, makes Field<T> or the Guid constructor throw. The whole list then
            // comes back as null.
            try
            {
                oConnectionClass = new ConnectionClass();
                // OrderBy and ThenBy are stable, so the PatientID order only settles ties where
                // both names are equal. Rows returned as (1, Ann, Lee), (2, Ann, Bo), (3, Ann,
                // Lee) come out as 2, 1, 3.
                string query = "select PatientID, FirstName, LastName, Password, Gender, ProfileImage,HasLastAccessed,HV_ApplicationID, HV_PersonID, HV_RecoedID, HV_IsProvisioned, HV_Email, HeightCm, HeightFeet, HeightInch, CloudPassword, DeviceId, EmailId, FinalIdentifier from Patient where IsDeleted = false order by PatientID";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Only a Gender equal to Gender.Male converted to short picks the male icons; NULL
                // or any other value picks the female ones. With the default string comparison, a
                // NULL FirstName sorts before any name. The flags here come from the ProfileImage
                // column alone.
                var records = dt.AsEnumerable().OrderBy(data => data.Field<string>("FirstName")).ThenBy(data => data.Field<string>("LastName")).Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
                    LocalProfileImage = data.Field<byte[]>("ProfileImage"),
                    DefaultPatientImage = (data.Field<short?>("Gender") == Convert.ToInt16(Gender.Male)) ? @"/Images\icon_profile_hover.png" : @"/Images\icon_profile_hover_female.png",
                    PatientImage = (data.Field<short?>("Gender") == Convert.ToInt16(Gender.Male)) ? @"/Images\icon_profile.png" : @"/Images\icon_profile_female.png",
                    FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                    Password = data.Field<string>("Password"),
                    ProfilePicture = data.Field<byte[]>("ProfileImage") != null ? (data.Field<byte[]>("ProfileImage").Length > 0) ? true : false : false,
                    DefaultPicture = data.Field<byte[]>("ProfileImage") == null ? true : (data.Field<byte[]>("ProfileImage").Length > 0) ? false : true,
                    HasLastAccessed = data.Field<bool>("HasLastAccessed"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    HeightCm = data.Field<int?>("HeightCm"),
                    HeightFeet = data.Field<int?>("HeightFeet"),
                    HeightInch = data.Field<int?>("HeightInch"),
                    CloudPassword = data.Field<string>("CloudPassword"),
                    DeviceId = data.Field<string>("DeviceId"),
                    Email = data.Field<string>("EmailId"),
                    FinalIdentifier = string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) || string.IsNullOrEmpty(data.Field<string>("FinalIdentifier")) ? Guid.Empty :
                                                                   new Guid(data.Field<string>("FinalIdentifier")),
                }).ToList();

                // Display names are cut to a length of 16 with "..." appended by HelperMethods, so
                // the picker width stays fixed. FullName itself stays whole.
                foreach (Patient viewFullName in records)
                	viewFullName.FullNameToDisplay = HelperMethods.GetSpecificLengthString(viewFullName.FullName, 16, "...");

                //GetProfileOfEachPatient
                if (records != null)
                {
                    // Runs after FullNameToDisplay is set, so this pass changes only the image and
                    // the two flags.
                    foreach (var patient in records)
                    {
                        try
                        {
                            // This overrides the ProfileImage column picture whenever the picture
                            // store has a non-empty image. It makes one extra lookup per patient.
                            UserProfilePicture dataObj = SelectUserProfilePictureByPatientId(patient.PatientID, false);
                            // The stored image replaces the column image only when it holds at
                            // least one byte.
                            if (dataObj != null && dataObj.ImageData != null && dataObj.ImageData.Length > 0)
                            {
                                patient.LocalProfileImage = dataObj.ImageData;
                                patient.ProfilePicture = patient.LocalProfileImage != null ? (patient.LocalProfileImage.Length > 0) ? true : false : false;
                                patient.DefaultPicture = patient.LocalProfileImage == null ? true : (patient.LocalProfileImage.Length > 0) ? false : true;
                            }
                            else
                            {
                                // In this branch the image and both flags keep the values computed
                                // from the ProfileImage column in the mapping, so a zero-byte
                                // column image still reads as no profile picture.
                                patient.LocalProfileImage = patient.LocalProfileImage;
                                patient.ProfilePicture = patient.ProfilePicture;
                                patient.DefaultPicture = patient.DefaultPicture;
                            }

                        }
                        catch (Exception ex)
                        {
                            // The fallback applies to this patient only, and the rest of the list
                            // keeps its pictures.
                            patient.LocalProfileImage = null;
                            patient.ProfilePicture = false;
                            patient.DefaultPicture = true;
                        }
                    }
                }
                
                // An empty table gives an empty list; otherwise the sorted order and the display
                // names are kept.
                return records;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the patient flagged HasLastAccessed. If several rows carry the flag, the first
        /// returned row wins.
        /// </summary>
        public Patient SelectLastAccessedPatient()
        {
            // The outer try also covers the call to SelectPatientByID, although that method
            // catches its own errors and returns null.
            try
            {
                // With no flagged patient this returns an empty Patient, not null. Null means an
                // error, or that SelectPatientByID found nothing.
                Patient selectedPatient = new Patient();
                // SelectPatientByID later replaces oConnectionClass with its own instance. This
                // method reads its table before that call and does not use the field afterwards.
                oConnectionClass = new ConnectionClass();
                // Only the id is read. With no flagged, non-deleted row the table is empty, and
                // the default Patient created above is returned.
                string query = "select PatientID from Patient where HasLastAccessed = true and IsDeleted = false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // For example, if rows with ids 7 and 12 come back, only 7, the first row, is
                // loaded.
                if (dt.Rows.Count > 0)
                {
                    // Convert.ToInt32 accepts whatever integer type the provider returns for
                    // PatientID.
                    int patientId = Convert.ToInt32(dt.Rows[0]["PatientID"]);
                    // Reloading by id brings in roles, pictures and the extra fields that this
                    // one-column query lacks.
                    selectedPatient = SelectPatientByID(patientId);
                }
                // The result is the new empty Patient, the full record from SelectPatientByID, or
                // null when that method found nothing or failed.
                return selectedPatient;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }            
        }
    }
}
