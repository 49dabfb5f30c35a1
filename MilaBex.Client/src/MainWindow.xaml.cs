using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            HelperMethods.WriteLog("MainWindow start");
            // The splash stays up while the header and the first page are built, and closes once
            // this window has been drawn.
            Splasher.Splash = new SplashScreen();
            Splasher.ShowSplash();
            InitializeComponent();

            // Pages and dialogs reach the window's parts through App.
            App.mainWindow = this;
            App.busyIndicator = busyIndicator;
            App.ucHeader = header;
            App.MainPageNavigationBorder = brdMainPage;
            App.DateRangeStackPanel = stkDateRange;
            App.FromDate = txtblkFromDate;
            App.ToDate = txtblkToDate;

            this.ContentRendered += new EventHandler(MainWindow_ContentRendered);
            this.Closing += new CancelEventHandler(MainWindow_Closing);
            HelperMethods.WriteLog("MainWindow end");
        }

        #region Events
        /// <summary>
        /// Runs once, after the window is first drawn, so the dialogs below open over it.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            HelperMethods.WriteLog("MainWindow_ContentRendered start");
            Splasher.CloseSplash();

            // Profiles that lack a birth date, height or last name are completed first, for all
            // users in one window. The service returns null on error.
            List<Patient> patientsMissingInformation = App.patientService.FindUsersWithMissingDetails();
            if (patientsMissingInformation != null && patientsMissingInformation.Count > 0)
            {
                chAddMissingInformation addMissingInformation = new chAddMissingInformation();
                addMissingInformation.patientsMissingInformation = patientsMissingInformation;
                addMissingInformation.ShowDialog();
            }

            // chSelectUser puts the first page into brdMainPage: the profile page when there is no
            // user yet, otherwise ucHomePage for the user picked.
            chSelectUser selectUser = new chSelectUser();
            selectUser.ShowDialog();

            // The header lists the users and selects the one picked.
            GeneralDeclaration.patientList = App.patientService.SelectPatientFullName();
            App.ucHeader.FillPatientCombo();
            HelperMethods.WriteLog("MainWindow_ContentRendered end");
        }

        /// <summary>
        /// ucHomePage starts the update check on its own thread; a check still running is stopped
        /// when the program closes.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (App.updateCheckThread != null)
                App.AbortUpdateThread();
        }

        /// <summary>
        /// Sets the font sizes the views use (FontSizeSmall, FontSizeMedium, FontSizeBig) by the
        /// window width: set 1 up to 1280 pixels, set 2 up to 1600, set 3 above. The print preview
        /// calls it with null arguments to restore the sizes after printing with set 1.
        /// </summary>
        public void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            object fontSizeSmall = GeneralDeclaration.FontSizeSmall1;
            object fontSizeMedium = GeneralDeclaration.FontSizeMedium1;
            object fontSizeBig = GeneralDeclaration.FontSizeBig1;
            if (this.ActualWidth > 1600)
            {
                fontSizeSmall = GeneralDeclaration.FontSizeSmall3;
                fontSizeMedium = GeneralDeclaration.FontSizeMedium3;
                fontSizeBig = GeneralDeclaration.FontSizeBig3;
            }
            else if (this.ActualWidth > 1280)
            {
                fontSizeSmall = GeneralDeclaration.FontSizeSmall2;
                fontSizeMedium = GeneralDeclaration.FontSizeMedium2;
                fontSizeBig = GeneralDeclaration.FontSizeBig2;
            }
            Application.Current.Resources["FontSizeSmall"] = fontSizeSmall;
            Application.Current.Resources["FontSizeMedium"] = fontSizeMedium;
            Application.Current.Resources["FontSizeBig"] = fontSizeBig;
        }
        #endregion
    }
}
