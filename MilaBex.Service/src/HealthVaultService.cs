/*
 * Converts the app's blood pressure, scale, glucose, medication and activity-sensor entities into
 * HealthVault item types and back again, working through the shared client in
 * GeneralDeclaration.hvClientForCurrentUser, which each insert and fetch method reads at the
 * moment it is called. Each data kind has an insert method, a fetch method, and a pair of
 * duplicate helpers. The insert method builds items and hands them over as one HealthRecordItem
 * list. The fetch method maps stored items back to entities. The duplicate helpers compare a
 * device list against a previously fetched list, which they take as their first argument. Inserts
 * and fetches catch every exception and report it only as false or null. If a helper receives null
 * for either list, the filter returns an empty list and the count returns zero. The general
 * methods pass patient and application-id work to HealthVaultRepository, and ClearHVInformation
 * resets the HealthVault identifiers on the shared current patient object.
 */
using System.Collections.Generic;
using MilaBex.Core;
using MilaBex.Core.Entity;
using Microsoft.Health.ItemTypes;
using System;
using static MilaBex.Core.Enums;
using System.Linq;
using MilaBex.Data;
using Microsoft.Health;
using Medication = MilaBex.Core.Entity.Medication;

namespace MilaBex.Service
{
    /// <summary>
    /// Health Vault services
    /// </summary>
    public class HealthVaultService
    {

        #region Blood Pressure
        /// <summary>
        /// Insert blood pressure data to health vault.
        /// </summary>
        /// <param name="bloodPressureList">list of blood pressure</param>
        /// <returns>returns boolean</returns>
        public bool InsertBloodPressureDataToHealthVault(List<Measurements> bloodPressureList)
        {
            // Any exception is caught below and the method returns false, so the caller cannot
            // tell which item failed. This includes a null MeasurementDate or MeasurementTime,
            // whose .Value throws, and any error from the client.
            try
            {
                // Items are first collected with their concrete type. They are then copied into
                // setData, which is typed IList<HealthRecordItem>; because IList<T> is invariant,
                // an IList<BloodPressure> cannot stand in for it.
                IList<BloodPressure> bloodPressureArgument = new List<BloodPressure>();                
                BloodPressure bloodPressure; 
                // An empty input list still reaches the client call, with an empty item list, and
                // the method returns true if that call does not throw.
                foreach (Measurements measurement in bloodPressureList)
                { 
                    bloodPressure = new BloodPressure();
                    // Convert.ToInt32 turns the stored value into the int that BloodPressure
                    // needs. If the value has a fraction, it is rounded to the nearest whole
                    // number with halves going to even, not truncated: 120.5 becomes 120 and 121.5
                    // becomes 122.
                    bloodPressure.Systolic = Convert.ToInt32(measurement.Systolic);
                    bloodPressure.Diastolic = Convert.ToInt32(measurement.Diastolic);
                    bloodPressure.Pulse = measurement.Pulse;
                    // The calendar day comes from MeasurementDate and the clock time from
                    // MeasurementTime, so the date part of MeasurementTime is ignored.
                    // ApproximateTime keeps hour, minute and second, so any milliseconds are
                    // dropped.
                    bloodPressure.When = new HealthServiceDateTime(
                        new HealthServiceDate(measurement.MeasurementDate.Value.Year, measurement.MeasurementDate.Value.Month, measurement.MeasurementDate.Value.Day),
                        new ApproximateTime(measurement.MeasurementTime.Value.Hour, measurement.MeasurementTime.Value.Minute, measurement.MeasurementTime.Value.Second));
                    // The comment becomes the item's common note, which FetchHealthVaultData reads
                    // back into Comment.
                    bloodPressure.CommonData.Note = measurement.Comment;
                    // The irregular-heartbeat flag is written here, but FetchHealthVaultData does
                    // not read it back, so a round trip loses it.
                    bloodPressure.IrregularHeartbeatDetected = measurement.HeartRhythmDisturbance;
                    bloodPressureArgument.Add(bloodPressure);
                }
                // The copy loop only widens each BloodPressure to HealthRecordItem; the items and
                // their order are unchanged.
                IList<HealthRecordItem> setData = new List<HealthRecordItem>();
                foreach (BloodPressure bloodPressureItem in bloodPressureArgument)
                {
                    bloodPressure = bloodPressureItem;
                    setData.Add(bloodPressure);
                }

                // The whole batch is sent in a single client call. A true result means only that
                // this call returned without throwing.
                GeneralDeclaration.hvClientForCurrentUser.SetBPOnHealthVault(setData);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetch Data from Health Vault
        /// </summary>
        /// <returns>list of measurements</returns>
        public List<Measurements> FetchHealthVaultData()
        {
            // Any failure makes the method return null rather than an empty list. Failures include
            // an item that is not a BloodPressure, a stored time without seconds, and an error
            // from the client. Passed to the duplicate helpers, null makes them return an empty
            // list or zero.
            try
            {
                List<Measurements> listOfHealthVaultData = new List<Measurements>();
                // This first instance is never used; each loop pass replaces it with a fresh
                // Measurements, so each fetched item gets its own object.
                Measurements healthVaultData = new Measurements();
                Microsoft.Health.HealthRecordItemCollection dataFromHealthVault = GeneralDeclaration.hvClientForCurrentUser.GetBPFromHealthVault();

                foreach (HealthRecordItem item in dataFromHealthVault)
                {
                    healthVaultData = new Measurements();
                    // A direct cast: a stored item of any other type throws InvalidCastException,
                    // and the whole fetch returns null.
                    var blood = (BloodPressure)item;                    
                    healthVaultData.Systolic = blood.Systolic;
                    healthVaultData.Diastolic = blood.Diastolic;
                    healthVaultData.Pulse = blood.Pulse;
                    // MeasurementDate is set to midnight of the stored day. MeasurementTime
                    // carries the same day plus the clock time, for example the stored day at
                    // 08:15:30.
                    healthVaultData.MeasurementDate = new DateTime(blood.When.Date.Year, blood.When.Date.Month, blood.When.Date.Day);
                    // Second is nullable on the stored time. If an item was saved without seconds,
                    // .Value throws and the entire fetch returns null instead of skipping that
                    // item.
                    healthVaultData.MeasurementTime = new DateTime(blood.When.Date.Year, blood.When.Date.Month, blood.When.Date.Day, blood.When.Time.Hour, blood.When.Time.Minute, blood.When.Time.Second.Value);
                    // Only the note is restored as Comment; the irregular-heartbeat flag is left
                    // at its default.
                    healthVaultData.Comment = blood.CommonData.Note;
                    listOfHealthVaultData.Add(healthVaultData);
                }
                return listOfHealthVaultData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Update the Patient details to update the HealthVault details
        /// </summary>
        /// <param name="patientToUpdate">Patient with updated info</param>
        /// <returns>returns count for number of rows affected</returns>
        public int UpdatePatientForHV(Patient patientToUpdate)
        {
            // A new repository is created on each call. The repository's row count is returned
            // unchanged.
            HealthVaultRepository repository = new HealthVaultRepository();
            return repository.UpdatePatientForHV(patientToUpdate);
        }

        /// <summary>
        /// Clear health vault detail to remove all its acquaintetance with HealthVault provider
        /// </summary>
        /// <returns></returns>
        public Patient ClearHVInformation()
        {
            // The new Patient is discarded at once. The next line points the variable at
            // GeneralDeclaration.currentPatientDetails, so the resets below change that shared
            // object itself, and the same object is returned.
            Patient currentPatientDetails = new Patient();
            currentPatientDetails = GeneralDeclaration.currentPatientDetails;
            // The three HealthVault identifiers are set to the text of Guid.Empty and the
            // provisioned flag to false. This method writes nothing to the repository.
            currentPatientDetails.HV_ApplicationID = Guid.Empty.ToString();
            currentPatientDetails.HV_PersonID = Guid.Empty.ToString();
            currentPatientDetails.HV_RecordID = Guid.Empty.ToString();
            currentPatientDetails.HV_IsProvisioned = false;
            return currentPatientDetails;
        }

        /// <summary>
        /// Removing duplicate data from the list of measurements
        /// </summary>
        /// <param name="dataFromHealthVault">List of measurements from health vault</param>
        /// <param name="currentData">Current list for measurements to insert from the device</param>
        /// <returns></returns>
        public List<Measurements> RemoveDuplicateData(List<Measurements> dataFromHealthVault, List<Measurements> currentData)
        {
            // If either list is null, the result is empty, even when currentData has items.
            // Callers therefore get nothing to insert after a failed fetch.
            List<Measurements> removedDuplicatesList = new List<Measurements>();
            if (dataFromHealthVault != null && currentData != null)
            {
                Measurements duplicateMeasurement;
                foreach (Measurements measurement in currentData)
                {
                    // A device reading counts as a duplicate when some fetched item has the same
                    // calendar day, the same hour, minute and second, and equal Systolic,
                    // Diastolic and Pulse. Milliseconds are ignored. For example, a device reading
                    // of 120/80 with pulse 70 at 08:15:30.4 matches a stored 120/80/70 at 08:15:30
                    // on that day and is dropped; with pulse 71 it is kept. A null date or time on
                    // either side throws here, and the exception is not caught in this method.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate.Value.Date == measurement.MeasurementDate.Value.Date && measures.MeasurementTime.Value.Hour == measurement.MeasurementTime.Value.Hour && measures.MeasurementTime.Value.Minute == measurement.MeasurementTime.Value.Minute && measures.MeasurementTime.Value.Second == measurement.MeasurementTime.Value.Second && measures.Systolic == measurement.Systolic && measures.Diastolic == measurement.Diastolic && measures.Pulse == measurement.Pulse).FirstOrDefault();
                    if (duplicateMeasurement == null)
                    {
                        // Kept readings stay in their original device order.
                        removedDuplicatesList.Add(measurement);
                    }
                }
            }
            return removedDuplicatesList;
        }

        /// <summary>
        /// Find Duplicate count
        /// </summary>
        /// <param name="dataFromHealthVault">List of measurements from health vault</param>
        /// <param name="currentData">Current list for measurements to insert from the device</param>
        /// <returns></returns>
        public int FindDuplicateCount(List<Measurements> dataFromHealthVault, List<Measurements> currentData)
        {
            // If either list is null, the count is zero.
            int count = 0;
            if (dataFromHealthVault != null && currentData != null)
            {
                Measurements duplicateMeasurement;
                foreach (Measurements measurement in currentData)
                {
                    // Here MeasurementDate is compared as the whole value, time of day included.
                    // Fetched dates are at midnight, so a device date that carries a time part
                    // does not match here, although it does match in RemoveDuplicateData. The
                    // clock and vital-sign comparisons are the same as in that method.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate == measurement.MeasurementDate && measures.MeasurementTime.Value.Hour == measurement.MeasurementTime.Value.Hour && measures.MeasurementTime.Value.Minute == measurement.MeasurementTime.Value.Minute && measures.MeasurementTime.Value.Second == measurement.MeasurementTime.Value.Second && measures.Systolic == measurement.Systolic && measures.Diastolic == measurement.Diastolic && measures.Pulse == measurement.Pulse).FirstOrDefault();
                    if (duplicateMeasurement != null)
                    {
                        // Each device reading adds at most one, however many stored items it
                        // matches.
                        count++;
                    }
                }
            }
            return count;
        }
        #endregion

        #region Scale

        /// <summary>
        /// Insert Scale data to HealthVault
        /// </summary>
        /// <param name="scaleMeasurementList">List of scale measurements</param>
        /// <returns>returns boolean</returns>
        public bool InsertScaleDataToHealthVault(List<ScaleMeasurement> scaleMeasurementList)
        {
            // Any exception gives false, including a parse error from the culture-aware
            // conversions below or from the client call.
            try
            {
                IList<BodyComposition> bodyCompositionArgument = new List<BodyComposition>();
                
               
                // Each scale measurement becomes exactly one BodyComposition item; an empty list
                // sends an empty batch and returns true.
                foreach (ScaleMeasurement scaleMeasurement in scaleMeasurementList)
                {
                    double weight;
                    double bodyFatFraction;
                    string units;
                    
                    // The unit setting decides which weight field is shown. The display value
                    // keeps that number with "lb" or "kg" to match, while WeightValue always takes
                    // the kilogram figure.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat,"Imperial"))
                        weight = Convert.ToDouble(scaleMeasurement.WeightPound, GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        weight = Convert.ToDouble(scaleMeasurement.WeightKg, GeneralDeclaration.CurrentAppCultureInfo);
                    // Body fat is parsed with the machine culture, while the weights use the app
                    // culture. The percent is divided by 100 to store a fraction, so 23.5 becomes
                    // 0.235; FetchScaleHealthVaultData multiplies by 100 again.
                    bodyFatFraction = (Convert.ToDouble(scaleMeasurement.BodyFatPct, GeneralDeclaration.UserMachineCultureInfo)) / 100;                    
                    units = string.Empty;
                    // The unit text uses the same setting check as the weight choice above, so the
                    // display number and its unit always agree.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        units = "lb";
                    else
                        units = "kg";
                    // The measurement name is a fixed coded entry, so every item is labelled as a
                    // weight / body fat reading.
                    CodedValue fat = new CodedValue();
                    fat.Value = "fat-percent";
                    fat.Family = "wc";
                    fat.Version = "1";
                    fat.VocabularyName = "body-composition-measurement-names";
                    CodableValue name = new CodableValue("Weight / Body fat", fat);
                    DisplayValue massForDisplay = new DisplayValue();
                    massForDisplay.Value = weight;
                    massForDisplay.Units = units;
                    // Example: with the Imperial setting, WeightKg 70 and WeightPound 154.3, the
                    // item stores 70 kilograms with a display of 154.3 lb. With any other setting,
                    // the display is 70 kg.
                    BodyCompositionValue bodyCompositionValue = new BodyCompositionValue();
                    bodyCompositionValue.PercentValue = bodyFatFraction;
                    bodyCompositionValue.MassValue = new WeightValue(Convert.ToDouble(scaleMeasurement.WeightKg, GeneralDeclaration.CurrentAppCultureInfo), massForDisplay);

                    // The measurement method is a fixed coded entry for bioelectrical impedance,
                    // the same on every item.
                    CodedValue codedValue = new CodedValue();
                    codedValue.Value = "Impedance";
                    codedValue.Family = "wc";
                    codedValue.Version = "1";
                    codedValue.VocabularyName = "body-composition-measurement-methods";
                    CodableValue methodName = new CodableValue("Bioelectrical Impedance", codedValue);
                    BodyComposition bodyComposition = new BodyComposition();
                    ApproximateDateTime dateTime;
                    // A null MeasurementTime is not equal to DateTime.MinValue, so it takes the
                    // first branch, where GetValueOrDefault gives 00:00:00. Only an explicit
                    // MinValue produces a date-only item.
                    if (scaleMeasurement.MeasurementTime != DateTime.MinValue)
                    {
                        dateTime =
                        new ApproximateDateTime(new ApproximateDate(scaleMeasurement.MeasurementDate.Year, scaleMeasurement.MeasurementDate.Month, scaleMeasurement.MeasurementDate.Day),
                                                new ApproximateTime(scaleMeasurement.MeasurementTime.GetValueOrDefault().Hour, scaleMeasurement.MeasurementTime.GetValueOrDefault().Minute, scaleMeasurement.MeasurementTime.GetValueOrDefault().Second));
                    }
                    else
                    {
                        dateTime =
                        new ApproximateDateTime(new ApproximateDate(scaleMeasurement.MeasurementDate.Year, scaleMeasurement.MeasurementDate.Month, scaleMeasurement.MeasurementDate.Day));
                    }
                    // The note carries the comment, which the fetch method restores.
                    bodyComposition.MeasurementName = name;
                    bodyComposition.MeasurementMethod = methodName;
                    bodyComposition.When = dateTime;
                    bodyComposition.CommonData.Note = scaleMeasurement.Comment;
                    bodyComposition.Value = bodyCompositionValue;
                    bodyCompositionArgument.Add(bodyComposition);
                   
                }
                IList<HealthRecordItem> setData = new List<HealthRecordItem>();
                foreach (BodyComposition item in bodyCompositionArgument)
                {
                    BodyComposition bodyComposition = item;
                    setData.Add(bodyComposition);
                }

                // The whole batch goes to the client in one call; true means the call did not
                // throw.
                GeneralDeclaration.hvClientForCurrentUser.SetScaleOnHealthVault(setData);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetch scale data from health valut
        /// </summary>
        /// <returns>returns list of ScaleMeasurement </returns>
        public List<ScaleMeasurement> FetchScaleHealthVaultData()
        {
            // Any failure returns null, including a stored item that is not a BodyComposition, a
            // missing Value or mass, and a stored time without seconds.
            try
            {
                // Each stored item becomes one ScaleMeasurement, in the order the client returns
                // them.
                List<ScaleMeasurement> listOfHealthVaultData = new List<ScaleMeasurement>();
                ScaleMeasurement healthVaultData = new ScaleMeasurement();
                Microsoft.Health.HealthRecordItemCollection dataFromHealthVault = GeneralDeclaration.hvClientForCurrentUser.GetScaleFromHealthVault();

                foreach (HealthRecordItem item in dataFromHealthVault)
                {
                    healthVaultData = new ScaleMeasurement();
                    var scaleBodyComposition = (BodyComposition)item;
                    // The pound field is converted from the stored kilogram value.
                    healthVaultData.WeightKg = Convert.ToDecimal(scaleBodyComposition.Value.MassValue.Kilograms);
                    // The pound value is computed from the stored kilograms through
                    // GeneralMethods.ConvertKgToPound rather than read from the display value. It
                    // can therefore differ slightly from the pound figure that was typed or shown
                    // when the item was saved.
                    healthVaultData.WeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(scaleBodyComposition.Value.MassValue.Kilograms, true));
                    // The stored fraction is turned back into a percent: 0.235 becomes 23.5.
                    healthVaultData.BodyFatPct = Convert.ToDecimal(scaleBodyComposition.Value.PercentValue * 100);
                    healthVaultData.MeasurementDate = new DateTime(Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Year), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Month), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Day));
                    // Without a stored time, MeasurementTime becomes midnight of the stored day.
                    // This is the same clock time that a null device time received on insert.
                    if (scaleBodyComposition.When.ApproximateTime != null)
                        healthVaultData.MeasurementTime = new DateTime(Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Year), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Month), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Day),
                                                        Convert.ToInt32(scaleBodyComposition.When.ApproximateTime.Hour), Convert.ToInt32(scaleBodyComposition.When.ApproximateTime.Minute), Convert.ToInt32(scaleBodyComposition.When.ApproximateTime.Second.Value));
                    else
                        healthVaultData.MeasurementTime = new DateTime(Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Year), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Month), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Day));
                    // The note is restored as Comment; name and method codes are not read back.
                    healthVaultData.Comment = scaleBodyComposition.CommonData.Note;
                    listOfHealthVaultData.Add(healthVaultData);
                }
                return listOfHealthVaultData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Removing duplicate data from the list of scale measurements
        /// </summary>
        /// <param name="dataFromHealthVault">List of scale measurements from health vault</param>
        /// <param name="currentData">Current list for scale measurements to insert from the device</param>
        /// <returns></returns>
        public List<ScaleMeasurement> RemoveScaleDuplicateData(List<ScaleMeasurement> dataFromHealthVault, List<ScaleMeasurement> currentData)
        {
            // If either list is null, the result is empty.
            List<ScaleMeasurement> removedDuplicatesList = new List<ScaleMeasurement>();
            if (dataFromHealthVault != null && currentData != null)
            {
                ScaleMeasurement duplicateMeasurement;
                foreach (ScaleMeasurement scaleMeasurement in currentData)
                {
                    // A reading is a duplicate when the MeasurementDate values are equal and the
                    // hour, minute and second of the time are equal, with a null time treated as
                    // midnight. The weight must also match in either kilograms or pounds, and
                    // BodyFatPct must be equal. Decimal equality ignores trailing zeros, so 70.0
                    // and 70.00 are equal. A stored 70.0 kg / 154.32 lb therefore matches a device
                    // 70.0 kg / 154.3 lb through the kilogram value. GetValueOrDefault never
                    // throws, so a null time does not throw here.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate == scaleMeasurement.MeasurementDate && measures.MeasurementTime.GetValueOrDefault().Hour == scaleMeasurement.MeasurementTime.GetValueOrDefault().Hour && measures.MeasurementTime.GetValueOrDefault().Minute == scaleMeasurement.MeasurementTime.GetValueOrDefault().Minute && measures.MeasurementTime.GetValueOrDefault().Second == scaleMeasurement.MeasurementTime.GetValueOrDefault().Second && (measures.WeightKg == scaleMeasurement.WeightKg || measures.WeightPound == scaleMeasurement.WeightPound) && measures.BodyFatPct == scaleMeasurement.BodyFatPct).FirstOrDefault(); 
                    // Kept readings stay in device order.
                    if (duplicateMeasurement == null)
                        removedDuplicatesList.Add(scaleMeasurement);
                }
            }
            return removedDuplicatesList;
        }

        /// <summary>
        /// Find Duplicate count
        /// </summary>
        /// <param name="dataFromHealthVault">List of scale measurements from health vault</param>
        /// <param name="currentData">Current list for scale measurements to insert from the device</param>
        /// <returns></returns>
        public int FindScaleDuplicateCount(List<ScaleMeasurement> dataFromHealthVault, List<ScaleMeasurement> currentData)
        {
            // If either list is null, the count is zero.
            int count = 0;
            if (dataFromHealthVault != null && currentData != null)
            {
                ScaleMeasurement duplicateMeasurement;
                foreach (ScaleMeasurement scaleMeasurement in currentData)
                {
                    // The count compares only MeasurementDate, WeightDisplayString and BodyFatPct.
                    // It does not compare time of day, so two readings on the same date with equal
                    // weight text and body fat each count against the same stored item.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate == scaleMeasurement.MeasurementDate && measures.WeightDisplayString == scaleMeasurement.WeightDisplayString && measures.BodyFatPct == scaleMeasurement.BodyFatPct).FirstOrDefault();
                    if (duplicateMeasurement != null)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        #endregion

        #region Glucose
        /// <summary>
        /// Insert Glucose data to HealthVault
        /// </summary>
        /// <param name="glucoseMeasurementList">List of Glucose measurements</param>
        /// <returns>returns boolean</returns>
        public bool InsertGlcoseDataToHealthVault(List<GlucoseMeasurement> glucoseMeasurementList)
        {
            try
            {
                IList<BloodGlucose> bloodGlucoseArgument = new List<BloodGlucose>();
                // One BloodGlucose and one DisplayValue are created fresh on each pass, so items
                // in the batch share no objects.
                BloodGlucose bloodGlucose; DisplayValue sugarLevelForDisplay;
                BloodGlucoseMeasurement measurement;

                foreach (GlucoseMeasurement meas in glucoseMeasurementList)
                {
                    bloodGlucose = new BloodGlucose();
                    // Date and time are set on the When object that the new BloodGlucose already
                    // holds.
                    bloodGlucose.When.Date = new HealthServiceDate(meas.MeasurementDate.Year, meas.MeasurementDate.Month, meas.MeasurementDate.Day);
                    // A null MeasurementTime gives 00:00:00 through GetValueOrDefault.
                    bloodGlucose.When.Time = new ApproximateTime(
                        meas.MeasurementTime.GetValueOrDefault().Hour, meas.MeasurementTime.GetValueOrDefault().Minute, meas.MeasurementTime.GetValueOrDefault().Second);
                    measurement = new BloodGlucoseMeasurement();
                    // The base value is in mmol/L whatever the display unit.
                    measurement.Value = Convert.ToDouble(meas.SugarLevelMMOLL);
                    sugarLevelForDisplay = new DisplayValue(); 
                    // The display value is the reading in the user's chosen unit, while the base
                    // value above stays in mmol/L.
                    sugarLevelForDisplay.Value = Convert.ToDouble(meas.SugarLevelForSettingsUnit);
                    // Units turns the setting's underscore into a slash, so "mg_dL" becomes
                    // "mg/dL". This text is what the fetch method stores in Unit and what
                    // FindGlucoseDuplicateCount compares against UnitDisplayText.
                    sugarLevelForDisplay.Units = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_","/"); 
                    // UnitsCode is "mg-per-dl" only when the setting equals the mg_dL enum name;
                    // every other setting gets "mmol-per-l".
                    sugarLevelForDisplay.UnitsCode = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.ToString() == GlucoseUnit.mg_dL.ToString() ? "mg-per-dl" : "mmol-per-l";
                    measurement.DisplayValue = sugarLevelForDisplay;
                    bloodGlucose.Value = measurement;

                    // The device id is parsed and compared with four meter types, and those
                    // readings are marked whole blood. Every other id, including one that parses
                    // to none of them, is marked plasma.
                    if (HelperMethods.ConvertToInt(meas.DeviceId) == (int)MeterTypes.W500BT ||
                        HelperMethods.ConvertToInt(meas.DeviceId) == (int)MeterTypes.W550BT ||
                        HelperMethods.ConvertToInt(meas.DeviceId) == (int)MeterTypes.W1100BT ||
                        HelperMethods.ConvertToInt(meas.DeviceId) == (int)MeterTypes.W1100BTCGMS)
                        bloodGlucose.GlucoseMeasurementType = new CodableValue("Whole Blood");
                    else
                        bloodGlucose.GlucoseMeasurementType = new CodableValue("Plasma");

                    bloodGlucose.CommonData.Note = meas.Comment;
                    // The measurement context holds the DayDuration text as given.
                    bloodGlucose.MeasurementContext = new CodableValue(meas.DayDuration);
                    // Every reading is stored as normal, not a control test, and within operating
                    // temperature, whatever the device reported.
                    bloodGlucose.ReadingNormalcy = Normalcy.Normal;
                    bloodGlucose.IsControlTest = false;
                    bloodGlucose.OutsideOperatingTemperature = false;
                    bloodGlucoseArgument.Add(bloodGlucose);
                }
                // This copies the items into the HealthRecordItem list that the client call takes;
                // order is kept.
                IList<HealthRecordItem> setData = new List<HealthRecordItem>();
                foreach (BloodGlucose bloodGlucoseItem in bloodGlucoseArgument)
                {
                    bloodGlucose = bloodGlucoseItem;
                    setData.Add(bloodGlucose);
                }

                // The batch is handed to the client in one call; true means the call returned
                // without throwing.
                GeneralDeclaration.hvClientForCurrentUser.SetASOnHealthVault(setData);
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetch glucose data from health valut
        /// </summary>
        /// <returns>returns list of GlucoseMeasurement </returns>
        public List<GlucoseMeasurement> FetchGlcoseHealthVaultData()
        {
            // Any failure returns null. Failures include an item that is not a BloodGlucose, a
            // missing display value, a stored time without seconds, and a missing time.
            try
            {
                List<GlucoseMeasurement> listOfHealthVaultData = new List<GlucoseMeasurement>();
                GlucoseMeasurement healthVaultData = new GlucoseMeasurement();
                Microsoft.Health.HealthRecordItemCollection dataFromHealthVault = GeneralDeclaration.hvClientForCurrentUser.GetGlucoseFromHealthVault();

                // Each stored item becomes one GlucoseMeasurement; only values, unit text, date,
                // time and note are read.
                foreach (HealthRecordItem item in dataFromHealthVault)
                {
                    healthVaultData = new GlucoseMeasurement();
                    var scaleBodyComposition = (BloodGlucose)item;
                    // The stored display value goes into both unit fields unchanged. Unit keeps
                    // the display text, and that text is the only record of which unit the number
                    // is in.
                    healthVaultData.SugarLevelMgDL = Convert.ToDecimal(scaleBodyComposition.Value.DisplayValue.Value); 
                    healthVaultData.SugarLevelMMOLL = Convert.ToDecimal(scaleBodyComposition.Value.DisplayValue.Value);
                    // Units holds the slash form written on insert, for example "mg/dL".
                    healthVaultData.Unit = scaleBodyComposition.Value.DisplayValue.Units;
                    // MeasurementDate is midnight of the stored day; MeasurementTime adds the
                    // stored clock time and needs stored seconds.
                    healthVaultData.MeasurementDate = new DateTime(Convert.ToInt32(scaleBodyComposition.When.Date.Year), Convert.ToInt32(scaleBodyComposition.When.Date.Month), Convert.ToInt32(scaleBodyComposition.When.Date.Day));
                    healthVaultData.MeasurementTime = new DateTime(Convert.ToInt32(scaleBodyComposition.When.Date.Year), Convert.ToInt32(scaleBodyComposition.When.Date.Month), Convert.ToInt32(scaleBodyComposition.When.Date.Day), Convert.ToInt32(scaleBodyComposition.When.Time.Hour), Convert.ToInt32(scaleBodyComposition.When.Time.Minute), Convert.ToInt32(scaleBodyComposition.When.Time.Second.Value));
                    // The note is restored as Comment; context and measurement type are not read
                    // back.
                    healthVaultData.Comment = scaleBodyComposition.CommonData.Note;
                    listOfHealthVaultData.Add(healthVaultData);
                }
                return listOfHealthVaultData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Removing duplicate data from the list of Glucose measurements
        /// </summary>
        /// <param name="dataFromHealthVault">List of Glucose measurements from health vault</param>
        /// <param name="currentData">Current list for Glucose measurements to insert from the device</param>
        /// <returns></returns>
        public List<GlucoseMeasurement> RemoveGlucoseDuplicateData(List<GlucoseMeasurement> dataFromHealthVault, List<GlucoseMeasurement> currentData)
        {
            // If either list is null, the result is empty.
            List<GlucoseMeasurement> removedDuplicatesList = new List<GlucoseMeasurement>();
            if (dataFromHealthVault != null && currentData != null)
            {
                GlucoseMeasurement duplicateMeasurement;
                foreach (GlucoseMeasurement glucoseMeasurement in currentData)
                {
                    // Sugar level matches when either the mg/dL or the mmol/L field is equal.
                    // Fetched items hold the stored display value in both fields, so a match on
                    // either one is enough for the reading to be dropped.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate.Date == glucoseMeasurement.MeasurementDate.Date && measures.MeasurementTime.GetValueOrDefault().Hour == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Hour && measures.MeasurementTime.GetValueOrDefault().Minute == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Minute && measures.MeasurementTime.GetValueOrDefault().Second == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Second && (measures.SugarLevelMgDL == glucoseMeasurement.SugarLevelMgDL || measures.SugarLevelMMOLL == glucoseMeasurement.SugarLevelMMOLL)).FirstOrDefault();
                    // A reading with no match is kept, in device order. Milliseconds are not
                    // compared, and a null time counts as midnight.
                    if (duplicateMeasurement == null)
                    {
                        removedDuplicatesList.Add(glucoseMeasurement);
                    }

                }
            }
            return removedDuplicatesList;
        }

        /// <summary>
        /// Find Duplicate count
        /// </summary>
        /// <param name="dataFromHealthVault">List of Glucose measurements from health vault</param>
        /// <param name="currentData">Current list for Glucose measurements to insert from the device</param>
        /// <returns></returns>
        public int FindGlucoseDuplicateCount(List<GlucoseMeasurement> dataFromHealthVault, List<GlucoseMeasurement> currentData)
        {
            // Unlike RemoveGlucoseDuplicateData, this check parses a string. Text that does not
            // parse throws FormatException, which is not caught here, while a null string converts
            // to zero.
            int count = 0;
            if (dataFromHealthVault != null && currentData != null)
            {
                GlucoseMeasurement duplicateMeasurement;
                foreach (GlucoseMeasurement glucoseMeasurement in currentData)
                {
                    // The device value is parsed from the string for the current settings unit
                    // using the machine culture and compared with SugarLevelMgDL, which holds the
                    // stored display value. The units text must also match, so the same number
                    // stored under a different unit is not counted.
                    duplicateMeasurement = dataFromHealthVault.Where(measures => measures.MeasurementDate.Date == glucoseMeasurement.MeasurementDate.Date && measures.MeasurementTime.GetValueOrDefault().Hour == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Hour && measures.MeasurementTime.GetValueOrDefault().Minute == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Minute && measures.MeasurementTime.GetValueOrDefault().Second == glucoseMeasurement.MeasurementTime.GetValueOrDefault().Second && measures.SugarLevelMgDL == Convert.ToDecimal(glucoseMeasurement.SugarLevelStringForSettingsUnit, GeneralDeclaration.UserMachineCultureInfo) && measures.Unit == glucoseMeasurement.UnitDisplayText).FirstOrDefault();
                    // Each device reading is counted at most once.
                    if (duplicateMeasurement != null)
                    {
                        count++;
                    }

                }
            }
            return count;
        }


        #endregion

        #region medication
        /// <summary>
        /// Insert Medication data to HealthVault
        /// </summary>
        /// <param name="medicationList">List of Medication measurements</param>
        /// <returns>returns boolean</returns>
        public bool InsertMedicationDataToHealthVault(List<Medication> medicationList)
        {
            try
            {
                IList<Microsoft.Health.ItemTypes.Medication> medicationHealthVault = new List<Microsoft.Health.ItemTypes.Medication>();
                Microsoft.Health.ItemTypes.Medication medicationHlt;
                StructuredMeasurement structureStrength;
                StructuredMeasurement structureDose;

                // Each medication becomes exactly one HealthVault medication item.
                foreach (Medication medication in medicationList)
                {
                    medicationHlt = new Microsoft.Health.ItemTypes.Medication();
                    // Only the name is always set; the other fields below are added only when
                    // their text is present.
                    medicationHlt.Name = new CodableValue(medication.MedicationName);
                    // Strength is sent only when its unit text is non-blank, so a strength without
                    // a unit is not sent at all.
                    if (!string.IsNullOrWhiteSpace(medication.StrengthUnitLookupText))
                    {
                        // The free-text form joins number and unit with no space, so 500 and "mg"
                        // give "500mg". The structured entry added below keeps the number and unit
                        // apart.
                        medicationHlt.Strength = new GeneralMeasurement(medication.Strength.ToString() + medication.StrengthUnitLookupText);
                        structureStrength = new StructuredMeasurement();
                        structureStrength.Value = Convert.ToDouble(medication.Strength);
                        structureStrength.Units = new CodableValue(medication.StrengthUnitLookupText);
                        // The structured entry is added to the Structured collection of the
                        // GeneralMeasurement just created.
                        medicationHlt.Strength.Structured.Add(structureStrength);
                    }
                    // Dose follows the same rule as strength: no unit text means no dose is sent.
                    if (!string.IsNullOrWhiteSpace(medication.DoseUnitLookupText))
                    {
                        medicationHlt.Dose = new GeneralMeasurement(medication.Dose.ToString() + medication.DoseUnitLookupText);
                        structureDose = new StructuredMeasurement();
                        structureDose.Value = Convert.ToDouble(medication.Dose);
                        structureDose.Units = new CodableValue(medication.DoseUnitLookupText);
                        medicationHlt.Dose.Structured.Add(structureDose);

                    }
                    // Route, frequency and indication are each set only when their text is
                    // non-blank.
                    if (!string.IsNullOrWhiteSpace(medication.HowTakenDisplayValue))
                        medicationHlt.Route = new CodableValue(medication.HowTakenDisplayValue);
                    if (!string.IsNullOrWhiteSpace(medication.HowOftenTaken))
                        medicationHlt.Frequency = new GeneralMeasurement(medication.HowOftenTaken);
                    if (!string.IsNullOrWhiteSpace(medication.ReasonForTaking))
                        medicationHlt.Indication = new CodableValue(medication.ReasonForTaking);
                    // The note is always assigned, even when empty.
                    medicationHlt.CommonData.Note = medication.Note;
                    medicationHealthVault.Add(medicationHlt);

                }
                // The items are widened to HealthRecordItem for the client call; order is kept.
                IList<HealthRecordItem> setData = new List<HealthRecordItem>();
                foreach (Microsoft.Health.ItemTypes.Medication item in medicationHealthVault)
                {
                    setData.Add(item);
                }

                // The whole batch is sent in one client call; true means the call returned without
                // throwing.
                GeneralDeclaration.hvClientForCurrentUser.SetScaleOnHealthVault(setData);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Removing duplicate data from the list of Medication
        /// </summary>
        /// <param name="dataFromHealthVault">List of Medication from health vault</param>
        /// <param name="currentData">Current list for Medication to insert from the device</param>
        /// <returns>Filtered list of medication</returns>
        public List<Medication> RemoveMedicationDuplicateData(List<Medication> dataFromHealthVault, List<Medication> currentData)
        {
            // If either list is null, the result is empty.
            List<Medication> removedDuplicatesList = new List<Medication>();
            if (dataFromHealthVault != null && currentData != null)
            {
                Medication duplicateMeasurement;
                foreach (Medication medicationUi in currentData)
                {
                    // Matching uses only MedicationName, compared with the string == operator,
                    // which is ordinal and case-sensitive, so "Aspirin" and "aspirin" do not
                    // match. Strength and dose are not compared. Two device items with the same
                    // name are both kept when neither name is stored, because the device list is
                    // not checked against itself.
                    duplicateMeasurement = dataFromHealthVault.Where(medicationHealthVault => medicationHealthVault.MedicationName == medicationUi.MedicationName).FirstOrDefault();
                    if (duplicateMeasurement == null)
                    {
                        removedDuplicatesList.Add(medicationUi);
                    }

                }
            }
            return removedDuplicatesList;
        }

        /// <summary>
        /// Fetch medication data from health valut
        /// </summary>
        /// <returns>returns list of medication</returns>
        public List<Medication> FetchMedicationHealthVaultData()
        {
            // Any failure, including an error from the client, returns null.
            try
            {
                List<Medication> listOfHealthVaultData = new List<Medication>();
                Medication healthVaultData = new Medication();
                // The item type comes from the client method's return type.
                var medicationFromHealthVault = GeneralDeclaration.hvClientForCurrentUser.GetMedicationFromHealthVault();
                foreach (var item in medicationFromHealthVault)
                {
                    healthVaultData = new Medication();
                    // Convert.ToString returns an empty string for a null Name. No other field is
                    // read back, so fetched medications carry only a name, which is all the
                    // medication duplicate checks compare.
                    healthVaultData.MedicationName = Convert.ToString(item.Name);
                    listOfHealthVaultData.Add(healthVaultData);
                }
                return listOfHealthVaultData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Find Duplicate count
        /// </summary>
        /// <param name="dataFromHealthVault">List of medication from health vault</param>
        /// <param name="currentData">Current list for Medication to insert from the device</param>
        /// <returns>count for number of medications</returns>
        public int FindMedicationDuplicateCount(List<Medication> dataFromHealthVault, List<Medication> currentData)
        {
            // If either list is null, the count is zero.
            int count = 0;
            if (dataFromHealthVault != null && currentData != null)
            {
                Medication duplicateMeasurement;
                foreach (Medication medication in currentData)
                {
                    // The match rule is the same as in RemoveMedicationDuplicateData. For non-null
                    // lists, this count plus the length of that method's result equals the number
                    // of device items.
                    duplicateMeasurement = dataFromHealthVault.Where(medicationHealthVault => medicationHealthVault.MedicationName == medication.MedicationName).FirstOrDefault();
                    if (duplicateMeasurement != null)
                    {
                        count++;
                    }

                }
            }
            return count;
        }
        #endregion

        #region AS
        /// <summary>
        /// Insert AS data to HealthVault
        /// </summary>
        /// <param name="activitySensorList">List of AS measurements</param>
        /// <returns>returns boolean</returns>
        public bool InsertASDataToHealthVault(List<ASMeasurements> activitySensorList)
        {
            // Any exception gives false, including an error from the client.
            try
            {
                IList<Exercise> exerciseArgument = new List<Exercise>();
                Exercise exercise; DisplayValue distanceForDisplay;


                // Each activity measurement yields zero, one or two exercise items: one for
                // walking and one for running distance.
                foreach (ASMeasurements measures in activitySensorList)
                {
                    // A null or non-positive walking distance produces no item; comparing a null
                    // value with > 0 yields false.
                    if (measures.TotalNormalDistanceKm > 0 && measures.TotalNormalDistanceKm != null)
                    {
                        exercise = new Exercise();
                        // Both activity and title are the enum name. The fetch method tells
                        // walking from running by title alone.
                        exercise.Activity = new CodableValue(ActivityType.Walking.ToString());
                        exercise.Title = ActivityType.Walking.ToString();
                        // Kilometres are converted to metres for both the stored length and the
                        // display value, so 2.5 km becomes 2500 meters.
                        distanceForDisplay = new DisplayValue(Convert.ToDouble(measures.TotalNormalDistanceKm * 1000), "meters");
                        exercise.Distance = new Length(Convert.ToDouble(measures.TotalNormalDistanceKm * 1000), distanceForDisplay);
                        // Only the date is stored; exercise items carry no time of day.
                        exercise.When = new ApproximateDateTime(
                            new ApproximateDate(measures.MeasurementDate.Year, measures.MeasurementDate.Month, measures.MeasurementDate.Day));
                        // The duration is divided by 60 and rounded to two places, so 95 becomes
                        // 1.58. A null or non-positive duration leaves Duration unset.
                        if (measures.TotalNormalDuration != null && measures.TotalNormalDuration > 0)
                            exercise.Duration = Convert.ToDouble(Math.Round(Convert.ToDecimal(measures.TotalNormalDuration / 60d), 2));
                        exerciseArgument.Add(exercise);
                    }
                    // Running follows the same rules as walking, using the intensive distance and
                    // duration.
                    if (measures.TotalIntensiveDistanceKm > 0 && measures.TotalIntensiveDistanceKm != null)
                    {
                        exercise = new Exercise();
                        exercise.Activity = new CodableValue(ActivityType.Running.ToString());
                        exercise.Title = ActivityType.Running.ToString();
                        distanceForDisplay = new DisplayValue(Convert.ToDouble(measures.TotalIntensiveDistanceKm * 1000), "meters");
                        exercise.Distance = new Length(Convert.ToDouble(measures.TotalIntensiveDistanceKm * 1000), distanceForDisplay);
                        exercise.When = new ApproximateDateTime(
                            new ApproximateDate(measures.MeasurementDate.Year, measures.MeasurementDate.Month, measures.MeasurementDate.Day));
                        if (measures.TotalIntensiveDuration != null && measures.TotalIntensiveDuration > 0)
                            exercise.Duration = Convert.ToDouble(Math.Round(Convert.ToDecimal(measures.TotalIntensiveDuration / 60d), 2));
                        exerciseArgument.Add(exercise);
                    }
                }
                // The items are copied into the HealthRecordItem list for the client call; order
                // is kept, with walking before running for each measurement.
                IList<HealthRecordItem> setData = new List<HealthRecordItem>();
                foreach (Exercise item in exerciseArgument)
                {
                    setData.Add(item);
                }

                // The batch is handed to the client in one call; true means the call returned
                // without throwing.
                GeneralDeclaration.hvClientForCurrentUser.SetASOnHealthVault(setData);
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetch ACtivity scale data from health valut
        /// </summary>
        /// <returns>returns list of ASMeasurements </returns>
        public List<ASMeasurements> FetchASHealthVaultData()
        {
            // Any failure returns null, including a stored item that is not an Exercise or one
            // with no distance.
            try
            {
                List<ASMeasurements> listOfHealthVaultData = new List<ASMeasurements>();
                ASMeasurements healthVaultData = new ASMeasurements();
                var dataFromHealthVault = GeneralDeclaration.hvClientForCurrentUser.GetASFromHealthVault();

                // The typed foreach casts each element to Exercise, and any other type throws.
                foreach (Exercise scaleBodyComposition in dataFromHealthVault)
                {
                    // Each stored item becomes its own ASMeasurements with only one of the two
                    // distances set. A day with both walking and running therefore comes back as
                    // two entries.
                    healthVaultData = new ASMeasurements();
                    // Title tells the two kinds apart when reading back. Any title other than
                    // Running is treated as normal walking.
                    if (HelperMethods.CheckStringEquality(scaleBodyComposition.Title, ActivityType.Running.ToString()))
                    {
                        // Metres are converted back to kilometres, so 2500 becomes 2.5.
                        healthVaultData.TotalIntensiveDistanceKm = Convert.ToDecimal(scaleBodyComposition.Distance.Value / 1000);
                    }
                    else
                    {
                        healthVaultData.TotalNormalDistanceKm = Convert.ToDecimal(scaleBodyComposition.Distance.Value / 1000);
                    }
                    // Only the date is restored; duration and time are not read back.
                    healthVaultData.MeasurementDate = new DateTime(Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Year), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Month), Convert.ToInt32(scaleBodyComposition.When.ApproximateDate.Day));
                    listOfHealthVaultData.Add(healthVaultData);
                }
                return listOfHealthVaultData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Removing duplicate data from the list of AS measurements
        /// </summary>
        /// <param name="dataFromHealthVault">List of AS measurements from health vault</param>
        /// <param name="currentData">Current list for AS measurements to insert from the device</param>
        /// <returns></returns>
        public List<ASMeasurements> RemoveASDuplicateData(List<ASMeasurements> dataFromHealthVault, List<ASMeasurements> currentData)
        {
            // If either list is null, the result is empty.
            List<ASMeasurements> removedDuplicatesList = new List<ASMeasurements>();
            if (dataFromHealthVault != null && currentData != null)
            {
                ASMeasurements duplicateMeasurement;
                foreach (ASMeasurements medication in currentData)
                {
                    // A reading is a duplicate when MeasurementDate is equal and either the
                    // running or the walking distance is equal. A fetched item has only one
                    // distance set, so the other side of the OR compares against that field's
                    // default value. Example: a stored running item of 3 km matches a device
                    // reading on the same date whose running distance is also 3.
                    duplicateMeasurement = dataFromHealthVault.Where(medicationHealthVault => (medicationHealthVault.TotalIntensiveDistanceKm == medication.TotalIntensiveDistanceKm || medicationHealthVault.TotalNormalDistanceKm == medication.TotalNormalDistanceKm) && medicationHealthVault.MeasurementDate == medication.MeasurementDate).FirstOrDefault();
                    if (duplicateMeasurement == null)
                    {
                        // Kept readings stay in device order.
                        removedDuplicatesList.Add(medication);
                    }

                }
            }
            return removedDuplicatesList;
        }

        /// <summary>
        /// Find Duplicate count
        /// </summary>
        /// <param name="dataFromHealthVault">List of AS measurements from health vault</param>
        /// <param name="currentData">Current list for AS measurements to insert from the device</param>
        /// <returns></returns>
        public int FindASDuplicateCount(List<ASMeasurements> dataFromHealthVault, List<ASMeasurements> currentData)
        {
            // If either list is null, the count is zero.
            int count = 0;
            if (dataFromHealthVault != null && currentData != null)
            {
                if (dataFromHealthVault != null && currentData != null)
                {
                    ASMeasurements duplicateMeasurement;
                    foreach (ASMeasurements medication in currentData)
                    {
                        // The match rule is the same as in RemoveASDuplicateData. For non-null
                        // lists, this count plus the length of that method's result equals the
                        // number of device readings.
                        duplicateMeasurement = dataFromHealthVault.Where(medicationHealthVault => (medicationHealthVault.TotalIntensiveDistanceKm == medication.TotalIntensiveDistanceKm || medicationHealthVault.TotalNormalDistanceKm == medication.TotalNormalDistanceKm) && medicationHealthVault.MeasurementDate == medication.MeasurementDate).FirstOrDefault();
                        if (duplicateMeasurement != null)
                        {
                            count++;
                        }

                    }
                }
            }
            return count;
        }

        #endregion

        #region General Methods
        /// <summary>
        /// remove health vault details for current user
        /// </summary>
        /// <param name="patientId">Id of the user</param>
        public void RemoveHealthVaultInformation(int patientId)
        {
            // The repository removes the stored details for the given id. No in-memory object,
            // such as GeneralDeclaration.currentPatientDetails, is changed here.
            HealthVaultRepository repository = new HealthVaultRepository();
            repository.RemoveHealthVaultInformation(patientId);
        }
        /// <summary>
        /// Get application id to connect with heath vault cloud
        /// </summary>
        /// <returns>Guid</returns>
        public Guid GetHealthVaultApplicationId()
        {
            // This gets an application id or creates one. If the stored id is empty, a new Guid is
            // generated and stored.
            HealthVaultRepository repository = new HealthVaultRepository();
            Guid healthVaultGuid = repository.GetHealthVaultApplicationId();
            if (healthVaultGuid == Guid.Empty)
            {
                // A fresh random Guid is made only when nothing usable was read.
                healthVaultGuid = Guid.NewGuid();
                repository.CreateHealthVaultApplicationId(healthVaultGuid);
                // The returned value comes from this second read, so it is whatever the repository
                // holds after the create call, not the local Guid itself.
                healthVaultGuid = repository.GetHealthVaultApplicationId();
            }
            return healthVaultGuid;
        }

        /// <summary>
        /// Create application id
        /// </summary>
        /// <param name="HVApplicationId">Guid for Application id/Guid</param>
        /// <returns>Count for affected rows</returns>
        public int CreateHealthVaultApplicationId(Guid HVApplicationId)
        {
            // The repository's row count is returned unchanged; no check for an existing id is
            // made here.
            HealthVaultRepository repository = new HealthVaultRepository();
            return repository.CreateHealthVaultApplicationId(HVApplicationId);
        }

        /// <summary>
        /// remove hv information for all users
        /// </summary>
        public void RemoveHealthVaultInformationForAllUsers()
        {
            // The repository clears the details for every user; the current patient object in
            // memory is not changed here.
            HealthVaultRepository repository = new HealthVaultRepository();
            repository.RemoveHealthVaultInformationForAllUsers();
        }
        #endregion
    }
}
