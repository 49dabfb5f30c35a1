/*
 * Builds the BMI bands for the current patient into the global BMIRangeDictionary. GetBMIValues
 * first sets a static age row through SetAgeIndexValue, then reads cut-off values from the male or
 * female table. It stores the Underweight, Normal, Overweight and Obesity bands as [upper, lower]
 * pairs. Because the row index is a shared static field, SetAgeIndexValue must run before the
 * table read, which GetBMIValues ensures by calling it first.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public static class BMIRules
    {
        /// <summary>
        /// Row 0 covers ages 10 and under, rows 1 to 9 cover ages 11 to 19 one year each, and row
        /// 10 covers ages 20 and over. Within a row, the columns rise from left to right.
        /// </summary>
        private static double[,] _Man = { 
                                       { 13.7, 18.5, 21.4, 26.1 }
                                     , { 14.1, 19.2, 22.5, 28 }
                                     , { 14.5, 19.9, 23.6, 30 }
                                     , { 14.9, 20.8, 24.8, 31.7 }
                                     , { 15.5, 21.8, 25.9, 33.1 }
                                     , { 16, 22.7, 27, 34.1 }
                                     , { 16.5, 23.5, 27.9, 34.8 }
                                     , { 16.9, 24.3, 28.6, 35.2 }
                                     , { 17.3, 24.9, 29.2, 35.4 }
                                     , { 17.6, 25.4, 29.7, 35.5 }
                                     , { 18.5, 25, 30, 40 } 
                                     };

        /// <summary>
        /// Same layout as the male table; it is used for any gender value other than Male.
        /// </summary>
        private static double[,] _Female = { 
                                            {13.5, 19, 22.6, 28.4}
                                           ,{13.9, 19.9, 23.7, 30.2}
                                           ,{14.4, 20.8, 25, 31.9}
                                           ,{14.9, 21.8, 26.2, 33.4}
                                           ,{15.4, 22.7, 27.3, 34.7}
                                           ,{15.9, 23.5, 28.2, 35.5}
                                           ,{16.2, 24.1, 28.9, 36.1}
                                           ,{16.4, 24.5, 29.3, 36.3}
                                           ,{16.4, 24.8, 29.5, 36.3}
                                           ,{16.5, 25, 29.7, 36.2}
                                           ,{18.5, 25, 30, 40}
                                     };
        private static int ageIndex = 0;
        public static void SetAgeIndexValue()
        {
            int year;
            DateTime newDate = DateTime.Now;
            // Age is whole days divided by 365, truncated. For example, 4,015 days gives 11, which
            // selects row 1.
            year = newDate.Subtract(GeneralDeclaration.currentPatientDetails.DOB.Value).Days / 365;

            // Each step covers one year, so a 15-year-old lands on row 5 and everyone 20 or older
            // uses the last row.
            if(year <= 10 ) ageIndex = 0;
            else if(year <= 11) ageIndex = 1;
            else if(year <= 12) ageIndex = 2;
            else if(year <= 13) ageIndex = 3;
            else if(year <= 14) ageIndex = 4;
            else if(year <= 15) ageIndex = 5;
            else if(year <= 16) ageIndex = 6;
            else if(year <= 17) ageIndex = 7;
            else if(year <= 18) ageIndex = 8;
            else if(year <= 19) ageIndex = 9;
            else if(year >= 20) ageIndex = 10;
            else ageIndex = -1;
        }

        public static void GetBMIValues()
        {
            SetAgeIndexValue();
            // A fresh dictionary replaces the previous one on each call, so the Add calls below
            // never meet an existing key.
            GeneralDeclaration.BMIRangeDictionary = new Dictionary<BMI,List<double>>(); 
            double val1, val2, val3, val4;

            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))
            {
                val1 = _Man[ageIndex, 0];
                val2 = _Man[ageIndex, 1];
                val3 = _Man[ageIndex, 2];
                val4 = _Man[ageIndex, 3];
            } else
            {
                val1 = _Female[ageIndex, 0];
                val2 = _Female[ageIndex, 1];
                val3 = _Female[ageIndex, 2];
                val4 = _Female[ageIndex, 3];
            }

            // Each band is stored as [upper, lower]. Underweight starts at 0 and Obesity ends at a
            // fixed 60. For example, male row 0 gives Underweight [13.7, 0], Normal [18.5, 13.7],
            // Overweight [21.4, 18.5] and Obesity [60, 21.4].
            GeneralDeclaration.BMIRangeDictionary.Add(BMI.Underweight, GetLowerAndUpperBMIValues(val1, 0));
            GeneralDeclaration.BMIRangeDictionary.Add(BMI.Normalweight, GetLowerAndUpperBMIValues(val2, val1));
            GeneralDeclaration.BMIRangeDictionary.Add(BMI.Overweight, GetLowerAndUpperBMIValues(val3, val2));
            GeneralDeclaration.BMIRangeDictionary.Add(BMI.Obesity, GetLowerAndUpperBMIValues(60, val3));
        }

        /// <summary>
        /// Returns the two values in argument order, upper first.
        /// </summary>
        public static List<double> GetLowerAndUpperBMIValues(double upperValue, double lowerValue)
        {
            return new List<double>() { upperValue, lowerValue };
        }
    }
}
