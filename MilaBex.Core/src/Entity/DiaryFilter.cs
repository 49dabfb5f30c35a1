/*
 * Records which measurement kinds are selected for one patient's diary, as nine independent flags
 * plus the patient id. A new instance starts with every flag set to true and PatientId at 0, so
 * callers clear the kinds they want to hide rather than pick the ones to show.
 */
namespace MilaBex.Core.Entity
{
  public  class DiaryFilter
    {
        /// <summary>
        /// Backs PatientId, which stays at the int default of 0 until a caller sets it.
        /// </summary>
        private int userId;

        public int PatientId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// Each flag is read and written on its own; no setter checks or changes any other flag.
        /// </summary>
        private bool isScaleChecked;

        public bool IsScaleChecked
        {
            get { return isScaleChecked; }
            set { isScaleChecked = value; }
        }

        private bool isBloodPressureChecked;

        public bool IsBloodPressureChecked
        {
            get { return isBloodPressureChecked; }
            set { isBloodPressureChecked = value; }
        }

        private bool isGlucoseChecked;

        public bool IsGlucoseChecked
        {
            get { return isGlucoseChecked; }
            set { isGlucoseChecked = value; }
        }

        private bool isActivityChecked;

        public bool IsActivityChecked
        {
            get { return isActivityChecked; }
            set { isActivityChecked = value; }
        }

        private bool isSleepChecked;

        public bool IsSleepChecked
        {
            get { return isSleepChecked; }
            set { isSleepChecked = value; }
        }

        private bool isPulseOximeterChecked;

        public bool IsPulseOximeterChecked
        {
            get { return isPulseOximeterChecked; }
            set { isPulseOximeterChecked = value; }
        }

        private bool isPulseChecked;

        public bool IsPulseChecked
        {
            get { return isPulseChecked; }
            set { isPulseChecked = value; }
        }

        private bool isAssoiatedMedicationChecked;

        public bool IsAssociatedMedicationChecked
        {
            get { return isAssoiatedMedicationChecked; }
            set { isAssoiatedMedicationChecked = value; }
        }

        private bool isTemperatureChecked;

        public bool IsTemperatureChecked
        {
            get { return isTemperatureChecked; }
            set { isTemperatureChecked = value; }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so any logic later added to a
        /// setter would run here too. PatientId is not assigned, so it stays 0.
        /// </summary>
        public DiaryFilter()
        {
            this.IsScaleChecked = true;
            this.IsBloodPressureChecked = true;
            this.IsGlucoseChecked = true;
            this.IsActivityChecked = true;
            this.IsSleepChecked = true;
            this.IsPulseOximeterChecked = true;
            this.IsPulseChecked = true;
            this.IsAssociatedMedicationChecked = true;
            this.IsTemperatureChecked = true;
        }
    }
}
