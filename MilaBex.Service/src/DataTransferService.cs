/*
 * Turns raw readings from the device-communicator library into the app's measurement entities for
 * blood pressure, diagnostic scales, blood glucose and activity sensors. Each method walks the
 * received list in order, copies device values, and fills common defaults: stress level 5,
 * included in graph, not deleted, created now. Kept records get a 1-based temporary id that
 * advances only when a record is kept. Patient context comes from a patientId argument or from
 * shared GeneralDeclaration state, which the glucose, scale and activity methods read directly.
 * Time-period and duration-setting lookups go to HelperMethods, and derived values such as MAD,
 * BMI and distances go to GeneralMethods.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Enums.Devices;
using MilaBex.Data;
using DC = Evmeria.DeviceCommunicator.SupportLib.Measure;

#endregion

namespace MilaBex.Service
{
  public class DataTransferService
	{
		/// <summary>
		/// Every blood-pressure reading is kept, so the output has one entry per input, and
		/// tempMeasurementID equals the 1-based position in bpResponse.
		/// </summary>
		public List<Measurements> PrepareMeasurementsFromRecivedBloodPressureData(List<DC.BloodPressure> bpResponse, int patientId, int deviceId, bool isHIDDevice = false)
		{
			var bloodPressureMeasurements = new List<Measurements>();
			int i = 1;
			Measurements measurementsObj;
            string measurementTimePeriod;
			foreach (var measurements in bpResponse)
			{
				measurementsObj = new Measurements { PatientId = patientId, DeviceId = deviceId, Systolic = measurements.Systolic, Diastolic = measurements.Diastolic, Pulse = measurements.Pulse };

				// Combines the date part of Date with the time-of-day of Time. For example, a Date
				// at midnight plus a Time of 08:30 gives that day at 08:30.
				measurementsObj.MeasurementDate = measurements.Date.Add(measurements.Time.TimeOfDay);
				measurementsObj.MeasurementTime = measurements.Time;
                // The time period and duration-setting id are resolved only for a positive patient
                // id. Otherwise both keep their default values.
                if (patientId > 0)
                {
                    measurementTimePeriod = HelperMethods.GetDayDurationBasedOnTime(measurementsObj.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), patientId);
                    if (measurementTimePeriod != null)
                        measurementsObj.TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), measurementTimePeriod, true);
                    
                    measurementsObj.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurementsObj.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), patientId);
                }
				measurementsObj.ImageForWHO = HelperMethods.GetWHOSpecificationImage(measurementsObj.Systolic, measurementsObj.Diastolic);
				measurementsObj.StressLevel = 5;
				measurementsObj.IncludeInGraph = true;
				measurementsObj.IsDeleted = false;
				measurementsObj.CreatedDate = DateTime.Now;
				measurementsObj.tempMeasurementID = i;

				// HID devices and the listed models report both heartbeat regularity and sitting
				// position. The stored flags are the inverse of the device's "regular" and "valid"
				// booleans, so a regular heartbeat gives IsIrregularHeartbitDetected false.
				if (isHIDDevice || deviceId == Convert.ToInt32(Devices.BPM200AND220) || deviceId == Convert.ToInt32(Devices.BPM25) || deviceId == Convert.ToInt32(Devices.BM55) || deviceId == Convert.ToInt32(Devices.BPM45))
				{ 
          measurementsObj.IsIrregularHeartbitDetected = !measurements.IsRegularHeartbitDetacted;
					measurementsObj.HeartRhythmDisturbance = !measurements.IsRegularHeartbitDetacted;
					measurementsObj.IsInvalidSittingPosition = !measurements.IsValidSittingPossition;
					measurementsObj.RestIndicator = !measurements.IsValidSittingPossition;
				}
				else
				{
          // BUABOVE reports heartbeat regularity but not sitting position. All other devices get
          // every flag set to false.
          if (deviceId == Convert.ToInt32(Devices.BUABOVE))
          {
            measurementsObj.IsIrregularHeartbitDetected = !measurements.IsRegularHeartbitDetacted;
            measurementsObj.HeartRhythmDisturbance = !measurements.IsRegularHeartbitDetacted;
          }
          else
          {
            measurementsObj.IsIrregularHeartbitDetected = false;
            measurementsObj.HeartRhythmDisturbance = false;
          }
					measurementsObj.IsInvalidSittingPosition = false;
					measurementsObj.RestIndicator = false;
				}
				// MAD is computed after systolic and diastolic are copied from the reading above.
				measurementsObj.MAD = GeneralMethods.CalculateMADValue(measurementsObj.Systolic.Value, measurementsObj.Diastolic.Value);
				bloodPressureMeasurements.Add(measurementsObj);
				i++;
			}

			return bloodPressureMeasurements;
		}

    /// <summary>
    /// Keeps only readings whose WeightInKG lies strictly between 5 and 150. A weight of 70 is
    /// kept, while 5 or 150 is skipped. TempScaleMeasurementId counts kept readings only, so if the
    /// first reading is skipped the second gets id 1.
    /// </summary>
    public List<ScaleMeasurement> PrepareMeasurementsFromRecivedDiagnosticScaleData(List<DC.DiagnosticScale> dsResponse, Evmeria.DeviceCommunicator.SupportLib.Entity.General.Unit unit, int activityLevel, int patientId, int deviceId)
		{
			var scaleMeasurements = new List<ScaleMeasurement>();
			// This lookup can be null when the patient is missing from the list. BMI is then left
			// unset.
			var userData = GeneralDeclaration.patientList.Where(d => d.PatientID == patientId).FirstOrDefault();
			int i = 1;
			foreach (var measurements in dsResponse)
		  {
			  if (measurements.WeightInKG > 5 && measurements.WeightInKG < 150)
				{
					ScaleMeasurement measurementsObj = new ScaleMeasurement();
				measurementsObj.PatientId = patientId;
				measurementsObj.DeviceId = deviceId;
				measurementsObj.AMRKCal = measurements.AMR;
				measurementsObj.BMRKCal = measurements.BMR;
				measurementsObj.BodyFatPct = measurements.BodyFat;
				measurementsObj.BodyFatPctLower = measurements.LowerBodyFat;
				measurementsObj.BodyFatPctUpper = measurements.UpperBodyFat;
				measurementsObj.BoneMassKg = measurements.BonesInKG;
				measurementsObj.BoneMassPound = measurements.BonesInLb;
				measurementsObj.BoneMassSt = measurements.BonesInSt;
				measurementsObj.MusclePct = measurements.Muscles;
				measurementsObj.MusclePctLower = measurements.LowerBodyMuscles;
				measurementsObj.MusclePctUpper = measurements.UpperBodyMuscles;
				measurementsObj.WaterPct = measurements.Water;
				measurementsObj.WeightKg = measurements.WeightInKG;
				measurementsObj.WeightPound = measurements.WeightInLb;
				measurementsObj.WeightSt = measurements.WeightInSt;
				measurementsObj.StressLevel = 5;
        // Unlike blood pressure, MeasurementDate is the device Date as-is, not combined with Time.
        measurementsObj.MeasurementDate = measurements.Date;

        // For BF700 the time is taken from the Date field. Every other device uses the Time field.
        if (deviceId == (int)Devices.BF700)
          measurementsObj.MeasurementTime = measurements.Date;
        else
          measurementsObj.MeasurementTime = measurements.Time;

				measurementsObj.IncludeInGraph = true;
				measurementsObj.IsAddedManually = false;
				measurementsObj.IsDeleted = false;
				measurementsObj.CreatedDate = DateTime.Now;
				measurementsObj.TempScaleMeasurementId = i;
				// The unit enum is stored by its name string.
				measurementsObj.DataTransferUnit = unit.ToString();
				measurementsObj.ActivityGrade = activityLevel;
				// BMI is set only when the patient id is positive and the patient was found. The
				// imperial formula, using pounds and height in feet and inches, is chosen when the
				// settings MetricFormat matches "Imperial". Otherwise the metric formula uses
				// kilograms and height in centimetres.
				if (patientId > 0 && userData != null)
				{
				  if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
				    measurementsObj.BMI = GeneralMethods.CalculateBMIOnImperialMeasurement(measurementsObj.WeightPound, Convert.ToInt32(userData.HeightFeet), Convert.ToInt32(userData.HeightInch));
				  else
            measurementsObj.BMI = GeneralMethods.CalculateBMIOnMetricMeasurement(measurementsObj.WeightKg, Convert.ToInt32(userData.HeightCm));
				}
				scaleMeasurements.Add(measurementsObj);
					i++;
				}
			}

			return scaleMeasurements;
		}

	  /// <summary>
	  /// The patient comes from GeneralDeclaration.currentSelectedPatientId rather than a
	  /// parameter. Display conversions read the current user's glucose settings, which must be
	  /// loaded before this runs.
	  /// </summary>
	  public List<GlucoseMeasurement> PrepareMeasurementsFromRecivedGlucoseData(List<DC.BloodGlucose> bgResponse, int deviceId, string unit)
		{
			var glucoseMeasurements = new List<GlucoseMeasurement>();
			GlucoseMeasurement measurementsObj;
			int i = 1;
			foreach (var measurements in bgResponse)
			{
				measurementsObj = new GlucoseMeasurement {PatientId = GeneralDeclaration.currentSelectedPatientId, DeviceId = deviceId};
				
				measurementsObj.MeasurementDate = measurements.Date.Add(measurements.Time.TimeOfDay);
				measurementsObj.MeasurementTime = measurements.Time;
				measurementsObj.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurementsObj.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor), GeneralDeclaration.currentSelectedPatientId);

				// mg/dL is cast to decimal unchanged, while mmol/L is rounded to one decimal
				// place, so 5.63 becomes 5.6.
				measurementsObj.SugarLevelMgDL = (decimal)measurements.SugarInmgdL;
				measurementsObj.SugarLevelMMOLL = Math.Round(measurements.SugarInmmolL, 1);
				// A missing serial number is stored as an empty string.
				measurementsObj.SerialNumber = measurements.SerialNumber != null ? measurements.SerialNumber : string.Empty;
				// Records the device's unit. Any value that does not match mg_dL is treated as
				// mmol_L.
				if (HelperMethods.CheckStringEquality(unit, GlucoseUnit.mg_dL.ToString()))
					measurementsObj.Unit = GlucoseUnit.mg_dL.ToString();
				else
					measurementsObj.Unit = GlucoseUnit.mmol_L.ToString();

				//Convert the value from device unit to displayed unit of the user
				if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
				{
					// SugarLevelForSettingsUnit holds the value in the user's display unit and
					// SugarLevelForDeviceUnit holds the value in the other unit. If DisplayUnit
					// matches neither name, both stay unset.
					measurementsObj.SugarLevelForSettingsUnit = measurementsObj.SugarLevelMgDL;
					measurementsObj.SugarLevelForDeviceUnit = measurementsObj.SugarLevelMMOLL;
				}
				else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
				{
					measurementsObj.SugarLevelForSettingsUnit = measurementsObj.SugarLevelMMOLL;
					measurementsObj.SugarLevelForDeviceUnit = measurementsObj.SugarLevelMgDL;
				}

				measurementsObj.GlucoseTargetImage = GeneralMethods.GetGlucoseTargetImage(measurementsObj.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);
				measurementsObj.GlucoseTargetColor = GeneralMethods.GetGlucoseTargetColor(measurementsObj.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);
				// The settings-unit string is formatted with an empty unit, and the device-unit
				// string with the device's unit.
				measurementsObj.SugarLevelStringForSettingsUnit = GeneralMethods.GetSugarLevelDisplayValue(measurementsObj.SugarLevelForSettingsUnit, "");
				measurementsObj.SugarLevelStringForDeviceUnit = GeneralMethods.GetSugarLevelDisplayValue(measurementsObj.SugarLevelForDeviceUnit, unit);
				// Maps the device measurement type to a meal marking: regular to GeneralMark,
				// after-meal to Post, fasting to Pre, and anything else to None.
				if (measurements.MeasurementType == Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseRegularMeasure)
					measurementsObj.Marking = Convert.ToInt16(GlucoseMealTiming.GeneralMark);
				else if (measurements.MeasurementType == Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseAfterMealMeasure)
					measurementsObj.Marking = Convert.ToInt16(GlucoseMealTiming.Post);
				else if (measurements.MeasurementType == Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseFastingMeasure)
					measurementsObj.Marking = Convert.ToInt16(GlucoseMealTiming.Pre);
				else
					measurementsObj.Marking = Convert.ToInt16(GlucoseMealTiming.None);

				measurementsObj.StressLevel = 5;
				measurementsObj.IncludeInGraph = true;
				measurementsObj.IsDeleted = false;
				measurementsObj.CreatedDate = DateTime.Now;
				measurementsObj.TempMeasurementID = i;
				measurementsObj.IsAddedManually = false;
				measurementsObj.IsUpdatedManually = false;

				// A missing duration-setting id is passed as 0. The resulting duration is stored
				// as a string.
				measurementsObj.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(measurementsObj.DeviceClassDurationSettingId.GetValueOrDefault(), (int)measurementsObj.Marking).ToString();
				glucoseMeasurements.Add(measurementsObj);
				i++;
			}

			return glucoseMeasurements;
		}

	  /// <summary>
	  /// Each daily record becomes one ASMeasurements, and the hourly records with the same Date
	  /// become its details. Days that end up with no kept detail are dropped.
	  /// </summary>
	  public List<ASMeasurements> PrepareMeasurementsFromRecivedActivitySensorData(List<DC.ActivitySensorDailyRecord> dailyRecords, List<DC.ActivitySensorHourlyRecord> hourlyRecords, int deviceId)
    {
		  var activitySensorMeasurement = new List<ASMeasurements>();
      ASMeasurements itemObj;
      int i = 1;
      int j = 1;
			foreach (var dailyRecord in dailyRecords)
      {
				itemObj = new ASMeasurements();
        // i advances only when a day is kept, so a dropped day's id is reused by the next day.
        // Detail ids (j) run continuously across all days.
        itemObj.ASMeasurementId = i;
        itemObj.PatientID = GeneralDeclaration.currentSelectedPatientId;
        itemObj.DeviceId = deviceId;
        itemObj.MeasurementDate = dailyRecord.Date;
        // The device value is divided by 100, so 12345 becomes 123.45. DailyCalConsumption gets
        // the same value.
        itemObj.DailyKKcal = Convert.ToDecimal(dailyRecord.DailyKKcal) / 100;
        itemObj.FatBurntGram = Convert.ToDecimal(dailyRecord.FatBurnt);
        // Grams are converted to ounces by dividing by 28.34, so 56.68 g gives 2 oz.
        itemObj.FatBurntOunce = Convert.ToDecimal(dailyRecord.FatBurnt) / 28.34m;
        itemObj.StrideRunCm = dailyRecord.RunStride; 
        itemObj.StrideWalkCm = dailyRecord.WalkStride; 
        itemObj.SmileLevel = dailyRecord.SmileLevel;
				itemObj.DailyCalConsumption = Convert.ToDecimal(dailyRecord.DailyKKcal) / 100;
        
				var hourlyRecordItems = new List<DC.ActivitySensorHourlyRecord>();
        // Matching uses exact DateTime equality, so any time component must agree as well.
        hourlyRecordItems = (from d in hourlyRecords
															 where d.Date == dailyRecord.Date select d).ToList();

				var asMeasurementDetail = new List<ASMeasurementDetails>();
				ASMeasurementDetails measurementObj;

        foreach (var asRecord in hourlyRecordItems)
				{
					measurementObj = new ASMeasurementDetails();
					measurementObj.ASMeasurementDetailID = j;
					measurementObj.ASMeasurementId = itemObj.ASMeasurementId;
					measurementObj.PatientID = GeneralDeclaration.currentSelectedPatientId;
					measurementObj.MeasurementDate = asRecord.Date;
					// The hour number becomes a time-of-day on DateTime.MinValue, so hourNo 14
					// gives 14:00.
					measurementObj.MeasurementTime = DateTime.MinValue.AddHours(asRecord.hourNo);
					measurementObj.IntensiveDuration = asRecord.AreobicActivityTime;
					// Aerobic time counts as intensive, and the rest of the total activity time
					// counts as normal.
					measurementObj.NormalDuration = asRecord.TotalActivityTime - asRecord.AreobicActivityTime;
					measurementObj.StepWalked = Convert.ToInt32(asRecord.StepsWalk);
					measurementObj.StepRun = Convert.ToInt32(asRecord.StepsRun);
					measurementObj.Comment = string.Empty;
					measurementObj.IsAddedManually = false;
					measurementObj.CreatedDate = DateTime.Now;
					measurementObj.IncludeInGraph = true;
					measurementObj.DeviceId = deviceId;
					// Keeps only hours not in the future: any earlier day, or today with an hour
					// at or before the current time. The hour must also have some duration or
					// steps.
					if (measurementObj.MeasurementDate.Date < DateTime.Now.Date || (measurementObj.MeasurementDate.Date == DateTime.Now.Date && measurementObj.MeasurementTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay))
					{
				if (measurementObj.IntensiveDuration > 0 || measurementObj.NormalDuration > 0 || measurementObj.StepWalked > 0 || measurementObj.StepRun > 0)
					{
						asMeasurementDetail.Add(measurementObj);
						j++;
					}
					}
				}
        // Every total below is summed only over the kept details.
        itemObj.ASMeasurementDetails.AddRange(asMeasurementDetail);
				//Summation of Detail data
        itemObj.TotalStepsWalked = asMeasurementDetail.Sum(t => t.StepWalked);
        itemObj.TotalStepsRun = asMeasurementDetail.Sum(t => t.StepRun);
        itemObj.TotalSteps = itemObj.TotalStepsWalked + itemObj.TotalStepsRun;
        itemObj.TotalIntensiveDuration = asMeasurementDetail.Sum(t => t.IntensiveDuration.Value);
        itemObj.TotalNormalDuration = asMeasurementDetail.Sum(t => t.NormalDuration.Value);
				itemObj.TotalDuration = itemObj.TotalNormalDuration.Value + itemObj.TotalIntensiveDuration.Value;
				
        // Walking distance uses walked steps with the walk stride, and running distance uses run
        // steps with the run stride. Each is then converted to miles separately, and the results
        // are summed.
        itemObj.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(itemObj.TotalStepsWalked.Value, itemObj.StrideWalkCm.Value);
				itemObj.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(itemObj.TotalStepsRun.Value, itemObj.StrideRunCm.Value);
				itemObj.TotalDistanceKm = itemObj.TotalNormalDistanceKm + itemObj.TotalIntensiveDistanceKm;

        itemObj.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles(itemObj.TotalNormalDistanceKm.Value);
        itemObj.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles(itemObj.TotalIntensiveDistanceKm.Value);
        itemObj.TotalDistanceMile = itemObj.TotalNormalDistanceMile + itemObj.TotalIntensiveDistanceMile;

        // A day is added only if it has at least one detail. Only then does i advance for the next
        // day.
        if (itemObj.ASMeasurementDetails.Count > 0)
        {
          activitySensorMeasurement.Add(itemObj);
          i++;
        }
      }

      return activitySensorMeasurement;
    }
	}
}
