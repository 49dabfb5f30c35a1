using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    /// <summary>
    /// Holds the heading, width and alignment for each column of the glucose table in the PDF
    /// report, plus the readings to print. Each column is made of three matching properties sharing
    /// a prefix (Header, Size, Alignment), so adding a column means adding all three and setting
    /// them in the constructor.
    /// </summary>
    public class PDFExportMesurmentGlucose
    {
        #region Properties

        /// <summary>
        /// Gets or sets Date Header.
        /// </summary>
        public string Date_Header { get; set; }

        /// <summary>
        /// Gets or sets the Time Header.
        /// </summary>
        public string Time_Header { get; set; }

        /// <summary>
        /// Gets or sets the Day Duration Header.
        /// </summary>
        public string DayDuration_Header { get; set; }

        /// <summary>
        /// Gets or sets the Image For Sports Header.
        /// </summary>
        public string ImageForSports_Header { get; set; }

        /// <summary>
        /// Gets or sets the Sugar Value Level Header.
        /// </summary>
        public string SugarLeval_Header { get; set; }

        /// <summary>
        /// Gets or sets the Glucose Target Image Header.
        /// </summary>
        public string GlucoseTargetImage_Header { get; set; }

        /// <summary>
        /// Gets or sets the Image For Is Manually Header.
        /// </summary>
        public string ImageForIsManually_Header { get; set; }

        /// <summary>
        /// Gets or sets the Include In Graph Header.
        /// </summary>
        public string IncludeInGraph_Header { get; set; }

        /// <summary>
        /// Gets or sets the comment Header.
        /// </summary>
        public string Comment_Header { get; set; }

        /// <summary>
        /// Gets or sets the hBA1C_Header.
        /// </summary>
        public string hBA1C_Header { get; set; }

        /// <summary>
        /// Gets or sets the Bread_Header.
        /// </summary>
        public string Bread_Header { get; set; }

        /// <summary>
        /// Gets or sets the Insulin_Header.
        /// </summary>
        public string Insulin_Header { get; set; }

        /// <summary>
        /// Gets or sets the InsulinLong_Header.
        /// </summary>
        public string InsulinLong_Header { get; set; }

        /// <summary>
        /// Gets or sets the Size of the Date.
        /// </summary>
        public int Date_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Time.
        /// </summary>
        public int Time_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Day Duration.
        /// </summary>
        public int DayDuration_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Image For Sports.
        /// </summary>
        public int ImageForSports_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Sugar Leval.
        /// </summary>
        public int SugarLeval_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Glucose Target Image.
        /// </summary>
        public int GlucoseTargetImage_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Image for IsManually.
        /// </summary>
        public int ImageForIsManually_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Include In Graph.
        /// </summary>
        public int IncludeInGraph_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Comment.
        /// </summary>
        public int Comment_Size { get; set; }

        /// <summary>
        /// Gets or sets the hBA1C_Size.
        /// </summary>
        public int hBA1C_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Bread.
        /// </summary>
        public int Bread_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the Insulin.
        /// </summary>
        public int Insulin_Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the InsulinLong.
        /// </summary>
        public int InsulinLong_Size { get; set; }

        /// <summary>
        /// Gets or sets the Date Alignment.
        /// </summary>
        public RadTextAlignment Date_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Time Alignment.
        /// </summary>
        public RadTextAlignment Time_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Day Duration Alignment.
        /// </summary>
        public RadTextAlignment DayDuration_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Image For Sports Alignment.
        /// </summary>
        public RadTextAlignment ImageForSports_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the SugarLeval Alignment.
        /// </summary>
        public RadTextAlignment SugarLeval_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Glucose Target Image Alignment.
        /// </summary>
        public RadTextAlignment GlucoseTargetImage_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Image For Is Manually Alignment.
        /// </summary>
        public RadTextAlignment ImageForIsManually_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Include In Graph Alignment.
        /// </summary>
        public RadTextAlignment IncludeInGraph_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Comment Alignment.
        /// </summary>
        public RadTextAlignment Comment_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the hBA1C_Alignment.
        /// </summary>
        public RadTextAlignment hBA1C_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Bread_Alignment.
        /// </summary>
        public RadTextAlignment Bread_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Insulin_Alignment.
        /// </summary>
        public RadTextAlignment Insulin_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the InsulinLong_Alignment.
        /// </summary>
        public RadTextAlignment InsulinLong_Alignment { get; set; }

        /// <summary>
        /// Gets or sets the Glucose Measurement.
        /// </summary>
        public List<PDFExportGlucoseMeasurementData> glucoseMeasurement { get; set; }
         
        #endregion

        #region Ctor

        /// <summary>
        /// Sets every column from the current application state: localized resources, the user's
        /// glucose unit and the patient's account level. It needs Application.Current and these
        /// settings to be loaded first.
        /// </summary>
        public PDFExportMesurmentGlucose()
        {
            // Every heading is read from application resources when the object is built, so the
            // export takes the language that is loaded at that moment. Each ToString call needs
            // its key to resolve to a value, so a renamed or missing resource key fails here
            // rather than at print time.
            this.Date_Header = Application.Current.Resources["Glucose_DG_Date"].ToString();
            this.Time_Header = Application.Current.Resources["Glucose_DG_Time"].ToString(); 
            this.DayDuration_Header = Application.Current.Resources["Glucose_DG_TimePeriod"].ToString(); 
            this.ImageForSports_Header = Application.Current.Resources["Glucose_PDF_ABR_Sports"].ToString();           
            // The unit suffix comes from the current user's glucose setting, with every underscore
            // shown as a slash, so a DisplayUnit of "mg_dl" gives a heading like "Sugar Level
            // mg/dl". It is read once here; changing the unit later does not update a heading
            // already built.
            this.SugarLeval_Header = Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + " " + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
            this.GlucoseTargetImage_Header = Application.Current.Resources["Glucose_DG_ABR_Targets"].ToString();
            this.ImageForIsManually_Header = Application.Current.Resources["Glucose_DG_ABR_Manual"].ToString(); 
            this.IncludeInGraph_Header = Application.Current.Resources["Glucose_PDF_ABR_IncludedinAnalysis"].ToString(); 

            // These four headings reuse the labels from the glucose add/edit form, so the PDF
            // columns match the wording the user sees when entering a reading.
            this.hBA1C_Header = Application.Current.Resources["GlucoseAddEdit_TB_hBA1c"].ToString(); 
            this.Bread_Header = Application.Current.Resources["GlucoseAddEdit_TB_BreadUnits"].ToString(); 
            this.Insulin_Header = Application.Current.Resources["GlucoseAddEdit_TB_Insulin"].ToString();
            this.InsulinLong_Header = Application.Current.Resources["GlucoseAddEdit_TB_InsulinLong"].ToString(); 

            // The comment heading depends on the patient's account level. The match against the
            // FeatureUser enum name ignores case, so "featureuser" also selects the full heading;
            // any other level, including an unknown one, gets the basic heading.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), System.StringComparison.InvariantCultureIgnoreCase))
            {
                this.Comment_Header = Application.Current.Resources["Scale_DG_Comment"].ToString();
            }
            else
            {
                this.Comment_Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
            }

            // Widths are in the PDF layout's units and are fixed whatever the heading length or
            // language. Together they add up to 1540, so with every column in use the table is far
            // wider than a portrait page, and whoever builds the table has to pick or scale the
            // columns. Widening one column changes that total.
            this.Date_Size = 110;
            this.Time_Size = 90;
            this.DayDuration_Size = 120;
            this.ImageForSports_Size = 80;
            this.SugarLeval_Size = 130;
            this.hBA1C_Size = 70;
            this.Insulin_Size = 150;
            this.InsulinLong_Size = 150;
            this.Bread_Size = 100;
            this.GlucoseTargetImage_Size = 80;
            this.ImageForIsManually_Size = 70;
            this.IncludeInGraph_Size = 90;
            this.Comment_Size = 300; 

            // Dates, times, periods and comments are left-aligned like text, numeric columns are
            // right-aligned so their digits line up, and icon columns are centred.
            this.Date_Alignment = RadTextAlignment.Left;
            this.Time_Alignment = RadTextAlignment.Left;
            this.DayDuration_Alignment = RadTextAlignment.Left;
            this.ImageForSports_Alignment = RadTextAlignment.Center;
            this.SugarLeval_Alignment = RadTextAlignment.Right;
            this.hBA1C_Alignment = RadTextAlignment.Right;
            this.Bread_Alignment = RadTextAlignment.Right;
            this.Insulin_Alignment = RadTextAlignment.Right;
            this.InsulinLong_Alignment = RadTextAlignment.Right;
            this.GlucoseTargetImage_Alignment = RadTextAlignment.Center;
            this.ImageForIsManually_Alignment = RadTextAlignment.Center;
            this.IncludeInGraph_Alignment = RadTextAlignment.Center;
            this.Comment_Alignment = RadTextAlignment.Left;

            // The list starts empty rather than null, so an export with no readings can still loop
            // over it and print just the header row.
            this.glucoseMeasurement = new List<PDFExportGlucoseMeasurementData>();
        }
        #endregion
         
    }
}
