/*
 * Shows a dashboard of tiles, one per health device, each showing the current patient's most
 * recent reading, and opens the matching device page when a tile is clicked. On load the control
 * binds the device images synchronously, then starts a BackgroundWorker whose DoWork fetches the
 * latest record of each measurement type into private fields. The completion handler queues
 * FillLastMeasurementDetails on the dispatcher, which copies those fields into the text blocks.
 * These fields are the state passed from the worker to the UI thread, and they are read only after
 * the worker completes. Each tile's date panel visibility drives its no-data label through an
 * IsVisibleChanged handler, and the click handlers write the chosen device class and tab category
 * into GeneralDeclaration before swapping the main content.
 */
namespace MilaBex.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    using Core;
    using Core.Entity;
    using static Core.Enums;
    using MilaBex.Client.HelperClasses;
    using MilaBex.Service;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucDashBoard.xaml
    /// </summary>
    public partial class ucDashBoard : UserControl
    {
        /// <summary>
        /// Each dashboard instance creates its own service objects; the fetch methods below call
        /// them from the worker thread, not the UI thread.
        /// </summary>
        readonly MeasurementsService measurementsService = new MeasurementsService();
        ASMeasurementService asMeasurementService = new ASMeasurementService();
        readonly ScaleMeasurementService scaleMeasurementService = new ScaleMeasurementService();
        readonly GlucoseMeasurementService glucoseMeasurementService = new GlucoseMeasurementService();
        readonly PatientService patientService = new PatientService();
        readonly SleepMeasurementsService sleepService = new SleepMeasurementsService();
        readonly PulseOximeterService pulseOximeterService = new PulseOximeterService();
        readonly PulseService pulseService = new PulseService();
        readonly TemperatureService temperatureService = new TemperatureService();
        /// <summary>
        /// Created in the constructor and started by DisplayLastMeasurements; it reports no
        /// progress and supports no cancellation, so each run is left to finish.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker fillMeasurementWorker;
        /// <summary>
        /// The last* fields carry results from the worker thread to the UI thread: the Get methods
        /// write them inside DoWork, and the Fill methods read them only in the completion
        /// callback. A null, or an empty list for glucose, puts the matching tile into its no-data
        /// state.
        /// </summary>
        private Measurements lastMeasurement;
        private ScaleMeasurement lastScaleMeasurement;
        private ASMeasurements lastASMeasurement;
        private List<GlucoseMeasurement> lastGlucoseMeasurement;
        private SleepMaster lastSleepMeasurement;
        private PulseOximeter lastPulseOximeterMeasurement;
        private PulseMeasurements lastPulseMeasurement;
        private TemperatureMeasurement lastTemperatureMeasurement;
        private DateTime currentDateInDatePicker;
        #region CTor

        public ucDashBoard()
        {
            this.InitializeComponent();
            // Loaded fires only after the control enters the visual tree, which is after this
            // constructor has created the worker below, so DoPageLoad finds the worker ready.
            this.Loaded += this.ucDashBoard_Loaded;
            // The shell's date range controls are switched on as soon as the dashboard is
            // constructed, before it loads.
            App.ShowHideDateRange(true);

            //Background worker for filling the measurement.
            this.fillMeasurementWorker = new System.ComponentModel.BackgroundWorker();
            // Only DoWork and RunWorkerCompleted are wired; DoWork returns its status code through
            // e.Result, and the completion handler hands it to the fill step.
            this.fillMeasurementWorker.DoWork += this.fillMeasurementWorker_DoWork;
            this.fillMeasurementWorker.RunWorkerCompleted += this.fillMeasurementWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Registers this instance as App.dashBoard, then runs the page setup. Loaded can fire
        /// again when the control is added back to the tree, which repeats DoPageLoad and starts
        /// another fetch.
        /// </summary>
        public void ucDashBoard_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null for a sender that is not a ucDashBoard, and that null is
            // still assigned.
            if (sender != null)
                App.dashBoard = sender as ucDashBoard;
            this.DoPageLoad();
        }

        #endregion

        #region Events

        // When user clicks a device and ,according to the selected device, the corresponding module will be opened.
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The Tag of the clicked Border must hold a DeviceClassName member name. Enum.Parse is
            // case-sensitive here and throws ArgumentException for any other text, and a null Tag
            // throws on ToString.
            Border selectedBorder = sender as Border;

            // This placeholder is replaced in every switch branch except the refused scale case,
            // where it goes unused.
            UserControl page = new UserControl();

            // If the sender is not a Border, the class stored earlier in GeneralDeclaration is
            // used unchanged.
            if (selectedBorder != null)
            {
                GeneralDeclaration.CurrentSelectedDeviceClassName = (DeviceClassName)Enum.Parse(typeof(DeviceClassName), selectedBorder.Tag.ToString());
            }

            // result turns false only when the scale page is refused because the profile lacks a
            // valid height and age.
            bool result = true;

            switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
            {
                case DeviceClassName.BloodPressureMonitor:
                    page = new ucTabControls();
                    // The header combo indexes follow a fixed order: 0 blood pressure, 1 scale, 2
                    // glucose, 3 activity, 4 sleep, 5 pulse oximeter, 6 pulse; temperature takes
                    // its index from DeviceDropDownIndex.
                    App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                    break;
                case DeviceClassName.BloodGlucoseMonitor:
                    page = new ucGlucoseTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                    break;
                case DeviceClassName.DiagnosticScaleMonitor:
                    // The scale page is opened only when GeneralMethods.CheckForValidHeightAndAge
                    // passes; otherwise the user is redirected to the profile.
                    if (GeneralMethods.CheckForValidHeightAndAge())
                    {
                        page = new ucScaleTabControl();
                        App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                    }
                    else
                        result = false;
                    break;
                case DeviceClassName.ActivitySensor:
                    page = new ucASTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 3;
                    break;
                case DeviceClassName.Sleep:
                    page = new ucSleepTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 4;
                    break;
                case DeviceClassName.PulseOximeter:
                    page = new ucPulseOximeterTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                    break;
                case DeviceClassName.Pulse:
                    page = new ucPulseTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 6;
                    break;
                case DeviceClassName.Temperature:
                    page = new ucTemperatureTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                    break;
                // Any other class opens the blood pressure page but leaves the combo index as it
                // was.
                default:
                    page = new ucTabControls();
                    break;
            }
            if (result)
            {
                // The tab category is set before navigation so the opened page sees the
                // device-class context.
                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
                this.NavigateToPage(page);
            }
            else
            {
                // On refusal the user gets the height-required message and is sent to the first
                // tab of the profile page to enter the missing data.
                App.ShowOkMsg(Application.Current.Resources["HeightRequiredMessage"].ToString());
                ucUserProfileTabControl ucUser = new ucUserProfileTabControl();
                App.MainPageNavigationBorder.Child = ucUser;
                // The new profile control is stored in App.profileTabControl before the next lines
                // reach its tab control through that field.
                App.profileTabControl = ucUser;

                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.UserProfileTab;
                GeneralDeclaration.currentSelectedSettingsItem = SettingsComboItems.MyProfile;
                App.profileTabControl.tbUserProfileMainControl.SelectedIndex = 0;
                // The header device combo is reset to the default device image, because no device
                // page is open now.
                App.ucHeader.CheckForDefaultImageInCombox(App.ucHeader.cmbUserDevices, GeneralDeclaration.defaultDeviceImagePath);
            }
        }

        /// <summary>
        /// Fill measurement data in background worker.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void fillMeasurementWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The worker runs on a thread-pool thread, so the startup culture is set on it
                // explicitly. Any culture-dependent work inside the service calls then uses that
                // culture rather than whatever the pool thread carried.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                // e.Result becomes 1 when all fetches succeed and -1 when one threw;
                // RunWorkerCompleted reads it from there.
                e.Result = this.GetLastMeasurementData();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// Raised when complete execution of fillMeasurementWorker.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void fillMeasurementWorker_RunWorkerCompleted(object sender,
                                                              System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // BackgroundWorker raises this event on the thread that started it, here the UI
                // thread. BeginInvoke still defers the fill to a later dispatcher pass instead of
                // running it inline. The boxed int in e.Result is unboxed as the Action's single
                // argument.
                this.Dispatcher.BeginInvoke(new Action<int>(this.FillLastMeasurementDetails), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #region General

        // Other methods
        /// <summary>
        /// Initial page processings
        /// </summary>
        public void DoPageLoad()
        {
            // Device images are loaded through a synchronous service call on the UI thread before
            // the background fetch starts.
            this.BindImage();
            // The glucose unit label shows mg/dL when the user's display unit equals the mg_dL
            // enum name, and mmol/L otherwise. FillGlucoseMeasurementDetails sets the same label
            // again once data arrives.
            this.tbGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString())
                                     ? System.Windows.Application.Current.Resources["DashBoard_TB_Unit_mg_dl"].ToString()
                                     : System.Windows.Application.Current.Resources["DashBoard_TB_Unit_mmol_L"].ToString();

            // This starts the asynchronous fetch and returns at once. The steps after it run
            // before any measurement is shown, and the tiles are filled later on the dispatcher.
            this.DisplayLastMeasurements();
            this.ShowHideControlsAccordingToUserLevel();
            // The dashboard registers itself as the current page with no page type or arguments.
            App.SetCurrentPage(PageType.None, null, null);
        }



        /// <summary>
        /// To get the last measurement
        /// </summary>
        /// <returns></returns>
        private int GetLastMeasurementData()
        {
            try
            {
                // The fetches run one after another in this order. If one throws, the rest are
                // skipped: fields written earlier in this run keep their new values, later ones
                // keep the values from the previous run, and -1 makes FillLastMeasurementDetails
                // leave every tile unchanged.
                this.GetLastBloodPressureMeasurement();
                this.GetLastScaleMeasurement();
                this.GetLastGlucoseMeasurement();
                this.GetLastASMeasurementData();
                this.GetLastSleepMeasurement();
                this.GetLastPulseOximeterMeasurement();
                this.GetLastPulseMeasurement();
                this.GetLastTemperatureMeasurement();
                return 1;
            }
            catch (Exception exception)
            {
                GeneralMethods.HandleError(exception);
                return -1;
            }
        }

        /// <summary>
        /// Each fetch reads GeneralDeclaration.currentSelectedPatientId at call time on the worker
        /// thread. Glucose comes back as a list, and the fill step writes each entry into the text
        /// box for its time block.
        /// </summary>
        private void GetLastGlucoseMeasurement()
        {
            this.lastGlucoseMeasurement = this.glucoseMeasurementService.GetLastGlucoseMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastScaleMeasurement()
        {
            this.lastScaleMeasurement = this.scaleMeasurementService.SelectLastScaleMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastBloodPressureMeasurement()
        {
            this.lastMeasurement = this.measurementsService.SelectLastMeasurementsByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastASMeasurementData()
        {
            this.lastASMeasurement = this.asMeasurementService.SelectLastASMeasurementByPatientID(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastSleepMeasurement()
        {
            this.lastSleepMeasurement = this.sleepService.SelectLastSleepMeasurementByPatientID(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastPulseOximeterMeasurement()
        {
            this.lastPulseOximeterMeasurement = this.pulseOximeterService.SelectLastPOMeasurementsByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastPulseMeasurement()
        {
            this.lastPulseMeasurement = this.pulseService.SelectLastPUMeasurementsByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        private void GetLastTemperatureMeasurement()
        {
            this.lastTemperatureMeasurement = this.temperatureService.SelectLastTemperatureMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);
        }

        /// <summary>
        /// Only a positive result refreshes the tiles. On -1 the tiles keep whatever they showed
        /// before; the busy indicator is hidden on both paths.
        /// </summary>
        private void FillLastMeasurementDetails(int result)
        {
            if (result > 0)
            {
                // Each fill method reads only its own field and writes only its own tile's
                // controls, so their order does not affect the result.
                this.FillBloodPressureDetails();
                this.FillScaleMeasurementDetails();
                this.FillGlucoseMeasurementDetails();
                this.FillASMeausrements();
                this.FillSleepMeasurement();
                this.FillPulseOximeterMeasurement();
                this.FillPulseMeasurement();
                this.FillTemperatureMeasurement();
            }
            App.ShowHideBusyIndicator(false);
        }
        #endregion

        /// <summary>
        /// Fills the blood pressure details.
        /// </summary>
        private void FillBloodPressureDetails()
        {
            // Toggling stkBPDate here also flips lblBPNoDataFound through
            // stkBPDate_IsVisibleChanged.
            if (this.lastMeasurement != null)
            {
                this.stkBPDate.Visibility = Visibility.Visible;
                // MeasurementDate is nullable and read with .Value, so a record without a date
                // throws InvalidOperationException here.
                this.lblBPDate.Text = this.lastMeasurement.MeasurementDate.Value.Date.ToShortDateString();
                // Zero or negative readings show as blank rather than 0. For example, Systolic 0
                // with Diastolic 80 shows an empty systolic box next to 80.
                this.txtSystolic.Text = this.lastMeasurement.Systolic > 0 ? this.lastMeasurement.Systolic.ToString() : string.Empty;
                this.txtDiastolic.Text = this.lastMeasurement.Diastolic > 0 ? this.lastMeasurement.Diastolic.ToString() : string.Empty;
                this.txtPulsePerMin.Text = this.lastMeasurement.Pulse > 0 ? this.lastMeasurement.Pulse.ToString() : string.Empty;
                this.lblBPUnit.Visibility = Visibility.Visible;
            }
            else
            {
                this.stkBPDate.Visibility = Visibility.Hidden;
                this.lblBPUnit.Visibility = Visibility.Hidden;
                this.txtSystolic.Text = "";
                this.txtDiastolic.Text = "";
                this.txtPulsePerMin.Text = "";
            }
        }

        /// <summary>
        /// Fills the scale measurement details.
        /// </summary>
        private void FillScaleMeasurementDetails()
        {
            if (this.lastScaleMeasurement != null)
            {
                // Showing the date panel hides lblSclaeNoDataFound through
                // stkScaleDate_IsVisibleChanged, and hiding it in the else branch shows that
                // label.
                this.stkScaleDate.Visibility = Visibility.Visible;

                this.lblScaleDate.Text = this.lastScaleMeasurement.MeasurementDate.Date.ToShortDateString();
                // Each percentage is blanked when HelperMethods.ConvertToDecimal gives 0;
                // otherwise it is formatted N1 in the app culture. For example, BodyFatPct 23.46
                // shows as 23.5 where the separator is a period, or 23,5 where it is a comma.
                this.txtBodyfat.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.BodyFatPct) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.BodyFatPct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                this.txtWater.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.WaterPct) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.WaterPct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                this.txtMuscle.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.MusclePct) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.MusclePct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);

                // A MetricFormat equal to Imperial selects the pound fields, and any other value
                // uses the kilogram fields.
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    this.txtWeight.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.WeightPound) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.WeightPound).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    this.txtBoneMass.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.BoneMassPound) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.BoneMassPound).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                }
                else
                {
                    this.txtWeight.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.WeightKg) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.WeightKg).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    this.txtBoneMass.Text = HelperMethods.ConvertToDecimal(this.lastScaleMeasurement.BoneMassKg) == 0 ? string.Empty : Convert.ToDecimal(this.lastScaleMeasurement.BoneMassKg).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                }
            }
            else
            {
                this.stkScaleDate.Visibility = Visibility.Hidden;
                this.txtWeight.Text = "";
                this.txtBodyfat.Text = "";
                this.txtWater.Text = "";
                this.txtMuscle.Text = "";
                this.txtBoneMass.Text = "";
            }

            // The unit labels are set even when there is no measurement. They use the same
            // Imperial test as above, so the label matches the field set chosen for the values.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                this.txtblkWeightUnit.Text = this.txtblkBoneMassUnit.Text = Application.Current.Resources["DashBoard_TB_Pound"].ToString();
            }
            else
            {
                this.txtblkWeightUnit.Text = this.txtblkBoneMassUnit.Text = Application.Current.Resources["DashBoard_TB_Kg"].ToString();
            }
        }

        /// <summary>
        /// Fills the glucose measurement details.
        /// </summary>
        private void FillGlucoseMeasurementDetails()
        {
            // All seven boxes are cleared first, so a time block missing from the list stays blank
            // instead of keeping the previous run's value.
            this.txtPreBreakfast.Text = string.Empty;
            this.txtPostBreakfast.Text = string.Empty;
            this.txtPreDinner.Text = string.Empty;
            this.txtPostDinner.Text = string.Empty;
            this.txtPreLunch.Text = string.Empty;
            this.txtPostLunch.Text = string.Empty;
            this.txtBedtime.Text = string.Empty;
            if (this.lastGlucoseMeasurement != null && this.lastGlucoseMeasurement.Count > 0)
            {
                this.stkGlucoseDate.Visibility = Visibility.Visible;
                this.tbGlucoseUnit.Visibility = Visibility.Visible;
                // The tile's date comes from the first list entry only; the Count check above
                // guarantees there is one.
                this.lblGlucoseDate.Text = lastGlucoseMeasurement.FirstOrDefault().MeasurementDate.Date.ToShortDateString();
                this.tbGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString())
                                          ? Application.Current.Resources["DashBoard_TB_Unit_mg_dl"].ToString()
                                          : Application.Current.Resources["DashBoard_TB_Unit_mmol_L"].ToString();

                string sugarLevel;
                string formatString;
                decimal maxVal;
                decimal minVal;

                // Each entry is written into the box for its time block, and if two entries share
                // a block, the later one in the list wins.
                foreach (GlucoseMeasurement glucoseMeasurement in this.lastGlucoseMeasurement)
                {
                    sugarLevel = string.Empty;
                    formatString = string.Empty;
                    maxVal = 0;
                    minVal = 0;
                    // The display unit decides the number format and the bounds, and it copies the
                    // matching level into SugarLevelForSettingsUnit on the entity itself. With a
                    // unit matching neither name, both bounds stay 0, the format is empty, and
                    // SugarLevelForSettingsUnit keeps the value it already held.
                    if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                    {
                        formatString = "N0";
                        maxVal = GeneralDeclaration.glucoseMgDlMaxValue;
                        minVal = GeneralDeclaration.glucoseMgDlMinValue;
                        glucoseMeasurement.SugarLevelForSettingsUnit = glucoseMeasurement.SugarLevelMgDL;
                    }
                    else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                    {
                        formatString = "N1";
                        maxVal = GeneralDeclaration.glucoseMmolMaxValue;
                        minVal = GeneralDeclaration.glucoseMmolMinValue;
                        glucoseMeasurement.SugarLevelForSettingsUnit = glucoseMeasurement.SugarLevelMMOLL;
                    }

                    // A value strictly above max shows the High text and one strictly below min
                    // the Low text; a value equal to a bound is shown as a number. For example, an
                    // in-range 112.6 mg/dL shows as 113 under N0, and an in-range 6.24 mmol/L
                    // shows as 6.2 under N1.
                    if (Convert.ToDecimal(glucoseMeasurement.SugarLevelForSettingsUnit) > maxVal)
                        sugarLevel = Application.Current.Resources["Glucose_SugarLevel_High"].ToString();
                    else if (Convert.ToDecimal(glucoseMeasurement.SugarLevelForSettingsUnit) < minVal)
                        sugarLevel = Application.Current.Resources["Glucose_SugarLevel_Low"].ToString();
                    else
                        sugarLevel = Convert.ToDecimal(glucoseMeasurement.SugarLevelForSettingsUnit).ToString(formatString, GeneralDeclaration.CurrentAppCultureInfo);

                    // DayDuration must be the exact name of a GlucoseTimeBlocks member, or
                    // Enum.Parse throws. A name that parses but has no case below leaves every box
                    // unchanged.
                    switch ((GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), glucoseMeasurement.DayDuration))
                    {
                        case GlucoseTimeBlocks.Pre_Breakfast:
                            this.txtPreBreakfast.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Post_Breakfast:
                            this.txtPostBreakfast.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Pre_Lunch:
                            this.txtPreLunch.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Post_Lunch:
                            this.txtPostLunch.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Pre_Dinner:
                            this.txtPreDinner.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Post_Dinner:
                            this.txtPostDinner.Text = sugarLevel;
                            break;
                        case GlucoseTimeBlocks.Bedtime:
                            this.txtBedtime.Text = sugarLevel;
                            break;
                    }

                }
            }
            else
            {
                // With no entries the boxes stay blank, and hiding the date panel shows
                // lblGlucoseNoDataFound through stkGlucoseDate_IsVisibleChanged.
                this.txtPreBreakfast.Text = "";
                this.txtPostBreakfast.Text = "";
                this.txtPreDinner.Text = "";
                this.txtPostDinner.Text = "";
                this.txtPreLunch.Text = "";
                this.txtPostLunch.Text = "";
                this.txtBedtime.Text = "";
                this.stkGlucoseDate.Visibility = Visibility.Hidden;
                this.tbGlucoseUnit.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fill Avtivity piece measurement details
        /// </summary>
        private void FillASMeausrements()
        {
            // The image and step counts are reset first, so they are blank whenever there is no
            // measurement.
            this.imgRewardLevel.Source = null;
            this.txtTotalStepsRun.Text = string.Empty;
            this.txtTotalStepsWalked.Text = string.Empty;

            if (this.lastASMeasurement != null)
            {
                // Showing or hiding stkASDate toggles lblASNoDataFound through
                // stkASDate_IsVisibleChanged.
                this.stkASDate.Visibility = Visibility.Visible;
                this.lblASDate.Text = this.lastASMeasurement.MeasurementDate.Date.ToShortDateString();
                this.txtTotalStepsWalked.Text = HelperMethods.ConvertToString(this.lastASMeasurement.TotalStepsWalked);
                this.txtTotalStepsRun.Text = HelperMethods.ConvertToString(this.lastASMeasurement.TotalStepsRun);
                // The reward image path is built from SmileLevel; a level of 3 gives the relative
                // path /Images\Level3_Big.png.
                this.imgRewardLevel.Source = App.GetBitmapImage(@"/Images\Level" + this.lastASMeasurement.SmileLevel + "_Big.png", UriKind.Relative);
            }
            else
                this.stkASDate.Visibility = Visibility.Hidden;
        }

        #region Sleep Tab

        /// <summary>
        /// Sleep Measurements
        /// </summary>
        private void FillSleepMeasurement()
        {
            if (this.lastSleepMeasurement != null)
            {
                // The Converted* properties are already display strings and are copied as they
                // are.
                this.txtAwake.Text = this.lastSleepMeasurement.ConvertedTotalAwake;
                this.txtTotalSleep.Text = this.lastSleepMeasurement.ConvertedTotalSleep;
                this.txtDeepSleep.Text = this.lastSleepMeasurement.ConvertedTotalDeepSleep;
                this.txtLightSleep.Text = this.lastSleepMeasurement.ConvertedTotalLightSleep;
                this.txtTargetSleep.Text = this.lastSleepMeasurement.ConvertedGoalSleep;
                // Trim strips percent signs from both ends only, so 85% becomes 85.
                this.txtTargetAchieved.Text = this.lastSleepMeasurement.TargetAcheived.Trim(new char[] { '%' });
                // Date is nullable and read with .Value, which throws for a record without a date.
                this.lblSleepMeasurementDate.Text = this.lastSleepMeasurement.Date.Value.ToShortDateString();
            }
            else
            {
                // With no record the no-data label is shown directly, because this tile has no
                // date panel handler toggling it.
                this.lblSleepNoDataFound.Visibility = Visibility.Visible;
                this.txtAwake.Text = "";
                this.txtTotalSleep.Text = "";
                this.txtDeepSleep.Text = "";
                this.txtLightSleep.Text = "";
                this.txtTargetSleep.Text = "";
                this.txtTargetAchieved.Text = "";
                this.lblSleepMeasurement.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region PulseOximeter Tab

        private void FillPulseOximeterMeasurement()
        {

            if (this.lastPulseOximeterMeasurement != null)
            {

                // The start date is written with its plain ToString.
                this.txtDate_PluseOximeter.Text = this.lastPulseOximeterMeasurement.ConvertedStartDate.ToString();

                if (this.lastPulseOximeterMeasurement.SPO2MinVal == 0)
                    this.txtSp02_MinPluseOximeter.Text.DefaultIfEmpty();
                else
                    this.txtSp02_MinPluseOximeter.Text = this.lastPulseOximeterMeasurement.SPO2MinVal.ToString();



                if (this.lastPulseOximeterMeasurement.SPO2MaxVal == 0)
                    this.txtSp02_MaxPluseOximeter.Text.DefaultIfEmpty();
                else
                    this.txtSp02_MaxPluseOximeter.Text = this.lastPulseOximeterMeasurement.SPO2MaxVal.ToString();

                // The averages are written even when they are 0.
                this.txtSp02_AveragePluseOximeter.Text = this.lastPulseOximeterMeasurement.SPO2AvgVal.ToString();
                this.txtPulse_Or_min_AveragePluseOximeter.Text = this.lastPulseOximeterMeasurement.PulseAvgVal.ToString();
            }
            else
            {

                // With no record the no-data label is shown directly and every box is cleared.
                this.lblPluseOximeterNoDataFound.Visibility = Visibility.Visible;
                this.txtDate_PluseOximeter.Text = "";
                this.txtSp02_MinPluseOximeter.Text = "";
                this.txtSp02_MaxPluseOximeter.Text = "";
                this.txtSp02_AveragePluseOximeter.Text = "";
                this.txtPulse_Or_min_AveragePluseOximeter.Text = "";
            }
        }
        #endregion

        #region pulse Tab

        private void FillPulseMeasurement()
        {
            if (this.lastPulseMeasurement != null)
            {
                // The measurement date is written with its plain ToString.
                this.txt_PulseDate.Text = this.lastPulseMeasurement.ConvertedMeasurementDate.ToString();

                if (this.lastPulseMeasurement.PulseMin == 0)
                    this.txtMin.Text.DefaultIfEmpty();
                else
                    this.txtMin.Text = this.lastPulseMeasurement.PulseMin.ToString();

                if (this.lastPulseMeasurement.PulseMax == 0)
                    this.txtMax.Text.DefaultIfEmpty();
                else
                    this.txtMax.Text = this.lastPulseMeasurement.PulseMax.ToString();

                if (this.lastPulseMeasurement.PulseAverage == 0)
                    this.txtAverage.Text.DefaultIfEmpty();
                else
                    this.txtAverage.Text = this.lastPulseMeasurement.PulseAverage.ToString();

                if (this.lastPulseMeasurement.RestingHeartRate == 0)
                    this.txtRHR.Text.DefaultIfEmpty();
                else
                    this.txtRHR.Text = this.lastPulseMeasurement.RestingHeartRate.ToString();
            }
            else
            {
                // With no record the no-data label is shown directly and the date and every value
                // box are cleared.
                this.lblPulseNoDataFound.Visibility = Visibility.Visible;
                this.txt_PulseDate.Text = "";
                this.txtMin.Text = "";
                this.txtMax.Text = "";
                this.txtAverage.Text = "";
                this.txtRHR.Text = "";
            }
        }
        #endregion

        #region Temperature Tab

        /// <summary>
        /// Fill Temperature details
        /// </summary>
        private void FillTemperatureMeasurement()
        {
            if (this.lastTemperatureMeasurement != null)
            {
                // AvgValue and AvgValueSemi are strings from the entity and go into the value and
                // unit boxes unchanged.
                this.txtTemperatureDate.Text = this.lastTemperatureMeasurement.DateToDisplay.ToString();
                this.txtTemperatureValue.Text = this.lastTemperatureMeasurement.AvgValue;
                this.txtTemperatureUnit.Text = this.lastTemperatureMeasurement.AvgValueSemi;
            }
            else
            {
                // With no record the no-data label is shown directly and the date, value and unit
                // boxes are cleared.
                this.lblTemperatureNoDataFound.Visibility = Visibility.Visible;
                this.txtTemperatureDate.Text = "";
                this.txtTemperatureValue.Text = "";
                this.txtTemperatureUnit.Text = "";
            }
        }

        #endregion

        private void BindImage()
        {
            // One synchronous service call returns the patient's default devices with medium-size
            // image paths.
            List<DeviceClasses> UserDevices = patientService.GetDefaultUserDevicesByPatientID(GeneralDeclaration.currentSelectedPatientId, ImageSize._Medium);

            foreach (DeviceClasses item in UserDevices)
            {
                // Device classes are matched by comparing the DeviceClassName string with the enum
                // member names. Only blood pressure, scale, glucose, pulse oximeter and pulse have
                // image slots here, so this method leaves the other tiles' images untouched, and a
                // later item of the same class overwrites an earlier one.
                if (item.DeviceClassName.Equals(DeviceClassName.BloodPressureMonitor.ToString()))
                {

                    // BitmapImage accepts UriSource only between BeginInit and EndInit. Image is
                    // taken as a relative URI, and a null Image would make the Uri constructor
                    // throw.
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(item.Image, UriKind.Relative);
                    imageSource.EndInit();
                    this.BPImage.Source = imageSource;
                }
                else if (item.DeviceClassName.Equals(DeviceClassName.DiagnosticScaleMonitor.ToString()))
                {

                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(item.Image, UriKind.Relative);
                    imageSource.EndInit();
                    this.ScaleImage.Source = imageSource;
                }
                else if (item.DeviceClassName.Equals(DeviceClassName.BloodGlucoseMonitor.ToString()))
                {

                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(item.Image, UriKind.Relative);
                    imageSource.EndInit();
                    this.GlucoseImage.Source = imageSource;
                }
                else if (item.DeviceClassName.Equals(DeviceClassName.PulseOximeter.ToString()))
                {
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(item.Image, UriKind.Relative);
                    imageSource.EndInit();
                    this.PulseOximeterImage.Source = imageSource;
                }

                else if (item.DeviceClassName.Equals(DeviceClassName.Pulse.ToString()))
                {
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(item.Image, UriKind.Relative);
                    imageSource.EndInit();
                    this.PulseImage.Source = imageSource;
                }
            }
        }

        /// <summary>
        /// Loads the data into childcontainer pane.
        /// </summary>
        /// <param name="objUsercontrol">The object usercontrol.</param>
        public void NavigateToPage(UserControl objUsercontrol)
        {
            // Replacing the main border's child is what switches pages; the header icons are then
            // shown for the opened device page.
            App.MainPageNavigationBorder.Child = objUsercontrol;
            App.ucHeader.ShowHideIcons(true);
        }

        private void DisplayLastMeasurements()
        {
            // The busy indicator stays up until FillLastMeasurementDetails hides it, which happens
            // on both success and failure.
            App.busyIndicator.BusyContent = App.Current.Resources["BusyIndicator_Loading"];
            App.ShowHideBusyIndicator(true);
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy, so a
            // second DoPageLoad before the previous fetch finishes fails here.
            this.fillMeasurementWorker.RunWorkerAsync();
        }
        #endregion

        #region UiEvents

        /// <summary>
        /// Keeps the scale no-data label opposite to the date panel: a visible date panel hides the
        /// label, and a hidden one shows it. The handler reads the panel's Visibility rather than
        /// the event's new IsVisible value.
        /// </summary>
        private void stkScaleDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkScaleDate.Visibility == Visibility.Visible)
            {

                this.lblSclaeNoDataFound.Visibility = Visibility.Hidden;
            }
            else
            {
                this.lblSclaeNoDataFound.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same pairing for the blood pressure tile: lblBPNoDataFound is shown exactly when
        /// stkBPDate is not Visible.
        /// </summary>
        private void stkBPDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkBPDate.Visibility == Visibility.Visible)
            {

                this.lblBPNoDataFound.Visibility = Visibility.Hidden;
            }
            else
            {
                this.lblBPNoDataFound.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Same pairing for the glucose tile, driven by FillGlucoseMeasurementDetails showing or
        /// hiding stkGlucoseDate.
        /// </summary>
        private void stkGlucoseDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkGlucoseDate.Visibility == Visibility.Visible)
            {

                this.lblGlucoseNoDataFound.Visibility = Visibility.Hidden;
            }
            else
            {
                this.lblGlucoseNoDataFound.Visibility = Visibility.Visible;
            }

        }

        private void ShowHideControlsAccordingToUserLevel()
        {
            // Basic-level users see only weight and body fat on the scale tile. The level string
            // is compared with the Basic enum name ignoring case, so basic or BASIC both match.
            // With no current patient details, every scale field is shown.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enum.GetName(typeof(UserLevel), UserLevel.Basic), StringComparison.InvariantCultureIgnoreCase))
            {
                this.imgWater.Visibility = Visibility.Hidden;
                this.txtWater.Visibility = Visibility.Hidden;
                this.txtWaterPercentage.Visibility = Visibility.Hidden;
                this.imgMuscle.Visibility = Visibility.Hidden;
                this.txtMuscle.Visibility = Visibility.Hidden;
                this.txtMusclePercentage.Visibility = Visibility.Hidden;
                this.imgBoneMass.Visibility = Visibility.Hidden;
                this.txtBoneMass.Visibility = Visibility.Hidden;
                this.txtblkBoneMassUnit.Visibility = Visibility.Hidden;
            }
            else
            {
                this.imgWater.Visibility = Visibility.Visible;
                this.txtWater.Visibility = Visibility.Visible;
                this.txtWaterPercentage.Visibility = Visibility.Visible;
                this.imgMuscle.Visibility = Visibility.Visible;
                this.txtMuscle.Visibility = Visibility.Visible;
                this.txtMusclePercentage.Visibility = Visibility.Visible;
                this.imgBoneMass.Visibility = Visibility.Visible;
                this.txtBoneMass.Visibility = Visibility.Visible;
                this.txtblkBoneMassUnit.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Same pairing for the activity tile, driven by FillASMeausrements showing or hiding
        /// stkASDate.
        /// </summary>
        private void stkASDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkASDate.Visibility == Visibility.Visible)
                this.lblASNoDataFound.Visibility = Visibility.Hidden;
            else
                this.lblASNoDataFound.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Pairs the pulse oximeter no-data label with StkPluseOximeterDate in the same way.
        /// </summary>
        private void stkPulseOximeter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.StkPluseOximeterDate.Visibility == Visibility.Visible)
                this.lblPluseOximeterNoDataFound.Visibility = Visibility.Hidden;
            else
                this.lblPluseOximeterNoDataFound.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Direct handler for the blood pressure tile. Unlike Border_MouseLeftButtonUp, it
        /// navigates through App.ucHeader.NavigateToPage and does not parse a Tag.
        /// </summary>
        private void Border_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucTabControls();
            App.ucHeader.cmbUserDevices.SelectedIndex = 0;
            // SetDate receives the class that was selected before this click, because
            // CurrentSelectedDeviceClassName is overwritten only afterwards.
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.BloodPressureMonitor;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the scale page with combo index 1, without the height and age check that
        /// Border_MouseLeftButtonUp makes.
        /// </summary>
        private void Border_MouseLeftButtonUp_2(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucScaleTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 1;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.DiagnosticScaleMonitor;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the sleep page with combo index 4; SetDate again gets the previously selected
        /// class.
        /// </summary>
        private void Border_MouseLeftButtonUp_3(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucSleepTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 4;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.Sleep;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the glucose page with combo index 2, in the same order: combo, date, tab category,
        /// class, navigation.
        /// </summary>
        private void Border_MouseLeftButtonUp_4(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucGlucoseTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 2;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.BloodGlucoseMonitor;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the activity page with combo index 3, following the same sequence.
        /// </summary>
        private void Border_MouseLeftButtonUp_5(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucASTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 3;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.ActivitySensor;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the pulse oximeter page with combo index 5, following the same sequence.
        /// </summary>
        private void Border_MouseLeftButtonUp_6(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucPulseOximeterTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 5;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.PulseOximeter;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Opens the pulse page with combo index 6, following the same sequence.
        /// </summary>
        private void Border_MouseLeftButtonUp_7(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucPulseTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = 6;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.Pulse;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Pairs lblPulseNoDataFound with stkPulseDate: the label is hidden while the date panel is
        /// Visible and shown otherwise.
        /// </summary>
        private void stkPulseDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkPulseDate.Visibility == Visibility.Visible)
                this.lblPulseNoDataFound.Visibility = Visibility.Hidden;
            else
                this.lblPulseNoDataFound.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the temperature page; its combo index comes from DeviceDropDownIndex.Temperature
        /// rather than a literal.
        /// </summary>
        private void bdrTemperature_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UserControl page = new ucTemperatureTabControl();
            App.ucHeader.cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
            HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);

            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.Temperature;
            App.ucHeader.NavigateToPage(page);
        }

        /// <summary>
        /// Pairs lblTemperatureNoDataFound with stkTemperatureDate in the same way as the other
        /// tiles.
        /// </summary>
        private void stkTemperatureDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.stkTemperatureDate.Visibility == Visibility.Visible)
                this.lblTemperatureNoDataFound.Visibility = Visibility.Hidden;
            else
                this.lblTemperatureNoDataFound.Visibility = Visibility.Visible;
        }
        #endregion

    }
}
