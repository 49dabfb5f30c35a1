/*
 * Lets the user choose which glucose time slots a search covers, using
 * GeneralDeclaration.glucoseSearchTimeSlots as shared storage. On load the check boxes are set
 * from that list. On Search the list is rebuilt from the boxes, the window closes and OnSearch is
 * raised so a listener can run the search again. Cancel closes the window without touching the
 * list.
 */
using System;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using System.Windows.Controls;
using Microsoft.Win32;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chTimeSelector.xaml
    /// </summary>
    public partial class chTimeSelector : Window
    {
        public chTimeSelector()
        {
            // The application's main window becomes this dialog's owner before the XAML content is
            // built.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chTimeSelector_Loaded);
        }
       
        /// <summary>
        /// Raised after the slot list has been rebuilt. Handlers get null for both sender and event
        /// arguments, so they must read the new slots from GeneralDeclaration.
        /// </summary>
        public event RoutedEventHandler OnSearch;

        void chTimeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded, after InitializeComponent has created the check boxes. Boxes
            // are only ever set to checked here, so a slot that is absent from the list leaves its
            // box as the XAML declares it.
            FillSearchCriteria();
        }


        /// <summary>
        /// Fill search criteria of time slot with values stored in GD
        /// </summary>
        private void FillSearchCriteria()
        { 
            // Morning
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Breakfast))
                chkPreBreakfast.IsChecked = true;
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Breakfast))
                chkPostBreakfast.IsChecked = true;
            // Afternoon
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Lunch))
                chkPreLunch.IsChecked = true;
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Lunch))
                chkPostLunch.IsChecked = true;
            // Night
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Dinner))
                chkPreDinner.IsChecked = true;
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Dinner))
                chkPostDinner.IsChecked = true;
            // Bedtime
            if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Bedtime))
                chkBedTime.IsChecked = true; 
        }
     
        /// <summary>
        /// Clearing first makes the list hold exactly the checked slots, added in fixed order from
        /// pre-breakfast to bedtime; with nothing checked the list ends up empty. The == true test
        /// treats an indeterminate (null) box as unchecked.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            //Reset Existing Search Criteria in GD
            GeneralDeclaration.glucoseSearchTimeSlots.Clear();

            // Set GD with new search criteria of day time
            if (chkPreBreakfast.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Breakfast);
            if (chkPostBreakfast.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Breakfast);
            // Afternoon
            if (chkPreLunch.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Lunch);
            if (chkPostLunch.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Lunch);
            // Night
            if (chkPreDinner.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Dinner);
            if (chkPostDinner.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Dinner);
            // Bedtime
            if (chkBedTime.IsChecked == true)
                GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Bedtime);

            // Setting DialogResult closes a window opened with ShowDialog. Both buttons set it to
            // false, so a search is signalled only through OnSearch.
            DialogResult = false;

            if (OnSearch != null)
                OnSearch(null, null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
