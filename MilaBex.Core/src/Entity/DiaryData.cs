/*
 * Carries one patient's diary entry: a measurement date held both as a DateTime and as a separate
 * string, and a list of untyped day items; each property only passes through its own backing
 * field.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
  public  class DiaryData
    {
        private List<object> _dayWiseData;

        public List<object> DayWiseData
        {
            get { return _dayWiseData; }
            set { _dayWiseData = value; }
        }

        private string measurementDateString;

        /// <summary>
        /// Nothing here keeps this string in step with MeasurementDate, so each must be set on its
        /// own.
        /// </summary>
        public string MeasurementDateString
        {
            get { return measurementDateString; }
            set { measurementDateString = value; }
        }

        private DateTime date;

        public DateTime MeasurementDate
        {
            get { return date; }
            set { date = value; }
        }

        private int userId;

        public int PatientId
        {
            get { return userId; }
            set { userId = value; }
        }
    }
}
