/*
 * Backs up and restores the local Access database behind a WPF window, either whole or for one
 * patient, using .evmeria files picked through Desktop file dialogs. Backups run on the UI thread:
 * the live database file is copied to the chosen path, and for one patient the copy is then
 * trimmed through PatientService. Restores first check the chosen file and ask the user, then
 * store the path, mode and patient names in fields and start a BackgroundWorker. The worker's
 * DoMigration deauthorizes HealthVault records and deletes the data being replaced, then imports
 * the backup into the live database. Its completion handler either reports the error or restarts
 * the application.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using DataMigration;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chBackupRestoreData.xaml
    /// </summary>
    public partial class chBackupRestoreData : Window
    {
        /// <summary>
        /// Kept as fields because OpenDialog and SaveDialog return only the dialog result; callers
        /// read FileName from these after the call returns.
        /// </summary>
        OpenFileDialog openFileDialog;
        SaveFileDialog saveFileDialog;
        /// <summary>
        /// Created anew for each password check in the single-patient restore; its validPassword
        /// flag is read after the modal dialog closes.
        /// </summary>
        public chUserCredentials userCredentials;
        /// <summary>
        /// Created once in the constructor and reused for every restore; DoWork and
        /// RunWorkerCompleted are wired there.
        /// </summary>
        BackgroundWorker dataMigrationWorker;
        /// <summary>
        /// Written on the UI thread just before RunWorkerAsync and read in DoWork, which passes
        /// both values to DoMigration.
        /// </summary>
        string sourcePath = string.Empty;
        string migrationMode = string.Empty;
        /// <summary>
        /// Read by DoMigration in single-user mode to find the HealthVault record and the existing
        /// patient rows to delete; set only in the restore branches that match a named patient.
        /// </summary>
        string firstName = string.Empty;
        string lastName = string.Empty;
        public chBackupRestoreData()
        {
            // The window is owned by the application's main window.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            // The worker's handlers are attached once here, so each later RunWorkerAsync reuses
            // the same DoWork and completion logic.
            dataMigrationWorker = new BackgroundWorker();
            dataMigrationWorker.DoWork += new DoWorkEventHandler(dataMigrationWorker_DoWork);
            dataMigrationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataMigrationWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread after DoMigration returns or throws. An exception from the worker
        /// is shown and the program keeps running; otherwise the application shuts down and
        /// restarts here, so a restore that ran ends in a restart; clearing
        /// quitApplicationFromMainForm first keeps the main form's quit handling from interfering
        /// with that shutdown.
        /// </summary>
        private void dataMigrationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The busy indicator is cleared before either branch, so it is gone whether the error
            // is shown or the restart begins.
            dataMigrationBusyIndicator.IsBusy = false;
            if (e.Error != null)
            {
                GeneralMethods.HandleError(e.Error);
                return;
            }
            App.ShowOkMsg(Application.Current.Resources["CloseMessage"].ToString());
            GeneralDeclaration.quitApplicationFromMainForm = false;
            Application.Current.Shutdown();
            System.Windows.Forms.Application.Restart();
        }

        private void dataMigrationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; an exception thrown by DoMigration reaches
            // RunWorkerCompleted as e.Error.
            DoMigration(sourcePath, migrationMode);
        }

        /// <summary>
        /// Full backup: copies the whole live database file to a user-chosen .evmeria path, after
        /// an optional warning about pending synchronization data.
        /// </summary>
        private void hypbkpSystemData_Click(object sender, RoutedEventArgs e)
        {
            // If any online user has queued synchronization data, the user is asked whether to go
            // on; answering no skips the backup entirely.
            bool IsQueueHasdata = new SynchronizationService().IsAnyOnlineUserhaveSynchronizationQueuedata();
            bool process = true;
            if (IsQueueHasdata)
            {
                process = App.ShowYesNoMsg(Application.Current.Resources["BackUpAndRestore_BackupSynchronnizeMessage"].ToString(), "");
            }
            if (process)
            {
                // The synchronization queue is cleared with argument 0 before the save dialog
                // opens, so the queue is emptied even if the user then cancels the dialog.
                new SynchronizationService().DeleteSynchronizationQueueTable(0);
                var dialog = SaveDialog("Evmeria");
                if (dialog == true)
                {
                    string SaveFileName = saveFileDialog.FileName;
                    string dataSource = GeneralDeclaration.LocalApplicationDataPath + @"Database\Evmeria.mdb";
                    if (File.Exists(dataSource))
                    {
                        // Overwrite is true, so choosing an existing file replaces it instead of
                        // throwing.
                        System.IO.File.Copy(dataSource, SaveFileName, true);
                        App.ShowOkMsg(Application.Current.Resources["BackUpOfSystemSuccessful"].ToString());
                    }
                    else
                    {
                        // Reached when the live database file is missing; nothing is written.
                        App.ShowErrorMsg(Application.Current.Resources["BackUpError"].ToString(), "");
                    }
                }
            }
        }

        /// <summary>
        /// Single-patient backup: copies the whole database to the chosen path, then hands the
        /// copy's path and the selected patient id to DeleteDataForBackUp, so that call works on
        /// the copy and not on the live file.
        /// </summary>
        private void hypbkpSingleData_Click(object sender, RoutedEventArgs e)
        {
            // Only online patients are checked for queued synchronization data; for others process
            // stays true and no prompt appears.
            bool isOnlineUser = new PatientService().IsPatientOnlineUser(GeneralDeclaration.currentSelectedPatientId);
            bool process = true;
            if (isOnlineUser)
            {
                bool IsQueueHasdata = new SynchronizationService().IsSynchronizationQueueHasdata(GeneralDeclaration.currentSelectedPatientId);
                if (IsQueueHasdata)
                {
                    process = App.ShowYesNoMsg(Application.Current.Resources["BackUpAndRestore_BackupSynchronnizeMessage"].ToString(), "");
                }
            }
            if (process)
            {
                // A patient must be selected in the header combo; without one the user is told to
                // select a patient and nothing is deleted or saved.
                if (App.ucHeader.cmbPatientName.SelectedValue != null)
                {
					new SynchronizationService().DeleteSynchronizationQueueTable(GeneralDeclaration.currentSelectedPatientId);
					// The default name is the patient's full name plus day, month and year without
					// zero padding, for example First Last_5_3_ followed by the year.
					var dialog = SaveDialog(GeneralDeclaration.currentPatientDetails.FirstName + " " + GeneralDeclaration.currentPatientDetails.LastName + "_" + DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year);
                    if (dialog == true)
                    {
                        string SaveFileName = saveFileDialog.FileName;
                        string dataSource = GeneralDeclaration.LocalApplicationDataPath + @"Database\Evmeria.mdb";
                        if (File.Exists(dataSource))
                        {
                            // The full database is copied first; DeleteDataForBackUp then operates
                            // only on SaveFileName, the copy.
                            System.IO.File.Copy(dataSource, SaveFileName, true);
                            var service = new MilaBex.Service.PatientService();
                            service.DeleteDataForBackUp(GeneralDeclaration.currentSelectedPatientId, SaveFileName);
                            App.ShowOkMsg(Application.Current.Resources["BackUpOfSingleUserSuccessful"].ToString());
                        }
                        else
                        {
                            App.ShowErrorMsg(Application.Current.Resources["BackUpError"].ToString(), "");
                        }
                    }
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["SelectUserForBackUp"].ToString());
                }
            }
        }

        /// <summary>
        /// Full restore: after the user picks a file and confirms, the worker runs DoMigration in
        /// RestoreApplication mode and the application restarts when it finishes.
        /// </summary>
        private void hyprstSystemData_Click(object sender, RoutedEventArgs e)
        {
            var dialog = OpenDialog("Evmeria");
            bool IsUSCloud = GeneralDeclaration.isUSCloud;
            // FileName is read right after the dialog closes; it is used only on the paths where
            // the dialog returned true.
            sourcePath = openFileDialog.FileName;
            // When isUSCloud is set, the IsValidBackupToRestore check is skipped and only the
            // confirmation prompt remains.
            if (!IsUSCloud)
            {
                if (dialog == true)
                {
                    if (new HelperClass().IsValidBackupToRestore(sourcePath))
                    {
                        if (App.ShowYesNoMsg(Application.Current.Resources["RestoreDataMessage"].ToString(), ""))
                        {
                            // The mode is set before RunWorkerAsync because DoWork reads this
                            // field when it starts on the worker thread.
                            migrationMode = MigrationMode.RestoreApplication.ToString();
                            if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                            dataMigrationWorker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        App.ShowOkMsgWithHyperLink(Application.Current.Resources["InvalidBackupSelectedForRestore"].ToString());
                    }
                }
            }
            else
            {
                if (dialog == true)
                {
                    if (App.ShowYesNoMsg(Application.Current.Resources["RestoreDataMessage"].ToString(), ""))
                    {
                        migrationMode = MigrationMode.RestoreApplication.ToString();
                        if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                        dataMigrationWorker.RunWorkerAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Single-patient restore: reads the patient name stored in the chosen backup, decides
        /// whether it is new, the current patient or another patient, and starts the worker in
        /// SingleUserApplication mode once the user confirms and any password check passes.
        /// </summary>
        private void hyprstSingleData_Click(object sender, RoutedEventArgs e)
        {
            bool? dialog;
            if (GeneralDeclaration.currentPatientDetails != null)
            {
                dialog = OpenDialog(GeneralDeclaration.currentPatientDetails.FirstName + " " + GeneralDeclaration.currentPatientDetails.LastName + "_" + DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year);
            }
            else
            {
                // With no current patient, the suggested file name is the date alone, such as 5_3_
                // followed by the year.
                dialog = OpenDialog(DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year);
            }
            if (dialog == true)
            {
                sourcePath = openFileDialog.FileName;
                bool IsUSCloud = GeneralDeclaration.isUSCloud;
                // Both branches run the same name handling; the non-US-cloud branch first checks
                // the file with IsValidBackupToRestore.
                if (!IsUSCloud)
                {
                    if (new HelperClass().IsValidBackupToRestore(sourcePath))
                    {
                        migrationMode = MigrationMode.SingleUserApplication.ToString();
                        PatientService service = new PatientService();
                        // The result is handled in four cases: the text "Wrong Database." shows an
                        // error, empty restores as a new user, "-1" shows the BackUpDataProblem
                        // error, and any other value is a name with '#' between first and last
                        // name.
                        string userName = service.GetBackUpDataOfSingleUser(sourcePath);
                        if (userName.Equals("Wrong Database.", StringComparison.InvariantCultureIgnoreCase))
                        {
                            App.ShowErrorMsg(Application.Current.Resources["WrongDatabase"].ToString(), "");
                        }
                        else if (string.IsNullOrEmpty(userName))
                        {
                            // In the new-user case firstName and lastName are not assigned here
                            // before the worker starts.
                            if (App.ShowYesNoMsg(Application.Current.Resources["BackUpDataAsNewUser"].ToString(), ""))
                            {
                                if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                dataMigrationWorker.RunWorkerAsync();
                            }
                        }
                        else if (!userName.Equals("-1"))
                        {
                            // The match ignores case and turns '#' into a space, so a stored
                            // "first#last" matches a current patient named "First Last".
                            if (GeneralDeclaration.currentPatientDetails != null && (GeneralDeclaration.currentPatientDetails.FirstName + " " + GeneralDeclaration.currentPatientDetails.LastName).Equals(userName.Replace("#", " "), StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (App.ShowYesNoMsg(Application.Current.Resources["RestoreDataMessage"].ToString(), ""))
                                {
                                    // These fields let DoMigration find and remove the current
                                    // patient's existing data before the backup is imported.
                                    firstName = GeneralDeclaration.currentPatientDetails.FirstName;
                                    lastName = GeneralDeclaration.currentPatientDetails.LastName;
                                    if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                    dataMigrationWorker.RunWorkerAsync();
                                }
                            }
                            else
                            {
                                // The [User] placeholder in the resource text is replaced by the
                                // stored name with '#' shown as a space.
                                string msgStr = Application.Current.Resources["BackUpDataAsOtherUser"].ToString().Replace("[User]", userName.Replace("#", " "));
                                if (App.ShowYesNoMsg(msgStr, ""))
                                {
                                    // The first two parts of the split become the first and last
                                    // name; "First#Last" gives "First" and "Last".
                                    string[] otherUserName = userName.Split('#');
                                    var patients = new List<Patient>();
                                    // The patient list comes from the header combo's ItemsSource,
                                    // and the match on FullName below uses exact string equality,
                                    // unlike the case-insensitive check above.
                                    patients = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;
                                    var currentPatient = patients.Where(patient => patient.FullName == otherUserName[0] + " " + otherUserName[1]).FirstOrDefault();
                                    string CurrentPatientPassword = currentPatient != null ? currentPatient.Password : null;
                                    firstName = otherUserName[0];
                                    lastName = otherUserName[1];
                                    // A matching patient with a password must pass the credentials
                                    // dialog; with no match or an empty password the restore
                                    // starts without one.
                                    if (!string.IsNullOrEmpty(CurrentPatientPassword))
                                    {
                                        userCredentials = new chUserCredentials();
                                        userCredentials.password = CurrentPatientPassword;
                                        userCredentials.userName = currentPatient.FullName;
                                        // ShowDialog blocks until the credentials window closes,
                                        // so validPassword is final when read; if it is false
                                        // nothing happens and no message is shown.
                                        userCredentials.ShowDialog();
                                        if (userCredentials.validPassword)
                                        {
                                            if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                            dataMigrationWorker.RunWorkerAsync();
                                        }
                                    }
                                    else
                                    {
                                        if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                        dataMigrationWorker.RunWorkerAsync();
                                    }
                                }
                            }
                        }
                        else
                            App.ShowErrorMsg(Application.Current.Resources["BackUpDataProblem"].ToString(), "");
                    }
                    else
                    {
                        App.ShowOkMsgWithHyperLink(Application.Current.Resources["InvalidBackupSelectedForRestore"].ToString());
                    }
                }
                else
                {
                    // Same handling as the branch above, without the IsValidBackupToRestore check.
                    migrationMode = MigrationMode.SingleUserApplication.ToString();
                    PatientService service = new PatientService();
                    string userName = service.GetBackUpDataOfSingleUser(sourcePath);
                    if (userName.Equals("Wrong Database.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        App.ShowErrorMsg(Application.Current.Resources["WrongDatabase"].ToString(), "");
                    }
                    else if (string.IsNullOrEmpty(userName))
                    {
                        if (App.ShowYesNoMsg(Application.Current.Resources["BackUpDataAsNewUser"].ToString(), ""))
                        {
                            if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                            dataMigrationWorker.RunWorkerAsync();
                        }
                    }
                    else if (!userName.Equals("-1"))
                    {
                        if (GeneralDeclaration.currentPatientDetails != null && (GeneralDeclaration.currentPatientDetails.FirstName + " " + GeneralDeclaration.currentPatientDetails.LastName).Equals(userName.Replace("#", " "), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (App.ShowYesNoMsg(Application.Current.Resources["RestoreDataMessage"].ToString(), ""))
                            {
                                firstName = GeneralDeclaration.currentPatientDetails.FirstName;
                                lastName = GeneralDeclaration.currentPatientDetails.LastName;
                                if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                dataMigrationWorker.RunWorkerAsync();
                            }
                        }
                        else
                        {
                            string msgStr = Application.Current.Resources["BackUpDataAsOtherUser"].ToString().Replace("[User]", userName.Replace("#", " "));
                            if (App.ShowYesNoMsg(msgStr, ""))
                            {
                                string[] otherUserName = userName.Split('#');
                                var patients = new List<Patient>();
                                patients = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;
                                var currentPatient = patients.Where(patient => patient.FullName == otherUserName[0] + " " + otherUserName[1]).FirstOrDefault();
                                string CurrentPatientPassword = currentPatient != null ? currentPatient.Password : null;
                                firstName = otherUserName[0];
                                lastName = otherUserName[1];
                                if (!string.IsNullOrEmpty(CurrentPatientPassword))
                                {
                                    userCredentials = new chUserCredentials();
                                    userCredentials.password = CurrentPatientPassword;
                                    userCredentials.userName = currentPatient.FullName;
                                    userCredentials.ShowDialog();
                                    if (userCredentials.validPassword)
                                    {
                                        if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                        dataMigrationWorker.RunWorkerAsync();
                                    }
                                }
                                else
                                {
                                    if (!dataMigrationBusyIndicator.IsBusy) dataMigrationBusyIndicator.IsBusy = true;
                                    dataMigrationWorker.RunWorkerAsync();
                                }
                            }
                        }
                    }
                    else
                        App.ShowErrorMsg(Application.Current.Resources["BackUpDataProblem"].ToString(), "");
                }
            }
        }

        /// <summary>
        /// Do a restore operation
        /// </summary>
        public void DoMigration(string sourcePath, string migrationMode)
        {
            // Only the HealthVault deauthorization and the deletion of existing patient data are
            // inside this try; the import below runs even if they fail.
            try
            {
                // A new HealthVaultClient is stored in the shared GeneralDeclaration for each
                // restore, and the calls below use it.
                GeneralDeclaration.hvClientForCurrentUser = new HealthVaultClient();
                // The mode arrives as a string and is compared with the enum names; a string
                // matching neither mode skips straight to the import.
                if (migrationMode == MigrationMode.RestoreApplication.ToString())
                {
                    if (new HelperClass().IsConnectedToInternet())
                    {
                        // A full restore deauthorizes every stored HealthVault patient whose
                        // PersonId and RecordId are both non-empty, and only when an internet
                        // connection is found.
                        foreach (HVRequiredFields HVPatient in GeneralDeclaration.HVPatientDetails)
                        {
                            if (HVPatient.PersonId != Guid.Empty && HVPatient.RecordId != Guid.Empty)
                            {
                                GeneralDeclaration.hvClientForCurrentUser.DeAuthorizePerson(HVPatient.PersonId, HVPatient.RecordId);
                            }
                        }
                    }
                }
                else if (migrationMode == MigrationMode.SingleUserApplication.ToString())
                {
                    if (new HelperClass().IsConnectedToInternet())
                    {
                        PatientService service = new PatientService();
                        HVRequiredFields HVPatient = new HVRequiredFields();
                        // Single-user mode looks up the HealthVault record by the firstName and
                        // lastName fields that the UI set before starting the worker.
                        HVPatient = service.GetHealthVaultDataByFirstNameAndLastName(firstName, lastName);
                        if (HVPatient != null && HVPatient.PatientId > 0)
                        {
                            if (HVPatient.PersonId != Guid.Empty && HVPatient.RecordId != Guid.Empty)
                            {
                                GeneralDeclaration.hvClientForCurrentUser.DeAuthorizePerson(HVPatient.PersonId, HVPatient.RecordId);
                            }
                        }
                    }
                    // Deleting the existing patient rows happens whether or not the machine is
                    // online, and before the import, so the backup's rows replace them.
                    DeleteExistingDataByName(firstName, lastName);
                }
            }
            catch (Exception)
            {
                // Any exception above is swallowed after this call, and the import still runs.
                new HelperClass().CreateHealthVaultCertificateOnException();
            }

            string dataSource = GeneralDeclaration.LocalApplicationDataPath + @"Database\Evmeria.mdb";
            DataMigrationRepository dmService = new DataMigrationRepository();
            // The backup file is the source and the live database is the destination; an exception
            // thrown here is not caught and reaches RunWorkerCompleted as e.Error.
            dmService.ExportAccessData(GeneralDeclaration.UserMachineCultureInfo, sourcePath, dataSource, string.Empty, migrationMode);
        }

        /// <summary>
        /// Opens a dialog on the Desktop limited to .evmeria files and keeps it in openFileDialog
        /// so callers read FileName afterwards. Returns true only when a file was chosen.
        /// </summary>
        public bool? OpenDialog(string FileName)
        {
            openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            openFileDialog.FileName = FileName;
            openFileDialog.DefaultExt = ".evmeria";
            openFileDialog.Filter = "(*.evmeria)|*.evmeria";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            return openFileDialog.ShowDialog();
        }

        /// <summary>
        /// Mirrors OpenDialog for saving: a Desktop-based dialog limited to .evmeria, kept in
        /// saveFileDialog so callers read FileName after a true result.
        /// </summary>
        public bool? SaveDialog(string FileName)
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            saveFileDialog.FileName = FileName;
            saveFileDialog.DefaultExt = ".evmeria";
            saveFileDialog.Filter = "(*.evmeria)|*.evmeria";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            return saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// Called from DoMigration on the worker thread, inside its try, so a failure here is
        /// swallowed and the import still runs.
        /// </summary>
        public void DeleteExistingDataByName(string FirstName, string LastName)
        {
            PatientService service = new PatientService();
            service.DeletePatientForRestoreData(FirstName, LastName);
        }
    }
}
