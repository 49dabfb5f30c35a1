/*
 * Lets the user choose Celsius or Fahrenheit for the current patient's temperature settings.
 * Loading sets the two radio buttons from GeneralDeclaration.TemperatureSettingsForCurrentUser.
 * Saving first checks that one button is selected. It then copies the stored record with the
 * chosen unit and a new update source and sends it to TemperatureService. Next it reloads settings
 * for all users and for the current patient, then fills the page again. AskUserToDiscardChange
 * compares the buttons with the stored unit so navigation can be held back while an edit is
 * unsaved.
 */
using MilaBex.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using MilaBex.Core.Entity;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    public partial class ucTemperatureSetting : UserControl
    {
        #region Private variables
        PatientService patientService;
        TemperatureService temperatureService;

        #endregion

        #region Page variables
        readonly List<int> isDefault = new List<int>();
        readonly IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        /// <summary>
        /// Built by ValidateControls and shown by SaveData as a warning when validation fails.
        /// </summary>
        string validationMessage = string.Empty;

        public bool pageLoadComplete = false;
        #endregion

        #region Constructors
        public ucTemperatureSetting()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucTemperatureSetting_Loaded);
        }

        private void ucTemperatureSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The page is filled only when temperature is the selected settings item or the
            // temperature tab is active in the profile tab control. Otherwise the radio buttons
            // keep whatever state they had.
            if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.TemperatureSetting)
                DoPageLoad();
            else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsSelectedTab.Temperature)//temperature setting tabitem
            {
                DoPageLoad();
            }

            // Registers this control as App.temperatureSettings on every load, even when the page
            // was not filled.
            if (sender != null)
                App.temperatureSettings = sender as ucTemperatureSetting;
        }

        /// <summary>
        /// Public so that SaveData, reset and outside callers can rebuild the page from the cached
        /// settings. It also registers this control as App's current page.
        /// </summary>
        public void DoPageLoad()
        {
            isDefault.Clear();
            dictionaryComboBox.Clear();
            patientService = new PatientService();

            FillTemperatureSettings();

            App.SetCurrentPage(PageType.UserControl, this);
        }

        /// <summary>
        /// fill temperature settings for current user
        /// </summary> 
        private void FillTemperatureSettings()
        {
            // With no cached settings neither radio button is touched. Any stored unit other than
            // Celsius is shown as Fahrenheit.
            if (GeneralDeclaration.TemperatureSettingsForCurrentUser != null)
            {
                if (GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (short)TemperatureUnit.Celsius)
                {
                    rdCelsius.IsChecked = true;
                }
                else
                {
                    rdFahrenheit.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Returns true only after validation passes and the update call returns. With
        /// isRestoreSettings true, the default unit overrides the radio selection and the success
        /// message is skipped, so the restore handler can show its own.
        /// </summary>
        public bool SaveData(bool isRestoreSettings = false)
        {
            bool isSaveSuccess = false;

            if (ValidateControls())
            {
                TemperatureSettings temperatureSettings = new TemperatureSettings();
                temperatureSettings = GetTemperatureSettingsToSave();

                temperatureService = new TemperatureService();

                if (isRestoreSettings)
                {
                    // Restore writes the default unit no matter which button is checked.
                    temperatureSettings.TemperatureUnit = GeneralMethods.GetDefaultTemperatureUnit();
                }

                temperatureService.UpdateTemperatureSettings(temperatureSettings);

                if (!isRestoreSettings)
                {
                    App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());
                }

                // The cached settings are refreshed for all users and then for the current
                // patient. This order lets DoPageLoad read the saved unit rather than the old one.
                HelperClasses.HelperClass helperClass = new HelperClasses.HelperClass();
                helperClass.SelectSettingsForAllUsers();

                GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);

                DoPageLoad();
                isSaveSuccess = true;
            }
            else
            {
                // Failing validation saves nothing and returns false.
                App.ShowWarningMsg(validationMessage);
            }

            return isSaveSuccess;
        }

        /// <summary>
        /// returns TemperatureSettings entity to be saved
        /// </summary>
        private TemperatureSettings GetTemperatureSettingsToSave()
        {
            // Starts from the cached record so the ID, patient and GlobalTime are kept, which
            // means the cached settings must not be null here. The unit copied at this point is
            // always replaced below. UpdatedSource combines the PC prefix, the release version,
            // the patient's device id and the previous source.
            TemperatureSettings temperatureSettings = new TemperatureSettings
            {
                TemperatureSettingsID = GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureSettingsID,
                PatientId = GeneralDeclaration.TemperatureSettingsForCurrentUser.PatientId,
                TemperatureUnit = GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit,
                GlobalTime = GeneralDeclaration.TemperatureSettingsForCurrentUser.GlobalTime,
                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, GeneralDeclaration.TemperatureSettingsForCurrentUser.Source)
            };

            // A Celsius button that is unchecked or null yields Fahrenheit, so the result depends
            // on ValidateControls having seen one button checked.
            if (rdCelsius.IsChecked.GetValueOrDefault() && rdCelsius.IsChecked.HasValue)
            {
                temperatureSettings.TemperatureUnit = (int)TemperatureUnit.Celsius;
            }
            else
            {
                temperatureSettings.TemperatureUnit = (int)TemperatureUnit.Fahrenheit;
            }

            return temperatureSettings;
        }

        /// <summary>
        /// validates whether temperature unit is set or not
        /// </summary>
        private bool ValidateControls()
        {
            // The message is reset on each call so that text from earlier failures does not build
            // up.
            validationMessage = string.Empty;

            // The unit label counts as a missing field only when both buttons are explicitly
            // false. A null IsChecked does not compare equal to false.
            if (rdCelsius.IsChecked == false && rdFahrenheit.IsChecked == false)
                validationMessage = validationMessage + "\n" + txtblkTemperatureUnit.Text;

            //return if any fields are not set
            if (!validationMessage.Trim().Equals(string.Empty))
            {
                // Example: with nothing selected, the message becomes the FieldsRequired resource,
                // then a newline, the label text and a final newline.
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
                return false;
            }

            return true;
        }


        /// <summary>
        /// Show confirmation msg to user that data in current page is not saved
        /// If user clicks on OK, data is not saved and we navigate to other settings
        /// If user clicks on NO, we dont continue the navigation
        /// </summary>
        /// <param name="showConfirmationMsg"></param>
        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            // Returns true when navigation may continue, either because the unit is unchanged or
            // because the user agrees to discard the change. When there is a change and
            // showConfirmationMsg is false, it returns false without asking.
            bool hasChanges = false;

            // A change means the stored unit is Celsius with Fahrenheit checked, or the reverse.
            // IsChecked must be non-null here because .Value is read.
            if (GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureUnit.Celsius && rdFahrenheit.IsChecked.Value)
            {
                hasChanges = true;
            }
            else if (GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureUnit.Fahrenheit && rdCelsius.IsChecked.Value)
            {
                hasChanges = true;
            }

            if (hasChanges)
            {
                if (showConfirmationMsg)
                {
                    // The confirmation text is a template whose [val] and [val1] placeholders are
                    // replaced before it is shown.
                    string discardChangeConfirmationMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    discardChangeConfirmationMessage = discardChangeConfirmationMessage.Replace("[val]", Application.Current.Resources["UserProfileTabControl_TB_BPSetting"].ToString());
                    discardChangeConfirmationMessage = discardChangeConfirmationMessage.Replace("[val1]", "\n");

                    // Answering no keeps the user on this page with the edit intact.
                    bool response = App.ShowYesNoMsg(discardChangeConfirmationMessage, "");
                    if (!response)
                    {
                        return false;//return and wait for user input
                    }
                }
                else
                {
                    return false; //dont proceed with further steps
                }
            }

            return true;//proceed with further steps
        }

        #endregion

        #region Events

        /// <summary>
        /// Call To Save data
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The normal save path, which shows both the validation warning and the success
            // message.
            SaveData(false);
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // App.CheckForChanges decides whether the form may be reset. Only then are the buttons
            // refilled from the cached settings.
            var isFormReset = App.CheckForChanges(true);
            if (isFormReset)
                DoPageLoad();
        }

            /// <summary>
            /// This is called on click of restore default settings
            /// </summary>
            private void btnRestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            bool isConfirmed = false;

            isConfirmed = App.ShowYesNoMsg(Application.Current.Resources["AskForResetTemperatureSettings"].ToString(), "");
            if (isConfirmed)
            {
                // The buttons are set to the default first so that the page matches the unit
                // SaveData(true) writes.
                if (GeneralMethods.GetDefaultTemperatureUnit() == (int)TemperatureUnit.Fahrenheit)
                {
                    rdFahrenheit.IsChecked = true;
                }
                else
                {
                    rdCelsius.IsChecked = true;
                }

                SaveData(true);
                // Shown after SaveData returns, in place of the save message that restore mode
                // suppresses.
                App.ShowOkMsg(Application.Current.Resources["TemperatureSettingRestoreSuccess"].ToString());
            }
        }

        #endregion
    }
}
