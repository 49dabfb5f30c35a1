/*
 * Builds the waist-to-hip ratio bands for the current patient into the global WHRRangeDictionary.
 * The limit is fixed at 0.9 for men and 0.85 for any other gender value.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public static class WHRRules
    {
        /// <summary>
        /// A static field that each call overwrites with the limit for the current patient's
        /// gender.
        /// </summary>
        private static double val1;
        private static double rangeStart = 0; 
        private static double rangeEnd = 10;
        private static double Man_Normal = 0.9;
        private static double Woman_Normal = 0.85;

        public static void GetWHRValue()
        {
            GeneralDeclaration.WHRRangeDictionary = new Dictionary<WHR, List<double>>();            

            if (GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Gender.Male))            
                val1 = Man_Normal;            
            else            
                val1 = Woman_Normal;            

            // Bands are stored as [upper, lower]. A man gets Normal [0.9, 0] and High [10, 0.9].
            GeneralDeclaration.WHRRangeDictionary.Add(WHR.Normal ,GetLowerAndUpperWHRValues(val1, rangeStart));
            GeneralDeclaration.WHRRangeDictionary.Add(WHR.High, GetLowerAndUpperWHRValues(rangeEnd, val1));            
        }

        public static List<double> GetLowerAndUpperWHRValues(double upperValue, double lowerValue)
        {
            return new List<double>() { upperValue, lowerValue };
        }
    }
}
