/*
 * Shows glucose statistics for the current patient over the shared date range: average, maximum
 * and minimum for each of seven meal and bedtime blocks. FillData clears the cells, shows the
 * app-wide busy indicator and starts a BackgroundWorker that fetches measurements from
 * GlucoseMeasurementService off the UI thread. The result goes through the dispatcher to
 * SetAnalysis. SetAnalysis picks each value in the user's display unit, keeps entries flagged for
 * the graph, tags each with a time block and hands the list to CalculateAndSetValues. That method
 * fills every block's row through GetAverage and CalculateAndSetMaxMinValue, which also attach
 * tooltips and comment icons. State is shared through GeneralDeclaration (patient, range, unit,
 * selected slots, limits) and through noOfDecimalsToDisplay, which SetAnalysis must set before any
 * formatting runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using MilaBex.Client.Modules.Glucose;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucGlucoseAnalysis.xaml
    /// </summary>
    public partial class ucGlucoseAnalysis : UserControl
    {
        /// <summary>
        /// One worker is reused for every fetch. FillData checks IsBusy, so at most one fetch runs
        /// at a time.
        /// </summary>
        BackgroundWorker getGlucoseAnalysisDataWorker;
        /// <summary>
        /// GetAnalysisValues creates a new service instance on each fetch, on the worker thread.
        /// </summary>
        private GlucoseMeasurementService objGlucoseService;
        /// <summary>
        /// Placeholder for average, max and min cells that have no value. ClearControlValues writes
        /// it before each fetch, and GetAverage returns it when no valid entries remain.
        /// </summary>
        string noDataFoundValue = "-";
        /// <summary>
        /// Joins the short date and the time in each max/min date cell.
        /// </summary>
        string dateTimeSeperator = ", ";
        private string decimalPlace = string.Empty;
        int noOfDays = 0;
        /// <summary>
        /// Numeric format passed to HelperMethods.GetEmptyStringForZeroOrNull: "N0" for mg/dL, with
        /// no decimals, and "N1" for mmol/L, with one decimal. SetAnalysis assigns it, so it must
        /// run before GetAverage and CalculateAndSetMaxMinValue read it. If the display unit
        /// matches neither unit, it keeps its previous value, which is empty on the first run.
        /// </summary>
        string noOfDecimalsToDisplay = string.Empty;
        /// <summary>
        /// True for the copy built for print or PDF output. It keeps the control out of
        /// App.glucoseAnalysis and hides the comment icons when the control loads.
        /// </summary>
        private bool isPrintLayout; 

        private bool preBreakfastSelected = false;
        private bool postBreakfastSelected = false;
        private bool preLunchSelected = false;
        private bool postLunchSelected = false;
        private bool preDinnerSelected = false;
        private bool postDinnerSelected = false;
        private bool bedTimeSelected = false;

        /// <summary>
        /// Screen constructor: print layout is off and the worker handlers are wired, so FillData
        /// can start a fetch once the control exists.
        /// </summary>
        public ucGlucoseAnalysis()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ucGlucoseAnalysis_Loaded);
            isPrintLayout = false; 
            getGlucoseAnalysisDataWorker = new BackgroundWorker();
            getGlucoseAnalysisDataWorker.DoWork += new DoWorkEventHandler(getGlucoseAnalysisDataWorker_DoWork);
            getGlucoseAnalysisDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getGlucoseAnalysisDataWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Print constructor: passing true builds the layout used for PDF output. The worker wiring
        /// matches the screen constructor, so a print copy can fetch and fill its own cells.
        /// </summary>
        public ucGlucoseAnalysis(bool isPrint)
        {
            InitializeComponent();
            isPrintLayout = isPrint;
            Loaded += new RoutedEventHandler(ucGlucoseAnalysis_Loaded);
            getGlucoseAnalysisDataWorker = new BackgroundWorker();
            getGlucoseAnalysisDataWorker.DoWork += new DoWorkEventHandler(getGlucoseAnalysisDataWorker_DoWork);
            getGlucoseAnalysisDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getGlucoseAnalysisDataWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Sets the ucGlucoseAnalysis object in App class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ucGlucoseAnalysis_Loaded(object sender, RoutedEventArgs e)       
        {
            // Only the on-screen instance is stored in App.glucoseAnalysis. Loading a print copy
            // therefore never replaces the reference that other code uses to reach the visible
            // control.
            if (sender != null && !isPrintLayout)
                App.glucoseAnalysis = sender as ucGlucoseAnalysis;
            // The unit setting holds the enum name, so "mg_dL" is shown as "mg/dL" and "mmol_L" as
            // "mmol/L".
            txtblkGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
            if (isPrintLayout)
                ControlsVisibilityForPdf();

        }

        /// <summary>
        /// Background worker to proceed when page load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void getGlucoseAnalysisDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // DoWork runs on a thread-pool thread. Setting its culture to the startup culture
                // before the service call makes culture-dependent formatting and parsing there
                // behave as it does on the application's startup culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                // The fetched list becomes e.Result for the completed handler. When an exception
                // is caught below, e.Result stays null, and SetAnalysis then shows the no-data
                // message and still hides the busy indicator.
                e.Result = GetAnalysisValues();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Set views here fter background work is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void getGlucoseAnalysisDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues SetAnalysis on the control's dispatcher with the worker result. e.Result
                // must be a List<GlucoseMeasurement> or null for the delegate call to succeed.
                Dispatcher.BeginInvoke(new Action<List<GlucoseMeasurement>>(SetAnalysis), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens a popup window to enter glucose measurement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the entry dialog in Add mode. After an insert, addGlucoseMeasurement_OnInsert
            // reloads the statistics so the new reading is counted.
            chAddEditGlucoseMeasurements chAddEditGlucoseMeasurements = new chAddEditGlucoseMeasurements();
            chAddEditGlucoseMeasurements.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            chAddEditGlucoseMeasurements.OnInsert += new RoutedEventHandler(addGlucoseMeasurement_OnInsert);
            // ShowDialog blocks until the dialog closes, so the reload from OnInsert runs while
            // this handler is still on the stack.
            chAddEditGlucoseMeasurements.ShowDialog();
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            chGlucoseInfo chGlucoseInfo = new chGlucoseInfo();
            chGlucoseInfo.ShowDialog();
        }

        /// <summary>
        /// Changes the cursor of the whole control to a hand while the pointer is over the delete
        /// image. imgDelete_MouseLeave sets the arrow back.
        /// </summary>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Update glucose measurement View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void addGlucoseMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            // Refreshes with the range currently stored in GeneralDeclaration. Like any FillData
            // call, it is dropped if a fetch or other busy work is already running.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);            
        }

        /// <summary>
        /// Entry point for showing the view: the search filter loads first, then a fetch starts.
        /// Through the worker and CalculateAndSetValues, the fetch reads the shared
        /// GeneralDeclaration range and time slots.
        /// </summary>
        public void DoPageLoad()
        {
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Main Method
        /// Fill Glucose measurement
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // A call made while this worker is running, or while the app-wide busy indicator is
            // shown for any other work, does nothing. Such calls are not queued.
            if (!getGlucoseAnalysisDataWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    // Resets the cells to "-" and hides the comment icons so values from the
                    // previous range are not shown during loading. The busy indicator turned on
                    // next is turned off at the end of SetAnalysis.
                    ClearControlValues();
                    App.ShowHideBusyIndicator(true);
                    getGlucoseAnalysisDataWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Method to get List of Glucose measurments from the service
        /// </summary>
        /// <returns></returns>
        List<GlucoseMeasurement> GetAnalysisValues()
        {
            objGlucoseService = new GlucoseMeasurementService();
            // Runs on the worker thread, so it touches no controls and reads only the patient id
            // and range from GeneralDeclaration.
            return objGlucoseService.GetGlucoseMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, false, "");
        }

        /// <summary>
        /// This method will set Analysis data
        /// </summary>
        /// <param name="listOfMeasurements"></param>
        public void SetAnalysis(List<GlucoseMeasurement> listOfMeasurements)
        {
            // A null list arrives when the fetch failed. Null and empty both collapse the grid and
            // show the no-data message.
            if (listOfMeasurements != null && listOfMeasurements.Count != 0)
            {
                lblMsg.Visibility = Visibility.Collapsed;
                btnInfo.Visibility = Visibility.Visible;
                gridGlucoseAnalysis.Visibility = Visibility.Visible;
                List<GlucoseMeasurement> _listOfMeasurements = new List<GlucoseMeasurement>();

                GlucoseMeasurement measurement = new GlucoseMeasurement();

                foreach (GlucoseMeasurement listOfMeasurement in listOfMeasurements)
                {
                    measurement = new GlucoseMeasurement();
                    measurement = listOfMeasurement;

                    // The displayed value comes from the stored field that matches the user's
                    // display unit. For a unit matching neither branch, SugarLevelForSettingsUnit
                    // is not assigned here.
                    if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                    {
                        // N0 rounds to whole numbers for mg/dL.
                        noOfDecimalsToDisplay = "N0";
                        measurement.SugarLevelForSettingsUnit = listOfMeasurement.SugarLevelMgDL;
                    }
                    else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                    {
                        // N1 keeps one decimal for mmol/L.
                        noOfDecimalsToDisplay = "N1";
                        measurement.SugarLevelForSettingsUnit = listOfMeasurement.SugarLevelMMOLL;
                    }

                    // Only entries flagged IncludeInGraph reach the statistics. If none are
                    // flagged, CalculateAndSetValues gets an empty list and ends with the no-data
                    // message.
                    if (measurement.IncludeInGraph)
                    {
                        _listOfMeasurements.Add(measurement);
                    }

                    // DayDuration receives the time-block name worked out from the device duration
                    // setting (0 when the id is null) and the marking. CalculateAndSetValues
                    // matches this text against GlucoseTimeBlocks names, ignoring case.
                    measurement.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(listOfMeasurement.DeviceClassDurationSettingId.GetValueOrDefault(), (int)listOfMeasurement.Marking).ToString();
                }
                CalculateAndSetValues(_listOfMeasurements);
            }
            else
            {
                gridGlucoseAnalysis.Visibility = Visibility.Collapsed;
                btnInfo.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
            }
            // Hides the busy indicator shown by FillData on both the data path and the no-data
            // path.
            App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// Method to calculate AVG, MAX and MIN for Pre breakfast, Post breakfast, Pre Lunch, Post Lunch, Pre Dinner, Post Dinner, Night
        /// </summary>
        /// <param name="listOfMeasurements"></param>
        private void CalculateAndSetValues(List<GlucoseMeasurement> listOfMeasurements)
        {
            // Each block list starts empty and stays empty when its block is not in
            // GeneralDeclaration.glucoseSearchTimeSlots. A deselected block therefore shows "-"
            // with white cell backgrounds.
            List<GlucoseMeasurement> listOfPreBreakfastMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfPostBreakfastMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfPreLunchMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfPostLunchMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfPreDinnerMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfPostDinnerMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> listOfBedTimeMeasurement = new List<GlucoseMeasurement>();

            //Fill data according to the time slot. Only those time slots which are selected in the search filter will be used for calculations
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Breakfast))
                listOfPreBreakfastMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Pre_Breakfast.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            // Each block follows the same pattern: an entry joins the block when its DayDuration
            // text equals the enum name, ignoring case. For example, an entry tagged
            // "post_breakfast" lands here.
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Breakfast))
                listOfPostBreakfastMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Post_Breakfast.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Lunch))
                listOfPreLunchMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Pre_Lunch.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Lunch))
                listOfPostLunchMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Post_Lunch.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Dinner))
                listOfPreDinnerMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Pre_Dinner.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Dinner))
                listOfPostDinnerMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Post_Dinner.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Bedtime))
                listOfBedTimeMeasurement = listOfMeasurements.Where(data => data.DayDuration.Equals(GlucoseTimeBlocks.Bedtime.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList();

            // Becomes true once any block has at least one entry. It decides at the end whether
            // the grid or the no-data message is shown.
            bool isMeasurementPresentInAnalysis = false;
            string sugarType = string.Empty;

            //pre breakfast measurement
            if (listOfPreBreakfastMeasurement.Count != 0)
            {
                // Fills the average first, then the maximum, then the minimum; passing
                // calculateMax as false selects the minimum. The list is non-empty here, and
                // CalculateAndSetMaxMinValue relies on that when it reads the first matching
                // entry.
                txtblkAvgPreBreakfast.Text = GetAverage(listOfPreBreakfastMeasurement);
                CalculateAndSetMaxMinValue(listOfPreBreakfastMeasurement, txtblkMaxPreBreakfast, txtblkMaxPreBreakfastDate, imgMaxPreBreakfast);
                CalculateAndSetMaxMinValue(listOfPreBreakfastMeasurement, txtblkMinPreBreakfast, txtblkMinPreBreakfastDate, imgMinPreBreakfast, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                // Only the empty case sets the border backgrounds: all three cells of a block with
                // no entries are painted white.
                bdrAvgPreBreakfast.Background = Brushes.White;
                bdrMaxPreBreakfast.Background = Brushes.White;
                bdrMinPreBreakfast.Background = Brushes.White;

            }

            // The remaining blocks repeat the pre-breakfast steps with their own cells, borders
            // and icons.
            if (listOfPostBreakfastMeasurement.Count != 0)
            {
                txtblkAvgPostBreakfast.Text = GetAverage(listOfPostBreakfastMeasurement);

                CalculateAndSetMaxMinValue(listOfPostBreakfastMeasurement, txtblkMaxPostBreakfast, txtblkMaxPostBreakfastDate, imgMaxPostBreakfast);
                CalculateAndSetMaxMinValue(listOfPostBreakfastMeasurement, txtblkMinPostBreakfast, txtblkMinPostBreakfastDate, imgMinPostBreakfast, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgPostBreakfast.Background = Brushes.White;
                bdrMaxPostBreakfast.Background = Brushes.White;
                bdrMinPostBreakfast.Background = Brushes.White;

            }

            if (listOfPreLunchMeasurement.Count != 0)
            {
                txtblkAvgPreLunch.Text = GetAverage(listOfPreLunchMeasurement);

                CalculateAndSetMaxMinValue(listOfPreLunchMeasurement, txtblkMaxPreLunch, txtblkMaxPreLunchDate, imgMaxPreLunch);
                CalculateAndSetMaxMinValue(listOfPreLunchMeasurement, txtblkMinPreLunch, txtblkMinPreLunchDate, imgMinPreLunch, false);

                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgPreLunch.Background = Brushes.White;
                bdrMaxPreLunch.Background = Brushes.White;
                bdrMinPreLunch.Background = Brushes.White;

            }

            if (listOfPostLunchMeasurement.Count != 0)
            {
                txtblkAvgPostLunch.Text = GetAverage(listOfPostLunchMeasurement);

                CalculateAndSetMaxMinValue(listOfPostLunchMeasurement, txtblkMaxPostLunch, txtblkMaxPostLunchDate, imgMaxPostLunch);
                CalculateAndSetMaxMinValue(listOfPostLunchMeasurement, txtblkMinPostLunch, txtblkMinPostLunchDate, imgMinPostLunch, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgPostLunch.Background = Brushes.White;
                bdrMaxPostLunch.Background = Brushes.White;
                bdrMinPostLunch.Background = Brushes.White;

            }

            if (listOfPreDinnerMeasurement.Count != 0)
            {
                txtblkAvgPreDinner.Text = GetAverage(listOfPreDinnerMeasurement);

                CalculateAndSetMaxMinValue(listOfPreDinnerMeasurement, txtblkMaxPreDinner, txtblkMaxPreDinnerDate, imgMaxPreDinner);
                CalculateAndSetMaxMinValue(listOfPreDinnerMeasurement, txtblkMinPreDinner, txtblkMinPreDinnerDate, imgMinPreDinner, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgPreDinner.Background = Brushes.White;
                bdrMaxPreDinner.Background = Brushes.White;
                bdrMinPreDinner.Background = Brushes.White;

            }

            if (listOfPostDinnerMeasurement.Count != 0)
            {
                txtblkAvgPostDinner.Text = GetAverage(listOfPostDinnerMeasurement);

                CalculateAndSetMaxMinValue(listOfPostDinnerMeasurement, txtblkMaxPostDinner, txtblkMaxPostDinnerDate, imgMaxPostDinner);
                CalculateAndSetMaxMinValue(listOfPostDinnerMeasurement, txtblkMinPostDinner, txtblkMinPostDinnerDate, imgMinPostDinner, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgPostDinner.Background = Brushes.White;
                bdrMaxPostDinner.Background = Brushes.White;
                bdrMinPostDinner.Background = Brushes.White;

            }

            if (listOfBedTimeMeasurement.Count != 0)
            {
                txtblkAvgBedTime.Text = GetAverage(listOfBedTimeMeasurement);

                CalculateAndSetMaxMinValue(listOfBedTimeMeasurement, txtblkMaxBedTime, txtblkMaxBedTimeDate, imgMaxBedTime);
                CalculateAndSetMaxMinValue(listOfBedTimeMeasurement, txtblkMinBedTime, txtblkMinBedTimeDate, imgMinBedTime, false);
                isMeasurementPresentInAnalysis = true;
            }
            else
            {
                bdrAvgBedTime.Background = Brushes.White;
                bdrMaxBedTime.Background = Brushes.White;
                bdrMinBedTime.Background = Brushes.White;

            }

            // Decided from the block lists, so a fetch that returned data can still end with the
            // no-data message. This happens when every entry is excluded from the graph or falls
            // in a deselected or unmatched block.
            if (!isMeasurementPresentInAnalysis)
            {
                gridGlucoseAnalysis.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
                btnInfo.Visibility = Visibility.Collapsed;
            }
            else
            {
                gridGlucoseAnalysis.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Collapsed;
                btnInfo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Method to return List of Glucose measurments
        /// </summary>
        /// <param name="listOfMeasurements"></param>
        /// <param name="glucoseTimeBlocks"></param>
        /// <returns></returns>
        private List<GlucoseMeasurement> GetFilteredGlucoseMeasurements(List<GlucoseMeasurement> listOfMeasurements, GlucoseTimeBlocks glucoseTimeBlocks)
        {
            List<GlucoseMeasurement> filteredListOfMeasurements = new List<GlucoseMeasurement>();

            foreach (GlucoseMeasurement data in listOfMeasurements)
            {
                data.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(data.DeviceClassDurationSettingId.GetValueOrDefault(), (int)data.Marking).ToString();
                if (data.DayDuration == glucoseTimeBlocks.ToString())
                {
                    filteredListOfMeasurements.Add(data);
                }
            }

            return filteredListOfMeasurements;
        }

        /// <summary>
        /// Method to return avg of Glucose measurements
        /// </summary>
        /// <param name="listOfMeasurements"></param>
        /// <returns></returns>
        private string GetAverage(List<GlucoseMeasurement> listOfMeasurements)
        {
            // Entries flagged IsInvalidData are left out of the average only; the maximum and
            // minimum are taken over the whole list. When every entry is invalid, the cell shows
            // "-".
            listOfMeasurements = listOfMeasurements.Where(t => !t.IsInvalidData).ToList();
            if (listOfMeasurements.Count == 0)
                return noDataFoundValue;

                // Example: valid values of 100 and 140 plus an invalid 300 average to 120. That
                // result is then formatted with noOfDecimalsToDisplay.
                decimal glucoseMeasurementAvg = listOfMeasurements.Select(breakfastData => breakfastData.SugarLevelForSettingsUnit).Average();
                return HelperMethods.GetEmptyStringForZeroOrNull(glucoseMeasurementAvg, noOfDecimalsToDisplay);
        }

        /// <summary>
        /// Method to update maximum and minimum measurement
        /// </summary>
        /// <param name="listOfMeasurements"></param>
        /// <param name="txtblkMeasurement"></param>
        /// <param name="txtblkDate"></param>
        /// <param name="img"></param>
        /// <param name="calculateMax"></param>
        private void CalculateAndSetMaxMinValue(List<GlucoseMeasurement> listOfMeasurements, TextBlock txtblkMeasurement, TextBlock txtblkDate, System.Windows.Controls.Image img, bool calculateMax = true)
        {
            bool isCommentPresent = false;
            List<GlucoseMeasurement> listOfSortedBreakfastMeasurements;

            // First finds the extreme, then collects every entry equal to it, newest first.
            // Because the extreme comes from this non-empty list, at least one entry matches, so
            // index 0 below always exists and is the latest occurrence.
            decimal maxMinGlucoseMeasurement = new decimal(0);
            // Max or Min over SugarLevelForSettingsUnit gives the block's extreme in the display
            // unit.
            if (calculateMax)
            {
                maxMinGlucoseMeasurement =
                    listOfMeasurements.OrderByDescending(list => list.MeasurementDate)
                                      .Select(list => list.SugarLevelForSettingsUnit)
                                      .Max();
            }
            else
            {
                maxMinGlucoseMeasurement =
                    listOfMeasurements.OrderByDescending(list => list.MeasurementDate)
                                      .Select(list => list.SugarLevelForSettingsUnit)
                                      .Min();
            }

            //Fetch max/min from list which is sorted in DESC order by date
            listOfSortedBreakfastMeasurements =
                listOfMeasurements.Where(list => list.SugarLevelForSettingsUnit.Equals(maxMinGlucoseMeasurement))
                                  .OrderByDescending(list => list.MeasurementDate)
                                  .ToList();


            // Both limits stay zero when the display unit matches neither branch. Any non-negative
            // extreme is then reported as High by the test below.
            decimal maxGlucoseMeasurement = new decimal(0);
            decimal minGlucoseMeasurement = new decimal(0);

            if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
            {
                // The mg/dL limits are cast to decimal so they compare directly with
                // SugarLevelForSettingsUnit.
                maxGlucoseMeasurement = (decimal)GeneralDeclaration.glucoseMgDlMaxValue;
                minGlucoseMeasurement = (decimal)GeneralDeclaration.glucoseMgDlMinValue;
            }
            else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
            {
                maxGlucoseMeasurement = GeneralDeclaration.glucoseMmolMaxValue;
                minGlucoseMeasurement = GeneralDeclaration.glucoseMmolMinValue;
            }


            string maxMinMeasurement = string.Empty;

            // A value at or above the upper limit shows the localized High text instead of the
            // number, and one at or below the lower limit shows the Low text. The tests are
            // inclusive, so a value exactly equal to a limit already gets the label. The same text
            // fills the cell and every tooltip row.
            if (maxMinGlucoseMeasurement >= maxGlucoseMeasurement)
                maxMinMeasurement = Application.Current.Resources["Glucose_SugarLevel_High"].ToString();
            else if (maxMinGlucoseMeasurement <= minGlucoseMeasurement)
                maxMinMeasurement = Application.Current.Resources["Glucose_SugarLevel_Low"].ToString();
            else
                maxMinMeasurement = HelperMethods.GetEmptyStringForZeroOrNull(maxMinGlucoseMeasurement, noOfDecimalsToDisplay);

            // Builds the tooltip rows: each tied entry gets its localized block name and the
            // cell's display text.
            List<GlucoseMeasurement> localizedStringForDayDuration = new List<GlucoseMeasurement>();
            foreach (GlucoseMeasurement list in listOfSortedBreakfastMeasurements)
            {
                // The block is recomputed from the marking rather than read from DayDuration,
                // because this line replaces DayDuration with display text that no longer matches
                // a GlucoseTimeBlocks name. The block name serves as the resource key for the
                // localized text.
                list.DayDuration =
                    Application.Current.Resources[
                        HelperMethods.GetDurationForGlucoseMeasurements(list.DeviceClassDurationSettingId.GetValueOrDefault(), (int)list.Marking).ToString()]
                               .ToString();
                    
                // Holds the same High, Low or formatted text as the cell, so the tooltip agrees
                // with what is displayed.
                list.SugarLevelStringForSettingsUnit = maxMinMeasurement;
                localizedStringForDayDuration.Add(list); 
            }
            

            txtblkMeasurement.Text = maxMinMeasurement;

            // A yyyy-MM-dd short date loses its first five characters, the year and the dash,
            // leaving month and day. Other formats keep their first five characters, such as dd.MM
            // from dd.MM.yyyy. The date and time come from the newest tied entry, and the time is
            // rendered in English culture with GeneralMethods.TimeFormat.
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                txtblkDate.Text = Convert.ToDateTime(listOfSortedBreakfastMeasurements[0].MeasurementDate).ToShortDateString().Substring(5) + dateTimeSeperator + Convert.ToDateTime(listOfSortedBreakfastMeasurements[0].MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            else
                txtblkDate.Text = Convert.ToDateTime(listOfSortedBreakfastMeasurements[0].MeasurementDate).ToShortDateString().Substring(0, 5) + dateTimeSeperator + Convert.ToDateTime(listOfSortedBreakfastMeasurements[0].MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);


            // The comment icon appears when the single extreme entry has a non-null, non-empty
            // comment. It also appears whenever two or more entries tie at the extreme, whatever
            // their comments.
            if (listOfSortedBreakfastMeasurements.Count == 1)
            {
                if (listOfSortedBreakfastMeasurements[0].Comment != string.Empty && listOfSortedBreakfastMeasurements[0].Comment != null)
                {
                    isCommentPresent = true;
                }
                else
                {
                    isCommentPresent = false;
                }
            }
            else if (listOfSortedBreakfastMeasurements.Count > 1)
            {
                isCommentPresent = true;
            }
            else
            {
                isCommentPresent = false;
            }


            // The tooltip receives all tied entries, not only the newest one whose date is shown
            // in the cell.
            SetTooltip(txtblkDate, localizedStringForDayDuration);

            if (isCommentPresent)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                img.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Method to set tooltip
        /// </summary>
        /// <param name="txtblk"></param>
        /// <param name="glucoseMeasurement"></param>
        private void SetTooltip(TextBlock txtblk, List<GlucoseMeasurement> glucoseMeasurement)
        {

            // The tooltip control is bound to the tied entries through DataContext. The date
            // TextBlock must sit directly inside a StackPanel: the cast throws otherwise, and the
            // tooltip and its duration are set on that panel.
            ucGlucoseAnalysisTooltip ucGlucoseAnalysisTooltip = new ucGlucoseAnalysisTooltip();
            ucGlucoseAnalysisTooltip.DataContext = glucoseMeasurement;
            // ShowDuration is in milliseconds, so 999999 keeps the tooltip open for about 16.7
            // minutes while the pointer stays over the panel.
            ToolTipService.SetShowDuration((StackPanel)txtblk.Parent, 999999);
            ((StackPanel)txtblk.Parent).ToolTip = ucGlucoseAnalysisTooltip;
        }

        /// <summary>
        /// Method to clear View
        /// </summary>
        private void ClearControlValues()
        {

            // Puts every block in the state of an empty block: "-" for values, empty date text and
            // hidden comment icons. Border backgrounds and tooltips are not changed here.
            txtblkAvgPreBreakfast.Text = noDataFoundValue;
            txtblkAvgPostBreakfast.Text = noDataFoundValue;
            txtblkAvgPreLunch.Text = noDataFoundValue;
            txtblkAvgPostLunch.Text = noDataFoundValue;
            txtblkAvgPreDinner.Text = noDataFoundValue;
            txtblkAvgPostDinner.Text = noDataFoundValue;
            txtblkAvgBedTime.Text = noDataFoundValue;

            //max
            txtblkMaxPreBreakfast.Text = noDataFoundValue;
            txtblkMaxPostBreakfast.Text = noDataFoundValue;
            txtblkMaxPreLunch.Text = noDataFoundValue;
            txtblkMaxPostLunch.Text = noDataFoundValue;
            txtblkMaxPreDinner.Text = noDataFoundValue;
            txtblkMaxPostDinner.Text = noDataFoundValue;
            txtblkMaxBedTime.Text = noDataFoundValue;
            // Date cells are cleared to empty text rather than "-".
            txtblkMaxPreBreakfastDate.Text = string.Empty;
            txtblkMaxPostBreakfastDate.Text = string.Empty;
            txtblkMaxPreLunchDate.Text = string.Empty;
            txtblkMaxPostLunchDate.Text = string.Empty;
            txtblkMaxPreDinnerDate.Text = string.Empty;
            txtblkMaxPostDinnerDate.Text = string.Empty;
            txtblkMaxBedTimeDate.Text = string.Empty;
            imgMaxPreBreakfast.Visibility = Visibility.Collapsed;
            imgMaxPostBreakfast.Visibility = Visibility.Collapsed;
            imgMaxPreLunch.Visibility = Visibility.Collapsed;
            imgMaxPostLunch.Visibility = Visibility.Collapsed;
            imgMaxPreDinner.Visibility = Visibility.Collapsed;
            imgMaxPostDinner.Visibility = Visibility.Collapsed;
            imgMaxBedTime.Visibility = Visibility.Collapsed;

            // Minimum
            txtblkMinPreBreakfast.Text = noDataFoundValue;
            txtblkMinPostBreakfast.Text = noDataFoundValue;
            txtblkMinPreLunch.Text = noDataFoundValue;
            txtblkMinPostLunch.Text = noDataFoundValue;
            txtblkMinPreDinner.Text = noDataFoundValue;
            txtblkMinPostDinner.Text = noDataFoundValue;
            txtblkMinBedTime.Text = noDataFoundValue;
            txtblkMinPreBreakfastDate.Text = string.Empty;
            txtblkMinPostBreakfastDate.Text = string.Empty;
            txtblkMinPreLunchDate.Text = string.Empty;
            txtblkMinPostLunchDate.Text = string.Empty;
            txtblkMinPreDinnerDate.Text = string.Empty;
            txtblkMinPostDinnerDate.Text = string.Empty;
            txtblkMinBedTimeDate.Text = string.Empty;
            imgMinPreBreakfast.Visibility = Visibility.Collapsed;
            imgMinPostBreakfast.Visibility = Visibility.Collapsed;
            imgMinPreLunch.Visibility = Visibility.Collapsed;
            imgMinPostLunch.Visibility = Visibility.Collapsed;
            imgMinPreDinner.Visibility = Visibility.Collapsed;
            imgMinPostDinner.Visibility = Visibility.Collapsed;
            imgMinBedTime.Visibility = Visibility.Collapsed;
        }     

        /// <summary>
        /// Method to set color in average border
        /// </summary>
        /// <param name="bindingValue"></param>
        /// <param name="bdrAverageValue"></param>
        private void SetWHOColorInAverageBorder(string bindingValue, Border bdrAverageValue)
        {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            binding.Source = bindingValue;
            bdrAverageValue.SetBinding(Border.BackgroundProperty, binding);
        }

        private void ControlsVisibilityForPdf()
        {
            // Runs from the Loaded handler for the print copy and hides all fourteen comment
            // icons, seven for minimums and seven for maximums. A fetch that completes afterwards
            // sets each icon's visibility again through CalculateAndSetMaxMinValue.
            imgMinPreBreakfast.Visibility = Visibility.Collapsed;
            imgMinPostBreakfast.Visibility = Visibility.Collapsed;
            imgMinPreLunch.Visibility = Visibility.Collapsed;
            imgMinPostLunch.Visibility = Visibility.Collapsed;
            imgMinPreDinner.Visibility = Visibility.Collapsed;
            imgMinPostDinner.Visibility = Visibility.Collapsed;
            imgMinBedTime.Visibility = Visibility.Collapsed;
            imgMaxPreBreakfast.Visibility = Visibility.Collapsed;
            imgMaxPostBreakfast.Visibility = Visibility.Collapsed;
            imgMaxPreLunch.Visibility = Visibility.Collapsed;
            imgMaxPostLunch.Visibility = Visibility.Collapsed;
            imgMaxPreDinner.Visibility = Visibility.Collapsed;
            imgMaxPostDinner.Visibility = Visibility.Collapsed;
            imgMaxBedTime.Visibility = Visibility.Collapsed;
        }
            
    }
}
