/*
 * Classifies a muscle percentage for the current patient and builds the matching bands in the
 * global MuscleRangeDictionary. SetAgeIndexValue stores the age-group row in a static field that
 * both methods share, so it must run before either of them. Ages under 10 or over 100 set the row
 * to -1. The row is read from the male or female table according to gender.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public static class MuscleRules
    {
        /// <summary>
        /// Fixed outer limits: the Little band starts at 25 and the Good band ends at 80.
        /// </summary>
        private static int startRange = 25;
        private static int endRange = 80;

        /// <summary>
        /// Eight rows cover ages 10–14, 15–19, then each decade up to 70–100. The two columns are
        /// the Normal band's lower and upper limits.
        /// </summary>
        private static int[,] _MAN = { { 44, 57 }, { 43, 56 }, { 42, 54 }, { 41, 52 }, { 40, 50 }, { 39, 48 }, { 38, 47 }, { 37, 46 } };
        private static int[,] _WOMAN = { { 36, 43 }, { 35, 41 }, { 34, 39 }, { 33, 38 }, { 31, 36 }, { 29, 34 }, { 28, 33 }, { 27, 32 } };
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

        public static void GetMuscleRangeValues()
        {
            // The dictionary is replaced before the age check, so an unsupported age leaves it
            // empty instead of keeping the previous patient's bands.
            GeneralDeclaration.MuscleRangeDictionary = new Dictionary<MuscleRange, List<int>>();            
            if (ageIndex < 0) return; // no muscle range information outside the supported age range

            int val1, val2;
            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                val1 = _MAN[ageIndex, 0];
                val2 = _MAN[ageIndex, 1];
            }
            else
            {
                val1 = _WOMAN[ageIndex, 0];
                val2 = _WOMAN[ageIndex, 1];
            }

            // Bands are stored as [upper, lower]. For a 35-year-old woman (row 3) this gives
            // Little [33, 25], Normal [38, 33] and Good [80, 38].
            GeneralDeclaration.MuscleRangeDictionary.Add(MuscleRange.Little, GetLowerAndUpperMuscleValues(val1, startRange));
            GeneralDeclaration.MuscleRangeDictionary.Add(MuscleRange.Normal, GetLowerAndUpperMuscleValues(val2, val1));
            GeneralDeclaration.MuscleRangeDictionary.Add(MuscleRange.Good, GetLowerAndUpperMuscleValues(endRange, val2));
        }

        public static List<int> GetLowerAndUpperMuscleValues(int upperValue, int lowerValue)
        {
            return new List<int>() { upperValue, lowerValue };
        }

        public static MuscleRange GetMuscleStatus(decimal musclePer)
        {
            // Unsupported ages and zero or negative input give None. Otherwise a value below
            // column 0 is Little, up to and including column 1 is Normal, and anything above is
            // Good.
            if (ageIndex < 0 || musclePer <=0 ) return MuscleRange.None;

            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                if (musclePer < _MAN[ageIndex, 0]) return MuscleRange.Little;
                else if (musclePer <= _MAN[ageIndex, 1]) return MuscleRange.Normal;
                else return MuscleRange.Good;
            } else
            {
                if (musclePer < _WOMAN[ageIndex, 0]) return MuscleRange.Little;
                else if (musclePer <= _WOMAN[ageIndex, 1]) return MuscleRange.Normal;
                else return MuscleRange.Good;
            }
        }
    }
}
