/*
 * Shows a dialog that picks which stored patient profile to work with, and puts the matching page
 * into the main window's navigation border. On load, the full-name list from PatientService
 * decides the path: an empty list opens the profile editor, a single profile is selected at once,
 * and two or more are laid out as clickable tiles two to a row. Clicking a tile loads that patient
 * by ID, asks for its password when one is stored, records the choice in GeneralDeclaration and
 * closes the window, whose Closing handler then shows the home page.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;



namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chSelectUser.xaml
    /// </summary>
    public partial class chSelectUser : Window
    {
        #region Private Variables...
        /// <summary>
        /// Created anew in the Loaded and click handlers before each use.
        /// </summary>
        private PatientService patientService;
        #endregion

        public chSelectUser()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chSelectUser_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(chSelectUser_Closing);
            // The handlers are hooked here, so Loaded can unhook Closing before it closes the
            // window itself.
            this.Owner = Application.Current.MainWindow;
        }

        #region Window Closing
        /// <summary>
        /// Closing this window, by the user or after a user is picked, replaces the main content
        /// with a new home page. The load paths that close it themselves unhook this first.
        /// </summary>
        void chSelectUser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ucHomePage hmObject = new ucHomePage();
            NavigateToPage(hmObject);
        }
        #endregion

        #region Window Loaded ...
        void chSelectUser_Loaded(object sender, RoutedEventArgs e)
        {
            // No profiles opens the profile editor and exactly one is selected at once. In both
            // cases there is nothing to choose, so the window closes at once and keeps that page.
            patientService = new PatientService();
            List<Patient> lstPatient = patientService.SelectPatientFullName();
            // A null list is handled the same way as an empty one.
            if (lstPatient == null || lstPatient.Count == 0)
            {
                ucUserProfileTabControl nextPage = new ucUserProfileTabControl();
                NavigateToPage(nextPage);
                this.Closing -= chSelectUser_Closing;
                this.Close();
            }
            else if (lstPatient.Count == 1)
            {
                // The single profile's ID is stored before the home page is created and before the
                // window closes.
                GeneralDeclaration.currentSelectedPatientId  = lstPatient.ElementAt(0).PatientID;
                ucHomePage homePage = new ucHomePage();
                NavigateToPage(homePage);
                this.Closing -= chSelectUser_Closing;
                this.Close();
            }
            else
            {
                int rowDefCount = 0, colDefCount = 0;

                // Clearing the children first means a repeated load starts from an empty grid of
                // tiles.
                userGrid.Children.Clear();
                foreach (Patient model in lstPatient)
                {
                    RowDefinition rowDef = new RowDefinition();
                    userGrid.RowDefinitions.Add(rowDef);
                    // A row 47 units high is added for every patient.
                    rowDef.Height = new GridLength(47);
                    TextBlock txtblock = new TextBlock();
                    txtblock.Margin = new Thickness(3, 0, 0, 0);
                    // Names over 35 characters are cut to their first 35 followed by two dots, so
                    // a 40-character name shows 35 characters and ".."; shorter names are shown
                    // whole.
                    txtblock.Text = model.FullName.Length > 35 ? model.FullName.Substring(0, 35) + ".." : model.FullName;
                    txtblock.Style = Application.Current.Resources["TextNormal"] as Style;

                    Image myImage = new Image();
                    BitmapImage myBitmapImage = new BitmapImage();
                    myBitmapImage.BeginInit();
                    // The arrow icon is loaded from a relative resource path and sized 15 by 15,
                    // to the left of the name.
                    myBitmapImage.UriSource = new Uri(@"/Images/icon_arrow.png", UriKind.Relative);
                    myBitmapImage.EndInit();
                    myImage.Margin = new Thickness(8, 0, 3, 0);
                    myImage.Source = myBitmapImage;
                    myImage.Height = 15;
                    myImage.Width = 15;
                    myImage.VerticalAlignment = VerticalAlignment.Stretch;
                    myImage.HorizontalAlignment = HorizontalAlignment.Left;


                    Border aBorder = new Border();
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    sp.HorizontalAlignment = HorizontalAlignment.Left;
                    sp.VerticalAlignment = VerticalAlignment.Center;
                    sp.MinWidth = 120;
                    sp.Children.Add(myImage);
                    sp.Children.Add(txtblock);
                    aBorder.Style = Application.Current.Resources["BorderStyle"] as Style;
                    aBorder.Child = sp;
                    aBorder.MouseLeftButtonUp += new MouseButtonEventHandler(userBorder_MouseLeftButtonUp);
                    // The tag carries the PatientID so the click handler can look the patient up
                    // again.
                    aBorder.Tag = model.PatientID;

                    // Tiles alternate columns: when the column counter is even it is reset to 0
                    // and a new row starts. With three patients, the first goes to row 0 column 0,
                    // the second to row 0 column 1, and the third to row 1 column 0. Left tiles
                    // get a left margin of 10, right tiles none.
                    if (colDefCount % 2 == 0)
                    {
                        colDefCount = 0;
                        ++rowDefCount;
                        aBorder.Margin = new Thickness(10, 10, 10, 0);
                    }
                    else
                    {
                        aBorder.Margin = new Thickness(0, 10, 10, 0);
                    }
                    // rowDefCount is one ahead of the zero-based row index, because it was
                    // incremented when the row started.
                    Grid.SetRow(aBorder, rowDefCount - 1);
                    Grid.SetColumn(aBorder, colDefCount);
                    userGrid.Children.Add(aBorder);
                    colDefCount++;
                }
            }
        }
        #endregion

        #region User Border Select Event ...
        void userBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            patientService = new PatientService();
            Border userBorder = sender as Border;
            int userId = Convert.ToInt32(userBorder.Tag);
            // IsSelectUser is set before the password prompt and stays set even if that prompt is
            // abandoned.
            GeneralDeclaration.IsSelectUser = true;
            Patient selectedUser = patientService.SelectPatientByID(userId);
            // Only profiles with a stored password go through chUserCredentials; when it leaves
            // validPassword false, the handler returns and this window stays open for another
            // choice.
            if (!String.IsNullOrEmpty(selectedUser.Password))
            {
                chUserCredentials credentials = new chUserCredentials();
                credentials.password = selectedUser.Password;
                credentials.userName = selectedUser.FullName;
                credentials.ShowDialog();
                if (!credentials.validPassword)
                    return;
            }
            // The choice is written to GeneralDeclaration before DialogResult is set, because
            // setting it closes the window and the Closing handler then builds the home page.
            GeneralDeclaration.alreadySavedPassword = true;
            GeneralDeclaration.currentSelectedPatientId = userId;
            GeneralDeclaration.currentPatientDetails = selectedUser;
            this.DialogResult = false;
        }
        #endregion

        public void NavigateToPage(UserControl objUsercontrol)
        {
            // The tab category is reset to NONE before the page is placed, and the new control
            // replaces whatever the border held.
            GeneralDeclaration.currentSelectedTabCategory = Core.Enums.TabControlCatagory.NONE;
            App.MainPageNavigationBorder.Child = objUsercontrol;
        }
    }
}
