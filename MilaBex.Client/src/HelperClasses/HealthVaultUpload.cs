using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// Uploads the current user's readings to HealthVault through
    /// GeneralDeclaration.hvClientForCurrentUser, which must be connected and authorised first.
    /// </summary>
    internal class HealthVaultUpload
    {
        /// <summary>
        /// Sends each kind of reading that HealthVault does not hold yet: blood pressure, scale,
        /// glucose, activity and medication. Returns the message to show: the number of readings
        /// sent, or the failure message when any kind could not be sent.
        /// </summary>
        public static string HealthVaultAssignioUpload()
        {
            int patientId = GeneralDeclaration.currentSelectedPatientId;
            HealthVaultService healthVaultService = new HealthVaultService();
            bool isUploaded = true;
            int uploadedCount = 0;

            isUploaded &= Upload(healthVaultService.RemoveDuplicateData(healthVaultService.FetchHealthVaultData(), new MeasurementsService().SelectMeasurementsByPatientId(patientId)), healthVaultService.InsertBloodPressureDataToHealthVault, ref uploadedCount);
            isUploaded &= Upload(healthVaultService.RemoveScaleDuplicateData(healthVaultService.FetchScaleHealthVaultData(), new ScaleMeasurementService().GetAllScaleMeasurementByPatientId(patientId)), healthVaultService.InsertScaleDataToHealthVault, ref uploadedCount);
            isUploaded &= Upload(healthVaultService.RemoveGlucoseDuplicateData(healthVaultService.FetchGlcoseHealthVaultData(), new GlucoseMeasurementService().GetAllGlucoseMeasurementByPatientId(patientId)), healthVaultService.InsertGlcoseDataToHealthVault, ref uploadedCount);
            isUploaded &= Upload(healthVaultService.RemoveASDuplicateData(healthVaultService.FetchASHealthVaultData(), new ASMeasurementService().GetASMeasurementByPatientID(patientId)), healthVaultService.InsertASDataToHealthVault, ref uploadedCount);
            isUploaded &= Upload(healthVaultService.RemoveMedicationDuplicateData(healthVaultService.FetchMedicationHealthVaultData(), new MedicationService().SelectMedicationByPatientId(patientId)), healthVaultService.InsertMedicationDataToHealthVault, ref uploadedCount);

            if (!isUploaded)
                return Application.Current.Resources["ServerRequest_Msg_Failed"].ToString();
            return Application.Current.Resources["Header_HealthVaultUploadSuccess"].ToString().Replace("[VAL1]", Convert.ToString(uploadedCount));
        }

        /// <summary>
        /// Sends a list of readings that HealthVault does not hold yet, when there are any, and
        /// adds them to the count sent. An empty list counts as sent.
        /// </summary>
        private static bool Upload<T>(List<T> readings, Func<List<T>, bool> insert, ref int uploadedCount)
        {
            if (!readings.Any())
                return true;
            bool isUploaded = insert(readings);
            uploadedCount += readings.Count;
            return isUploaded;
        }
    }
}
