/*
 * Holds one patient's activity-sensor settings row: step, sleep and calorie goals, alarm time,
 * body weight and stride lengths in paired metric and imperial fields, plus revision and sync
 * bookkeeping. The only logic is WeightDisplayString, which reads the app-wide MetricFormat from
 * GeneralDeclaration.settings to choose which weight field to show and formats it with the current
 * app culture.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class ASSettings
    {
        #region Entity Properties
        public int ASSettingsID { get; set; }
        public int? PatientID { get; set; }
        public int? GoalSteps { get; set; } // int(10)
        /// <summary>
        /// Weight is stored in both units side by side; nothing in this class converts between
        /// them, so the two values agree only if whoever writes them sets both.
        /// </summary>
        public decimal? WeightPound { get; set; } // decimal(5,2)
        public decimal? WeightKg { get; set; } // decimal(5,2)
        public int? StrideWalkCM { get; set; } // int(10)
        public int? StrideWalkFt { get; set; } // int(10)
        public int? StrideWalkInch { get; set; } // int(10)
        public int? StrideRunCM { get; set; } // int(10)
        public int? StrideRunFt { get; set; } // int(10)
        public int? StrideRunInch { get; set; } // int(10)
        public int? GoalUnit { get; set; } // int(10)
        public int? GoalSleep { get; set; } // int(10)
        public bool AlarmStatus { get; set; } // bit(1)
        public int? AlarmMinute { get; set; } // int(10)
        public int? AlarmHour { get; set; } // int(10)
        public string MACAddress { get; set; } // nvarchar(50)
        public string UDID { get; set; } // nvarchar(50)
        public bool Over100PctGoal { get; set; }// bit(1)
        public int ActiveMode { get; set; }// bit(1)
        public decimal CalorieBurnedPerStep { get; set; }// decimal(5,2)
        public int? CalorieGoal { get; set; }// int(10)
        public bool isGoalReached { get; set; }// bit(1)
        public int? BMR { get; set; }// int(10)
        public DateTime? CreatedDate { get; set; } // datetime(8)
        public DateTime? UpdatedDate { get; set; } // datetime(8)
        public DateTime? DeletedDate { get; set; } // datetime(8)
        public int? Revision { get; set; }// int(10)
        public bool? IsDeleted { get; set; }// bit(1)
        public DateTime? GlobalTime { get; set; }// datetime(8)
        public int RevisionCount { get; set; }
        public bool IsNewRecord { get; set; }
        public System.Guid OldRecordIdentifier { get; set; }
        public string Source { get; set; }
        public string UpdatedSource { get; set; }
        #endregion
        // If Weight is not there return Empty
        // If Unit is Imperial then only return Ponds(Lb) else return Kg
        public string WeightDisplayString
        {
            get
            {
                // Presence is judged on WeightKg even when pounds are shown, so a row with pounds
                // set but kilograms null or zero displays nothing.
                if (WeightKg != null && Convert.ToDecimal(WeightKg) > 0)
                {
                    // Under Imperial a null WeightPound converts to 0 and prints as zero; N1
                    // rounds to one decimal with the culture's group separators, e.g. 72.46 prints
                    // "72.5".
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        return Convert.ToDecimal(WeightPound).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal(WeightKg).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                }
                else
                    return string.Empty;
            }
        }
    }
}
