/*
 * Marks calendar days that have measurements. A dictionary holds every measurement date for the
 * current patient and device class, and Convert returns the stored entry for a bound date, or null
 * when the date is absent. The dictionary is reloaded from the matching measurement service only
 * when the selected device class differs from the one last loaded, or when the global
 * inserted-or-updated or patient-changed flag is set. Otherwise each call is a plain lookup, so
 * new data appears only after one of those flags is raised. ConvertBack returns null.
 */
using MilaBex.Core;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using MilaBex.Service;

namespace MilaBex.Client
{
    public class FlagDates : System.Windows.Data.IValueConverter
    {
        private int previousSelectedPatientId;
        /// <summary>
        /// The device class the dictionary was last filled for. It is compared with the global
        /// selection on every call and starts at the enum's default value.
        /// </summary>
        private DeviceClassName previousSelectedDeviceClassName;
        /// <summary>
        /// Maps each date to the string handed back to the binding. Every entry added here holds an
        /// empty string, so a flagged date returns "" and an unflagged date returns null. The whole
        /// dictionary is replaced on each reload.
        /// </summary>
        public Dictionary<DateTime, string> dict = new Dictionary<DateTime, string>();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (previousSelectedDeviceClassName != GeneralDeclaration.CurrentSelectedDeviceClassName || GeneralDeclaration.IsRecordInsertedOrUpdated || GeneralDeclaration.IsPatientSelectionChanged)
            {
                // The patient-changed flag is cleared on entering the reload, before the switch,
                // so it is consumed even when the device class has no case below.
                GeneralDeclaration.IsPatientSelectionChanged = false;
                switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                {
                    // Each case records the device class, asks its service for the current
                    // patient's dates, and rebuilds the dictionary from scratch.
                    case DeviceClassName.BloodPressureMonitor:
                        previousSelectedDeviceClassName = GeneralDeclaration.CurrentSelectedDeviceClassName;
                        MeasurementsService service = new MeasurementsService();
                        List<DateTime> dates = service.SelectMeasurementDatesByPatientId(GeneralDeclaration.currentSelectedPatientId, false);
                        dict = new Dictionary<DateTime, string>();
                        foreach (DateTime day in dates)
                        {
                            DateTime key = day;
                            // A repeated date in the list is skipped, since Dictionary.Add throws
                            // on a duplicate key.
                            if (!dict.ContainsKey(key))
                            {
                                dict.Add(key, string.Empty);
                            }
                        }
                        // Clearing the flag after the rebuild means a later call with the same
                        // device class skips the service query.
                        GeneralDeclaration.IsRecordInsertedOrUpdated = false;
                        break;
                    case DeviceClassName.DiagnosticScaleMonitor:
                        previousSelectedDeviceClassName = GeneralDeclaration.CurrentSelectedDeviceClassName;
                        ScaleMeasurementService scaleService = new ScaleMeasurementService();
                        List<DateTime> scaleDates = scaleService.GetAllScaleMeasurementDatesByPatientId(GeneralDeclaration.currentSelectedPatientId, false);
                        dict = new Dictionary<DateTime, string>();
                        foreach (DateTime day in scaleDates)
                        {
                            DateTime key = day;
                            if (!dict.ContainsKey(key))
                            {
                                dict.Add(key, string.Empty);
                            }
                        }
                        GeneralDeclaration.IsRecordInsertedOrUpdated = false;
                        break;
                    case DeviceClassName.BloodGlucoseMonitor:
                        previousSelectedDeviceClassName = GeneralDeclaration.CurrentSelectedDeviceClassName;
                        GlucoseMeasurementService glucoseService = new GlucoseMeasurementService();
                        List<DateTime> glucoseDates = glucoseService.GetAllGlucoseMeasurementDateByPatientId(GeneralDeclaration.currentSelectedPatientId, false);
                        dict = new Dictionary<DateTime, string>();
                        foreach (DateTime day in glucoseDates)
                        {
                            DateTime key = day;
                            if (!dict.ContainsKey(key))
                            {
                                dict.Add(key, string.Empty);
                            }
                        }
                        GeneralDeclaration.IsRecordInsertedOrUpdated = false;
                        break;
                    case DeviceClassName.ActivitySensor:
                        previousSelectedDeviceClassName = GeneralDeclaration.CurrentSelectedDeviceClassName;
                        ASMeasurementService aSService = new ASMeasurementService();
                        List<DateTime> aSDates = aSService.GetAllASMeasurementDatesByPatientID(GeneralDeclaration.currentSelectedPatientId, false);
                        dict = new Dictionary<DateTime, string>();
                        foreach (DateTime day in aSDates)
                        {
                            DateTime key = day;
                            if (!dict.ContainsKey(key)) dict.Add(key, string.Empty);
                        }
                        GeneralDeclaration.IsRecordInsertedOrUpdated = false;
                        break;
                    case DeviceClassName.Sleep:
                        previousSelectedDeviceClassName = GeneralDeclaration.currentSelectedDeviceClass;
                        SleepMeasurementsService sleepService = new SleepMeasurementsService();
                        List<DateTime?> sleepDates = sleepService.GetAllSleepMeasurementDatesByPatientId(GeneralDeclaration.currentSelectedPatientId, false);
                        dict = new Dictionary<DateTime, string>();
                        foreach (DateTime? day in sleepDates)
                        {
                            if (!dict.ContainsKey(day.Value)) dict.Add(day.Value, string.Empty);
                        }
                        GeneralDeclaration.IsRecordInsertedOrUpdated = false;
                        break;
                    // A device class without a case leaves the dictionary and the
                    // inserted-or-updated flag as they were.
                    default:
                        break;
                }
            }
            string color;
            // The lookup needs an exact DateTime match, so the bound value's time part must equal
            // that of the stored date. The value is unboxed straight to DateTime.
            if (!dict.TryGetValue((DateTime)value, out color))
                return null;
            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
