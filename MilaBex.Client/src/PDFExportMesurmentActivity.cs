/*
 * Holds the column labels, widths and text alignments for a table of activity measurements, plus
 * the list of rows to show in it. All values live in private fields behind public read-write
 * properties. The constructor fills them in one pass. Label text comes from the WPF application
 * resource dictionary. The unit setting picks the distance and fat labels, and the patient's user
 * level picks the comment label. Widths and alignments are fixed defaults. Any property can be
 * changed afterwards, so whatever code reads these settings sees the constructor's defaults only
 * where a caller has not replaced them.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Settings object with no behaviour beyond its constructor and accessors. Nothing is
    /// validated, so a null label, a negative width or any enum value is stored exactly as given.
    /// The class raises no change notifications, so code that has already read a value keeps the
    /// old one after a setter runs.
    /// </summary>
    public class PDFExportMesurmentActivity
    {
        #region Class Members

        /// <summary>
        /// Top-level column header labels. Each holds a string fetched from the application
        /// resources in the constructor, so replacing a resource later does not change an instance
        /// that already exists.
        /// </summary>
        private string measurementDate_Header;

        private string totalStepsWalked_Header;

        private string totalStepsRun_Header;

        private string totalNormalDuration_Header;

        private string totalIntensiveDuration_Header;

        private string totalNormalDistanceKm_Header;

        private string totalIntensiveDistanceKm_Header;

        private string fatBurntGram_Header;

        private string fatBurntOunce_Header;

        /// <summary>
        /// Single fat column label whose resource key depends on the unit setting; the
        /// constructor's MetricFormat branch chooses between the grams and the ounces label for it.
        /// </summary>
        private string fatBurnt_Header;

        private string dailyKKcal_Header;

        private string smileLevel_Header;

        /// <summary>
        /// Second set of labels, kept apart from the top-level headers so the two levels can be
        /// worded and aligned separately; each has its own alignment field further down.
        /// </summary>
        private string measurementDate_SubHeader;

        private string measurementTime_SubHeader;

        private string normalDuration_SubHeader;

        private string intensiveDuration_SubHeader;

        private string stepWalked_SubHeader;

        private string imageForIsManually_SubHeader;

        private string stepRun_SubHeader;

        private string comment_SubHeader;

        /// <summary>
        /// The two comment label variants. Both are filled by the constructor, but only
        /// Comment_SubHeader changes with the user level.
        /// </summary>
        private string commentWithMedication_SubHeader;

        private string strideWalkcm_SubHeader;

        private string strideRuncm_SubHeader;

        private string includeInGraph_SubHeader;

        /// <summary>
        /// Column widths stored as plain integers and handed on unchanged. The constructor gives
        /// defaults between 70 and 200, and nothing here checks their range or their sum.
        /// </summary>
        private int date_Size;

        private int totalStepsWalked_Size;

        private int totalStepsRun_Size;

        private int totalNormalDuration_Size;

        private int totalIntensiveDuration_Size;

        private int totalNormalDistanceKm_Size;

        private int totalIntensiveDistanceKm_Size;

        private int fatBurntGram_Size;

        private int fatBurntOunce_Size;

        private int fatBurnt_Size;

        private int dailyKKcal_Size;

        private int smileLevel_Size;

        private int imageForIsManually_Size;

        private int includeInGraph_Size;

        /// <summary>
        /// Per-column text alignment using the Telerik document layout enum. The constructor
        /// right-aligns numeric measures so that digits line up, left-aligns the date, and centres
        /// the smile level and the manual-entry column.
        /// </summary>
        private Telerik.Windows.Documents.Layout.RadTextAlignment measurementDate_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalStepsWalked_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalStepsRun_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalNormalDuration_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalIntensiveDuration_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalNormalDistanceKm_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment totalIntensiveDistanceKm_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment fatBurntGram_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment fatBurntOunce_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment fatBurnt_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment dailyKKcal_Alignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment smileLevel_Alignment;

        /// <summary>
        /// Alignments for the second-level labels, held separately from the top-level ones so each
        /// level can be adjusted on its own.
        /// </summary>
        private Telerik.Windows.Documents.Layout.RadTextAlignment measurementDate_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment measurementTime_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment normalDuration_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment intensiveDuration_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment stepWalked_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment stepRun_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment comment_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment commentWithMedication_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment strideRunCm_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment strideWalkCm_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment includeInGraph_SubAlignment;

        private Telerik.Windows.Documents.Layout.RadTextAlignment imageForIsManually_Alignment;



        /// <summary>
        /// Rows to render. The constructor creates this as an empty list, so it is non-null until a
        /// caller assigns null through the setter.
        /// </summary>
        private List<PDFExportActivityMasterMeasurementData> activityMeasurement;
        #endregion Class Members
        /// <summary>
        /// Preconditions: a WPF Application.Current with its resources loaded, and
        /// GeneralDeclaration.settings and GeneralDeclaration.currentPatientDetails (with a
        /// non-null UserLevel) already populated. If any of these is null, construction fails with
        /// a NullReferenceException. Values are assigned through the public properties, so the
        /// fields hold the same results.
        /// </summary>
        public PDFExportMesurmentActivity()
        {
            // Each lookup indexes the application-wide ResourceDictionary by key and converts the
            // result with ToString. An absent key yields null there, and the ToString call then
            // throws, so every key named in this constructor must exist in the loaded resources.
            MeasurementDate_Header = Application.Current.Resources["ASActivity_PDF_MeasurementDate"].ToString();
            TotalStepsWalked_Header = Application.Current.Resources["ASActivity_PDF_TotalStepsWalked"].ToString();
            TotalStepsRun_Header = Application.Current.Resources["ASActivity_PDF_TotalStepsRun"].ToString();
            TotalNormalDuration_Header = Application.Current.Resources["ASActivity_PDF_TotalNormalDuration"].ToString();
            TotalIntensiveDuration_Header = Application.Current.Resources["ASActivity_PDF_TotalIntensiveDuration"].ToString();
            // Only the two distance headers and the combined fat header depend on the unit
            // setting. When the helper reports MetricFormat equal to "Imperial", the miles and
            // ounces labels are used; any other result selects the walked/run distance and grams
            // labels.
            if (MilaBex.Core.HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat,"Imperial"))
            {
                // The properties keep their Km names in this branch; only the label text switches
                // to miles. Code reading TotalNormalDistanceKm_Header therefore gets the miles
                // label whenever imperial units are active.
                TotalNormalDistanceKm_Header = Application.Current.Resources["ASActivity_PDF_TotalDistanceWalkedMiles"].ToString();
                TotalIntensiveDistanceKm_Header = Application.Current.Resources["ASActivity_PDF_TotalDistanceRunMiles"].ToString();
                // The imperial branch puts the ounces label into FatBurnt_Header, the same
                // property the metric branch fills with the grams label.
                FatBurnt_Header = Application.Current.Resources["ASActivity_Master_DG_FatBurntOunces"].ToString();
            }
            else
            {
                // Metric (or any non-imperial) labels for the same two distance columns the
                // imperial branch fills.
                TotalNormalDistanceKm_Header = Application.Current.Resources["ASActivity_PDF_TotalDistanceWalked"].ToString();
                TotalIntensiveDistanceKm_Header = Application.Current.Resources["ASActivity_PDF_TotalDistanceRun"].ToString();
                // Grams label for the combined fat column. FatBurnt_Size (90) is the width paired
                // with it.
                FatBurnt_Header = Application.Current.Resources["ASActivity_Master_DG_FatBurntGram"].ToString();
            }
            // From here on the labels no longer depend on the unit setting.
            DailyKKcal_Header = Application.Current.Resources["ASActivity_PDF_CalorieConsumption"].ToString();
            SmileLevel_Header = Application.Current.Resources["ASActivity_PDF_RewardLevel"].ToString();
            // Second-level labels are looked up next, the same for every unit setting and user
            // level.
            IncludeInGraph_SubHeader = Application.Current.Resources["ASActivity_PDF_ABR_IncludedinAnalysis"].ToString();
            // CommentWithMedication_SubHeader always receives the basic comment label, whatever
            // the user level.
            CommentWithMedication_SubHeader = Application.Current.Resources["ASActivity_PDF_CommentBasic"].ToString();
            Comment_SubHeader = Application.Current.Resources["ASActivity_PDF_Comment"].ToString();
            StepRun_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_StepsRun"].ToString();
            StepWalked_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_StepsWalked"].ToString();
            IntensiveDuration_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_IntensiveDuration"].ToString();
            NormalDuration_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_NormalDuration"].ToString();
            MeasurementTime_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_MeasurementTime"].ToString();
            MeasurementDate_SubHeader = Application.Current.Resources["ASActivity_PDF_Detail_MeasurementDate"].ToString();
            // The manual-entry column label comes from its own resource key,
            // ASActivity_PDF_ABR_Manual.
            ImageForIsManually_SubHeader = Application.Current.Resources["ASActivity_PDF_ABR_Manual"].ToString();
            // The comparison ignores case under the invariant culture, so a stored level of
            // "advanced" or "ADVANCED" matches UserLevel.Advanced.ToString(). A null UserLevel
            // throws here. This branch decides the Comment_SubHeader text the instance ends up
            // with.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Advanced users get the full comment label.
                Comment_SubHeader = Application.Current.Resources["ASActivity_PDF_Comment"].ToString();
            }
            else
            {
                // Every other level, including strings that name no enum member, gets the basic
                // label, which is the same resource that CommentWithMedication_SubHeader holds.
                Comment_SubHeader = Application.Current.Resources["ASActivity_PDF_CommentBasic"].ToString();
            }

            
            // Default widths. For example, the first five top-level columns add up to 100 + 100 +
            // 120 + 80 + 100 = 500, and SmileLevel at 200 is the widest single column.
            Date_Size = 100;
            TotalStepsWalked_Size = 100;
            TotalStepsRun_Size = 120;
            TotalNormalDuration_Size = 80;
            TotalIntensiveDuration_Size = 100;
            TotalNormalDistanceKm_Size = 80;
            TotalIntensiveDistanceKm_Size = 70;
            FatBurntGram_Size = 80;
            FatBurntOunce_Size = 100;
            // FatBurnt at 90 sits between the gram width (80) and the ounce width (100). It is the
            // fat column whose label the unit branch sets.
            FatBurnt_Size = 90;
            DailyKKcal_Size = 100;
            SmileLevel_Size = 200;
            // IncludeInGraph at 70 ties with TotalIntensiveDistanceKm for the narrowest default
            // width.
            IncludeInGraph_Size = 70;

            // Top-level alignments: smile level centred, calorie, fat, distance, duration and step
            // columns right-aligned, and the date left-aligned.
            SmileLevel_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Center;
            DailyKKcal_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            FatBurnt_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            FatBurntOunce_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            FatBurntGram_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalIntensiveDistanceKm_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalNormalDistanceKm_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalIntensiveDuration_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalNormalDuration_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalNormalDistanceKm_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalIntensiveDuration_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalStepsRun_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            TotalStepsWalked_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            // The date reads left to right like text, so it is left-aligned rather than
            // right-aligned like the numbers.
            MeasurementDate_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            // The manual-entry column is centred, like the smile level.
            ImageForIsManually_Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Center;

            // Second-level alignments: date and time left, durations, step counts and stride
            // lengths right, both comment variants left, and the included-in-analysis flag
            // centred.
            MeasurementDate_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            MeasurementTime_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            NormalDuration_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            IntensiveDuration_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            StepWalked_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            StepRun_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            Comment_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            CommentWithMedication_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            StrideRunCm_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
            StrideWalkCm_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;

            // Centring suits a short flag-like value such as the included-in-analysis marker.
            IncludeInGraph_SubAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Center;

            // The row list is created empty so callers can add rows through ActivityMeasurement
            // straight away without checking for null.
            activityMeasurement = new List<PDFExportActivityMasterMeasurementData>();
        }
        #region Export Activity
        /// <summary>
        ///Text for the Measurement Date Column Header
        /// </summary>
        public string MeasurementDate_Header
        {
            get
            {
                // Returns what the constructor loaded or what a caller set later; no fallback text
                // is substituted when the stored value is null.
                return measurementDate_Header;
            }
            set
            {
                // Stores the value as given. No event is raised, so consumers must read the
                // property after any change they want to see.
                measurementDate_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalStepsWalked Column Header
        /// </summary>
        public string TotalStepsWalked_Header
        {
            get
            {
                // Label loaded from ASActivity_PDF_TotalStepsWalked and the same for every unit
                // setting.
                return totalStepsWalked_Header;
            }
            set
            {
                totalStepsWalked_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalStepsRun Column Header
        /// </summary>
        public string TotalStepsRun_Header
        {
            get
            {
                // Paired with TotalStepsRun_Size, whose default of 120 is the widest of the step
                // and duration columns.
                return totalStepsRun_Header;
            }
            set
            {
                totalStepsRun_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalNormalDuration Column Header
        /// </summary>
        public string TotalNormalDuration_Header
        {
            get
            {
                // Duration label used by the top-level row; the second-level counterpart is
                // NormalDuration_SubHeader.
                return totalNormalDuration_Header;
            }
            set
            {
                totalNormalDuration_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalIntensiveDuration Column Header
        /// </summary>
        public string TotalIntensiveDuration_Header
        {
            get
            {
                // Intensive duration label. Both duration headers are right-aligned by default.
                return totalIntensiveDuration_Header;
            }
            set
            {
                totalIntensiveDuration_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalNormalDistanceKm Column Header
        /// </summary>
        public string TotalNormalDistanceKm_Header
        {
            get
            {
                // In imperial mode this returns the miles label despite the Km in the property
                // name.
                return totalNormalDistanceKm_Header;
            }
            set
            {
                totalNormalDistanceKm_Header = value;
            }
        }

        /// <summary>
        ///Text for the TotalIntensiveDistanceKm Column Header
        /// </summary>
        public string TotalIntensiveDistanceKm_Header
        {
            get
            {
                // Same as the walked distance: the label switches between miles and metric text
                // with MetricFormat, while the property name stays fixed.
                return totalIntensiveDistanceKm_Header;
            }
            set
            {
                totalIntensiveDistanceKm_Header = value;
            }
        }

        /// <summary>
        ///Text for the FatBurntGram Column Header
        /// </summary>
        public string FatBurntGram_Header
        {
            get
            {
                return fatBurntGram_Header;
            }
            set
            {
                fatBurntGram_Header = value;
            }
        }

        /// <summary>
        ///Text for the FatBurntOunce Column Header
        /// </summary>
        public string FatBurntOunce_Header
        {
            get
            {
                return fatBurntOunce_Header;
            }
            set
            {
                fatBurntOunce_Header = value;
            }
        }

        /// <summary>
        ///Text for the FatBurnt Column Header
        /// </summary>
        public string FatBurnt_Header
        {
            get
            {
                // Returns the grams or ounces label chosen in the constructor from MetricFormat.
                return fatBurnt_Header;
            }
            set
            {
                fatBurnt_Header = value;
            }
        }

        /// <summary>
        ///Text for the DailyKKcal Column Header
        /// </summary>
        public string DailyKKcal_Header
        {
            get
            {
                // Calorie column label, taken from ASActivity_PDF_CalorieConsumption.
                return dailyKKcal_Header;
            }
            set
            {
                dailyKKcal_Header = value;
            }
        }

        /// <summary>
        ///Text for the SmileLevel Column Header
        /// </summary>
        public string SmileLevel_Header
        {
            get
            {
                // Smile level label; its column is the widest by default (200) and is centred.
                return smileLevel_Header;
            }
            set
            {
                smileLevel_Header = value;
            }
        }

        /// <summary>
        ///Text for the MeasurementDate Column Sub Header
        /// </summary>
        public string MeasurementDate_SubHeader
        {
            get
            {
                // Second-level date label, distinct from MeasurementDate_Header although both
                // describe the measurement date.
                return measurementDate_SubHeader;
            }
            set
            {
                measurementDate_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the MeasurementTime Column Sub Header
        /// </summary>
        public string MeasurementTime_SubHeader
        {
            get
            {
                // Time label, left-aligned like the date.
                return measurementTime_SubHeader;
            }
            set
            {
                measurementTime_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the NormalDuration Column Sub Header
        /// </summary>
        public string NormalDuration_SubHeader
        {
            get
            {
                return normalDuration_SubHeader;
            }
            set
            {
                normalDuration_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the IntensiveDuration Column Sub Header
        /// </summary>
        public string IntensiveDuration_SubHeader
        {
            get
            {
                return intensiveDuration_SubHeader;
            }
            set
            {
                intensiveDuration_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the StepWalked Column Sub Header
        /// </summary>
        public string StepWalked_SubHeader
        {
            get
            {
                // Steps-walked label for the second level, right-aligned by default.
                return stepWalked_SubHeader;
            }
            set
            {
                stepWalked_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the ImageForIsManually Column Sub Header
        /// </summary>
        public string ImageForIsManually_SubHeader
        {
            get
            {
                // Label for the manual-entry column, taken from ASActivity_PDF_ABR_Manual.
                return imageForIsManually_SubHeader;
            }
            set
            {
                imageForIsManually_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the StepRun Column Sub Header
        /// </summary>
        public string StepRun_SubHeader
        {
            get
            {
                return stepRun_SubHeader;
            }
            set
            {
                stepRun_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the Comment Column Sub Header
        /// </summary>
        public string Comment_SubHeader
        {
            get
            {
                // Returns the label chosen by user level. For non-Advanced users it holds the same
                // text as CommentWithMedication_SubHeader.
                return comment_SubHeader;
            }
            set
            {
                comment_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the CommentWithMedication Column Sub Header
        /// </summary>
        public string CommentWithMedication_SubHeader
        {
            get
            {
                // Always holds the basic comment label set in the constructor, whatever the user
                // level.
                return commentWithMedication_SubHeader;
            }
            set
            {
                commentWithMedication_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the StrideWalkcm ABR Column Sub Header
        /// </summary>
        public string StrideWalkCm_SubHeader
        {
            get
            {
                // The backing field is spelled strideWalkcm_SubHeader, while the matching
                // alignment uses strideWalkCm_SubAlignment. A rename has to track both spellings.
                return strideWalkcm_SubHeader;
            }
            set
            {
                strideWalkcm_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the StrideRuncm ABR Column Sub Header
        /// </summary>
        public string StrideRunCm_SubHeader
        {
            get
            {
                // Backed by strideRuncm_SubHeader; the alignment counterpart is
                // StrideRunCm_SubAlignment, which defaults to Right.
                return strideRuncm_SubHeader;
            }
            set
            {
                strideRuncm_SubHeader = value;
            }
        }

        /// <summary>
        ///Text for the IncludeInGraph Column Sub Header
        /// </summary>
        public string IncludeInGraph_SubHeader
        {
            get
            {
                // Label for the included-in-analysis flag, loaded from
                // ASActivity_PDF_ABR_IncludedinAnalysis.
                return includeInGraph_SubHeader;
            }
            set
            {
                includeInGraph_SubHeader = value;
            }
        }

        /// <summary>
        ///Size of the Date Column
        /// </summary>
        public int Date_Size
        {
            get
            {
                // Widths are not validated, so zero or negative values are stored and returned as
                // they are.
                return date_Size;
            }
            set
            {
                date_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalStepsWalked Column
        /// </summary>
        public int TotalStepsWalked_Size
        {
            get
            {
                // Defaults to 100, the same width as the date column.
                return totalStepsWalked_Size;
            }
            set
            {
                totalStepsWalked_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalStepsRun Column
        /// </summary>
        public int TotalStepsRun_Size
        {
            get
            {
                return totalStepsRun_Size;
            }
            set
            {
                totalStepsRun_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalNormalDuration Column
        /// </summary>
        public int TotalNormalDuration_Size
        {
            get
            {
                return totalNormalDuration_Size;
            }
            set
            {
                totalNormalDuration_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalIntensiveDuration Column
        /// </summary>
        public int TotalIntensiveDuration_Size
        {
            get
            {
                return totalIntensiveDuration_Size;
            }
            set
            {
                totalIntensiveDuration_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalNormalDistanceKm Column
        /// </summary>
        public int TotalNormalDistanceKm_Size
        {
            get
            {
                // Defaults to 80, ten more than the intensive distance width of 70.
                return totalNormalDistanceKm_Size;
            }
            set
            {
                totalNormalDistanceKm_Size = value;
            }
        }

        /// <summary>
        ///Size of the TotalIntensiveDistanceKm Column
        /// </summary>
        public int TotalIntensiveDistanceKm_Size
        {
            get
            {
                return totalIntensiveDistanceKm_Size;
            }
            set
            {
                totalIntensiveDistanceKm_Size = value;
            }
        }

        /// <summary>
        ///Size of the FatBurntGram Column
        /// </summary>
        public int FatBurntGram_Size
        {
            get
            {
                return fatBurntGram_Size;
            }
            set
            {
                fatBurntGram_Size = value;
            }
        }

        /// <summary>
        ///Size of the FatBurntOunce Column
        /// </summary>
        public int FatBurntOunce_Size
        {
            get
            {
                return fatBurntOunce_Size;
            }
            set
            {
                fatBurntOunce_Size = value;
            }
        }

        /// <summary>
        ///Size of the FatBurnt Column
        /// </summary>
        public int FatBurnt_Size
        {
            get
            {
                // Defaults to 90. This width goes with the label picked by the unit branch.
                return fatBurnt_Size;
            }
            set
            {
                fatBurnt_Size = value;
            }
        }

        /// <summary>
        ///Size of the DailyKKcal Column
        /// </summary>
        public int DailyKKcal_Size
        {
            get
            {
                return dailyKKcal_Size;
            }
            set
            {
                dailyKKcal_Size = value;
            }
        }

        /// <summary>
        ///Size of the SmileLevel Column
        /// </summary>
        public int SmileLevel_Size
        {
            get
            {
                // Defaults to 200, the largest width the constructor assigns.
                return smileLevel_Size;
            }
            set
            {
                smileLevel_Size = value;
            }
        }

        /// <summary>
        ///Size of the ImageForIsManually Column
        /// </summary>
        public int ImageForIsManually_Size
        {
            get
            {
                return imageForIsManually_Size;
            }
            set
            {
                imageForIsManually_Size = value;
            }
        }

        /// <summary>
        ///Size of the IncludeInGraph Column
        /// </summary>
        public int IncludeInGraph_Size
        {
            get
            {
                // Defaults to 70 and pairs with the centred IncludeInGraph_SubAlignment.
                return includeInGraph_Size;
            }
            set
            {
                includeInGraph_Size = value;
            }
        }

        /// <summary>
        ///Alignment of the MeasurementDate Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment MeasurementDate_Alignment
        {
            get
            {
                // Defaults to Left; every other top-level measure is right-aligned except the
                // centred smile level and manual-entry columns.
                return measurementDate_Alignment;
            }
            set
            {
                measurementDate_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalStepsWalked Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalStepsWalked_Alignment
        {
            get
            {
                // Defaults to Right, matching the other numeric step and duration columns.
                return totalStepsWalked_Alignment;
            }
            set
            {
                totalStepsWalked_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalStepsRun Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalStepsRun_Alignment
        {
            get
            {
                return totalStepsRun_Alignment;
            }
            set
            {
                totalStepsRun_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalNormalDuration Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalNormalDuration_Alignment
        {
            get
            {
                return totalNormalDuration_Alignment;
            }
            set
            {
                totalNormalDuration_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalIntensiveDuration Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalIntensiveDuration_Alignment
        {
            get
            {
                return totalIntensiveDuration_Alignment;
            }
            set
            {
                totalIntensiveDuration_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalNormalDistanceKm Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalNormalDistanceKm_Alignment
        {
            get
            {
                return totalNormalDistanceKm_Alignment;
            }
            set
            {
                totalNormalDistanceKm_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the TotalIntensiveDistanceKm Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment TotalIntensiveDistanceKm_Alignment
        {
            get
            {
                return totalIntensiveDistanceKm_Alignment;
            }
            set
            {
                totalIntensiveDistanceKm_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the FatBurntGram Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment FatBurntGram_Alignment
        {
            get
            {
                return fatBurntGram_Alignment;
            }
            set
            {
                fatBurntGram_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the FatBurntOunce Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment FatBurntOunce_Alignment
        {
            get
            {
                return fatBurntOunce_Alignment;
            }
            set
            {
                fatBurntOunce_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the FatBurnt Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment FatBurnt_Alignment
        {
            get
            {
                // Defaults to Right, which keeps the grams or ounces values aligned on their last
                // digit.
                return fatBurnt_Alignment;
            }
            set
            {
                fatBurnt_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the DailyKKcal Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment DailyKKcal_Alignment
        {
            get
            {
                return dailyKKcal_Alignment;
            }
            set
            {
                dailyKKcal_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the SmileLevel Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment SmileLevel_Alignment
        {
            get
            {
                // Defaults to Center and is the only top-level header alignment that is centred
                // apart from ImageForIsManually_Alignment.
                return smileLevel_Alignment;
            }
            set
            {
                smileLevel_Alignment = value;
            }
        }

        /// <summary>
        ///Alignment of the MeasurementDate Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment MeasurementDate_SubAlignment
        {
            get
            {
                // Second-level alignment, kept separate from MeasurementDate_Alignment although
                // both default to Left.
                return measurementDate_SubAlignment;
            }
            set
            {
                measurementDate_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the MeasurementTime Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment MeasurementTime_SubAlignment
        {
            get
            {
                return measurementTime_SubAlignment;
            }
            set
            {
                measurementTime_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the NormalDuration Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment NormalDuration_SubAlignment
        {
            get
            {
                // Defaults to Right, so duration values line up in the second-level rows as they
                // do in the top-level columns.
                return normalDuration_SubAlignment;
            }
            set
            {
                normalDuration_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the IntensiveDuration Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment IntensiveDuration_SubAlignment
        {
            get
            {
                return intensiveDuration_SubAlignment;
            }
            set
            {
                intensiveDuration_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the StepWalked Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment StepWalked_SubAlignment
        {
            get
            {
                return stepWalked_SubAlignment;
            }
            set
            {
                stepWalked_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the StepRun Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment StepRun_SubAlignment
        {
            get
            {
                return stepRun_SubAlignment;
            }
            set
            {
                stepRun_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the Comment Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment Comment_SubAlignment
        {
            get
            {
                // Defaults to Left, suited to free text that varies in length.
                return comment_SubAlignment;
            }
            set
            {
                comment_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the CommentWithMedication Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment CommentWithMedication_SubAlignment
        {
            get
            {
                return commentWithMedication_SubAlignment;
            }
            set
            {
                commentWithMedication_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the StrideRuncm Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment StrideRunCm_SubAlignment
        {
            get
            {
                // Backed by strideRunCm_SubAlignment; defaults to Right.
                return strideRunCm_SubAlignment;
            }
            set
            {
                strideRunCm_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the StrideWalkcm Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment StrideWalkCm_SubAlignment
        {
            get
            {
                return strideWalkCm_SubAlignment;
            }
            set
            {
                strideWalkCm_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the IncludeInGraph Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment IncludeInGraph_SubAlignment
        {
            get
            {
                // Defaults to Center for the short included-in-analysis value.
                return includeInGraph_SubAlignment;
            }
            set
            {
                includeInGraph_SubAlignment = value;
            }
        }

        /// <summary>
        ///Alignment of the ImageForIsManually Column
        /// </summary>
        public Telerik.Windows.Documents.Layout.RadTextAlignment ImageForIsManually_Alignment
        {
            get
            {
                // Top-level alignment for the manual-entry column, set to Center in the
                // constructor.
                return imageForIsManually_Alignment;
            }
            set
            {
                imageForIsManually_Alignment = value;
            }
        }

      

        /// <summary>
        ///For Mapping Activity Master Measurement Data Properties
        /// </summary>
        public List<PDFExportActivityMasterMeasurementData> ActivityMeasurement
        {
            get
            {
                // Returns the list instance itself, so rows added through this getter change this
                // object's list, not a copy.
                return activityMeasurement;
            }
            set
            {
                // Replacing the list swaps the reference. Later reads return the new list, and
                // null is accepted here, after which the getter returns null.
                activityMeasurement = value;
            }
        }
        #endregion
    }
}
