/*
 * Classifies a body-fat percentage for the current patient and builds the matching band limits.
 * SetAgeIndexValue must run first, because it stores the age-group row in a static field that both
 * other methods read. It sets -1 for ages under 10 or over 100, which makes GetBodyFatValue return
 * None and GetBodyFatValues return null. The row is taken from the male or female table according
 * to the patient's gender.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public static class BodyFatRules
    {
        /// <summary>
        /// Eight rows cover ages 10–14, 15–19, then each decade up to 70–100. A value below column
        /// 0 is Low, up to column 1 is Normal, up to column 2 is High, and anything above is
        /// VeryHigh.
        /// </summary>
        private static int[,] _MAN = { { 11, 16, 21 }, { 12, 17, 22 }, { 13, 18, 23 }, { 14, 19, 24 }, { 15, 20, 25 }, { 16, 21, 26 }, { 17, 22, 27 }, { 18, 23, 28 } }; 
        private static int[,] _WOMAN = { { 16, 21, 26 }, { 17, 22, 27 }, { 18, 23, 28 }, { 19, 24, 29 }, { 20, 25, 30 }, { 21, 26, 31 }, { 22, 27, 32 }, { 23, 28, 33 } };
        private static int ageIndex = 0;

        public static void SetAgeIndexValue()
        {
            DateTime newDate = DateTime.Now;
            int year = newDate.Subtract(GeneralDeclaration.currentPatientDetails.DOB.Value).Days / 365;

            if (year < 10) ageIndex = -1;
            else if (year <= 14) ageIndex = 0;
            else if (year <= 19) ageIndex = 1;
            else if (year <= 29) ageIndex = 2;
            else if (year <= 39) ageIndex = 3;
            else if (year <= 49) ageIndex = 4;
            else if (year <= 59) ageIndex = 5;
            else if (year <= 69) ageIndex = 6;
            else if (year <= 100) ageIndex = 7;
            else ageIndex = -1;
        }
        
        public static BodyFatValues GetBodyFatValue(decimal bf)
        {
            // Zero or negative percentages and unsupported ages both give None.
            if (ageIndex < 0 || bf <= 0) return BodyFatValues.None;

            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                // Each upper limit is inclusive. For a 25-year-old man (row 2): 13 and 18 are
                // Normal, 18.5 is High and 23.5 is VeryHigh.
                if (bf < _MAN[ageIndex, 0]) return BodyFatValues.Low;
                else if (bf <= _MAN[ageIndex, 1]) return BodyFatValues.Normal;
                else if (bf <= _MAN[ageIndex, 2]) return BodyFatValues.High;
                else return BodyFatValues.VeryHigh;
            }
            else
            {
                if (bf < _WOMAN[ageIndex, 0]) return BodyFatValues.Low;
                else if (bf <= _WOMAN[ageIndex, 1]) return BodyFatValues.Normal;
                else if (bf <= _WOMAN[ageIndex, 2]) return BodyFatValues.High;
                else return BodyFatValues.VeryHigh;
            }
        }

        public static Dictionary<BodyFatValues, List<int>> GetBodyFatValues()
        {
            if (ageIndex < 0) return null;

            int val1, val2, val3;
            Dictionary<BodyFatValues, List<int>> _dict = new Dictionary<BodyFatValues, List<int>>();

            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                val1 = _MAN[ageIndex, 0];
                val2 = _MAN[ageIndex, 1];
                val3 = _MAN[ageIndex, 2];
            }
            else
            {
                val1 = _WOMAN[ageIndex, 0];
                val2 = _WOMAN[ageIndex, 1];
                val3 = _WOMAN[ageIndex, 2];
            }

            // Bands are stored as [upper, lower]. Low starts at a fixed floor of 3 and VeryHigh
            // ends at a fixed cap of 80.
            _dict.Add(BodyFatValues.Low, GetLowerAndUpperWeightValues(val1, 3));
            _dict.Add(BodyFatValues.Normal, GetLowerAndUpperWeightValues(val2, val1));
            _dict.Add(BodyFatValues.High, GetLowerAndUpperWeightValues(val3, val2));
            _dict.Add(BodyFatValues.VeryHigh, GetLowerAndUpperWeightValues(80, val3));
            return _dict;
        }       
        
        public static List<int> GetLowerAndUpperWeightValues(int upperValue, int lowerValue)
        {
            return new List<int>() { upperValue, lowerValue }; 
        }
    }
}
