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

            List<Measurements> bloodPressureList = healthVaultService.RemoveDuplicateData(healthVaultService.FetchHealthVaultData(), new MeasurementsService().SelectMeasurementsByPatientId(patientId));
            if (bloodPressureList.Any())
            {
                isUploaded &= healthVaultService.InsertBloodPressureDataToHealthVault(bloodPressureList);
                uploadedCount += bloodPressureList.Count;
            }

            List<ScaleMeasurement> scaleList = healthVaultService.RemoveScaleDuplicateData(healthVaultService.FetchScaleHealthVaultData(), new ScaleMeasurementService().GetAllScaleMeasurementByPatientId(patientId));
            if (scaleList.Any())
            {
                isUploaded &= healthVaultService.InsertScaleDataToHealthVault(scaleList);
                uploadedCount += scaleList.Count;
            }

            List<GlucoseMeasurement> glucoseList = healthVaultService.RemoveGlucoseDuplicateData(healthVaultService.FetchGlcoseHealthVaultData(), new GlucoseMeasurementService().GetAllGlucoseMeasurementByPatientId(patientId));
            if (glucoseList.Any())
            {
                isUploaded &= healthVaultService.InsertGlcoseDataToHealthVault(glucoseList);
                uploadedCount += glucoseList.Count;
            }

            List<ASMeasurements> activityList = healthVaultService.RemoveASDuplicateData(healthVaultService.FetchASHealthVaultData(), new ASMeasurementService().GetASMeasurementByPatientID(patientId));
            if (activityList.Any())
            {
                isUploaded &= healthVaultService.InsertASDataToHealthVault(activityList);
                uploadedCount += activityList.Count;
            }

            List<Medication> medicationList = healthVaultService.RemoveMedicationDuplicateData(healthVaultService.FetchMedicationHealthVaultData(), new MedicationService().SelectMedicationByPatientId(patientId));
            if (medicationList.Any())
            {
                isUploaded &= healthVaultService.InsertMedicationDataToHealthVault(medicationList);
                uploadedCount += medicationList.Count;
            }

            if (!isUploaded)
                return Application.Current.Resources["ServerRequest_Msg_Failed"].ToString();
            return Application.Current.Resources["Header_HealthVaultUploadSuccess"].ToString().Replace("[VAL1]", Convert.ToString(uploadedCount));
        }
    }
}
