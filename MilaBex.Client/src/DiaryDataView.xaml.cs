/*
 * Shows a patient's diary as a scrollable list that is loaded one window of measurement dates at a
 * time, next to a calendar marking the dates that have data and a set of filter checkboxes. On
 * load, the stored filter is read into the checkboxes and the list of measurement dates is
 * fetched. The first window is then fetched on a background worker, and completion rebinds the
 * list on the UI thread. Scrolling to the bottom or top shifts the startIndex/endIndex window over
 * allMeasurementDate and fetches again, while picking a calendar date or saving an insert or edit
 * moves the window to that date. The three workers read the same shared window fields and filter
 * and are started only through RunWorker. The checkbox state is saved back as JSON when the
 * control unloads.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Newtonsoft.Json;
using MilaBex.Client.HelperClasses;
using static MilaBex.Core.Enums;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Threading;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for DiaryDataView.xaml
    /// </summary>
    public partial class DiaryDataView : UserControl
    {
        /// <summary>
        /// Set to false when a worker's fetch starts and to true when its completion handler runs.
        /// </summary>
        private bool IsScrolled = false;
        /// <summary>
        /// Each of the three workers runs the same fetch for the current window. They differ only
        /// in which caller starts them through RunWorker: type 1 for first load and scrolling, 2
        /// for calendar picks, 3 after an insert or edit.
        /// </summary>
        private BackgroundWorker fillListWorker;
        private BackgroundWorker calenderWorker;
        private BackgroundWorker addUpdateWorker;
        private DiaryFilter diaryFilter;
        /// <summary>
        /// Dates that have diary data for the selected patient under the current filter, as
        /// returned by the service. startIndex and endIndex are positions in this list.
        /// </summary>
        public List<DateTime> allMeasurementDate;
        private DiaryService diaryService;
        /// <summary>
        /// Inclusive bounds of the date window the workers fetch. RunWorker starts no fetch unless
        /// 0 &lt;= startIndex &lt;= endIndex &lt; allMeasurementDate.Count.
        /// </summary>
        private int startIndex = 0;
        private int endIndex = 0;
        /// <summary>
        /// Step by which the window moves. The first window spans 9 dates (0..8), while windows
        /// reached by scrolling or a date pick span 10 or 11, e.g. 7..17 after one scroll down.
        /// </summary>
        private const int batchSize = 9;
        private int batchCount = 0;
        private int indexGap = 0;
        /// <summary>
        /// Lets the first scroll event of this control's life nudge the view to offset 10; nothing
        /// in the class sets it back to true.
        /// </summary>
        private bool IsLoadedFirstTime = true;
        private List<DiaryData> tempData;
        private List<DiaryData> listDiaryData = new List<DiaryData>();
        private bool isScrollWorkCompleted = false;
        private object ResultData = null;
        private bool isDateChanged = false;
        /// <summary>
        /// Stored filter record for the patient. Its UserFilterData is passed to every service
        /// query in this control, and LoadComponents replaces the whole object.
        /// </summary>
        public DiaryFilterJsonData diaryMainData;

        /// <summary>
        /// Wires each worker to its DoWork and RunWorkerCompleted handlers and subscribes the
        /// calendar, scroll and Loaded events; no diary data is fetched here, that starts in the
        /// Loaded handler.
        /// </summary>
        public DiaryDataView()
        {
            // Must run first, since it creates DiaryCalender, DiaryScroll and the other named
            // elements the following lines subscribe to.
            InitializeComponent();
            fillListWorker = new System.ComponentModel.BackgroundWorker();
            fillListWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(fillListWorker_DoWork);
            fillListWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(fillListWorker_RunWorkerCompleted);

            calenderWorker = new System.ComponentModel.BackgroundWorker();
            calenderWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(calenderWorker_DoWork);
            calenderWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(calenderWorker_RunWorkerCompleted);

            addUpdateWorker = new System.ComponentModel.BackgroundWorker();
            addUpdateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(addUpdateWorker_DoWork);
            addUpdateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(addUpdateWorker_RunWorkerCompleted);

            DiaryCalender.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
            DiaryScroll.ScrollChanged += new ScrollChangedEventHandler(DiaryScroll_ScrollChanged);
            this.Loaded += new RoutedEventHandler(DiaryDataView_Loaded);
            new HelperClass().SelectMedicationForAllUsers(MedicationDataType.All);
            new HelperClass().SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
            
        }

        /// <summary>
        /// LoadComponents must come before DoPageLoad because DoPageLoad queries with the filter
        /// that LoadComponents reads. Loaded fires again whenever the control is re-added to the
        /// visual tree, and each time it repeats this whole load.
        /// </summary>
        void DiaryDataView_Loaded(object sender, RoutedEventArgs e)
        {
            diaryMainData = new DiaryFilterJsonData();
            LoadComponents();
            DoPageLoad();
        }


        /// <summary>
        /// Refetches every measurement date for the current filter, marks them on the calendar and
        /// starts from the top of the list. Example: 20 dates give the window 0..8, and 5 dates
        /// give 0..4. The busy indicator shown on entry is hidden by UpdateDiaryList once
        /// fillListWorker finishes.
        /// </summary>
        public void DoPageLoad()
        {
            App.ShowHideBusyIndicator(true);
            DiaryService diaryService = new DiaryService();
            allMeasurementDate = diaryService.GetAllMeasurementDate(GeneralDeclaration.currentSelectedPatientId, diaryMainData.UserFilterData);
            AssaignDateToCalender();
            startIndex = 0;
            if (allMeasurementDate != null)
            {
                if (allMeasurementDate.Count >= batchSize)
                {
                    endIndex = batchSize - 1;
                }
                else
                    endIndex = allMeasurementDate.Count - 1;
            }
            if (allMeasurementDate != null && allMeasurementDate.Count > 0)
            {
                if (allMeasurementDate.Count > 0)
                {
                    RunWorker();
                }
                else

                    App.ShowHideBusyIndicator(false);
            }
            else
            {
                // With a null or empty date list there is nothing to fetch, so the list is unbound
                // directly and the indicator shown at the top is hidden here instead of by a
                // worker.
                App.ShowHideBusyIndicator(false);
                DiaryMainList.ItemsSource = null;
                DiaryScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }

        /// <summary>
        /// Called on the UI thread through Dispatcher.BeginInvoke from every worker's completion
        /// handler, with the worker's e.Result. That result is null if the fetch threw, which
        /// leaves the list empty. Binding replaces the whole list with the new window instead of
        /// appending to it.
        /// </summary>
        public void UpdateDiaryList(List<DiaryData> diaryData)
        {
            App.ShowHideBusyIndicator(false);
            tempData = diaryData;
            //Bind Diary main List here
            DiaryMainList.ItemsSource = diaryData;
            DiaryMainList.Items.Refresh();
            isScrollWorkCompleted = true;
            // Offset 10 keeps the view off the very top, so the offset-zero branch of
            // DiaryScroll_ScrollChanged does not load the previous window as soon as the list is
            // rebound.
            DiaryScroll.ScrollToVerticalOffset(10);
            // Reattaches the scroll handler that the scroll path detached before starting a batch.
            // Other loads did not detach it, so it is removed first to keep a single subscription.
            DiaryScroll.ScrollChanged -= new ScrollChangedEventHandler(DiaryScroll_ScrollChanged);
            DiaryScroll.ScrollChanged += new ScrollChangedEventHandler(DiaryScroll_ScrollChanged);
        }

        /// <summary>
        /// Binds a result like UpdateDiaryList does, but leaves the scroll position, tempData and
        /// the scroll handler unchanged.
        /// </summary>
        public void UpdateDiaryListForCalender(List<DiaryData> diaryData)
        {
            App.ShowHideBusyIndicator(false);
            //Bind Diary main List here
            DiaryMainList.ItemsSource = diaryData;
            DiaryMainList.Items.Refresh();
        }
        /// <summary>
        /// Copies each checkbox into the in-memory filter, creating the filter if LoadComponents
        /// left it null, and reloads from the top with it. Nothing is persisted here; the Unloaded
        /// handler does that. IsChecked.Value throws InvalidOperationException if a checkbox is in
        /// the indeterminate (null) state.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (diaryMainData.UserFilterData == null)
                diaryMainData.UserFilterData = new DiaryFilter();
            diaryMainData.UserFilterData.IsScaleChecked = chkWeight.IsChecked.Value;
            diaryMainData.UserFilterData.IsBloodPressureChecked = chkBloodPressure.IsChecked.Value;
            diaryMainData.UserFilterData.IsGlucoseChecked = chkGlucose.IsChecked.Value;
            diaryMainData.UserFilterData.IsActivityChecked = chkActivity.IsChecked.Value;
            diaryMainData.UserFilterData.IsSleepChecked = chkSleep.IsChecked.Value;
            diaryMainData.UserFilterData.IsPulseOximeterChecked = chkPulseOxi.IsChecked.Value;
            diaryMainData.UserFilterData.IsPulseChecked = chkPulse.IsChecked.Value;
            diaryMainData.UserFilterData.IsTemperatureChecked = chkTemperature.IsChecked.Value;
            diaryMainData.UserFilterData.IsAssociatedMedicationChecked = chkMedication.IsChecked.Value;

            DoPageLoad();
        }

        /// <summary>
        /// Opens the edit dialog that matches the selected entry's exact runtime type. GetType()
        /// equality means a derived type matches no branch and opens nothing. Each dialog is modal
        /// and put into edit mode, and its OnUpdate reloads the list around the current measurement
        /// date. Clearing the selection at the end lets the same entry be picked again; that
        /// clearing raises this handler once more with a null item, which falls through.
        /// </summary>
        private void DiaryInnerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lstDatas = sender as ListView;
            object selectedItem = lstDatas.SelectedItem;
            if (selectedItem != null)
            {
                if (selectedItem.GetType() == typeof(ScaleMeasurement))
                {
                    ScaleMeasurement measurement = ((ScaleMeasurement)selectedItem);

                    try
                    {

                        if (measurement != null)
                        {
                            chAddEditScaleMeasurement measurementAdd = new chAddEditScaleMeasurement();
                            measurementAdd.measure = measurement;
                            measurementAdd.measure.IsAddMode = false;
                            measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                            measurementAdd.ShowDialog();
                        }
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                        }


                    }
                    catch (Exception ex)
                    {
                        GeneralMethods.HandleError(ex);
                    }

                }
                else
                {

                    if (selectedItem.GetType() == typeof(Measurements))
                    {
                        Measurements measurement = ((Measurements)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chBPEditData measurementAdd = new chBPEditData();
                                measurementAdd.measure = measurement;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.measure.IsAddMode = false;
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }

                    }
                    else if (selectedItem.GetType() == typeof(GlucoseMeasurement))
                    {
                        GlucoseMeasurement measurement = ((GlucoseMeasurement)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chAddEditGlucoseMeasurements measurementAdd = new chAddEditGlucoseMeasurements();
                                measurementAdd.glucoseMeasurementToInsert = measurement;
                                measurementAdd.operationMode = chAddEditGlucoseMeasurements.OperationMode.Edit;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);

                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }

                    }
                    else if (selectedItem.GetType() == typeof(MedicationTaken))
                    {
                        MedicationTaken measurement = ((MedicationTaken)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chAddEditMedicationTaken measurementAdd = new chAddEditMedicationTaken();
                                measurementAdd.medicationTaken = measurement;
                                measurementAdd.operationMode = OperationMode.Edit;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }

                    }
                    else if (selectedItem.GetType() == typeof(ASMeasurements))
                    {
                        ASMeasurements measurement = ((ASMeasurements)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chAddEditASMeasurement measurementAdd = new chAddEditASMeasurement();
                                measurementAdd.operationMode = chAddEditASMeasurement.OperationMode.Edit;
                                // The dialog edits only the first detail row; FirstOrDefault
                                // yields null when ASMeasurementDetails is empty.
                                measurementAdd.asMeasurementUpdate = measurement.ASMeasurementDetails.FirstOrDefault();
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }

                    }
                    else if (selectedItem.GetType() == typeof(SleepMaster))
                    {
                        SleepMaster measurement = ((SleepMaster)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chSleepEditData measurementAdd = new chSleepEditData();
                                measurementAdd.measure = measurement;
                                measurementAdd.measure.IsAddMode = false;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }
                    }
                    else if (selectedItem.GetType() == typeof(PulseOximeter))
                    {
                        PulseOximeter measurement = ((PulseOximeter)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chPulseOximeterEditData measurementAdd = new chPulseOximeterEditData();
                                measurementAdd.measure = measurement;
                                measurementAdd.measure.IsAddMode = false;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }
                    }
                    else if (selectedItem.GetType() == typeof(PulseMeasurements))
                    {
                        PulseMeasurements measurement = ((PulseMeasurements)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chAddEditPulse measurementAdd = new chAddEditPulse();
                                measurementAdd.measure = measurement;
                                measurementAdd.measure.IsAddMode = false;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }
                    }
                    else if (selectedItem.GetType() == typeof(TemperatureMeasurement))
                    {
                        TemperatureMeasurement measurement = ((TemperatureMeasurement)selectedItem);

                        try
                        {

                            if (measurement != null)
                            {
                                chAddEditTemperatureMeasurement measurementAdd = new chAddEditTemperatureMeasurement();
                                measurementAdd.measure = measurement;
                                measurementAdd.measure.IsAddMode = false;
                                measurementAdd.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
                                measurementAdd.ShowDialog();
                            }
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            GeneralMethods.HandleError(ex);
                        }
                    }

                }

            }

            // unselect
            lstDatas.SelectedIndex = -1;
        }

        private void chkCommon_Checked(object sender, RoutedEventArgs e)
        {
            

        }

        private void chkCommon_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Persists the checkbox state as the patient's filter. The flags are serialized with
        /// Json.NET into FilterData, which LoadComponents deserializes on the next load. Because it
        /// reads the checkboxes and not diaryMainData, changes never applied with btnSave_Click are
        /// saved as well.
        /// </summary>
        private void DiaryDataView_Unloaded(object sender, RoutedEventArgs e)
        {

            DiaryFilterJsonData diaryJsonData = new DiaryFilterJsonData();

            diaryJsonData.PatientId = GeneralDeclaration.currentPatientDetails.PatientID;
            diaryJsonData.UserFilterData = new DiaryFilter();
            diaryJsonData.UserFilterData.IsScaleChecked = chkWeight.IsChecked.Value;
            diaryJsonData.UserFilterData.IsBloodPressureChecked = chkBloodPressure.IsChecked.Value;
            diaryJsonData.UserFilterData.IsGlucoseChecked = chkGlucose.IsChecked.Value;
            diaryJsonData.UserFilterData.IsActivityChecked = chkActivity.IsChecked.Value;
            diaryJsonData.UserFilterData.IsSleepChecked = chkSleep.IsChecked.Value;
            diaryJsonData.UserFilterData.IsPulseOximeterChecked = chkPulseOxi.IsChecked.Value;
            diaryJsonData.UserFilterData.IsPulseChecked = chkPulse.IsChecked.Value;
            diaryJsonData.UserFilterData.IsTemperatureChecked = chkTemperature.IsChecked.Value;
            diaryJsonData.UserFilterData.IsAssociatedMedicationChecked = chkMedication.IsChecked.Value;

            diaryJsonData.FilterData = JsonConvert.SerializeObject(diaryJsonData.UserFilterData);
            diaryService = new DiaryService();
            diaryService.UpdateDiaryFilterData(diaryJsonData);
        }

        /// <summary>
        /// Replaces diaryMainData with the record stored for the patient and rebuilds
        /// UserFilterData from its FilterData JSON. If that JSON yields null, the checkboxes keep
        /// their XAML values and later queries get a null filter until btnSave_Click creates one.
        /// </summary>
        public void LoadComponents()
        {

            diaryMainData.UserFilterData = new DiaryFilter();
            diaryService = new DiaryService();
            diaryMainData = diaryService.GetDiaryFilterJsonData(GeneralDeclaration.currentPatientDetails.PatientID);
            diaryMainData.UserFilterData = JsonConvert.DeserializeObject<DiaryFilter>(diaryMainData.FilterData);

            if (diaryMainData.UserFilterData != null)
            {

                chkWeight.IsChecked = diaryMainData.UserFilterData.IsScaleChecked;
                chkBloodPressure.IsChecked = diaryMainData.UserFilterData.IsBloodPressureChecked;
                chkGlucose.IsChecked = diaryMainData.UserFilterData.IsGlucoseChecked;
                chkActivity.IsChecked = diaryMainData.UserFilterData.IsActivityChecked;
                chkSleep.IsChecked = diaryMainData.UserFilterData.IsSleepChecked;
                chkPulseOxi.IsChecked = diaryMainData.UserFilterData.IsPulseOximeterChecked;
                chkPulse.IsChecked = diaryMainData.UserFilterData.IsPulseChecked;
                chkTemperature.IsChecked = diaryMainData.UserFilterData.IsTemperatureChecked;
                chkMedication.IsChecked = diaryMainData.UserFilterData.IsAssociatedMedicationChecked;

            }
        }

        /// <summary>
        /// Resizes DiaryScroll along with MainGrid, e.g. a grid 600 high gives a scroll area 520
        /// high.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DiaryScroll.Height = MainGrid.ActualHeight - 80;
        }

        /// <summary>
        /// Opens the insert dialog modally; its OnInsert reloads the list around
        /// GeneralDeclaration.CurrentSelectedMeasurementDate.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DiaryMedicationOverview dmo = new DiaryMedicationOverview();
            dmo.OnInsert += new RoutedEventHandler(addDiary_OnInsert);
            dmo.ShowDialog();
        }

        /// <summary>
        /// The insert and edit dialogs share this reload path.
        /// </summary>
        void addDiary_OnInsert(object sender, RoutedEventArgs e)
        {
            UpdateListAfterInsertUpdate();
        }

        void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            UpdateListAfterInsertUpdate();
        }

        #region Calender Events
        /// <summary>
        /// Acts only once the list holds items. The picked date's position in allMeasurementDate
        /// becomes the window start. A date without data (index -1) leaves the window unchanged, so
        /// calenderWorker refetches the current window.
        /// </summary>
        private void DiaryCalender_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DiaryMainList.Items.Count > 0)
            {
                if (DiaryCalender.SelectedDate.HasValue)
                {
                    var selectedDate = DiaryCalender.SelectedDate.Value;
                    // Compares only the date part, so time of day is ignored, and the first
                    // matching entry wins.
                    int selectedindex = allMeasurementDate.FindIndex(t => t.Date == selectedDate.Date);
                    SetDateIndex(selectedindex);
                    RunWorker(2);
                }
            }
        }
        #endregion
        /// <summary>
        /// Pages the date window: reaching the bottom moves it forward and reaching offset 0 moves
        /// it back. Before starting a fetch the handler unsubscribes itself, so scrolling during a
        /// load starts nothing further, and UpdateDiaryList subscribes it again.
        /// </summary>
        private void DiaryScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only events whose source's runtime type is named exactly ScrollViewer are handled,
            // and the cast uses sender, which is DiaryScroll.
            if (e.Source.GetType().Name == "ScrollViewer")
            {
                ScrollViewer scrollbar = (ScrollViewer)sender;
                if (IsLoadedFirstTime)
                {
                    scrollbar.ScrollToVerticalOffset(10);
                    IsLoadedFirstTime = false;
                }
                // Bottom test. When the content fits without scrolling, ScrollableHeight and the
                // offset are both 0, so this branch is taken and the top branch never is.
                if (scrollbar.ContentVerticalOffset == scrollbar.ScrollableHeight)
                {
                    IsScrolled = false;
                    if (!IsScrolled)
                    {
                        if (allMeasurementDate != null)
                        {
                            if (endIndex < allMeasurementDate.Count - 1)
                            {
                                if (!fillListWorker.IsBusy)
                                {
                                    // Moving down, the new window starts one before the old end,
                                    // so the last two dates of the old window are shown again.
                                    // Example with 20 dates: 0..8 becomes 7..17. On the next move
                                    // only 2 dates remain after 17, so the end is capped at 19 and
                                    // the start reset to 19 - 9 = 10, giving 10..19.
                                    startIndex = endIndex - 1;
                                    if (allMeasurementDate.Count - 1 - endIndex >= batchSize)
                                        endIndex += batchSize;
                                    else
                                        endIndex = allMeasurementDate.Count - 1;
                                    if (endIndex == allMeasurementDate.Count - 1)
                                        startIndex = endIndex - batchSize;
                                    batchCount++;
                                    DiaryScroll.ScrollChanged -= new ScrollChangedEventHandler(DiaryScroll_ScrollChanged);
                                    RunWorker();
                                }
                            }
                        }
                    }
                }
                else if (scrollbar.ContentVerticalOffset == 0)
                {
                    if (allMeasurementDate != null)
                    {
                        if (endIndex < allMeasurementDate.Count)
                        {
                            // A start of 0 means no earlier dates exist, so reaching the top does
                            // nothing.
                            if (startIndex > 0)
                            {
                                if (!fillListWorker.IsBusy)
                                {
                                    // Moving up, the old start plus one, capped at the last date,
                                    // becomes the new end, and the start drops by a batch.
                                    // Example: start 10 gives the window 1..11. A start of 7 gives
                                    // -2, which is clamped to the window 0..9 when there are more
                                    // than 10 dates.
                                    endIndex = Math.Min(startIndex + 1, allMeasurementDate.Count - 1);
                                    startIndex -= batchSize;
                                    if (startIndex < 0)
                                    {
                                        startIndex = 0;
                                        // With 10 or fewer dates the clamped window ends at the
                                        // last date instead, e.g. 8 dates give 0..7.
                                        if (batchSize < allMeasurementDate.Count - 1)
                                        {
                                            endIndex = batchSize;
                                        }
                                        else
                                        {
                                            endIndex = allMeasurementDate.Count - 1;
                                        }
                                    }
                                    batchCount--;
                                    DiaryScroll.ScrollChanged -= new ScrollChangedEventHandler(DiaryScroll_ScrollChanged);
                                    RunWorker();
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Diary Calender Assaign Methods

        /// <summary>
        /// Highlights every date that has data by adding it to the calendar's SelectedDates. The
        /// selection handler is unhooked meanwhile, because adding dates raises
        /// SelectedDatesChanged and would otherwise start calendar fetches. Dates are added to the
        /// existing selection; none are removed here.
        /// </summary>
        private void AssaignDateToCalender()
        {
            DiaryCalender.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
            if (allMeasurementDate != null)
            {
                foreach (var diaryDate in allMeasurementDate)
                {
                    DiaryCalender.SelectedDates.Add(diaryDate);
                }
            }
            DiaryCalender.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
        }

        #endregion
        #region Logical methods
        /// <summary>
        /// Makes dateIndex the window start and ends the window 9 positions later, capped at the
        /// last date. Example with 20 dates: index 5 gives 5..14 and index 15 gives 15..19. For -1
        /// the window is unchanged and the busy indicator is hidden. Either way the calendar marks
        /// are added again.
        /// </summary>
        private void SetDateIndex(int dateIndex)
        {

            if (dateIndex != -1)
            {
                if (dateIndex >= 0)
                {
                    startIndex = dateIndex;
                }
                else
                {
                    startIndex = dateIndex;
                }
                if (startIndex + batchSize <= allMeasurementDate.Count - 1)
                {
                    endIndex = startIndex + batchSize;
                }
                else
                {
                    endIndex = allMeasurementDate.Count - 1;
                }
                AssaignDateToCalender();
            }
            else
            {
                AssaignDateToCalender();
                App.ShowHideBusyIndicator(false);
            }
        }

        /// <summary>
        /// Refetches the date list, since an insert or edit can add or move a date, then positions
        /// the window at GeneralDeclaration.CurrentSelectedMeasurementDate and fetches with
        /// addUpdateWorker. If that date is absent, the old indices are kept, and RunWorker rejects
        /// them if they fall outside the new list. With no dates at all, the indicator is hidden
        /// and the list keeps its current content.
        /// </summary>
        private void UpdateListAfterInsertUpdate()
        {
            App.ShowHideBusyIndicator(true);
            DiaryService diaryService = new DiaryService();
            allMeasurementDate = diaryService.GetAllMeasurementDate(GeneralDeclaration.currentSelectedPatientId, diaryMainData.UserFilterData);
            if (allMeasurementDate.Any())
            {
                int selectedindex = allMeasurementDate.FindIndex(t => t.Date == GeneralDeclaration.CurrentSelectedMeasurementDate.Date);
                SetDateIndex(selectedindex);
                RunWorker(3);
            }
            else
            {
                App.ShowHideBusyIndicator(false);
            }

        }

        /// <summary>
        /// Starts the worker chosen by type if the window is a valid range in allMeasurementDate. A
        /// busy worker means the request is dropped, not queued. An invalid range only hides the
        /// busy indicator, and any type other than 1, 2 or 3 starts nothing.
        /// </summary>
        private void RunWorker(int type = 1)
        {
            if (startIndex >= 0 && startIndex <= endIndex && endIndex < allMeasurementDate.Count && endIndex >= startIndex)
            {
                if (type == 1)
                {
                    if (!fillListWorker.IsBusy)
                        fillListWorker.RunWorkerAsync();
                }
                else if (type == 2)
                {
                    if (!calenderWorker.IsBusy)
                        calenderWorker.RunWorkerAsync();
                }
                else if (type == 3)
                {
                    if (!addUpdateWorker.IsBusy)
                        addUpdateWorker.RunWorkerAsync();
                }
            }
            else
            {
                App.ShowHideBusyIndicator(false);
            }
        }
        #endregion
        #region "BUll Data Binding To List"

        /// <summary>
        /// Runs on the UI thread. Removing and then adding the calendar handler leaves one
        /// subscription whether none or one was attached before. The list update is queued through
        /// BeginInvoke rather than run inline.
        /// </summary>
        void addUpdateWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                DiaryCalender.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                DiaryCalender.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                IsScrolled = true;
                // e.Result is the List<DiaryData> set in DoWork, or null if DoWork caught an
                // exception, in which case UpdateDiaryList unbinds the list.
                this.Dispatcher.BeginInvoke(new Action<List<DiaryData>>(UpdateDiaryList), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the busy indicator is shown through Dispatcher.Invoke,
        /// which blocks until the UI thread runs it at ContextIdle priority. The fetch uses
        /// startIndex, endIndex, allMeasurementDate and the filter as they are at that moment. The
        /// date range includes both end dates.
        /// </summary>
        void addUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    App.ShowHideBusyIndicator(true);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                IsScrolled = false;
                DiaryService diaryService = new DiaryService();
                // Gives the worker thread the culture the application started with, so the service
                // call runs under the same culture as the UI.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                // Any exception here, including an index outside allMeasurementDate, goes to
                // HandleError and leaves e.Result null.
                List<DiaryData> tempListDiaryData = diaryService.GetDiaryData(GeneralDeclaration.currentSelectedPatientId, allMeasurementDate[startIndex], allMeasurementDate[endIndex], diaryMainData.UserFilterData);
                e.Result = tempListDiaryData;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }

        }

        /// <summary>
        /// Same steps as addUpdateWorker_RunWorkerCompleted, for fetches started by a calendar
        /// pick.
        /// </summary>
        void calenderWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                DiaryCalender.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                DiaryCalender.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                IsScrolled = true;
                this.Dispatcher.BeginInvoke(new Action<List<DiaryData>>(UpdateDiaryList), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Same fetch as addUpdateWorker_DoWork over the window SetDateIndex set from the picked
        /// date.
        /// </summary>
        void calenderWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    App.ShowHideBusyIndicator(true);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                IsScrolled = false;
                DiaryService diaryService = new DiaryService();
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                List<DiaryData> tempListDiaryData = diaryService.GetDiaryData(GeneralDeclaration.currentSelectedPatientId, allMeasurementDate[startIndex], allMeasurementDate[endIndex], diaryMainData.UserFilterData);
                e.Result = tempListDiaryData;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Same fetch as addUpdateWorker_DoWork, used for the first load and for scroll paging.
        /// </summary>
        void fillListWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    App.ShowHideBusyIndicator(true);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                IsScrolled = false;
                DiaryService diaryService = new DiaryService();
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                List<DiaryData> tempListDiaryData = diaryService.GetDiaryData(GeneralDeclaration.currentSelectedPatientId, allMeasurementDate[startIndex], allMeasurementDate[endIndex], diaryMainData.UserFilterData);

                e.Result = tempListDiaryData;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Same steps as addUpdateWorker_RunWorkerCompleted; the UpdateDiaryList it queues also
        /// resubscribes the scroll handler that the scroll path detached.
        /// </summary>
        void fillListWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                DiaryCalender.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                DiaryCalender.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(DiaryCalender_SelectedDatesChanged);
                IsScrolled = true;
                this.Dispatcher.BeginInvoke(new Action<List<DiaryData>>(UpdateDiaryList), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion

        #region Filter Height Set
        /// <summary>
        /// When the main window is taller than 800, FilterScroll is sized to the sum of
        /// filterGrid's row heights. GridLength.Value is a pixel height only for fixed rows; Auto
        /// rows add 1 and star rows add their weight. Otherwise the height is fixed at 280.
        /// </summary>
        private void SetDeviceSelectionHeight()
        {
            if (App.mainWindow.ActualHeight > 800)
            {
                double filterRowDefinitionHeight = 0;
                for (int i = 0; i < filterGrid.RowDefinitions.Count; i++)
                {
                    filterRowDefinitionHeight += (filterGrid.RowDefinitions[i].Height.Value );
                };
                FilterScroll.Height = filterRowDefinitionHeight;

            }
            else
            {
                FilterScroll.Height = 280;

            }
        }
        #endregion
        #region "Parent Window Height and Width Change"
        private void MainScroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Recomputes the filter height on every resize of the root grid, so crossing the 800
        /// threshold switches between the two sizings.
        /// </summary>
        private void rootGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetDeviceSelectionHeight();
        }

        /// <summary>
        /// Scrolls the outer DiaryScroll instead of the list's own scroll viewer, and marks the
        /// event handled so the list does not consume it. Wheel up gives a positive Delta: at
        /// offset 300, one notch of 120 moves to 180. The new offset can trigger paging in
        /// DiaryScroll_ScrollChanged.
        /// </summary>
        private void DiaryMainList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            DiaryScroll.ScrollToVerticalOffset(DiaryScroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        #endregion
    }

}
