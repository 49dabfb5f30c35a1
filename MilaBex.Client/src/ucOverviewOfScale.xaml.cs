/*
 * Shows the current patient's most recent scale measurement as six radial gauges: weight, WHR,
 * BMI, body fat, water and muscle. When the control loads, DoPageLoad asks the
 * ScaleMeasurementService for the last measurement of GeneralDeclaration.currentSelectedPatientId.
 * If one exists, each SetRangeFor method clears its gauge's bands, rebuilds them from range
 * dictionaries held in GeneralDeclaration or returned by the rule classes, then sets the needle
 * and the value text under the gauge. Most needles are clamped near or just past their dial's
 * ends, while the text keeps the real reading. SetVisibility then switches between the gauge grid
 * and a no-data message, and a print instance stays out of App.overviewOfScale.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Gauges;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucOverviewOfScale.xaml
    /// </summary>
    public partial class ucOverviewOfScale : UserControl
    {
        /// <summary>
        /// DoPageLoad replaces this with a new service on each load, and SetRangeForWeightGauge
        /// later reuses it to read target weights. That is why DoPageLoad assigns it before calling
        /// the weight setter.
        /// </summary>
        public ScaleMeasurementService sms = new ScaleMeasurementService();
        /// <summary>
        /// Set to true once a measurement is found. Nothing here sets it back to false, so after
        /// one successful load it stays true even if a later DoPageLoad finds no data.
        /// </summary>
        public bool isLastDataFound = false;
        /// <summary>
        /// True only for instances built with the print constructor. It keeps the Loaded handler
        /// from registering the instance in App.overviewOfScale, and it keeps SetVisibility from
        /// touching the date panel and message when data exists.
        /// </summary>
        bool isPrintLayout;
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ucOverviewOfScale"/> class.
        /// </summary>
        public ucOverviewOfScale()
        {

            InitializeComponent();
            isPrintLayout = false;
            // Loading is deferred to the Loaded event rather than done here, so DoPageLoad runs
            // each time the control enters the visual tree and not at construction.
            Loaded += new RoutedEventHandler(ucOverviewOfScale_Loaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ucOverviewOfScale"/> class. Used for print
        /// </summary>
        /// <param name="isPrint">if set to <c>true</c> [is print].</param>
        public ucOverviewOfScale(bool isPrint)
        {
            InitializeComponent();
            // This is the same setup as the default constructor, except that isPrintLayout takes
            // the argument. That changes only the App registration in the Loaded handler and the
            // visibility handling for the data case.
            isPrintLayout = isPrint;
            Loaded += new RoutedEventHandler(ucOverviewOfScale_Loaded);
        }

        #endregion

        #region EVENTS
        /// <summary>
        /// Handles the Loaded event of the ucOverviewOfScale control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void ucOverviewOfScale_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an on-screen instance becomes App.overviewOfScale, so building a print copy
            // does not replace the shared reference to the visible control. The sender is cast
            // with as, so a sender of any other type stores null.
            if (sender != null && !isPrintLayout)
                App.overviewOfScale = sender as ucOverviewOfScale;

            // Runs for print and on-screen instances alike, and on every Loaded event, rebuilding
            // all six gauges from fresh data each time.
            DoPageLoad();
        }

        /// <summary>
        /// Handles the SizeChanged event of the grdMail control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void grdMail_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Places each value text below its gauge's centre by setting the top margin to 60% of
            // the gauge's current height. For example, a 200-pixel gauge gives 100 + 20 = 120.
            // Before layout, ActualHeight is 0, so the margin is 0.
            txtWeight.Margin = new Thickness(0, radialWeightScale.ActualHeight / 2 + (radialWeightScale.ActualHeight / 10), 0, 0);
            txtBMI.Margin = new Thickness(0, radialBMIScale.ActualHeight / 2 + (radialBMIScale.ActualHeight / 10), 0, 0);
            txtBF.Margin = new Thickness(0, radialBFScale.ActualHeight / 2 + (radialBFScale.ActualHeight / 10), 0, 0);
            txtWater.Margin = new Thickness(0, radialWaterScale.ActualHeight / 2 + (radialWaterScale.ActualHeight / 10), 0, 0);
            txtMuscle.Margin = new Thickness(0, radialMuscleScale.ActualHeight / 2 + (radialMuscleScale.ActualHeight / 10), 0, 0);
            txtWHR.Margin = new Thickness(0, radialWHRScale.ActualHeight / 2 + (radialWHRScale.ActualHeight / 10), 0, 0);

        }

        /// <summary>
        /// Handles the SizeChanged event of the RadGauge control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void RadGauge_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the same placement as grdMail_SizeChanged, so each label follows its own
            // gauge's ActualHeight whichever resize fires last. Keep the two handlers in step or
            // the labels will jump between positions.
            txtWeight.Margin = new Thickness(0, radialWeightScale.ActualHeight / 2 + (radialWeightScale.ActualHeight / 10), 0, 0);
            txtBMI.Margin = new Thickness(0, radialBMIScale.ActualHeight / 2 + (radialBMIScale.ActualHeight / 10), 0, 0);
            txtBF.Margin = new Thickness(0, radialBFScale.ActualHeight / 2 + (radialBFScale.ActualHeight / 10), 0, 0);
            txtWater.Margin = new Thickness(0, radialWaterScale.ActualHeight / 2 + (radialWaterScale.ActualHeight / 10), 0, 0);
            txtMuscle.Margin = new Thickness(0, radialMuscleScale.ActualHeight / 2 + (radialMuscleScale.ActualHeight / 10), 0, 0);
            txtWHR.Margin = new Thickness(0, radialWHRScale.ActualHeight / 2 + (radialWHRScale.ActualHeight / 10), 0, 0);
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgBMI_info_black control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgBMI_info_black_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the chInfo dialog on its BMI page. ShowDialog is modal and blocks until the
            // dialog closes.
            chInfo cInfo = new chInfo();
            cInfo.currentPage = ScaleToolTip.BMI;
            cInfo.ShowDialog();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgBodyFAT_info_black control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgBodyFAT_info_black_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same dialog, opened on the BodyFat page.
            chInfo cInfo = new chInfo();
            cInfo.currentPage = ScaleToolTip.BodyFat;
            cInfo.ShowDialog();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgWaterLevel_info_black control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgWaterLevel_info_black_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same dialog, opened on the Water page.
            chInfo cInfo = new chInfo();
            cInfo.currentPage = ScaleToolTip.Water;
            cInfo.ShowDialog();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgMuscle_info_black control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgMuscle_info_black_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same dialog, opened on the Muscle page.
            chInfo cInfo = new chInfo();
            cInfo.currentPage = ScaleToolTip.Muscle;
            cInfo.ShowDialog();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgWHR_info_black control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgWHR_info_black_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Same dialog, opened on the WHR page.
            chInfo cInfo = new chInfo();
            cInfo.currentPage = ScaleToolTip.WHR;
            cInfo.ShowDialog();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Rebuilds every gauge from the newest measurement of the current patient, or hides the
        /// gauges when there is none. It is public, so callers can run it again to refresh the
        /// view. Order matters: sms is renewed before SetRangeForWeightGauge uses it, and the
        /// BodyFatRules and BMIRules calls run before the setters that read body-fat and BMI
        /// ranges.
        /// </summary>
        public void DoPageLoad()
        {
            sms = new ScaleMeasurementService();
            // A null result means the patient has no measurement, which sends the method to the
            // branch that shows the message instead of the gauges.
            ScaleMeasurement lastMeasurment = sms.SelectLastScaleMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);

            if (lastMeasurment != null)
            {
                isLastDataFound = true;
                BodyFatRules.SetAgeIndexValue();
                BMIRules.GetBMIValues();
                // ToShortDateString follows the current culture's short date pattern.
                txtblkDate.Text = lastMeasurment.MeasurementDate.ToShortDateString();
                // The setters run in this fixed order, and each clears its own gauge's ranges
                // before adding new ones, so repeated loads do not stack bands.
                SetRangeForWeightGauge(lastMeasurment);
                SetRangeForWHRGauge(lastMeasurment);
                SetRangeForBMIGauge(lastMeasurment);
                SetRangeForBFGauge(lastMeasurment);
                SetRangeForWaterGauge(lastMeasurment);
                SetRangeForMuscleGauge(lastMeasurment);
                // Any count above zero shows the gauges. Only 1 and 0 are passed from here.
                SetVisibility(1);
            }
            else
                SetVisibility(0);

        }

        /// <summary>
        /// Sets the range for WHR gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForWHRGauge(ScaleMeasurement lastMeasurment)
        {
            // The WHR dial is fixed at 0–10 whatever the bands say. A band that reaches past 10
            // runs off the dial.
            radialWHRScale.Min = 0;
            radialWHRScale.Max = 10;
            // Clears the bands before adding new ones so they do not pile up when DoPageLoad runs
            // again.
            radialWHRScale.Ranges.Clear();
            // GeneralDeclaration.WHRRangeDictionary is read right after this call.
            WHRRules.GetWHRValue();

            #region RANGE 1
            // Each range list holds the high bound at [0] and the low bound at [1], so Min takes
            // [1] and Max takes [0], and the tooltip shows them low - high without rounding.
            // Normal and High are looked up directly, so a dictionary lacking either key throws
            // KeyNotFoundException.
            radialWHRScale.Ranges.Add(new RadialRange()
            {
                ToolTip = GeneralDeclaration.WHRRangeDictionary[WHR.Normal][1] + " - " + GeneralDeclaration.WHRRangeDictionary[WHR.Normal][0],
                Min = GeneralDeclaration.WHRRangeDictionary[WHR.Normal][1],
                Max = GeneralDeclaration.WHRRangeDictionary[WHR.Normal][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(57, 169, 55)),
                BorderBrush = Brushes.Black
            });
            #endregion

            #region RANGE 2
            radialWHRScale.Ranges.Add(new RadialRange()
            {

                ToolTip = GeneralDeclaration.WHRRangeDictionary[WHR.High][1] + " - " + GeneralDeclaration.WHRRangeDictionary[WHR.High][0],
                Min = GeneralDeclaration.WHRRangeDictionary[WHR.High][1],
                Max = GeneralDeclaration.WHRRangeDictionary[WHR.High][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(228, 1, 20)),
                BorderBrush = Brushes.Black
            });
            #endregion

            // Values above 10 park the needle at 10.1, just past the dial's end, so an off-scale
            // reading shows as pinned. There is no lower clamp because the dial starts at 0.
            WHRNeedle.Value = lastMeasurment.WHR.Value > 10 ? 10.1 : Convert.ToDouble(lastMeasurment.WHR.Value);
            // The text rounds the real value to one decimal with midpoints away from zero, then N1
            // fixes one decimal place using the culture's separators. A reading of 12.34 shows
            // 12.3 while the needle sits at 10.1.
            txtWHR.Text = Application.Current.Resources["Scale_DG_WHR"].ToString() + Environment.NewLine + Math.Round(Convert.ToDouble(lastMeasurment.WHR.Value), 1, MidpointRounding.AwayFromZero).ToString("N1");
            txtWHR.ToolTip = Application.Current.Resources["ShowWHR_TT_ToolTip"].ToString();
        }

        /// <summary>
        /// Sets the range for weight gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForWeightGauge(ScaleMeasurement lastMeasurment)
        {

            // -1 marks a limit not yet taken. The band checks below use it to tell whether an
            // earlier band already set yMin.
            double yMin = -1, yMax = -1;
            radialWeightScale.Ranges.Clear();

            // HeightCm.Value throws if the patient has no height. The call's return value is
            // ignored, and the bands are read from GeneralDeclaration.idealWeightDictionary right
            // after it.
            HelperMethods.GetIdealWeightFromHeight(GeneralDeclaration.currentPatientDetails.HeightCm.Value);

            // Bands are checked in the order UnderWeight, NormalWeight, OverWeight, Obesity. The
            // scale minimum comes from the first band present and the maximum from the last.
            // Reordering these blocks changes the dial limits.
            if (GeneralDeclaration.idealWeightDictionary.ContainsKey(WeightType.UnderWeight))
            {
                // In this dictionary too, [1] is a band's low bound and [0] its high bound.
                yMin = GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][1];
                yMax = GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][0];

                // The tooltip rounds both bounds to one decimal with midpoints away from zero, so
                // 47.25 shows as 47.3, while Min and Max keep full precision.
                radialWeightScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][1], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][0], 1, MidpointRounding.AwayFromZero),
                    Min = GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][1],
                    Max = GeneralDeclaration.idealWeightDictionary[WeightType.UnderWeight][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(158, 165, 207)),
                    BorderBrush = Brushes.Black
                });
            }

            if (GeneralDeclaration.idealWeightDictionary.ContainsKey(WeightType.NormalWeight))
            {
                // yMin is taken here only if UnderWeight was absent. yMax is overwritten by every
                // band that is present, so the last band wins.
                if (yMin == -1) yMin = GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][1];
                yMax = GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][0];

                radialWeightScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][1], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][0], 1, MidpointRounding.AwayFromZero),
                    Min = GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][1],
                    Max = GeneralDeclaration.idealWeightDictionary[WeightType.NormalWeight][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(57, 169, 55)),
                    BorderBrush = Brushes.Black
                });
            }

            if (GeneralDeclaration.idealWeightDictionary.ContainsKey(WeightType.OverWeight))
            {
                // Same rule: yMin is kept from the first band present and yMax moves up to this
                // band.
                if (yMin == -1) yMin = GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][1];
                yMax = GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][0];

                radialWeightScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][1], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][0], 1, MidpointRounding.AwayFromZero),
                    Min = GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][1],
                    Max = GeneralDeclaration.idealWeightDictionary[WeightType.OverWeight][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(246, 180, 46)),
                    BorderBrush = Brushes.Black
                });
            }

            if (GeneralDeclaration.idealWeightDictionary.ContainsKey(WeightType.Obesity))
            {
                // Obesity is checked last, so when present its high bound always becomes the dial
                // maximum.
                if (yMin == -1) yMin = GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][1];
                yMax = GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][0];

                radialWeightScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][1], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][0], 1, MidpointRounding.AwayFromZero),
                    Min = GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][1],
                    Max = GeneralDeclaration.idealWeightDictionary[WeightType.Obesity][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(228, 1, 20)),
                    BorderBrush = Brushes.Black
                });
            }

            // The dial spans the outermost present bands. With UnderWeight 45–55, NormalWeight
            // 55–70 and Obesity 80–100 (no OverWeight), the scale runs from 45 to 100.
            radialWeightScale.Max = yMax;
            // With no band present, both limits stay -1.
            radialWeightScale.Min = yMin;

            // The needle uses pounds when settings.MetricFormat matches "Imperial" through
            // HelperMethods.CheckStringEquality, and kilograms otherwise, rounded to one decimal
            // with midpoints away from zero. Unlike the other gauges, this needle is not clamped
            // to the dial.
            WeightNeedle.Value = Math.Round(Convert.ToDouble(HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? lastMeasurment.WeightPound.Value : lastMeasurment.WeightKg.Value), 1, MidpointRounding.AwayFromZero);
            // The text reuses the already rounded needle value, so label and needle always agree.
            // For example, 72.46 kg gives a needle at 72.5 and text 72.5.
            txtWeight.Text = (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? Application.Current.Resources["ScalePulse_TB_WeightAxisYTitlePound"].ToString() : Application.Current.Resources["ScalePulse_TB_WeightAxisYTitleKG"].ToString()) + Environment.NewLine + WeightNeedle.Value.ToString("N1");

            // Target weights come from the same service instance that DoPageLoad just created.
            var List = sms.GetUsertargetWeightByPatientId(GeneralDeclaration.currentSelectedPatientId);
            // Keeps the first target whose period contains the measurement date, or that starts on
            // or after it and ends on or after it; && binds tighter than ||, so these are the two
            // alternatives. With a measurement on day 10, a target for days 5–20 matches the first
            // alternative, days 12–30 matches the second, and days 1–8 matches neither.
            // FirstOrDefault follows the list's order, so with several matches that order decides.
            var measurement = List.Where(t => (t.TargetStartDate <= lastMeasurment.MeasurementDate) && t.TargetDate >= lastMeasurment.MeasurementDate || (t.TargetStartDate >= lastMeasurment.MeasurementDate) && (t.TargetDate >= lastMeasurment.MeasurementDate)).FirstOrDefault();
            if (measurement != null)
            {
                // The target marker follows the same Imperial or metric switch as the needle,
                // rounded to one decimal, and its tooltip shows the resource label with that
                // rounded value.
                WeightNeedleMarker.Visibility = Visibility.Visible;
                WeightNeedleMarker.Value = Math.Round(Convert.ToDouble(HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? measurement.TargetWeightPound : measurement.TargetWeightKg), 1, MidpointRounding.AwayFromZero);
                WeightNeedleMarker.TooltipFormat = Application.Current.Resources["ScaleOverView_Flag_TergetWeight"].ToString() + " : " + WeightNeedleMarker.Value.ToString();
            }
            else
            {
                // The marker is collapsed when no target applies, so a marker from an earlier load
                // does not stay on the dial.
                WeightNeedleMarker.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the range for BMI gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForBMIGauge(ScaleMeasurement lastMeasurment)
        {
            // The BMI dial is fixed at 0–60. Underweight, Normalweight, Overweight and Obesity all
            // use the [1] low, [0] high layout, and any missing key throws. DoPageLoad calls
            // BMIRules.GetBMIValues before this method reads
            // GeneralDeclaration.BMIRangeDictionary.
            radialBMIScale.Min = 0;
            radialBMIScale.Max = 60;
            radialBMIScale.Ranges.Clear();

            #region RANGE 1
            radialBMIScale.Ranges.Add(new RadialRange()
            {
                ToolTip = GeneralDeclaration.BMIRangeDictionary[BMI.Underweight][1] + " - " + GeneralDeclaration.BMIRangeDictionary[BMI.Underweight][0],
                Min = GeneralDeclaration.BMIRangeDictionary[BMI.Underweight][1],
                Max = GeneralDeclaration.BMIRangeDictionary[BMI.Underweight][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(158, 165, 207)),
                BorderBrush = Brushes.Black
            });
            #endregion

            #region RANGE 2
            radialBMIScale.Ranges.Add(new RadialRange()
            {
                ToolTip = GeneralDeclaration.BMIRangeDictionary[BMI.Normalweight][1] + " - " + GeneralDeclaration.BMIRangeDictionary[BMI.Normalweight][0],
                Min = GeneralDeclaration.BMIRangeDictionary[BMI.Normalweight][1],
                Max = GeneralDeclaration.BMIRangeDictionary[BMI.Normalweight][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(57, 169, 55)),
                BorderBrush = Brushes.Black
            });
            #endregion

            #region RANGE 3
            radialBMIScale.Ranges.Add(new RadialRange()
            {
                ToolTip = GeneralDeclaration.BMIRangeDictionary[BMI.Overweight][1] + " - " + GeneralDeclaration.BMIRangeDictionary[BMI.Overweight][0],
                Min = GeneralDeclaration.BMIRangeDictionary[BMI.Overweight][1],
                Max = GeneralDeclaration.BMIRangeDictionary[BMI.Overweight][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(246, 180, 46)),
                BorderBrush = Brushes.Black
            });
            #endregion

            #region RANGE 4
            radialBMIScale.Ranges.Add(new RadialRange()
            {
                ToolTip = GeneralDeclaration.BMIRangeDictionary[BMI.Obesity][1] + " - " + GeneralDeclaration.BMIRangeDictionary[BMI.Obesity][0],
                Min = GeneralDeclaration.BMIRangeDictionary[BMI.Obesity][1],
                Max = GeneralDeclaration.BMIRangeDictionary[BMI.Obesity][0],
                StartWidth = 0.1,
                EndWidth = 0.1,
                Location = ScaleObjectLocation.Outside,
                Background = new SolidColorBrush(Color.FromRgb(228, 1, 20)),
                BorderBrush = Brushes.Black
            });
            #endregion

            // Readings above 60 park the needle at 61, just past the dial's end, while the text
            // below keeps the real value rounded to one decimal.
            BMINeedle.Value = lastMeasurment.BMI.Value > 60 ? 61 : Convert.ToDouble(lastMeasurment.BMI.Value);
            txtBMI.Text = Application.Current.Resources["ScaleAnalysis_TB_BMI"].ToString() + Environment.NewLine + Math.Round(Convert.ToDouble(lastMeasurment.BMI.Value), 1, MidpointRounding.AwayFromZero).ToString("N1");
        }

        /// <summary>
        /// Sets the range for BodyFat gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForBFGauge(ScaleMeasurement lastMeasurment)
        {
            // The body-fat dial is fixed at 3–80. The fallback band spans the same limits.
            radialBFScale.Min = 3;
            radialBFScale.Max = 80;
            radialBFScale.Ranges.Clear();

            // When GetBodyFatValues returns a dictionary, it must contain Low, Normal,
            // High and VeryHigh. Any missing key throws. Bounds are ints,
            // [1] low and [0] high.
            Dictionary<BodyFatValues, List<int>> Range = BodyFatRules.GetBodyFatValues();
            // A null result selects the single transparent band in the else branch. An empty but
            // non-null dictionary takes this branch instead and throws on the first lookup.
            if (Range != null)
            {
                #region RAGE 1
                // The int bounds are cast to double for the gauge, and the tooltip shows them as
                // whole numbers.
                radialBFScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Range[BodyFatValues.Low][1] + " -  " + Range[BodyFatValues.Low][0],
                    Min = (double)Range[BodyFatValues.Low][1],
                    Max = (double)Range[BodyFatValues.Low][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(158, 165, 207)),
                    BorderBrush = Brushes.Black
                });
                #endregion

                #region RANGE 2
                radialBFScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Range[BodyFatValues.Normal][1] + " -  " + Range[BodyFatValues.Normal][0],
                    Min = (double)Range[BodyFatValues.Normal][1],
                    Max = (double)Range[BodyFatValues.Normal][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(57, 169, 55)),
                    BorderBrush = Brushes.Black
                });
                #endregion

                #region RANGE 3
                radialBFScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Range[BodyFatValues.High][1] + " -  " + Range[BodyFatValues.High][0],
                    Min = (double)Range[BodyFatValues.High][1],
                    Max = (double)Range[BodyFatValues.High][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(246, 180, 46)),
                    BorderBrush = Brushes.Black
                });
                #endregion

                #region RANGE 4
                radialBFScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = Range[BodyFatValues.VeryHigh][1] + " -  " + Range[BodyFatValues.VeryHigh][0],
                    Min = (double)Range[BodyFatValues.VeryHigh][1],
                    Max = (double)Range[BodyFatValues.VeryHigh][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(228, 1, 20)),
                    BorderBrush = Brushes.Black
                });
            }
                #endregion
            else
            {

                // With no body-fat ranges, one transparent band outlines the whole 3–80 dial.

                #region RANGE 4
                radialBFScale.Ranges.Add(new RadialRange()
                {
                    Min = 3,
                    Max = 80,
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Black
                });
                #endregion

            }

            // Unlike WHR, BMI and water, this text skips Math.Round, so only N1 formatting reduces
            // it to one decimal.
            txtBF.Text = Application.Current.Resources["ScalePulse_TB_BodyFatAxisYTitle"].ToString() + Environment.NewLine + Convert.ToDouble(lastMeasurment.BodyFatPct.Value).ToString("N1");
            // Readings above 80 park at 81 and below 3 at 2, one unit outside each end of the
            // dial. For example, 1.5% shows the needle at 2 while the text still reads 1.5.
            BFNeedle.Value = lastMeasurment.BodyFatPct.Value > 80 ? 81 : lastMeasurment.BodyFatPct.Value < 3 ? 2 : Convert.ToDouble(lastMeasurment.BodyFatPct.Value);

        }

        /// <summary>
        /// Sets the range for water gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForWaterGauge(ScaleMeasurement lastMeasurment)
        {
            // The water dial is fixed at 25–75. These limits also size the fallback band and the
            // needle clamp.
            decimal minMinLimit = 25;
            decimal maxMaxLimit = 75;
            radialWaterScale.Ranges.Clear();

            // GeneralDeclaration.WaterRangeDictionary is read right after this call. A null or
            // empty dictionary selects the fallback band.
            WaterRules.GetWaterRangeValues();

            if (GeneralDeclaration.WaterRangeDictionary != null && GeneralDeclaration.WaterRangeDictionary.Count > 0)
            {

                // Bad, Good and VeryGood are each drawn only if present, so a missing key leaves a
                // gap rather than throwing. The layout here is the reverse of the other gauges:
                // [0] is the low bound and [1] the high, and both are rounded to one decimal in
                // the tooltip.
                if (GeneralDeclaration.WaterRangeDictionary.ContainsKey(WaterRange.Bad))
                {
                    radialWaterScale.Ranges.Add(new RadialRange()
                       {
                           ToolTip = Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.Bad][0], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.Bad][1], 1, MidpointRounding.AwayFromZero),
                           Min = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.Bad][0]),
                           Max = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.Bad][1]),
                           StartWidth = 0.1,
                           EndWidth = 0.1,
                           Location = ScaleObjectLocation.Outside,
                           Background = new SolidColorBrush(Color.FromRgb(51, 102, 255)),
                           BorderBrush = Brushes.Black
                       });
                }
                if (GeneralDeclaration.WaterRangeDictionary.ContainsKey(WaterRange.Good))
                {
                    radialWaterScale.Ranges.Add(new RadialRange()
                       {
                           ToolTip = Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.Good][0], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.Good][1], 1, MidpointRounding.AwayFromZero),
                           Min = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.Good][0]),
                           Max = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.Good][1]),
                           StartWidth = 0.1,
                           EndWidth = 0.1,
                           Location = ScaleObjectLocation.Outside,
                           Background = new SolidColorBrush(Color.FromRgb(0, 255, 0)),
                           BorderBrush = Brushes.Black
                       });
                }
                if (GeneralDeclaration.WaterRangeDictionary.ContainsKey(WaterRange.VeryGood))
                {

                    radialWaterScale.Ranges.Add(new RadialRange()
                       {
                           ToolTip = Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.VeryGood][0], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(GeneralDeclaration.WaterRangeDictionary[WaterRange.VeryGood][1], 1, MidpointRounding.AwayFromZero),
                           Min = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.VeryGood][0]),
                           Max = Convert.ToDouble(GeneralDeclaration.WaterRangeDictionary[WaterRange.VeryGood][1]),
                           StartWidth = 0.1,
                           EndWidth = 0.1,
                           Location = ScaleObjectLocation.Outside,
                           Background = new SolidColorBrush(Color.FromRgb(0, 128, 0)),
                           BorderBrush = Brushes.Black
                       });

                }
            }
            else
            {

                #region RANGE 4
                radialWaterScale.Ranges.Add(new RadialRange()
                {
                    Min = Convert.ToDouble(minMinLimit),
                    Max = Convert.ToDouble(maxMaxLimit),
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Black
                });
                #endregion
            }
            // The limits are set after the bands in both branches, so the dial stays 25–75
            // whatever the dictionary holds. A band outside that span runs off the dial.
            radialWaterScale.Min = Convert.ToDouble(minMinLimit);
            radialWaterScale.Max = Convert.ToDouble(maxMaxLimit);
            // Above 75 the needle sits at 75, on the dial's edge rather than past it, and below 25
            // it sits at 24. For example, 80% puts the needle at 75 while the text reads 80.0.
            WaterNeedle.Value = WaterNeedle.Value = lastMeasurment.WaterPct.Value > 75 ? 75 : lastMeasurment.WaterPct.Value < 25 ? 24 : Convert.ToDouble(lastMeasurment.WaterPct.Value);
            txtWater.Text = Application.Current.Resources["ScaleOverView_TB_Water"].ToString() + Environment.NewLine + Math.Round(Convert.ToDouble(lastMeasurment.WaterPct.Value), 1, MidpointRounding.AwayFromZero).ToString("N1");
        }

        /// <summary>
        /// Sets the range for muscle gauge.
        /// </summary>
        /// <param name="lastMeasurment">The last measurment.</param>
        private void SetRangeForMuscleGauge(ScaleMeasurement lastMeasurment)
        {
            // The muscle dial is fixed at 25–80. The fallback band uses the same span, and the
            // needle clamp uses the same ends.
            decimal minMinLimit = 25;
            decimal maxMaxLimit = 80;
            radialMuscleScale.Ranges.Clear();

            // Both MuscleRules calls run, SetAgeIndexValue first, before
            // GeneralDeclaration.MuscleRangeDictionary is read. A null or empty dictionary selects
            // the fallback band.
            MuscleRules.SetAgeIndexValue();
            MuscleRules.GetMuscleRangeValues();

            // The Little, Normal and Good entries are drawn, with [1] low and [0] high. A non-empty
            // dictionary missing any of them throws.
            if (GeneralDeclaration.MuscleRangeDictionary != null && GeneralDeclaration.MuscleRangeDictionary.Count > 0)
            {
                #region RANGE 2

                // The bounds are cast to double for the gauge, and the tooltip shows them low -
                // high as stored.
                radialMuscleScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Little][1] + " -  " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Little][0],
                    Min = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Little][1],
                    Max = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Little][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(51, 102, 255)),
                    BorderBrush = Brushes.Black
                });
                #endregion

                #region RANGE 3
                radialMuscleScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][1] + " -  " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][0],
                    Min = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][1],
                    Max = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(0, 255, 0)),
                    BorderBrush = Brushes.Black
                });
                #endregion

                #region RANGE 4

                radialMuscleScale.Ranges.Add(new RadialRange()
                {
                    ToolTip = GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Good][1] + " -  " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Good][0],
                    Min = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Good][1],
                    Max = (double)GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Good][0],
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = new SolidColorBrush(Color.FromRgb(0, 128, 0)),
                    BorderBrush = Brushes.Black
                });
                #endregion
            }
            else
            {

                #region RANGE 4
                radialMuscleScale.Ranges.Add(new RadialRange()
                {
                    Min = Convert.ToDouble(minMinLimit),
                    Max = Convert.ToDouble(maxMaxLimit),
                    StartWidth = 0.1,
                    EndWidth = 0.1,
                    Location = ScaleObjectLocation.Outside,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Black
                });
                #endregion
            }

            // The limits are set after the bands, so the dial stays 25–80 in both branches.
            radialMuscleScale.Min = Convert.ToDouble(minMinLimit);
            radialMuscleScale.Max = Convert.ToDouble(maxMaxLimit);

            // A missing muscle value is written back into the passed measurement as 0, which
            // changes that object. The text then shows 0.0 and the needle parks at 24.
            if (!lastMeasurment.MusclePct.HasValue)
                lastMeasurment.MusclePct = 0;

            txtMuscle.Text = Application.Current.Resources["ScaleOverView_TB_Muscle"].ToString() + Environment.NewLine + Convert.ToDouble(lastMeasurment.MusclePct.Value).ToString("N1");
            // Above 80 the needle parks at 81, and below 25 it parks at 24, one unit outside each
            // end of the dial.
            MuscleNeedle.Value = lastMeasurment.MusclePct.Value > 80 ? 81 : lastMeasurment.MusclePct.Value < 25 ? 24 : Convert.ToDouble(lastMeasurment.MusclePct.Value);
        }

        /// <summary>
        /// count acts as a flag: above zero shows the gauge grid, and zero or less shows the
        /// no-data message.
        /// </summary>
        private void SetVisibility(int count)
        {
            if (count > 0)
            {
                grdGauge.Visibility = Visibility.Visible;
                // A print instance leaves the date panel and message as they are when data exists,
                // and changes only the gauge grid.
                if (!isPrintLayout)
                {
                    stkDate.Visibility = Visibility.Visible;
                    lblMsg.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // The empty case applies to print instances too: gauges and date are collapsed and
                // the message is shown.
                grdGauge.Visibility = Visibility.Collapsed;
                stkDate.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
            }
        }



        #endregion



    }
}
