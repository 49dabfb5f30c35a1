using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// The blood pressure readings of one device user after a transfer, with the patient they are
    /// saved for.
    /// </summary>
    public class AllUsersBloodPresureTransferedData
    {
        public bool AskForPassword { get; set; }
        public List<Measurements> BPMeasurements { get; set; }
        public int DuplicateMeasurements { get; set; }
        public bool IsChecked { get; set; }
        public bool IsSaved { get; set; }
        public int NewMeasurements { get; set; }
        public string PatientFullName { get; set; }
        public int PatientId { get; set; }
        public string PatientPassword { get; set; }
        public int TotalMeasurements { get; set; }
        public int UserOnDevice { get; set; }
        // A row can be ticked until it is saved, and only when it has new readings.
        public bool IsCheckBoxEnabled
        {
            get { return !IsSaved && NewMeasurements > 0; }
        }
    }
}
