/*
 * Builds the layout description for a pulse oximeter measurement table in a Telerik document: a
 * heading, a width and a text alignment for each of twelve columns, plus a list of row objects.
 * The constructor fills these in one pass. It reads heading text from the running application's
 * resource dictionary, picks the comment heading by the loaded patient's user level, and assigns
 * fixed widths and alignments. After that the object is a plain set of read/write properties with
 * no checks or notifications, so the code that builds the table reads these values and may
 * overwrite any of them, or add rows, first.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Documents.Layout;
 
namespace MilaBex.Client
{
    /// <summary>
    /// this class represent the pulse oximeter data which is used in writing pdf
    /// </summary>
    public class PDFExportMesurmentPulseOximeter
    {
        #region Private Properties

        /// <summary>
        /// Heading text for each column. The size and alignment groups below use the same twelve
        /// columns, so adding a column means a field in all three groups plus a public property for
        /// each.
        /// </summary>
        private string _Date_Header;
        private string _PulseOximeter_Start_time_Header;
        private string _PulseOximeter_End_time_Header;
        private string _PulseOximeter_Duration_Header;
        private string _PulseOximeter_Sp02_Min_Header;
        private string _PulseOximeter_Sp02_Max_Header;
        private string _PulseOximeter_Sp02_Average_Header;
        private string _PulseOximeter_Pulse_Or_min_Average_For_Grid_Header;
        private string _ImageForIsManually_Header;
        private string _IncludeInGraph_Header;
        private string _Comment_Header;
        private string _Analysis_Header;

        /// <summary>
        /// Column widths as plain integers. No unit, minimum or maximum is enforced here, and
        /// nothing stops a caller from setting zero or a negative width.
        /// </summary>
        private int _Date_Size;
        private int _PulseOximeter_Start_time_Size;
        private int _PulseOximeter_End_time_Size;
        private int _PulseOximeter_Duration_Size;
        private int _PulseOximeter_Sp02_Min_Size;
        private int _PulseOximeter_Sp02_Max_Size;
        private int _PulseOximeter_Sp02_Average_Size;
        private int _PulseOximeter_Pulse_Or_min_Average_For_Grid_Size;
        private int _ImageForIsManually_Size;
        private int _IncludeInGraph_Size;
        private int _Analysis_Size;
        private int _Comment_Size;

        /// <summary>
        /// Horizontal alignment for each column, stored as the Telerik layout enum. The constructor
        /// gives each one a value.
        /// </summary>
        private RadTextAlignment _Date_Alignment;
        private RadTextAlignment _PulseOximeter_Start_time_Alignment;
        private RadTextAlignment _PulseOximeter_End_time_Alignment;
        private RadTextAlignment _PulseOximeter_Duration_Alignment;
        private RadTextAlignment _PulseOximeter_Sp02_Min_Alignment;
        private RadTextAlignment _PulseOximeter_Sp02_Max_Alignment;
        private RadTextAlignment _PulseOximeter_Sp02_Average_Alignment;
        private RadTextAlignment _PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment;
        private RadTextAlignment _Comment_Alignment;
        private RadTextAlignment _ImageForIsManually_Alignment;
        private RadTextAlignment _IncludeInGraph_Alignment;
        private RadTextAlignment _Analysis_Alignment;

        /// <summary>
        /// Row data for the table. The constructor starts it as an empty list, so callers can add
        /// rows at once. Only the public setter can make it null.
        /// </summary>
        private List<PDFExportPulseOximeterMeasurementData> _PulseOximeterMeasurement;
        #endregion

        #region Constructor
        /// <summary>
        /// Application.Current must exist when this runs, because every heading lookup goes through
        /// it. In a process with no WPF Application object, the first lookup throws and no instance
        /// is returned.
        /// </summary>
        public PDFExportMesurmentPulseOximeter()
        {
            //Header columns
            Date_Header = Application.Current.Resources["PulseOximeter_Date"].ToString();
            // Each heading is a lookup by key in the application resources, followed by ToString.
            // A key missing from the merged dictionaries makes the indexer return null, and
            // ToString then throws, so these keys must match the resource entries exactly. The
            // manual and analysis headings reuse sleep activity keys, and the comment headings use
            // analysis grid keys, so editing those shared entries changes these headings too.
            PulseOximeter_Start_time_Header = Application.Current.Resources["PulseOximeter_Start_time"].ToString();
            PulseOximeter_End_time_Header = Application.Current.Resources["PulseOximeter_End_time"].ToString();
            PulseOximeter_Duration_Header = Application.Current.Resources["PulseOximeter_Duration"].ToString();
            PulseOximeter_Sp02_Min_Header = Application.Current.Resources["PulseOximeter_Sp02_Min"].ToString();
            PulseOximeter_Sp02_Max_Header = Application.Current.Resources["PulseOximeter_Sp02_Max"].ToString();
            PulseOximeter_Sp02_Average_Header = Application.Current.Resources["PulseOximeter_Sp02_Average"].ToString();
            ImageForIsManually_Header = Application.Current.Resources["SleepActivity_Manual"].ToString();
            Analysis_Header = Application.Current.Resources["SleepActivity_Analysis"].ToString();
            PulseOximeter_Pulse_Or_min_Average_For_Grid_Header = Application.Current.Resources["PulseOximeter_Pulse_Or_min_Average_For_Grid"].ToString();
            // Only a user level that matches the name of UserLevel.Advanced, ignoring case
            // under invariant culture, gets the professional comment heading. Every other value,
            // including any level added later, falls through to the basic heading. The comparison
            // runs on currentPatientDetails, so a patient must already be loaded when this object
            // is built; otherwise the check throws before any width or alignment is set.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), System.StringComparison.InvariantCultureIgnoreCase))
            {
                Comment_Header = Application.Current.Resources["Analysis_DG_Comment"].ToString();
            }
            else
            {
                Comment_Header = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
            }

            // Header size
            Date_Size = 80;
            // Widths are fixed numbers. Summed over all twelve columns they give 80 + 80 + 80 + 75
            // + 75 + 75 + 85 + 85 + 70 + 70 + 70 + 300 = 1145. The comment column alone takes 300
            // of that, a little over a quarter, so widening any other column without narrowing
            // this one raises the total width the table needs.
            PulseOximeter_Start_time_Size = 80;
            PulseOximeter_End_time_Size = 80;
            PulseOximeter_Duration_Size = 75;
            PulseOximeter_Sp02_Min_Size = 75;
            PulseOximeter_Sp02_Max_Size = 75;
            PulseOximeter_Sp02_Average_Size = 85;
            PulseOximeter_Pulse_Or_min_Average_For_Grid_Size = 85;
            ImageForIsManually_Size = 70;
            IncludeInGraph_Size = 70;
            Analysis_Size = 70;
            Comment_Size = 300;


            // Header Alignment set

            Date_Alignment = RadTextAlignment.Left;
            // Alignments follow the kind of content. Date, times, duration and comment are left
            // aligned. The three SpO2 columns and the pulse average are right aligned so their
            // digits line up. The manual, include-in-graph and analysis columns are centred.
            PulseOximeter_Start_time_Alignment = RadTextAlignment.Left;
            PulseOximeter_End_time_Alignment = RadTextAlignment.Left;
            PulseOximeter_Duration_Alignment = RadTextAlignment.Left;
            PulseOximeter_Sp02_Min_Alignment = RadTextAlignment.Right;
            PulseOximeter_Sp02_Max_Alignment = RadTextAlignment.Right;
            PulseOximeter_Sp02_Average_Alignment = RadTextAlignment.Right;
            PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment = RadTextAlignment.Right;
            ImageForIsManually_Alignment = RadTextAlignment.Center;
            IncludeInGraph_Alignment = RadTextAlignment.Center;
            Analysis_Alignment = RadTextAlignment.Center;
            Comment_Alignment = RadTextAlignment.Left;

            //Pulse oximeter collection
            PulseOximeterMeasurement = new List<PDFExportPulseOximeterMeasurementData>();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Every property below is a plain pass-through to its backing field. The setter stores the
        /// value as given, with no null check, range check or change event. The class does not
        /// raise property change notifications, so a bound view would not see later edits.
        /// </summary>
        public string Date_Header
        {
            get
            {
                return _Date_Header;
            }
            // Setting a heading after construction replaces the localized text for this instance
            // only. The application resource dictionary is not changed.
            set
            {
                _Date_Header = value;
            }
        }

        public string PulseOximeter_Start_time_Header
        {
            get
            {
                return _PulseOximeter_Start_time_Header;
            }
            set
            {
                _PulseOximeter_Start_time_Header = value;
            }
        }

        public string PulseOximeter_End_time_Header
        {
            get
            {
                return _PulseOximeter_End_time_Header;
            }
            set
            {
                _PulseOximeter_End_time_Header = value;
            }
        }

        public string PulseOximeter_Duration_Header
        {
            get
            {
                return _PulseOximeter_Duration_Header;
            }
            set
            {
                _PulseOximeter_Duration_Header = value;
            }
        }
        public string PulseOximeter_Sp02_Min_Header
        {
            get
            {
                return _PulseOximeter_Sp02_Min_Header;
            }
            set
            {
                _PulseOximeter_Sp02_Min_Header = value;
            }
        }

        public string PulseOximeter_Sp02_Max_Header
        {
            get
            {
                return _PulseOximeter_Sp02_Max_Header;
            }
            set
            {
                _PulseOximeter_Sp02_Max_Header = value;
            }
        }

        public string PulseOximeter_Sp02_Average_Header
        {
            get
            {
                return _PulseOximeter_Sp02_Average_Header;
            }
            set
            {
                _PulseOximeter_Sp02_Average_Header = value;
            }
        }



        public string PulseOximeter_Pulse_Or_min_Average_For_Grid_Header
        {
            get
            {
                return _PulseOximeter_Pulse_Or_min_Average_For_Grid_Header;
            }
            set
            {
                _PulseOximeter_Pulse_Or_min_Average_For_Grid_Header = value;
            }
        }

        public string ImageForIsManually_Header
        {
            get
            {
                return _ImageForIsManually_Header;
            }
            set
            {
                _ImageForIsManually_Header = value;
            }
        }

        public string IncludeInGraph_Header
        {
            get
            {
                return _IncludeInGraph_Header;
            }
            set
            {
                _IncludeInGraph_Header = value;
            }
        }

        /// <summary>
        /// Holds whichever of the two comment headings the constructor picked. The user level is
        /// read only once, at construction, so a later change of patient or level leaves this text
        /// as it was unless it is set again.
        /// </summary>
        public string Comment_Header
        {
            get
            {
                return _Comment_Header;
            }
            set
            {
                _Comment_Header = value;
            }
        }

        public string Analysis_Header
        {
            get
            {
                return _Analysis_Header;
            }
            set
            {
                _Analysis_Header = value;
            }
        }

        public int Date_Size
        {
            get
            {
                return _Date_Size;
            }
            set
            {
                _Date_Size = value;
            }
        }

        public int PulseOximeter_Start_time_Size
        {
            get
            {
                return _PulseOximeter_Start_time_Size;
            }
            set
            {
                _PulseOximeter_Start_time_Size = value;
            }
        }

        public int PulseOximeter_End_time_Size
        {
            get
            {
                return _PulseOximeter_End_time_Size;
            }
            set
            {
                _PulseOximeter_End_time_Size = value;
            }
        }

        public int PulseOximeter_Duration_Size
        {
            get
            {
                return _PulseOximeter_Duration_Size;
            }
            set
            {
                _PulseOximeter_Duration_Size = value;
            }
        }
        public int PulseOximeter_Sp02_Min_Size
        {
            get
            {
                return _PulseOximeter_Sp02_Min_Size;
            }
            set
            {
                _PulseOximeter_Sp02_Min_Size = value;
            }
        }

        public int PulseOximeter_Sp02_Max_Size
        {
            get
            {
                return _PulseOximeter_Sp02_Max_Size;
            }
            set
            {
                _PulseOximeter_Sp02_Max_Size = value;
            }
        }

        public int PulseOximeter_Sp02_Average_Size
        {
            get
            {
                return _PulseOximeter_Sp02_Average_Size;
            }
            set
            {
                _PulseOximeter_Sp02_Average_Size = value;
            }
        }



        public int PulseOximeter_Pulse_Or_min_Average_For_Grid_Size
        {
            get
            {
                return _PulseOximeter_Pulse_Or_min_Average_For_Grid_Size;
            }
            set
            {
                _PulseOximeter_Pulse_Or_min_Average_For_Grid_Size = value;
            }
        }

        public int ImageForIsManually_Size
        {
            get
            {
                return _ImageForIsManually_Size;
            }
            set
            {
                _ImageForIsManually_Size = value;
            }
        }

        public int IncludeInGraph_Size
        {
            get
            {
                return _IncludeInGraph_Size;
            }
            set
            {
                _IncludeInGraph_Size = value;
            }
        }

        public int Analysis_Size
        {
            get
            {
                return _Analysis_Size;
            }
            set
            {
                _Analysis_Size = value;
            }
        }

        /// <summary>
        /// The comment column is the widest at 300. Changing it moves the combined width of all
        /// columns away from the 1145 worked out in the constructor.
        /// </summary>
        public int Comment_Size
        {
            get
            {
                return _Comment_Size;
            }
            set
            {
                _Comment_Size = value;
            }
        }

        /// <summary>
        /// Alignment setters accept any value of the enum, not only the left, right and centre
        /// values the constructor uses. The getter returns whatever was last stored.
        /// </summary>
        public RadTextAlignment Date_Alignment
        {
            get
            {
                return _Date_Alignment;
            }
            set
            {
                _Date_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Start_time_Alignment
        {
            get
            {
                return _PulseOximeter_Start_time_Alignment;
            }
            set
            {
                _PulseOximeter_Start_time_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_End_time_Alignment
        {
            get
            {
                return _PulseOximeter_End_time_Alignment;
            }
            set
            {
                _PulseOximeter_End_time_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Duration_Alignment
        {
            get
            {
                return _PulseOximeter_Duration_Alignment;
            }
            set
            {
                _PulseOximeter_Duration_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Sp02_Min_Alignment
        {
            get
            {
                return _PulseOximeter_Sp02_Min_Alignment;
            }
            set
            {
                _PulseOximeter_Sp02_Min_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Sp02_Max_Alignment
        {
            get
            {
                return _PulseOximeter_Sp02_Max_Alignment;
            }
            set
            {
                _PulseOximeter_Sp02_Max_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Sp02_Average_Alignment
        {
            get
            {
                return _PulseOximeter_Sp02_Average_Alignment;
            }
            set
            {
                _PulseOximeter_Sp02_Average_Alignment = value;
            }
        }

        public RadTextAlignment PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment
        {
            get
            {
                return _PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment;
            }
            set
            {
                _PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment = value;
            }
        }

        public RadTextAlignment Comment_Alignment
        {
            get
            {
                return _Comment_Alignment;
            }
            set
            {
                _Comment_Alignment = value;
            }
        }

        public RadTextAlignment ImageForIsManually_Alignment
        {
            get
            {
                return _ImageForIsManually_Alignment;
            }
            set
            {
                _ImageForIsManually_Alignment = value;
            }
        }

        public RadTextAlignment IncludeInGraph_Alignment
        {
            get
            {
                return _IncludeInGraph_Alignment;
            }
            set
            {
                _IncludeInGraph_Alignment = value;
            }
        }

        public RadTextAlignment Analysis_Alignment
        {
            get
            {
                return _Analysis_Alignment;
            }
            set
            {
                _Analysis_Alignment = value;
            }
        }

        /// <summary>
        /// The setter stores the list reference itself rather than copying its items, so the
        /// caller's list and this object share one instance afterwards. Assigning null makes any
        /// later code that enumerates or adds through this property fail.
        /// </summary>
        public List<PDFExportPulseOximeterMeasurementData> PulseOximeterMeasurement
        {
            get
            {
                // The getter hands out the live list, so adding or removing rows through it
                // changes this object's rows directly.
                return _PulseOximeterMeasurement;
            }
            set
            {
                _PulseOximeterMeasurement = value;
            }
        }

        #endregion

    }
}
