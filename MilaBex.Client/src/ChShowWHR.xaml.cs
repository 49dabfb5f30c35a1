#region USINGS and REFERENCES
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#endregion

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ChShowWHR.xaml
    /// </summary>
    public partial class chShowWHR : Window
    {
        #region PRIVATE MEMBER DECLARATION
        private chAddEditWHR addWHR;
        private BackgroundWorker fillWHRWorker;
        private BackgroundWorker deleteWHRWorker;
        private ScaleMeasurementService WHRService;
        private UserWHRManagement userWHRManagement;
        private RoutedEventHandler rd;
        private List<UserWHRManagement> whrToDelete;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor method
        /// </summary>
        public chShowWHR()
        {
            InitializeComponent();
            try
            {
                // If setting the owner fails, the dialog still opens, just without an owner.
                // CenterOwner placement then has nothing to center on.
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            {

            }
            this.Loaded += chShowWHR_Loaded;
            fillWHRWorker = new BackgroundWorker();
            fillWHRWorker.DoWork += fillWHRWorker_DoWork;
            fillWHRWorker.RunWorkerCompleted += fillWHRWorker_RunWorkerCompleted;
            deleteWHRWorker = new BackgroundWorker();
            deleteWHRWorker.DoWork += deleteWHRWorker_DoWork;
            deleteWHRWorker.RunWorkerCompleted += deleteWHRWorker_RunWorkerCompleted;
        }
        #endregion

        #region EVENT HANDLERS

        private bool IsListUpdated = false;
        /// <summary>
        /// Raised on closing when the list has been changed
        /// </summary>
        public event RoutedEventHandler OnUpdate
        {
            // The event stores its handlers in the private delegate rd, which Window_Closing
            // invokes.
            add { rd += value; }
            remove { rd -= value; }
        }

        /// <summary>
        /// Form loaded event handler, loads the grid and sets the column headers for the unit system
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chShowWHR_Loaded(object sender, RoutedEventArgs e)
        {
            SearchWHR();
            // The settings comparison picks inch or centimetre headers. GetWHRValues uses the same
            // comparison to pick the inch or cm values, so headers and values agree.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                dgWaistCircumference.Header = Application.Current.Resources["Scale_DG_WaistCircumferenceInch"].ToString();
                dgHipCircumference.Header = Application.Current.Resources["Scale_DG_HipCircumferenceInch"].ToString();
            }
            else
            {
                dgWaistCircumference.Header = Application.Current.Resources["Scale_DG_WaistCircumference"].ToString();
                dgHipCircumference.Header = Application.Current.Resources["Scale_DG_HipCircumference"].ToString();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Subscribers get one notification when the dialog closes, and only if an insert or
            // delete happened. Sender and args are null.
            if (IsListUpdated)
                if (rd != null)
                    rd(null, null);
        }

        /// <summary>
        /// Add icon left mouse button event handler
        /// to open dialog for add mode.
        /// A new WHR instance will be passed to the form for insert.
        /// </summary>
        /// <param name="sender">Linked control</param>
        /// <param name="e">Mouse button event arguments</param>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            addWHR = new chAddEditWHR();
            addWHR.userWHRManagement = new UserWHRManagement();
            addWHR.userWHRManagement.IsAddMode = true;
            // For new entries, a refresh and the update flag depend on the add dialog raising
            // OnInsert.
            addWHR.OnInsert += addWHR_OnInsert;
            addWHR.ShowDialog();
        }

        /// <summary>
        /// Mouse enter event handler, to change cursor to hand.
        /// </summary>
        /// <param name="sender">Linked control</param>
        /// <param name="e">Mouse event arguments</param>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Mouse leave event handler to set cursor to old state (arrow)
        /// </summary>
        /// <param name="sender">Linked control</param>
        /// <param name="e">Mouse event arguments</param>
        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Left moust button event handler for delete mode.
        /// </summary>
        /// <param name="sender">Linked control</param>
        /// <param name="e">Mouse button event arguments</param>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<UserWHRManagement> data = dgWHR.ItemsSource as List<UserWHRManagement>;
                if (data != null)
                {
                    // Only UserWHRId and UpdatedSource are copied into the delete items. The
                    // source string combines the app prefix, the release version, the patient's
                    // device id and the row's own Source.
                    whrToDelete = (from userQuery in data
                                   where userQuery.IsChecked == true
                                  select new UserWHRManagement
                                  {
                                      UserWHRId = userQuery.UserWHRId,
                                      UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                       GeneralDeclaration.currentPatientDetails.DeviceId, userQuery.Source)

                                  }).ToList();
                    // An empty selection only shows a warning, and no worker is started.
                    if (whrToDelete.Count < 1)
                        App.ShowWarningMsg(Application.Current.Resources["SelectWHRWarning"].ToString());
                    else
                    {
                        bool answer = App.ShowYesNoMsg(Application.Current.Resources["ConfirmWHRDelete"].ToString(), "");
                        if (answer)
                        {
                            // Both the busy indicator and the delete run are started only after
                            // the user confirms with Yes.
                            App.ShowHideBusyIndicator(true);
                            deleteWHRWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["NoWHRFoundToDelete"].ToString());
                // The cursor is reset here because the message boxes take focus, and the matching
                // MouseLeave may never fire.
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// To handle SelectionChanged event,
        /// assign data grid selected item to userWHRManagement variable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgWHR_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                userWHRManagement = dgWHR.SelectedItem as UserWHRManagement;
                // This sets a flag shared across the app. It is not reset here.
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// To handle checked event, of header check box for select all option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            List<UserWHRManagement> whrList = dgWHR.ItemsSource as List<UserWHRManagement>;
            List<UserWHRManagement> finalList = new List<UserWHRManagement>();
            UserWHRManagement temp = null;
            if (whrList != null)
            {
                foreach (UserWHRManagement whr in whrList)
                {
                    temp = new UserWHRManagement();
                    // The flag is set on the existing row objects. The new UserWHRManagement
                    // created just above is discarded.
                    whr.IsChecked = true;
                    temp = whr;
                    finalList.Add(temp);
                }
                // Rows have no change notification here, so resetting ItemsSource is what makes
                // the checkboxes redraw.
                dgWHR.ItemsSource = null;
                dgWHR.ItemsSource = finalList;
            }
        }

        /// <summary>
        /// To handle Unchecked event, of header check box for select all option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            List<UserWHRManagement> whrList = dgWHR.ItemsSource as List<UserWHRManagement>;
            List<UserWHRManagement> finalList = new List<UserWHRManagement>();
            UserWHRManagement temp = null;
            if (whrList != null)
            {
                foreach (UserWHRManagement whr in whrList)
                {
                    temp = new UserWHRManagement();
                    whr.IsChecked = false;
                    temp = whr;
                    finalList.Add(temp);
                }
                // Unchecking the header is done the same way as checking it: rebind after every
                // row flag has been cleared.
                dgWHR.ItemsSource = null;
                dgWHR.ItemsSource = finalList;
            }
        }

        /// <summary>
        /// Open a dialog box for view WHR details
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // userWHRManagement is the last row selected. A double click after the list reloads
            // can still open that older row object.
            if (userWHRManagement != null)
            {
                addWHR = new chAddEditWHR();
                // The selected row object is handed to the edit dialog directly. Changes made
                // there apply to it before SearchWHR reloads the list.
                userWHRManagement.IsAddMode = false;
                addWHR.userWHRManagement = userWHRManagement;
                addWHR.ShowDialog();
                // The list is reloaded after any view/edit, but IsListUpdated is not set. Because
                // of that, edits alone do not raise OnUpdate on close.
                SearchWHR();
            }
        }

        /// <summary>
        /// To Handle RunWorkerCompleted event of fillWHRWorker
        /// In this worker setting the searched result to grid source
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fillWHRWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // RunWorkerCompleted already runs on the UI thread, so this queues the grid update
                // rather than switching threads. If DoWork caught an exception, e.Result is null
                // and the grid shows the "no data" message.
                this.Dispatcher.BeginInvoke(new Action<List<UserWHRManagement>>(UpdateWHRgridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        ///  To get the WHR values of the patient
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fillWHRWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker thread starts with the default culture, so it gets the app's startup
                // culture before formatting dates.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = GetWHRValues();
            }
            catch (Exception ex)
            {
                // Errors are logged, and e.Result stays null.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Run Worker Completed Event Handler for Delete WHR background worker.
        /// </summary>
        /// <param name="sender">Linked control. In this case background worker currently in running state</param>
        /// <param name="e">Background worker event arguments</param>
        private void deleteWHRWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);
            if (e.Error != null)
            {
                GeneralMethods.HandleError(e.Error);
                return;
            }
            // whrToDelete is the snapshot built when delete was confirmed. It is only used to pick
            // the singular or plural message; e.Result holds the count the service reports.
            if (whrToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            SearchWHR();
            // Deleting marks the list as changed whatever count the service returned.
            IsListUpdated = true;
        }

        /// <summary>
        /// Do Work Event Handler for Delete WHR background worker.
        /// </summary>
        /// <param name="sender">Linked control. In this case background worker currently in running state</param>
        /// <param name="e">Background worker event arguments</param>
        private void deleteWHRWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            WHRService = new ScaleMeasurementService();
            // The service receives copies carrying only the id and an updated source string. The
            // checked grid rows themselves are not passed.
            e.Result = WHRService.DeleteUserWHRList(whrToDelete).ToString();
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// To search WHR values to bind to grid
        /// </summary>
        private void SearchWHR()
        {
            // The load is skipped while any busy indicator is showing, including one raised
            // elsewhere in the app. A second RunWorkerAsync on a busy worker would throw, and this
            // check keeps that from happening. As a result, a refresh requested during another
            // busy operation is dropped.
            if (!App.busyIndicator.IsBusy)
            {
                App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                App.ShowHideBusyIndicator(true);
                // Add and delete stay disabled until UpdateWHRgridSource runs. That keeps delete
                // from acting on a list that is being replaced.
                imgAdd.IsEnabled = false;
                imgDelete.IsEnabled = false;
                fillWHRWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// To get the WHR list
        /// </summary>
        /// <returns>WHR list for the patient</returns>
        public List<UserWHRManagement> GetWHRValues()
        {
            List<UserWHRManagement> whrValues = new List<UserWHRManagement>();
            ScaleMeasurementService scaleMeasurementsService = new ScaleMeasurementService();
            whrValues = scaleMeasurementsService.GetUserWHRByPatientId(GeneralDeclaration.currentSelectedPatientId);
            if (whrValues != null && whrValues.Count > 0)
            {
                foreach (UserWHRManagement whr in whrValues)
                {

                    whr.MeasurementDateString = whr.MeasurementDate.ToShortDateString();
                    // A record with no time gets an empty time string. The time is
                    // always formatted with the English culture, while the sizes use the app
                    // culture.
                    whr.MeasurementTimeString = whr.MeasurementTime.HasValue ? whr.MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) : string.Empty;
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    {
                        // "N0" rounds to whole units. For example, 33.6 inches displays as "34".
                        // The ratio keeps two decimals ("N2"), so 0.8456 becomes "0.85".
                        whr.HipCircumferenceDisplayString = whr.HipCircumferenceInches.ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                        whr.WaistCircumferenceDisplayString = whr.WaistCircumferenceInches.ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                    }
                    else
                    {
                        whr.HipCircumferenceDisplayString = whr.HipCircumferenceCm.ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                        whr.WaistCircumferenceDisplayString = whr.WaistCircumferenceCm.ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                    }
                     
                    whr.WHRString = whr.WHR.ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);

                    // Every reload clears the row checkboxes, so a selection does not survive a
                    // refresh.
                    whr.IsChecked = false;
                }
                return whrValues;
            }
            else
                return null;
        }

        /// <summary>
        /// To set the WHR list to grid source
        /// </summary>
        /// <param name="WHRs">WHR list</param>
        public void UpdateWHRgridSource(List<UserWHRManagement> WHRs)
        {
            // Clearing ItemsSource first makes the grid rebind even when it receives the same list
            // instance.
            dgWHR.ItemsSource = null;
            if (WHRs != null && WHRs.Count > 0)
            {
                dgWHR.Visibility = Visibility.Visible;
                stkCount.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Hidden;
                dgWHR.ItemsSource = WHRs;
                txtblkCount.Text = WHRs.Count.ToString();
            }
            else
            {
                dgWHR.Visibility = Visibility.Hidden;
                stkCount.Visibility = Visibility.Hidden;
                lblMsg.Visibility = Visibility.Visible;
                txtblkCount.Text = "0";
            }
            // The indicator is hidden only if it is still showing, so it is never toggled off
            // twice.
            if (App.busyIndicator.IsBusy)
                App.ShowHideBusyIndicator(false);
            imgAdd.IsEnabled = true;
            imgDelete.IsEnabled = true;
        }

        private void addWHR_OnInsert(object sender, RoutedEventArgs e)
        {
            // The reload may be skipped if the busy indicator is up, but the change flag is still
            // set.
            SearchWHR();
            IsListUpdated = true;
        }
        #endregion   
    }
}
