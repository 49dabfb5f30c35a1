/*
 * Holds two data classes: APIRes, an envelope with a numeric code, a message key and an untyped
 * payload, and ASMeasurements, a patient's activity measurement record. ASMeasurements carries
 * step counts, durations, distances in both kilometres and miles, fat burnt, calorie figures,
 * revision and sync flags, and a list of detail rows. Every stored value sits behind a plain
 * get/set pair with no checks. The only logic is in the read-only properties at the end, which
 * turn stored values into display strings. Several of those read shared application state
 * (GeneralDeclaration.settings.MetricFormat and culture infos) at the moment they are read, so the
 * same record can render differently if that state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace MilaBex.Core.Entity {
    /// <summary>
    /// Result envelope with no defaults or validation: code reads 0 and messageKey and data read
    /// null until a caller assigns them.
    /// </summary>
    public class APIRes {
        private int _code;
        private string _messageKey;
        private object _data;

        public int code {
            get {
                return _code;
            }
            set {
                _code = value;
            }
        }
        public string messageKey {
            get {
                return _messageKey;
            }
            set {
                _messageKey = value;
            }
        }
        public object data {
            get {
                return _data;
            }
            set {
                _data = value;
            }
        }
    }
    /// <summary>
    /// Measurement record. It is filled through setters and read through the display properties
    /// below, which never write back to any field.
    /// </summary>
    public class ASMeasurements {
        private int _ASMeasurementId;
        private Nullable<int> _SmileLevel;
        private Nullable<int> _TotalStepsWalked;
        private DateTime _MeasurementDate;
        private Nullable<int> _TotalStepsRun;
        private Nullable<int> _TotalSteps;
        private Nullable<int> _TotalDuration;
        private Nullable<int> _TotalNormalDuration;
        private Nullable<int> _TotalIntensiveDuration;
        private DateTime _CreatedDate;
        private int _PatientID;
        /// <summary>
        /// Kilometre and mile distances are stored as separate values. Nothing in this class
        /// converts one into the other, so whoever fills the record must set both for the unit
        /// switch in the display properties to show matching numbers.
        /// </summary>
        private Nullable<decimal> _TotalDistanceKm;
        private Nullable<decimal> _TotalNormalDistanceKm;
        private Nullable<decimal> _TotalIntensiveDistanceKm;
        private Nullable<decimal> _TotalDistanceMile;
        private Nullable<decimal> _TotalNormalDistanceMile;
        private Nullable<decimal> _TotalIntensiveDistanceMile;
        private Nullable<DateTime> _UpdatedDate;
        private Nullable<DateTime> _DeletedDate;
        private Nullable<int> _StrideWalkCm;
        private Nullable<int> _StrideRunCm;
        private Nullable<int> _DeviceId;
        private int _BMR;
        private int _Goal;
        private int _GoalUnit;
        private int _CalorieGoal;
        private bool _IsPartiallyTransferData;        
        private Nullable<decimal> _DailyKKcal;
        private Nullable<decimal> _FatBurntGram;
        private Nullable<decimal> _FatBurntOunce;
        private Nullable<decimal> _DailyCalConsumption;        
        private Nullable<DateTime> _GlobalTime;
        private int _RevisionCount;
        private int _Revision;
        private bool _IsNewRecord;
        private bool _IsDeleted;
        private string _DeviceName;
        private Guid _OldRecordIdentifier;
        /// <summary>
        /// The only collection created by the constructor. CommentWithMedication reads it and
        /// treats a null list the same as an empty one.
        /// </summary>
        private List<ASMeasurementDetails> _ASMeasurementDetails;
        /// <summary>
        /// Not created by the constructor, so it stays null until a caller assigns a list.
        /// </summary>
        private List<Entity.MeasurementMedicationRef> _MeasurementMedicationRefToInsert;
        private string _Source;
        private string _UpdatedSource;
        private bool _CheckAll;
        private DateTime _Time;
        /// <summary>
        /// Only the details list is allocated here, so a new instance has an empty, non-null
        /// ASMeasurementDetails unless a caller later replaces it with null.
        /// </summary>
        public ASMeasurements() {
            this.ASMeasurementDetails = new List<ASMeasurementDetails>();
        }
        public int ASMeasurementId {
            get {
                return _ASMeasurementId;
            }
            set {
                _ASMeasurementId = value;
            }
        }
        public Nullable<int> SmileLevel {
            get {
                return _SmileLevel;
            }
            set {
                _SmileLevel = value;
            }
        }
        public Nullable<int> TotalStepsWalked {
            get {
                return _TotalStepsWalked;
            }
            set {
                _TotalStepsWalked = value;
            }
        }
        public DateTime MeasurementDate {
            get {
                return _MeasurementDate;
            }
            set {
                _MeasurementDate = value;
            }
        }
        public Nullable<int> TotalStepsRun {
            get {
                return _TotalStepsRun;
            }
            set {
                _TotalStepsRun = value;
            }
        }
        public Nullable<int> TotalSteps {
            get {
                return _TotalSteps;
            }
            set {
                _TotalSteps = value;
            }
        }
        public Nullable<int> TotalDuration {
            get {
                return _TotalDuration;
            }
            set {
                _TotalDuration = value;
            }
        }
        public Nullable<int> TotalNormalDuration {
            get {
                return _TotalNormalDuration;
            }
            set {
                _TotalNormalDuration = value;
            }
        }
        public Nullable<int> TotalIntensiveDuration {
            get {
                return _TotalIntensiveDuration;
            }
            set {
                _TotalIntensiveDuration = value;
            }
        }
        public DateTime CreatedDate {
            get {
                return _CreatedDate;
            }
            set {
                _CreatedDate = value;
            }
        }
        public int PatientID {
            get {
                return _PatientID;
            }
            set {
                _PatientID = value;
            }
        }
        public Nullable<decimal> TotalDistanceKm {
            get {
                return _TotalDistanceKm;
            }
            set {
                _TotalDistanceKm = value;
            }
        }
        public Nullable<decimal> TotalNormalDistanceKm {
            get {
                return _TotalNormalDistanceKm;
            }
            set {
                _TotalNormalDistanceKm = value;
            }
        }
        public Nullable<decimal> TotalIntensiveDistanceKm {
            get {
                return _TotalIntensiveDistanceKm;
            }
            set {
                _TotalIntensiveDistanceKm = value;
            }
        }
        public Nullable<decimal> TotalDistanceMile {
            get {
                return _TotalDistanceMile;
            }
            set {
                _TotalDistanceMile = value;
            }
        }
        public Nullable<decimal> TotalNormalDistanceMile {
            get {
                return _TotalNormalDistanceMile;
            }
            set {
                _TotalNormalDistanceMile = value;
            }
        }
        public Nullable<decimal> TotalIntensiveDistanceMile {
            get {
                return _TotalIntensiveDistanceMile;
            }
            set {
                _TotalIntensiveDistanceMile = value;
            }
        }

        public Nullable<DateTime> UpdatedDate {
            get {
                return _UpdatedDate;
            }
            set {
                _UpdatedDate = value;
            }
        }
        public Nullable<DateTime> DeletedDate {
            get {
                return _DeletedDate;
            }
            set {
                _DeletedDate = value;
            }
        }
        public Nullable<int> StrideWalkCm {
            get {
                return _StrideWalkCm;
            }
            set {
                _StrideWalkCm = value;
            }
        }
        public Nullable<int> StrideRunCm {
            get {
                return _StrideRunCm;
            }
            set {
                _StrideRunCm = value;
            }
        }
        public Nullable<int> DeviceId {
            get {
                return _DeviceId;
            }
            set {
                _DeviceId = value;
            }
        }
        public int BMR {
            get {
                return _BMR;
            }
            set {
                _BMR = value;
            }
        }
        public int Goal {
            get {
                return _Goal;
            }
            set {
                _Goal = value;
            }
        }
        public int GoalUnit {
            get {
                return _GoalUnit;
            }
            set {
                _GoalUnit = value;
            }
        }
        public int CalorieGoal {
            get {
                return _CalorieGoal;
            }
            set {
                _CalorieGoal = value;
            }
        }
        public bool IsPartiallyTransferData {
            get {
                return _IsPartiallyTransferData;
            }
            set {
                _IsPartiallyTransferData = value;
            }
        }
        public Nullable<decimal> DailyKKcal {
            get {
                return _DailyKKcal;
            }
            set {
                _DailyKKcal = value;
            }
        }
        public Nullable<decimal> FatBurntGram {
            get {
                return _FatBurntGram;
            }
            set {
                _FatBurntGram = value;
            }
        }
        public Nullable<decimal> FatBurntOunce {
            get {
                return _FatBurntOunce;
            }
            set {
                _FatBurntOunce = value;
            }
        }
        public Nullable<decimal> DailyCalConsumption {
            get {
                return _DailyCalConsumption;
            }
            set {
                _DailyCalConsumption = value;
            }
        }
        public Nullable<DateTime> GlobalTime {
            get {
                return _GlobalTime;
            }
            set {
                _GlobalTime = value;
            }
        }
        public int RevisionCount {
            get {
                return _RevisionCount;
            }
            set {
                _RevisionCount = value;
            }
        }
        public int Revision {
            get {
                return _Revision;
            }
            set {
                _Revision = value;
            }
        }
        public bool IsNewRecord {
            get {
                return _IsNewRecord;
            }
            set {
                _IsNewRecord = value;
            }
        }
        public bool IsDeleted {
            get {
                return _IsDeleted;
            }
            set {
                _IsDeleted = value;
            }
        }
        public string DeviceName {
            get {
                return _DeviceName;
            }
            set {
                _DeviceName = value;
            }
        }
        public Guid OldRecordIdentifier {
            get {
                return _OldRecordIdentifier;
            }
            set {
                _OldRecordIdentifier = value;
            }
        }
        /// <summary>
        /// Formats Time, not MeasurementDate, using the pattern from GeneralMethods.TimeFormat()
        /// and the English culture, so the output does not follow the current app culture. If Time
        /// was never set, this formats DateTime.MinValue.
        /// </summary>
        public string strTime {
            get {
                return this.Time.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            }
        }
        public List<ASMeasurementDetails> ASMeasurementDetails {
            get {
                return _ASMeasurementDetails;
            }
            set {
                _ASMeasurementDetails = value;
            }
        }
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert {
            get {
                return _MeasurementMedicationRefToInsert;
            }
            set {
                _MeasurementMedicationRefToInsert = value;
            }
        }
        public string Source {
            get { return _Source; }
            set { _Source = value; }
        }
        public string UpdatedSource {
            get { return _UpdatedSource; }
            set { _UpdatedSource = value; }
        }
        public bool CheckAll {
            get {
                return _CheckAll;
            }
            set {
                _CheckAll = value;
            }
        }
        public DateTime Time {
            get {
                return _Time;
            }
            set {
                _Time = value;
            }
        }
        /// <summary>
        /// Produces a comment only when there is exactly one detail row. With zero rows, several
        /// rows or a null list, the result is the empty string initialised below.
        /// </summary>
        public string CommentWithMedication {
            get {
                // Default result, returned whenever none of the nested conditions below pick a
                // detail row's comment.
                string StrComment = "";
                if (ASMeasurementDetails != null) {
                    if (ASMeasurementDetails.Count == 1) {
                        //Auto syn devices AS80
                        if (ASMeasurementDetails.First().DeviceId == Convert.ToInt32(Enums.Devices.AS80)) {
                            // The first condition is the detail row's DeviceId matching the AS80
                            // enum value converted to int. In that case the row's comment is taken
                            // regardless of its Source.
                            StrComment = ASMeasurementDetails.First().CommentWithMedication.ToString();
                        } else if (ASMeasurementDetails.First().Source != null) {
                            // For any other device, the comment is used only when the row's Source
                            // is non-null and starts with "IO" or "AN". Any other source leaves
                            // the result empty.
                            if (ASMeasurementDetails.First().Source.StartsWith("IO") || ASMeasurementDetails.First().Source.StartsWith("AN")) {
                                //Auto syn devices AS80-AS81
                                StrComment = ASMeasurementDetails.First().CommentWithMedication.ToString();
                            }
                        }
                    }
                }
                return StrComment;
            }
        }
        /// <summary>
        /// Treats TotalNormalDuration as seconds and renders hours and minutes. For example, 5400
        /// becomes a TimeSpan of 1:30:00, shown as "01:30". The "hh" specifier shows only the hours
        /// component (0–23), so whole days are not included: 90000 seconds shows as "01:00". Null
        /// and 0 both return the bare string "0", not "00:00".
        /// </summary>
        public string ConvertedTotalNormalDuration {
            get {
                if (TotalNormalDuration.GetValueOrDefault() != 0) {
                    TimeSpan t = new TimeSpan(0, 0, (int)TotalNormalDuration);
                    return t.ToString(@"hh\:mm");
                } else {
                    return "0";
                }
            }
        }
        /// <summary>
        /// Same seconds-to-"hh:mm" conversion as ConvertedTotalNormalDuration, applied to
        /// TotalIntensiveDuration. For example, 2700 becomes "00:45", and null or 0 give "0".
        /// </summary>
        public string ConvertedTotalIntensiveDuration {
            get {
                if (TotalIntensiveDuration.GetValueOrDefault() != 0) {
                    TimeSpan t = new TimeSpan(0, 0, (int)TotalIntensiveDuration);
                    return t.ToString(@"hh\:mm");
                } else {
                    return "0";
                }
            }
        }        
        /// <summary>
        /// Uses ToShortDateString, which follows the current thread culture, unlike strTime, which
        /// forces the English culture.
        /// </summary>
        public string Date {
            get {
                return this.MeasurementDate.ToShortDateString();
            }
        }
        public string SmileLevelImage {
            get {
                // Builds the image path by string concatenation. A SmileLevel of 3 gives
                // "/Images\Level3.png". A null SmileLevel adds nothing, giving
                // "/Images\Level.png".
                return @"/Images\Level" + this.SmileLevel + ".png";
            }
        }        
        public string TotalDistanceDisplay {
            get {
                // The kilometre value decides whether anything is shown, even when miles are
                // displayed. A null or non-positive TotalDistanceKm gives "0". When MetricFormat
                // equals "Imperial", the mile value is printed with one decimal in the current app
                // culture (3.27 becomes "3.3"). If TotalDistanceMile is null at that point,
                // Convert.ToDecimal turns it into 0 and the result is "0.0".
                if (TotalDistanceKm > 0) {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") == true)
                        return Convert.ToDecimal(TotalDistanceMile).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal(TotalDistanceKm).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                } else
                    return "0";
            }
        }
        /// <summary>
        /// Same rule as TotalDistanceDisplay: the normal-pace kilometre value gates the output, and
        /// the metric setting picks which unit is printed with one decimal.
        /// </summary>
        public string TotalNormalDistanceDisplay {
            get {
                if (TotalNormalDistanceKm > 0) {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") == true)
                        return Convert.ToDecimal(TotalNormalDistanceMile).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal(TotalNormalDistanceKm).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                } else
                    return "0";
            }
        }
        /// <summary>
        /// Same rule again for the intensive-pace pair. For example, 1.04 km under a non-Imperial
        /// setting prints "1.0", while a null kilometre value prints "0" even if miles are set.
        /// </summary>
        public string TotalIntensiveDistanceDisplay {
            get {
                if (TotalIntensiveDistanceKm > 0) {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") == true)
                        return Convert.ToDecimal(TotalIntensiveDistanceMile).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal(TotalIntensiveDistanceKm).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                } else
                    return "0";
            }
        }
        /// <summary>
        /// The unit is chosen first, and then only that unit's own value is tested. Imperial shows
        /// ounces with one decimal. Otherwise grams are shown with no decimals, so 12.6 g becomes
        /// "13". A null or non-positive value in the chosen unit gives "0".
        /// </summary>
        public string FatBurntToDisplay {
            get {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") == true) {
                    if (FatBurntOunce > 0)
                        return Convert.ToDecimal(FatBurntOunce).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return "0";
                } else {
                    if (FatBurntGram > 0)
                        return Convert.ToDecimal(FatBurntGram).ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return "0";
                }
            }
        }
        /// <summary>
        /// Multiplies DailyKKcal by 1000 and prints it with a "#,#" pattern. For example, 1.85
        /// becomes 1850, shown as "1,850" in a culture that uses a comma for grouping.
        /// </summary>
        public string DailyKKcalToDisplay {
            get {
                // Zero is handled before formatting because the "#,#" pattern renders 0 as an
                // empty string rather than "0".
                if (DailyKKcal == 0) {
                    return "0";
                } else if (DailyKKcal != null) {
                    // Reached only for non-null, non-zero values. Null falls through to the final
                    // branch and also returns "0".
                    return (DailyKKcal.Value * 1000).ToString("#,#", GeneralDeclaration.CurrentAppCultureInfo);
                } else
                    return "0";
            }
        }
    }
}
