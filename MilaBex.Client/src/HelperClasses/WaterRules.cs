/*
 * Body-water rules for the current patient. GetWaterRangeValues fills the global
 * WaterRangeDictionary with Bad, Good and VeryGood bands, and GetWaterRangeStatus classifies a
 * percentage. Both use fixed normal limits that depend only on gender. The status check has no age
 * cut-off, unlike the band builder.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public static class WaterRules
    {
        private static decimal rangeStart = 25;
        private static decimal rangeEnd = 75;
        private static decimal Man_NormalStart = 50;
        private static decimal Man_NormalEnd = 65;
        private static decimal Woman_NormalStart = 45;
        private static decimal Woman_NormalEnd = 60;

        public static void GetWaterRangeValues()
        {
            GeneralDeclaration.WaterRangeDictionary = new Dictionary<WaterRange, List<decimal>>();
            DateTime newDate = DateTime.Now;
            int year = newDate.Subtract(GeneralDeclaration.currentPatientDetails.DOB.Value).Days / 365;
            // The dictionary has already been replaced at this point, so a patient under 10 gets
            // an empty one. Age is days divided by 365, truncated.
            if (year < 10) return; // no water range information for age less than 10

            decimal val1;
            decimal val2;
            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                val1 = Man_NormalStart;
                val2 = Man_NormalEnd;
            }
            else
            {
                val1 = Woman_NormalStart;
                val2 = Woman_NormalEnd;
            }           

            // These pairs are stored as [start, end]. A woman gets Bad [25, 45], Good [45, 60] and
            // VeryGood [60, 75].
            GeneralDeclaration.WaterRangeDictionary.Add(WaterRange.Bad, GetStartAndEndValues(rangeStart, val1));
            GeneralDeclaration.WaterRangeDictionary.Add(WaterRange.Good, GetStartAndEndValues(val1, val2));
            GeneralDeclaration.WaterRangeDictionary.Add(WaterRange.VeryGood, GetStartAndEndValues(val2, rangeEnd));            
        }

        public static List<decimal> GetStartAndEndValues(decimal startValue, decimal endValue)
        {
            return new List<decimal>() { startValue, endValue };
        }

        public static WaterRange GetWaterRangeStatus(decimal waterPct)
        {
            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                // The top of the Good range is inclusive. For a man, 50 and 65 are Good, 49.9 is
                // Bad and 65.1 is VeryGood. Values outside 25–75 are still classified.
                if (waterPct < Man_NormalStart) return WaterRange.Bad;
                else if (waterPct <= Man_NormalEnd) return WaterRange.Good;
                else return WaterRange.VeryGood;
            }
            else
            {
                if (waterPct < Woman_NormalStart) return WaterRange.Bad;
                else if (waterPct <= Woman_NormalEnd) return WaterRange.Good;
                else return WaterRange.VeryGood;
            }            
        }
    }
}
