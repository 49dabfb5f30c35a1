using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// The scale readings of one device user after a transfer, with the patient they are saved for.
    /// </summary>
    public class AllUsersScaleTransferedData
    {
        public bool AskForPassword { get; set; }
        public int DuplicateMeasurements { get; set; }
        public bool IsChecked { get; set; }
        public bool IsSaved { get; set; }
        public int NewMeasurements { get; set; }
        public string PatientFullName { get; set; }
        public int PatientId { get; set; }
        public string PatientPassword { get; set; }
        public List<ScaleMeasurement> ScaleMeasurements { get; set; }
        public int TotalMeasurements { get; set; }
        public UserDetailsFromDevice UserDetails { get; set; }
        public int UserOnDevice { get; set; }
        // A row can be ticked until it is saved, and only when it has new readings.
        public bool IsCheckBoxEnabled
        {
            get { return !IsSaved && NewMeasurements > 0; }
        }
    }
}
