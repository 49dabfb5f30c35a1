/*
 * Records which of the current user's medications were taken at a chosen date and time, and opens
 * add dialogs for other diary measurements. The list is bound to the global master medication
 * list, and each item's CheckAll flag marks it as selected. Saving copies the checked items and
 * validates date, time and selection. It then builds one MedicationTaken per item with a generated
 * source counter, inserts them all in one call and reports how many succeeded and how many did
 * not. Child dialogs report back through one handler that raises this window's OnInsert and closes
 * it. Because the list objects are shared, their checks are cleared after a successful save that
 * navigates and whenever the window unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core.Entity;
using MilaBex.Client.HelperClasses;
using MilaBex.Service;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for DiaryMedicationOverview.xaml
    /// </summary>
    public partial class DiaryMedicationOverview : Window
    {

        /// <summary>
        /// Set to true after a successful save so the caller can tell that records were stored even
        /// though DialogResult is false.
        /// </summary>
        public bool isDataSaved;

        /// <summary>
        /// Raised after a successful save and whenever a child add dialog reports a change;
        /// handlers receive a null sender and null arguments.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        public event RoutedEventHandler OnDelete;
        /// <summary>
        /// Raised from Cancel only when isMedicationUpdated is true.
        /// </summary>
        public event RoutedEventHandler OnUpdate;
        /// <summary>
        /// Rebuilt from empty on every ValidateControls call; the save handler works with its own
        /// local copy of the returned text.
        /// </summary>
        string validationMessage = string.Empty;
        public bool IsValidStrength = true;
        public bool IsValidDose = true;

        /// <summary>
        /// Each of these flags is 1 while its matching checkbox is checked and 0 after it is
        /// unchecked.
        /// </summary>
        int Weight = 0;
        int BloodPressure = 0;
        int Glucose = 0;
        int Activity = 0;
        int Sleep = 0;
        int Medication = 0;
        int PulseOxi = 0;
        int Pulse = 0;
        int hBA1c = 0;
        string FilteredValues = "";
        public bool isMedicationUpdated = false;
        private MedicationTakenService measurementService = new MedicationTakenService();
        /// <summary>
        /// Copies of the medications checked in the list, rebuilt on each save click;
        /// ValidateControls reads its count to require at least one selection.
        /// </summary>
        private List<Medication> measurementsToDelete = new List<Medication>();
        private List<MedicationTaken> measurementsToTaken = new List<MedicationTaken>();
        private List<LookupDetails> lstStrengthUnit; private List<LookupDetails> lstDoseUnit; private List<LookupDetails> lstHowTaken;
        private CommonService commonService;
        public Medication medication;
        private MedicationService medicationService;
        public List<UserMedication> userMedicationJsonData = new List<UserMedication>(); public OperationMode operationMode;
        public MedicationTaken measurement;
        /// <summary>
        /// Records handed to the insert call; the list is cleared only when the insert returns
        /// null.
        /// </summary>
        private List<MedicationTaken> medicationTakenList = new List<MedicationTaken>();
        /// <summary>
        /// The list is bound directly to the global medication list, so checking an item changes
        /// the shared object itself and not a copy.
        /// </summary>
        public DiaryMedicationOverview()
        {
            // Owner is set before InitializeComponent so the dialog belongs to the main window and
            // stays above it.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            MedicationList.ItemsSource = GeneralDeclaration.masterMedicationsForCurrentUser;
            this.Loaded += DiaryMedicationOverview_Loaded;

        }


        /// <summary>
        /// Uses the 24-hour clock setting for the time picker and blacks out every day from
        /// tomorrow up to DateTime.MaxValue, so the calendar only offers today and earlier days.
        /// </summary>
        private void DiaryMedicationOverview_Loaded(object sender, RoutedEventArgs e)
        {
            txtTimeMedicationTaken.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            dpDateMedicationTaken.BlackoutDates.Add(new CalendarDateRange(DateTime.Now.Date.AddDays(1), DateTime.MaxValue));
        }

        private void chAddEditMedication_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BindCombo()
        {
        }

        private void BindMasterMedication()
        {
        }

        private void AssignValues()
        {
        }

        private void chkWeight_Checked(object sender, RoutedEventArgs e)
        {
            Weight = 1;
        }

        private void chkBloodPressure_Checked(object sender, RoutedEventArgs e)
        {
            BloodPressure = 1;
        }

        private void chkGlucose_Checked(object sender, RoutedEventArgs e)
        {
            Glucose = 1;
        }

        private void chkActivity_Checked(object sender, RoutedEventArgs e)
        {
            Activity = 1;
        }

        private void chkSleep_Checked(object sender, RoutedEventArgs e)
        {
            Sleep = 1;
        }

        private void chkPulseOxi_Checked(object sender, RoutedEventArgs e)
        {
            PulseOxi = 1;
        }
        private void chkMedication_Checked(object sender, RoutedEventArgs e)
        {
            Medication = 1;
        }
        private void chkhBA1c_Checked(object sender, RoutedEventArgs e)
        {
            hBA1c = 1;
        }

        private void btnSave_Click_1(object sender, RoutedEventArgs e)
        {
            // The cast yields null when ItemsSource is not a List<Medication>, and in that case
            // the selection from the previous click is kept.
            var medicationData = MedicationList.ItemsSource as List<Medication>;
            if (medicationData != null)
            {
                // Only items with CheckAll set are kept; with none checked the list is empty and
                // validation rejects the save.
                measurementsToDelete = medicationData.Where(data => data.CheckAll).Select(data => new Medication()
                {
                    PatientId = data.PatientId,
                    MedicationId = data.MedicationId,
                    MedicationName = data.MedicationName,
                    Strength = data.Strength,
                    StrengthUnit = data.StrengthUnit,
                    Dose = data.Dose,
                    DoseUnit = data.DoseUnit,
                    HowTaken = data.HowTaken,
                    HowOftenTaken = data.HowOftenTaken,
                    ReasonForTaking = data.ReasonForTaking,
                    Note = data.Note,
                    CreatedDate = data.CreatedDate,
                    UpdatedDate = data.UpdatedDate,
                    Revision = data.Revision,
                    DeletedDate = data.DeletedDate,
                    IsDeleted = data.IsDeleted,
                    GlobalTime = data.GlobalTime,
                    IsNewRecord = data.IsNewRecord,
                    Source = data.Source,
                    UpdatedSource = data.UpdatedSource
                }).ToList();
            }
            // Validation must run after the selection is gathered because it checks how many items
            // were taken from the list.
            string validationMessage = ValidateControls();
            if (string.IsNullOrEmpty(validationMessage))
            {
                // Offsets each new source id past the last used identity, for example a stored
                // counter of 40 and three checked items give 40, 41 and 42.
                int incrementCounter = 0;
                foreach (Medication dta in measurementsToDelete)
                {
                    MedicationTaken measurements = new MedicationTaken();
                    measurements.MedicationName = dta.MedicationName;
                    measurements.MedicationSource = dta.Source;
                    measurements.MedicationId = dta.MedicationId;
                    measurements.PatientId = GeneralDeclaration.currentPatientDetails.PatientID;
                    // The date comes from the picker, while the time is added to the default
                    // DateTime, so only the time-of-day part of MedicationTakenTime carries
                    // meaning.
                    measurements.MedicationTakenDate = Convert.ToDateTime(dpDateMedicationTaken.SelectedDate);
                    measurements.MedicationTakenTime = new DateTime().Add(txtTimeMedicationTaken.SelectedTime);
                    measurements.Dose = dta.Dose;
                    measurements.DoseUnit = dta.DoseUnit;
                    measurements.Strength = dta.Strength;
                    measurements.StrengthUnit = dta.StrengthUnit;
                    measurements.HowTaken = dta.HowTaken;
                    measurements.HowOftenTaken = dta.HowOftenTaken;
                    measurements.ReasonForTaking = dta.ReasonForTaking;
                    measurements.Note = dta.Note;
                    measurements.CreatedDate = DateTime.Now;
                    measurements.GlobalTime = DateTime.UtcNow;
                    measurements.IsDeleted = false;
                    // Source is built from the PC prefix, release version, device id, the MET
                    // table prefix and the counter; the last used identity for the MedicationTaken
                    // table is queried again on every pass.
                    measurements.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MET.ToString(), new CommonService().GetLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.MedicationTaken.ToString()).Counter + incrementCounter);
                    medicationTakenList.Add(measurements);
                    incrementCounter++;
                }
                // The chosen date is stored globally before the insert so diary views can open on
                // that date.
                GeneralDeclaration.CurrentSelectedMeasurementDate = (DateTime)dpDateMedicationTaken.SelectedDate;
                // Returns one status per record: entries equal to 1 are reported as transferred,
                // entries equal to 0 as not transferred, and null as a failed call.
                List<int> status = measurementService.InsertMedicationTaken(medicationTakenList);
                HelperClass helperClass = new HelperClass();
                // Medication data for all users is reloaded after the insert, whatever the
                // outcome.
                helperClass.SelectMedicationForAllUsers(MedicationDataType.Medication);
                if (status == null)
                {
                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                    medicationTakenList.Clear();
                }
                else
                {
                    // With a status of [1, 1, 0], [VAL2] becomes 2 and [VAL3] becomes 1 in the
                    // combined success message.
                    string resultMessage = Application.Current.Resources["AddPOMeasurementSuccess"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString().Replace("[VAL2]", status.Count(t => t == 1).ToString()) + "\n" + Application.Current.Resources["TransferSuccess4"].ToString().Replace("[VAL3]", status.Count(t => t == 0).ToString());
                    App.ShowOkMsg(resultMessage);
                    userMedicationJsonData.Clear();
                    isDataSaved = true;
                    // Setting DialogResult closes the window even though the save succeeded;
                    // callers rely on isDataSaved and the OnInsert event instead.
                    DialogResult = false;
                    OnInsert(null, null);
                    // The main page switches to a new diary view, and the shared checks are reset,
                    // only when App.CheckForChanges(true) returns true.
                    if (App.CheckForChanges(true))
                    {
                        DiaryDataView diaryDataView = new DiaryDataView();
                        App.MainPageNavigationBorder.Child = diaryDataView;
                        GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.Diary;
                        if (medicationData != null)
                        {
                            foreach (var item in medicationData)
                            {
                                item.CheckAll = false;
                            }
                        }
                    }
                }
            }
            else
            {
                App.ShowWarningMsg(validationMessage);
            }
        }

        private void ChkListBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkListBox_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Cancel raises OnUpdate first if a medication was changed, then closes the dialog; any
        /// exception goes to the shared error handler.
        /// </summary>
        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isMedicationUpdated)
                    OnUpdate(null, null);
                DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void chkWeight_Unchecked(object sender, RoutedEventArgs e)
        {
            Weight = 0;
        }

        private void chkBloodPressure_Unchecked(object sender, RoutedEventArgs e)
        {
            BloodPressure = 0;
        }

        private void chkGlucose_Unchecked(object sender, RoutedEventArgs e)
        {
            Glucose = 0;
        }

        private void chkActivity_Unchecked(object sender, RoutedEventArgs e)
        {
            Activity = 0;
        }

        private void chkSleep_Unchecked(object sender, RoutedEventArgs e)
        {
            Sleep = 0;
        }

        private void chkPulseOxi_Unchecked(object sender, RoutedEventArgs e)
        {
            PulseOxi = 0;
        }
        private void chkMedication_Unchecked(object sender, RoutedEventArgs e)
        {
            Medication = 0;
        }
        private void chkhBA1c_Unchecked(object sender, RoutedEventArgs e)
        {
            hBA1c = 0;
        }

        private void txtMedication_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        /// <summary>
        /// Each add-measurement icon opens its own dialog in add mode for the current patient and
        /// routes that dialog's change event to editData_OnUpdate.
        /// </summary>
        private void imgAddWeight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditScaleMeasurement chAddEditMeasurement = new chAddEditScaleMeasurement();
            chAddEditMeasurement.measure = new ScaleMeasurement();
            chAddEditMeasurement.measure.IsAddedManually = true;
            chAddEditMeasurement.measure.IsAddMode = true;
            chAddEditMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);

            chAddEditMeasurement.ShowDialog();
        }

        /// <summary>
        /// Shared callback for every child add dialog: it passes the change on as this window's
        /// OnInsert and then closes this window, so adding any measurement ends the medication
        /// entry.
        /// </summary>
        void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            OnInsert(null, null);
            this.Close();
        }

        private void imgAddBloodPressure_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chBPEditData chAddEditBPMeasurement = new chBPEditData();
            chAddEditBPMeasurement.measure = new Measurements();
            chAddEditBPMeasurement.measure.IsAddedManually = true;
            chAddEditBPMeasurement.measure.IsAddMode = true;
            chAddEditBPMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditBPMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            chAddEditBPMeasurement.ShowDialog();
        }

        void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {

        }

        private void imgAddGlucose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Glucose and activity dialogs are set up through an operationMode value and report
            // back through OnInsert, not by presetting a measure object.
            chAddEditGlucoseMeasurements chAddEditMeasurement = new chAddEditGlucoseMeasurements();
            chAddEditMeasurement.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            chAddEditMeasurement.OnInsert += new RoutedEventHandler(editData_OnUpdate);
            chAddEditMeasurement.ShowDialog();
        }
        private void addGlucoseMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {

        }

        private void imgAddActivity_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditASMeasurement chAddEditMeasurement = new chAddEditASMeasurement();
            chAddEditMeasurement.operationMode = chAddEditASMeasurement.OperationMode.Add;
            chAddEditMeasurement.OnInsert += new RoutedEventHandler(editData_OnUpdate);
            chAddEditMeasurement.ShowDialog();
        }
        private void addeditASMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {

        }

        private void imgAddSleep_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chSleepEditData chAddEditSleepMeasurement = new chSleepEditData();
            chAddEditSleepMeasurement.measure = new SleepMaster();
            chAddEditSleepMeasurement.measure.IsAddedManually = true;
            chAddEditSleepMeasurement.measure.IsAddMode = true;
            // The sleep dialog also needs the text "Add" as its operation mode, in addition to the
            // IsAddMode flag on its measure.
            chAddEditSleepMeasurement.operationMode = "Add";
            chAddEditSleepMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditSleepMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            chAddEditSleepMeasurement.ShowDialog();
        }

        private void imgAddPulseOxi_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chPulseOximeterEditData chAddEditPOMeasurement = new chPulseOximeterEditData();
            chAddEditPOMeasurement.measure = new PulseOximeter();
            chAddEditPOMeasurement.measure.IsAddedManually = true;
            chAddEditPOMeasurement.measure.IsAddMode = true;
            chAddEditPOMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditPOMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            chAddEditPOMeasurement.ShowDialog();
        }

        /// <summary>
        /// Instead of a dialog, this closes the window and swaps the main page to the medication
        /// data view, showing its back button so the user can return to the diary.
        /// </summary>
        private void imgAddDrug_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
            ucMedicationData ucMedicationData = new ucMedicationData();
            App.MainPageNavigationBorder.Child = ucMedicationData;
            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.Diary;
            ucMedicationData.imgBackToDairy.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// The same list instance is assigned again, so Items.Refresh is needed for changed items
        /// to be redrawn.
        /// </summary>
        private void childMedication_OnInsert(object sender, RoutedEventArgs e)
        {
            MedicationList.ItemsSource = GeneralDeclaration.masterMedicationsForCurrentUser;
            MedicationList.Items.Refresh();
        }

        private void dpDateMedicationTaken_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// Blackout dates only limit the calendar, so a typed future date is caught here; the date
        /// is not cleared, and ValidateControls rejects it again on save.
        /// </summary>
        private void dpDateMedicationTaken_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpDateMedicationTaken.SelectedDate.HasValue)
            {
                if (dpDateMedicationTaken.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
                }
            }
        }

        /// <summary>
        /// Builds one message from two groups: missing required fields prefixed by the
        /// FieldsRequired text, then invalid values prefixed by ValidValue. An empty return means
        /// the save may go ahead; for example, an empty date with a valid time and one checked item
        /// gives FieldsRequired, a newline, the date label and a closing newline.
        /// </summary>
        private string ValidateControls()
        {
            validationMessage = string.Empty;
            if (dpDateMedicationTaken.Text.Trim() == string.Empty)
            {
                validationMessage = validationMessage + "\n" + lblDateMedicationTaken.Text.ToString();
            }
            // A selected time of exactly midnight is treated as not entered, so 00:00 can never be
            // saved.
            if (txtTimeMedicationTaken.SelectedTime.ToString().Trim() == string.Empty || txtTimeMedicationTaken.SelectedTime.ToString().Trim() == "00:00:00")
            {
                validationMessage = validationMessage + "\n" + lblTime.Text.ToString();
            }
            if (!string.IsNullOrEmpty(validationMessage))
            {
                validationMessage = Application.Current.Resources["FieldsRequired"].ToString() + validationMessage + "\n";
            }
            string errorMessage = string.Empty;
            if (dpDateMedicationTaken.SelectedDate.HasValue)
            {
                if (dpDateMedicationTaken.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    errorMessage = Application.Current.Resources["DateWarning"].ToString() + "\n" + errorMessage;
                }
            }
            // Requires at least one checked medication, using the copies gathered in the save
            // handler.
            if (measurementsToDelete.Count <= 0)
            {
                errorMessage = errorMessage + "\n" + Application.Current.Resources["DiaryFilter_MSG_MedicationTaken"].ToString() + errorMessage;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // The invalid-value block is appended after the required-field block, starting on
                // a new line.
                errorMessage = Environment.NewLine + Application.Current.Resources["ValidValue"].ToString() + errorMessage;
                validationMessage = validationMessage + errorMessage;
            }
            return validationMessage;
        }
        /// <summary>
        /// Clears every CheckAll flag on the shared list when the window unloads, so the selection
        /// does not show up again the next time this window or another view uses the list.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            var medicationData = MedicationList.ItemsSource as List<Medication>;
            if (medicationData != null)
            {
                foreach (var item in medicationData)
                {
                    item.CheckAll = false;
                }
            }
        }

        private void imgAddPulse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditPulse chAddEditMeasurement = new chAddEditPulse();
            chAddEditMeasurement.measure = new PulseMeasurements();
            chAddEditMeasurement.measure.IsAddedManually = true;
            chAddEditMeasurement.measure.IsAddMode = true;
            chAddEditMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            chAddEditMeasurement.ShowDialog();
        }

        private void imgAddTemperature_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditTemperatureMeasurement chAddEditMeasurement = new chAddEditTemperatureMeasurement();
            chAddEditMeasurement.measure = new TemperatureMeasurement();
            chAddEditMeasurement.measure.IsAddedManually = true;
            chAddEditMeasurement.measure.IsAddMode = true;
            chAddEditMeasurement.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chAddEditMeasurement.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            chAddEditMeasurement.ShowDialog();
        }
    }
}
