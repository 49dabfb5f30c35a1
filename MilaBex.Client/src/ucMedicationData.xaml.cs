/*
 * Shows the current patient's medications in a data grid and lets the user add, edit and delete
 * them. On Loaded the control creates two BackgroundWorkers and calls DoPageLoad, which starts the
 * fill worker. The fill worker's completion handler queries the service by patient id and hands
 * the list to UpdateGridSource on the dispatcher. Add and edit open the chAddEditMedication
 * dialog, whose insert and update events call DoPageLoad again. Delete collects the checked rows
 * into the shared medicationToDelete field. The delete worker sends that field to the service, and
 * its completion handler reads it to pick the message before refreshing helper data and reloading
 * the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;

using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using MilaBex.Client.HelperClasses;
using System.ComponentModel;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucMedicationData.xaml
    /// </summary>
    public partial class ucMedicationData : UserControl
    {
        #region Private members
        Medication medication;
        /// <summary>
        /// Row picked in the grid and handed to the edit dialog. DoPageLoad resets it to a new,
        /// empty Medication, and SelectionChanged sets it to null when no row is selected.
        /// </summary>
        Medication currentSelectedMedication;

        /// <summary>
        /// Shared service instance. DoPageLoad and the delete worker each replace it with a new
        /// MedicationService, and the fill completion handler queries through whichever one is
        /// current.
        /// </summary>
        MedicationService medicationService;
        List<Medication> lstMedication;
        /// <summary>
        /// Both workers are created in the Loaded handler, not the constructor, so DoPageLoad must
        /// not run before the control has loaded.
        /// </summary>
        BackgroundWorker fillGridWorker;

        PatientService patientService;
        BackgroundWorker assignioDataUploadWorker;        
        BackgroundWorker deleteMedicationDataWorker;        
        private Patient tempCurrentPatientForMachineChange;

        private string messageToDisplay;
        /// <summary>
        /// Set by the delete click handler, then read by the delete worker and by its completion
        /// handler, which uses the count to pick the singular or plural message. It holds only ids
        /// and update-source values, not full rows.
        /// </summary>
        private List<Medication> medicationToDelete;
        private bool restartAssignioWork = false;
        #endregion

        #region Constructor
        public ucMedicationData()
        {
            //Initialize XAML
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucMedicationData_Loaded);
        }
        #endregion

        #region Events
        private void ucMedicationData_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this instance through App.medicationData; the as cast gives null if the
            // sender is not this control type.
            if (sender != null)
                App.medicationData = sender as ucMedicationData;
            //Backgroundworker: Used to fill the medication grid           
            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);

            deleteMedicationDataWorker = new BackgroundWorker();
            deleteMedicationDataWorker.DoWork += new DoWorkEventHandler(deleteMedicationDataWorker_DoWork);
            deleteMedicationDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deleteMedicationDataWorker_RunWorkerCompleted);

            App.ShowHideDateRange(true);
            DoPageLoad();
        }

        //Event to refresh the dairy after performing an insert opeartion
        private void childMedication_OnInsert(object sender, RoutedEventArgs e)
        {
            DoPageLoad();
        }

        //Event to refresh the dairy after performing an update opeartion
        private void editChildMedication_OnUpdate(object sender, RoutedEventArgs e)
        {
            DoPageLoad();
        }

        //To bind the Add functionality
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditMedication _childMedication = new chAddEditMedication();
            _childMedication.operationMode = OperationMode.Add;
            _childMedication.OnInsert += new RoutedEventHandler(childMedication_OnInsert);
            // ShowDialog is modal, so this handler returns only after the dialog closes; the
            // OnInsert subscription reloads the grid through DoPageLoad whenever the dialog raises
            // it.
            _childMedication.ShowDialog();
        }

        //To bind the Delete functionality
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                bool result = false;

                // The cast yields null when no list is bound, for example before the first load
                // completes, and that leads to the no-medication warning below.
                List<Medication> _list = dgDataArea.ItemsSource as List<Medication>;

                if (_list != null)
                {
                    // Only rows whose CheckAll flag is true are taken. Each becomes a new
                    // Medication carrying just the id and an update-source value built from the PC
                    // prefix, the running release version, the patient's device id and the row's
                    // own Source.
                    medicationToDelete = _list.Where(data => data.CheckAll == true).Select(data => new Medication()
                    {
                        MedicationId = data.MedicationId,
                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),
                                                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                                            GeneralDeclaration.currentPatientDetails.DeviceId,
                                                            data.Source)
                    }).ToList();

                    // Zero checked rows shows a warning, one gets the single-item confirmation,
                    // and two or more get the multiple-item text separated by a blank line.
                    if (medicationToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMedicationWarning"].ToString());
                        result = false;
                    }
                    else if (medicationToDelete.Count == 1)
                    {
                        result = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMedicationDelete"].ToString() + Environment.NewLine + Application.Current.Resources["SingleMedicationDeleteWarning"].ToString(), "");
                    }
                    else
                    {
                        result = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMedicationDeleteMultiple"].ToString() + Environment.NewLine + Environment.NewLine + Application.Current.Resources["MultipleMedicationDeleteWarning"].ToString(), "");
                    }

                    if (result == true)
                    {
                        App.ShowHideBusyIndicator(false);
                        // The worker runs the service delete off the UI thread; its completion
                        // handler reports the result and reloads the grid.
                        deleteMedicationDataWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["NoMedicationFoundToDelete"].ToString());
                }
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        //Event to check all check boxes
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            List<Medication> _list = dgDataArea.ItemsSource as List<Medication>;
            List<Medication> valueList = new List<Medication>();
            Medication eachData = null;

            if (_list != null)
            {
                // Flags are set on the existing row objects, and valueList holds those same
                // objects, not copies.
                foreach (var item in _list)
                {
                    eachData = new Medication();
                    item.CheckAll = true;
                    eachData = item;
                    valueList.Add(eachData);
                }

                // Clearing ItemsSource and then assigning a different list makes the grid rebuild
                // its rows, so the changed CheckAll values are shown.
                dgDataArea.ItemsSource = null;
                dgDataArea.ItemsSource = valueList;
            }
        }

        //Event to uncheck all check boxes
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            List<Medication> _list = dgDataArea.ItemsSource as List<Medication>;
            List<Medication> valueList = new List<Medication>();
            Medication eachData = null;

            if (_list != null)
            {
                // Same steps as the Checked handler, clearing the flag instead of setting it.
                foreach (var item in _list)
                {
                    eachData = new Medication();
                    item.CheckAll = false;
                    eachData = item;
                    valueList.Add(eachData);
                }

                dgDataArea.ItemsSource = null;
                dgDataArea.ItemsSource = valueList;
            }
        }

        //Event to open edit childmdeications window
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            chAddEditMedication _childMedication = new chAddEditMedication();
            _childMedication.operationMode = OperationMode.Edit;
            _childMedication.OnUpdate += new RoutedEventHandler(editChildMedication_OnUpdate);
            // After DoPageLoad this is a new, empty Medication until a row is selected, and null
            // if the selection was cleared; the dialog receives it as is.
            _childMedication.medication = currentSelectedMedication;            
            _childMedication.ShowDialog();
        }

        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            currentSelectedMedication = dgDataArea.SelectedItem as Medication;
        }
        #endregion

        #region Background Workers
        //Fetch the medication list and refresh the grid after loading is completed
        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The service query runs here, before BeginInvoke is called, and its list is then
                // queued to UpdateGridSource on the dispatcher. An exception from the query goes
                // to HandleError.
                this.Dispatcher.BeginInvoke(new Action<List<Medication>>(UpdateGridSource), medicationService.SelectMedicationByPatientId(GeneralDeclaration.currentSelectedPatientId));
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        //Fetch the item sources to the grid
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Sets the startup culture on this worker thread so culture-dependent work done
                // here follows it.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = GeneralDeclaration.masterMedicationsForCurrentUser;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        //Event to show the result and refresh the data after the medication delete is completed
        private void deleteMedicationDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);

            // Error is checked before Result because reading e.Result of a failed worker throws.
            // With two deleted items and a service return of 2, the message reads "2 " followed by
            // the plural text.
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (medicationToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMedicationDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMedicationDelete"].ToString());

            // These run whether or not the delete failed. They also run before DoPageLoad, so the
            // reload starts only after both helper selections return.
            HelperClass helperClass = new HelperClass();
            helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
            helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
            DoPageLoad();
        }

        //Delete medication background worker
        private void deleteMedicationDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            // Replaces the shared service field from the worker thread.
            medicationService = new MedicationService();

            // The service's return value is turned into a string so the completion handler can put
            // it at the front of the message.
            e.Result = medicationService.DeleteMedicationList(medicationToDelete).ToString();
        }
        #endregion
        #region Methods
        //Method which is called while page loads to update the control values
        public void DoPageLoad()
        {
            medication = new Medication();
            currentSelectedMedication = new Medication();
            medicationService = new MedicationService();

            // If a fill is already running or any busy indicator is showing, nothing is started,
            // so a call made during another operation does not reload the grid.
            if (fillGridWorker.IsBusy == false && App.busyIndicator.IsBusy == false)
            {
                App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                App.ShowHideBusyIndicator(true);
                fillGridWorker.RunWorkerAsync();
            }
        }

        //Other member methods
        public void UpdateGridSource(List<Medication> medication)
        {
            try
            {
                // The old source is cleared first so that an empty result leaves no stale rows
                // behind the hidden grid.
                dgDataArea.ItemsSource = null;

                if (App.busyIndicator.IsBusy)
                    App.ShowHideBusyIndicator(false);

                // For example, three items make the grid visible and set the count text to " 3". A
                // null or empty list hides the grid and the count and shows the no-data label.
                if (medication == null || medication.Count == 0)
                {
                    txtblkDataCount.Visibility = Visibility.Collapsed;
                    txtblkCount.Text = string.Empty;
                    dgDataArea.Visibility = Visibility.Collapsed;
                    lblMsg.Visibility = Visibility.Visible;
                }
                else
                {
                    dgDataArea.Visibility = Visibility.Visible;
                    txtblkDataCount.Visibility = Visibility.Visible;
                    txtblkCount.Visibility = Visibility.Visible;
                    lblMsg.Visibility = Visibility.Collapsed;
                    dgDataArea.ItemsSource = medication;
                    txtblkCount.Text = " " + medication.Count;
                }
            }
            catch (Exception) { }

            // Runs after the try block in every case, so the busy indicator is hidden even if
            // updating the controls threw.
            App.ShowHideBusyIndicator(false);
        }
        #endregion

        #region Buttons
        private void imgBackToDairy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgBackToDairy.Visibility = Visibility.Collapsed;
            DiaryDataView diaryView = new DiaryDataView();
            // Swaps this view out of the main navigation border for a new diary view.
            App.MainPageNavigationBorder.Child = diaryView;
        }
        #endregion
    }
}
