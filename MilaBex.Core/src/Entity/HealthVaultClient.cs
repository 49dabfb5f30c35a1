namespace MilaBex.Core.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Configuration;

    using Microsoft.Health;
    using Microsoft.Health.ItemTypes;
    using System.Data;

    /// <summary>
    /// Provides information about the HealthVault Client Connection
    /// </summary>
    public class HealthVaultClient
    {
        /// <summary>
        /// Gets or sets HealthClientApplication.
        /// </summary>
        /// <value>
        /// The health client application.
        /// </value>
        public HealthClientApplication HealthClientApplication { get; set; }
        /// <summary>
        /// Gets or sets master application identifier.
        /// </summary>
        /// <value>
        /// The master application identifier.
        /// </value>
        public Guid masterApplicationId { get; set; }
        /// <summary>
        /// Gets or sets application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public Guid applicationId { get; set; }
        /// <summary>
        /// Gets or sets person identifier.
        /// </summary>
        /// <value>
        /// The person identifier.
        /// </value>
        public Guid PersonId { get; set; }
        /// <summary>
        /// Gets or sets record identifier.
        /// </summary>
        /// <value>
        /// The record identifier.
        /// </value>
        public Guid RecordId { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is provisioned.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is provisioned; otherwise, <c>false</c>.
        /// </value>
        public bool IsProvisioned { get; set; }

        /// <summary>
        /// Gets or sets the blood pressure measurements.
        /// </summary>
        /// <value>
        /// The blood pressure measurements.
        /// </value>
        public List<Measurements> BloodPressureMeasurements { get; set; }
        /// <summary>
        /// Gets or sets the scale measurements.
        /// </summary>
        /// <value>
        /// The scale measurements.
        /// </value>
        public List<ScaleMeasurement> ScaleMeasurements { get; set; }
        /// <summary>
        /// Gets or sets the glucose measurements.
        /// </summary>
        /// <value>
        /// The glucose measurements.
        /// </value>
        public List<GlucoseMeasurement> GlucoseMeasurements { get; set; }
        /// <summary>
        /// Gets or sets the Medications.
        /// </summary>
        /// <value>
        /// The Medications.
        /// </value>
        public List<Medication> MedicationsList { get; set; }
        /// <summary>
        /// Gets or sets the Activity &amp; Sports.
        /// </summary>
        /// <value>
        /// The Activity &amp; Sports measurements.
        /// </value>
        public List<ASMeasurements> ASList { get; set; }

        /// <summary>
        /// To Hold Message To Display on Client Application
        /// </summary>
        public string MessageToDisplay { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HealthVaultClient" /> class.
        /// </summary>
        public HealthVaultClient()
        {
            // Throws if the MasterApplicationId setting is missing or is not a GUID.
            this.masterApplicationId = new Guid(ConfigurationManager.AppSettings["MasterApplicationId"].ToString());
            this.applicationId = GeneralDeclaration.HV_ApplicationId;
            this.PersonId = HelperMethods.GetEmptyGUIDIfNull(GeneralDeclaration.currentPatientDetails.HV_PersonID);
            this.RecordId = HelperMethods.GetEmptyGUIDIfNull(GeneralDeclaration.currentPatientDetails.HV_RecordID);
            // These values come from the current patient, so an instance reflects the patient
            // selected when it was constructed.
            this.IsProvisioned = GeneralDeclaration.currentPatientDetails.HV_IsProvisioned;

            // The client application is created only when both service URLs are set. Otherwise
            // HealthClientApplication stays null and every method that uses it throws
            // NullReferenceException.
            if (!string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.ShellURL) && !string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.HealthServiceURL))
                this.HealthClientApplication = HealthClientApplication.Create(applicationId, masterApplicationId, new Uri(GeneralDeclaration.onlineStorage.ShellURL),
                    new Uri(GeneralDeclaration.onlineStorage.HealthServiceURL));
        }

        /// <summary>
        /// Gets the application info from health vault.
        /// </summary>
        /// <returns>application configuration from health vault.</returns>
        public ApplicationInfo GetApplicationInfo()
        {
            return this.HealthClientApplication.GetApplicationInfo();
        }

        /// <summary>
        /// Starts application creation process.
        /// </summary>
        public void StartApplicationCreationProcess()
        {
            this.HealthClientApplication.StartApplicationCreationProcess();
        }

        /// <summary>
        /// Checks the authorization status for a health vault user.
        /// </summary>
        /// <returns>
        /// if user is authorized for the application returns true else returns false.
        /// </returns>
        public bool CheckPersonAuthorizarion()
        {
            List<PersonInfo> authorizedPeople = null;

            // Only looks for a record to link when no person is stored yet. The null and empty
            // checks must come first, because new Guid throws on null or empty text. A non-empty
            // malformed ID still throws FormatException here.
            if (GeneralDeclaration.currentPatientDetails.HV_PersonID == null || GeneralDeclaration.currentPatientDetails.HV_PersonID == string.Empty ||
                new Guid(GeneralDeclaration.currentPatientDetails.HV_PersonID) == Guid.Empty)
            {
                int count = 0;
                var profiles = GeneralDeclaration.HVPatientDetails.Where(data => data.PersonId != Guid.Empty).ToList();
                count = profiles == null ? 0 : profiles.Count;

                ApplicationConnection connection = this.HealthClientApplication.ApplicationConnection;
                authorizedPeople = new List<PersonInfo>(connection.GetAuthorizedPeople());

                // Counts records rather than people, because one person can authorise several
                // records.
                var authCount = authorizedPeople.Select(d => d.AuthorizedRecords.Count).Sum();

                // Returns false when every record authorised for this application is already
                // linked to a local profile, so there is nothing new to link. Example: two local
                // profiles have person IDs, and one person has authorised two records, so count 2
                // equals authCount 2.
                if (count > 0 && count == authCount)
                    return false;

                // No one has authorised the application yet, so the caller is told to start user
                // authorisation.
                if (authorizedPeople.Count == 0)
                    return false;

                // True is returned even when SavePersonInfo finds no match and leaves the stored
                // IDs unchanged.
                SavePersonInfo(authorizedPeople);
            }

            return true;
        }


        /// <summary>
        /// Starts authorization process for a new health vault user.
        /// </summary>
        public void StartUserAuthorizationProcess()
        {
            this.HealthClientApplication.StartUserAuthorizationProcess();
        }

        /// <summary>
        /// Saves person's application info and health vault account information in local device.
        /// </summary>
        /// <param name="authorizedPeople">The authorized people.</param>
        private void SavePersonInfo(List<PersonInfo> authorizedPeople)
        {
            PersonInfo personInfo;

            // With exactly one authorised record, the first person is the only choice. The caller
            // has already returned when the list is empty, so index 0 exists.
            if (authorizedPeople.Select(d => d.AuthorizedRecords.Count).Sum() > 1)
            {
                if (this.PersonId != Guid.Empty)
                {
                    // With a known person, both the person and the stored record must match.
                    // Otherwise personInfo is null and nothing is saved.
                    personInfo = authorizedPeople.Where(a => a.PersonId == this.PersonId && a.AuthorizedRecords.Keys.Contains(this.RecordId)).FirstOrDefault();
                }
                else
                {
                    // Collects the records already linked to local profiles, so a new profile is
                    // not linked to one of them.
                    var recordIds = GeneralDeclaration.HVPatientDetails.Where(data => data.RecordId != Guid.Empty).Select(data => data.RecordId).ToList();
                    // Compares only each person's SelectedRecord, not every authorised record. The
                    // first person whose selected record is not yet linked wins.
                    personInfo = authorizedPeople.Where(a => recordIds.Contains(a.SelectedRecord.Id) == false).FirstOrDefault();
                }
            }
            else
            {
                personInfo = authorizedPeople[0];
            }

            if (personInfo != null)
            {
                PersonId = personInfo.PersonId;
                RecordId = personInfo.SelectedRecord.Id;
                IsProvisioned = true;

                // The IDs are mirrored into the current patient details because the constructor
                // reads them from there on the next instance.
                GeneralDeclaration.currentPatientDetails.HV_ApplicationID = GeneralDeclaration.HV_ApplicationId.ToString();
                GeneralDeclaration.currentPatientDetails.HV_PersonID = PersonId.ToString();
                GeneralDeclaration.currentPatientDetails.HV_RecordID = RecordId.ToString();
                GeneralDeclaration.currentPatientDetails.HV_IsProvisioned = true;
            }
        }

        /// <summary>
        /// Gets the weight from health vault.
        /// </summary>
        /// <returns>weight value from health vault</returns>
        public HealthRecordItemCollection GetWeightFromHealthVault()
        {
            // Read methods return null rather than an empty collection when the patient is not
            // provisioned, so callers must check for null.
            if (!IsProvisioned)
            {
                return null;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);
                HealthRecordSearcher searcher = record.CreateSearcher();

                HealthRecordFilter weightFilter = new HealthRecordFilter(Microsoft.Health.ItemTypes.Weight.TypeId);
                searcher.Filters.Add(weightFilter);

                // Exactly one filter was added, so GetMatchingItems returns one collection, and
                // index 0 holds that filter's results.
                return (searcher.GetMatchingItems())[0];
            }
        }

        /// <summary>
        /// Gets the blood pressure from health vault.
        /// </summary>
        /// <returns>blood pressure values from health vault</returns>
        public HealthRecordItemCollection GetBPFromHealthVault()
        {
            if (!IsProvisioned)
            {
                return null;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);
                HealthRecordSearcher searcher = record.CreateSearcher();

                HealthRecordFilter BPFilter = new HealthRecordFilter(Microsoft.Health.ItemTypes.BloodPressure.TypeId);
                searcher.Filters.Add(BPFilter);

                return (searcher.GetMatchingItems())[0];
            }
        }

        /// <summary>
        /// Checks IsProvisioned before calling GetValues, like the activity read below.
        /// </summary>
        public List<Microsoft.Health.ItemTypes.Medication> GetMedicationFromHealthVault()
        {
            if (!IsProvisioned)
            {
                return null;
            }
            return GetValues<Microsoft.Health.ItemTypes.Medication>(Microsoft.Health.ItemTypes.Medication.TypeId);
        }

        public List<Exercise> GetASFromHealthVault()
        {
            if (!IsProvisioned)
            {
                return null;
            }
            // Returns an empty list when the record holds no exercise items.
            return GetValues<Exercise>(Microsoft.Health.ItemTypes.Exercise.TypeId);
        }

        /// <summary>
        /// Gets the body composition from health vault.
        /// </summary>
        /// <returns>body composition values from health vault</returns>
        public HealthRecordItemCollection GetScaleFromHealthVault()
        {
            if (!IsProvisioned)
            {
                return null;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);
                HealthRecordSearcher searcher = record.CreateSearcher();

                HealthRecordFilter scaleFilter = new HealthRecordFilter(Microsoft.Health.ItemTypes.BodyComposition.TypeId);
                searcher.Filters.Add(scaleFilter);

                return (searcher.GetMatchingItems())[0];
            }
        }

        /// <summary>
        /// Gets the glucose from health vault.
        /// </summary>
        /// <returns>glucose values from health vault</returns>
        public HealthRecordItemCollection GetGlucoseFromHealthVault()
        {
            if (!IsProvisioned)
            {
                return null;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);
                HealthRecordSearcher searcher = record.CreateSearcher();

                HealthRecordFilter weightFilter = new HealthRecordFilter(Microsoft.Health.ItemTypes.BloodGlucose.TypeId);
                searcher.Filters.Add(weightFilter);

                return (searcher.GetMatchingItems())[0];
            }
        }

        /// <summary>
        /// Sets the weight on health vault.
        /// </summary>
        /// <param name="weightValue">The weight value.</param>
        public void SetWeightOnHealthVault(double weightValue)
        {
            // Write methods return silently when the patient is not provisioned. Nothing is
            // uploaded and no error is raised.
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);

                Weight weightRecord = new Weight();
                // The WeightValue constructor takes the value in kilograms.
                weightRecord.Value = new WeightValue(weightValue);
                record.NewItem(weightRecord);
            }
        }

        /// <summary>
        /// Sets the BP on health vault.
        /// </summary>
        /// <param name="bloodPressureRecords">The blood pressure records.</param>
        public void SetBPOnHealthVault(IList<HealthRecordItem> bloodPressureRecords)
        {
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, RecordId);

                // The whole list is sent in a single NewItems call.
                recordAccesor.NewItems(bloodPressureRecords);
            }
        }

        /// <summary>
        /// Sets the scale data on health vault.
        /// </summary>
        /// <param name="scaleRecords">The scale records.</param>
        public void SetScaleOnHealthVault(IList<HealthRecordItem> scaleRecords)
        {
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, RecordId);

                recordAccesor.NewItems(scaleRecords);
            }
        }
                
        /// <summary>
        /// Sets the medication data on health vault.
        /// </summary>
        /// <param name="medicationData">The medication records.</param>
        public void SetMedicationOnHealthVault(IList<HealthRecordItem> medicationData)
        {
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, RecordId);

                recordAccesor.NewItems(medicationData);
            }
        }

        /// <summary>
        /// Sets the glucose data on health vault.
        /// </summary>
        /// <param name="scaleRecords">The glucose records.</param>
        public void SetGlucoseOnHealthVault(IList<HealthRecordItem> scaleRecords)
        {
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, RecordId);

                recordAccesor.NewItems(scaleRecords);
            }
        }

        /// <summary>
        /// Sets the Activity &amp; Sports data on health vault.
        /// </summary>
        /// <param name="scaleRecords">The Activity &amp; Sports records.</param>
        public void SetASOnHealthVault(IList<HealthRecordItem> scaleRecords)
        {
            if (!IsProvisioned)
            {
                return;
            }
            else
            {
                HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
                HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, RecordId);

                recordAccesor.NewItems(scaleRecords);
            }
        }
        /// <summary>
        /// De-authrizes the person.
        /// </summary>
        /// <param name="personId">The person id.</param>
        /// <param name="recordId">The record id.</param>
        public void DeAuthorizePerson(Guid personId, Guid recordId)
        {
            // Uses the IDs passed in, not this instance's PersonId and RecordId, and does not
            // check IsProvisioned.
            HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(personId);
            HealthRecordAccessor recordAccesor = new HealthRecordAccessor(connection, recordId);
            // Removes this application's access to the given record only.
            recordAccesor.RemoveApplicationAuthorization();
        }

        /// <summary>
        /// Gets the health vault authorized people.
        /// </summary>
        /// <returns>list of health vault user accounts.</returns>
        public List<PersonInfo> GetHealthVaultAuthorizedPeople()
        {
            ApplicationConnection connection = HealthClientApplication.ApplicationConnection;
            // Each call queries the service and returns a new list.
            return new List<PersonInfo>(connection.GetAuthorizedPeople());
        }
        /// <summary>
        /// Gets the values for a specific HV type ID.
        /// </summary>
        /// <typeparam name="T">The type name of the items</typeparam>
        /// <param name="typeID">The type ID of the items</param>
        /// <returns>The list of the specific items of type T from Microsoft HealthVault</returns>
        private List<T> GetValues<T>(Guid typeID) where T : HealthRecordItem
        {
            // Does not check IsProvisioned; that check is left to the caller.
            HealthClientAuthorizedConnection connection = HealthClientApplication.CreateAuthorizedConnection(PersonId);
            HealthRecordAccessor record = new HealthRecordAccessor(connection, RecordId);
            HealthRecordSearcher searcher = record.CreateSearcher();

            HealthRecordFilter filter = new HealthRecordFilter(typeID);
            searcher.Filters.Add(filter);

            HealthRecordItemCollection matches = (searcher.GetMatchingItems())[0];
            List<T> values = new List<T>();
            foreach (var value in matches)
            {
                // Throws InvalidCastException if an item is not a T, so typeID must be the type ID
                // that belongs to T.
                values.Add((T)value);
            }

            return values;
        }

    }
}
