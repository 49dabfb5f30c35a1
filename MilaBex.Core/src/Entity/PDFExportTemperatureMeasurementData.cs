/*
 * Holds one temperature reading for PDF export and turns its Date and optional Time into display
 * strings.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    public class PDFExportTemperatureMeasurementData
    {
        public DateTime Date { get; set; }
        public DateTime? Time { get; set; }
        public string Value { get; set; }
        public string Comment { get; set; }
        public string DateToDisplay
        {
            get
            {
                return Date.ToShortDateString();
            }
        }
        public string TimeToDisplay
        {
            get
            {
                // A null Time formats as midnight, because GetValueOrDefault yields the default
                // DateTime.
                return Time.GetValueOrDefault().ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            }
        }
    }
}
