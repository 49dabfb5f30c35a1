/*
 * A WPF settings window that shows the stored application settings, lets the user change language,
 * date, time and metric formats, automatic update checks and the HealthVault region, and saves
 * them. On load it registers itself as the current page, fills each combo from CommonService
 * lookups for the saved language, then applies the saved values from GeneralDeclaration.settings.
 * Choosing another language rebuilds the three format lists for that culture. Saving writes
 * through SettingsService. When both region URLs change, it also updates the stored URLs,
 * deauthorizes known patients, replaces the application certificate and reloads
 * GeneralDeclaration.onlineStorage. Closing without a save asks App.CheckForChanges, which can
 * cancel the close.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using Evmeria.Evmeria.RemoveHVCertificate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Data;
using System.ComponentModel;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chSettings.xaml
    /// </summary>
    public partial class chSettings : Window
    {
        #region Declaration

        /// <summary>
        /// Created in GetSettingsDetailsFromUserControl, which btnSave_Click calls before
        /// UpdateSettings, so it is set by the time it is used there.
        /// </summary>
        SettingsService settingService;
        /// <summary>
        /// Holds the settings built from the controls during the last save attempt.
        /// </summary>
        Settings settings = null;
        /// <summary>
        /// Copied from the saved settings in FillControls and written back into each built
        /// Settings, so UpdateSettings targets the same row.
        /// </summary>
        int currentSettingsId = 0;
        /// <summary>
        /// These four fields keep the latest lookup rows bound to each combo; each Fill method
        /// replaces its list.
        /// </summary>
        List<ComboBoxValues> dateFormat;
        List<ComboBoxValues> timeFormat;
        List<ComboBoxValues> metricFormat;
        List<ComboBoxValues> languages;
        RemoveHealthVaultCertificate removeHVCertificate = null;
        CommonService commonService = null;

        /// <summary>
        /// Set only after a successful save, so the Closing handler lets the window close without a
        /// change check.
        /// </summary>
        public bool isDataSaved = false;
        #endregion

        #region Constructor

        public chSettings()
        {
            // Owner is the main window. Loaded runs the data fill and Closing guards unsaved
            // edits.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chSettings_Loaded);
            this.Closing += chSettings_Closing;
        }

        private void chSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be set before DoPageLoad, which stores App.chSettings as the current page.
            App.chSettings = sender as chSettings;
            DoPageLoad();
        }

        private void chSettings_Closing(object sender, CancelEventArgs e)
        {
            // After a save, closing goes ahead without a prompt and the current page is reset to
            // None.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None);
                return;
            }
            else
            {
                // A false result keeps the window open through e.Cancel; any other result resets
                // the current page.
                bool isFormClosed = App.CheckForChanges(true);

                if (isFormClosed == false)
                {
                    e.Cancel = true;
                }
                else
                    App.SetCurrentPage(PageType.None);
            }
        }

        #endregion

        #region Event

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both URLs start empty, so if neither region button is checked the comparison
                // below is made against empty strings.
                HVOnlineStorage healthVaultURLs = new HVOnlineStorage();
                healthVaultURLs.HealthServiceURL = string.Empty;
                healthVaultURLs.ShellURL = string.Empty;

                PatientService pService = new PatientService();
                settings = GetSettingsDetailsFromUserControl();
                int rowAffected = settingService.UpdateSettings(settings);
                string DisplayMessage = string.Empty;
                bool isAllOkMsg = false;

                // UpdateSettings must report exactly one row; any other count shows a warning and
                // the window stays open.
                if (rowAffected == 1)
                {
                    //Will execute if HealthVault only if user has changed the region
                    if (rbHealthVaultDeutschlandUK.IsChecked.HasValue && rbHealthVaultDeutschlandUK.IsChecked.Value)
                    {
                        healthVaultURLs.ShellURL = GeneralDeclaration.healthVaultUKShellUrl;
                        healthVaultURLs.HealthServiceURL = GeneralDeclaration.healthVaultUKHealthServiceUrl;
                    }
                    else if (rbHealthVaultUS.IsChecked.HasValue && rbHealthVaultUS.IsChecked.Value)
                    {
                        healthVaultURLs.ShellURL = GeneralDeclaration.healthVaultUSShellUrl;
                        healthVaultURLs.HealthServiceURL = GeneralDeclaration.healthVaultUSHealthServiceUrl;
                    }

                    //Update HealthVaultUrl in Entity
                    if (GeneralDeclaration.onlineStorage.ShellURL != healthVaultURLs.ShellURL &&
                        GeneralDeclaration.onlineStorage.HealthServiceURL != healthVaultURLs.HealthServiceURL)
                    {
                        //Update ApplicationId and Deauthorize all the patients
                        int resultDeAuthorize = pService.UpdateHealthVaultURLsBasedOnSelectedRegion(healthVaultURLs);

                        if (resultDeAuthorize > 0)
                        {
                            // onlineStorage still holds the previous region here, because the
                            // reload comes later. Deauthorization runs only when a region was
                            // configured before.
                            if (!string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.ShellURL) &&
                               !string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.HealthServiceURL))
                            {
                                // Set before the internet check, so the success text is added even
                                // when offline and no deauthorization happens.
                                isAllOkMsg = true;
                                //Deauthorize all patients with existing hv instance
                                GeneralDeclaration.hvClientForCurrentUser = new HealthVaultClient();
                                // With no connection, deauthorization and certificate work are
                                // skipped, but the URLs are still reloaded below.
                                if (new HelperClass().IsConnectedToInternet())
                                {
                                    foreach (HVRequiredFields hvData in GeneralDeclaration.HVPatientDetails)
                                    {
                                        // Skips entries that have no person or record id.
                                        if (hvData.PersonId != null && hvData.PersonId != Guid.Empty &&
                                                 hvData.RecordId != null && hvData.RecordId != Guid.Empty)
                                        {
                                            GeneralDeclaration.hvClientForCurrentUser.DeAuthorizePerson(hvData.PersonId, hvData.RecordId);

                                        }
                                    }

                                    // Reloaded before removal, so the ApplicationId passed is the
                                    // one returned for the newly saved region.
                                    GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                                    removeHVCertificate = new RemoveHealthVaultCertificate();
                                    removeHVCertificate.RemoveCertificate(GeneralDeclaration.onlineStorage.ApplicationId.ToString());

                                    //Create new application certificate (if old app cert is not created 
                                    //or if old hv cert is removed)
                                    new HelperClass().CreateHealthVaultCertificateOnException();

                                }
                            }
                            // Runs whether or not the earlier steps ran, so the global storage
                            // always reflects the saved region.
                            GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                        }

                    }

                    // The message always includes the save notice and the restart notice.
                    DisplayMessage = Application.Current.Resources["SaveMessage"].ToString() + Environment.NewLine + Application.Current.Resources["SettingApplicationRestart"].ToString();

                    if (isAllOkMsg)
                        DisplayMessage += Environment.NewLine + Environment.NewLine + Application.Current.Resources["Settings_HealthVaultRegionSelectSuccess"].ToString();


                    App.ShowOkMsg(DisplayMessage);
                    // Set before Close so the Closing handler does not prompt about changes.
                    isDataSaved = true;
                    this.Close();
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                }
            }
            catch (Exception ex)
            {
                // An exception after UpdateSettings leaves the settings saved but the window open,
                // with isDataSaved still false.
                GeneralMethods.HandleError(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a window opened with ShowDialog and runs the Closing
                // change check. On a window that is not modal, WPF throws, and the catch passes
                // that to HandleError.
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Prompts only when the stored region is US. Declining checks US again, and that handler
        /// does not prompt because it tests for a stored UK region.
        /// </summary>
        private void rbHealthVaultDeutschlandUK_Checked(object sender, RoutedEventArgs e)
        {
            //Pop up will Warn user while switching between region
            if (GeneralDeclaration.onlineStorage.ShellURL == GeneralDeclaration.healthVaultUSShellUrl &&
                 GeneralDeclaration.onlineStorage.HealthServiceURL == GeneralDeclaration.healthVaultUSHealthServiceUrl)
            {
                // During FillControls, checking the button that matches the stored region does not
                // prompt, since each handler tests the other region.
                bool confirmResult = App.ShowYesNoMsg(Application.Current.Resources["HVInstanceChangeWarning"].ToString());

                if (confirmResult == false)
                    rbHealthVaultUS.IsChecked = true;
            }
        }

        /// <summary>
        /// Mirror of the UK handler: it warns only when leaving a stored UK region.
        /// </summary>
        private void rbHealthVaultUS_Checked(object sender, RoutedEventArgs e)
        {
            //Pop up will Warn user while switching between region
            if (GeneralDeclaration.onlineStorage.ShellURL == GeneralDeclaration.healthVaultUKShellUrl &&
                 GeneralDeclaration.onlineStorage.HealthServiceURL == GeneralDeclaration.healthVaultUKHealthServiceUrl)
            {
                bool confirmResult = App.ShowYesNoMsg(Application.Current.Resources["HVInstanceChangeWarning"].ToString());

                if (confirmResult == false)
                    rbHealthVaultDeutschlandUK.IsChecked = true;
            }
        }

        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips events raised while ItemsSource is reset to null or before a value is
            // selected.
            if (cmbLanguage.ItemsSource != null && cmbLanguage.Items.Count > 0 && cmbLanguage.SelectedValue != null)
            {
                // When the saved language is chosen again, the format lists are rebuilt for that
                // culture first, and then the saved selections are restored over their defaults.
                if (GeneralDeclaration.settings.Language.Equals(cmbLanguage.SelectedValue.ToString(), StringComparison.InvariantCultureIgnoreCase)) //Because initial selected valued is null so only change it when user change it manually
                {
                    //Fill Comboboxes with culture related values(date format,time format,metric format)
                    FillDateFormats(cmbLanguage.SelectedValue.ToString());
                    // Refilling resets every format combo to its culture default, so FillControls
                    // then restores the saved choices.
                    FillTimeFormats(cmbLanguage.SelectedValue.ToString());
                    FillMetricFormat(cmbLanguage.SelectedValue.ToString());
                    FillControls();
                }
                else
                {
                    // For any other language, the three format combos fall back to that culture's
                    // default entry.
                    FillDateFormats(cmbLanguage.SelectedValue.ToString());
                    FillTimeFormats(cmbLanguage.SelectedValue.ToString());
                    FillMetricFormat(cmbLanguage.SelectedValue.ToString());
                }
            }

        }

        #endregion

        #region Page Load

        public void DoPageLoad()
        {
            try
            {
                GeneralDeclaration.currentSelectedPage.PageName = App.chSettings;
                GeneralDeclaration.currentSelectedPage.PageType = PageType.UserControl;

                // BindCombo must run before FillControls, because a SelectedValue only takes
                // effect when a matching item is already in ItemsSource.
                btnSave.Focus();
                BindCombo();
                FillControls();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// TO GET SETTINGS DETAILS FROM USER CONTROL
        /// </summary>
        /// <returns></returns>
        public Settings GetSettingsDetailsFromUserControl()
        {
            // A new SettingsService is made on every call; btnSave_Click relies on this before
            // calling UpdateSettings.
            settingService = new SettingsService();
            Settings settings = new Settings();
            settings.SettingID = currentSettingsId;
            // Each combo needs a selection here; a null SelectedValue makes ToString throw, and
            // the caller's catch handles it.
            settings.DateFormat = cmbDateFormat.SelectedValue.ToString();
            settings.TimeFormat = cmbTimeFormat.SelectedValue.ToString();
            settings.MetricFormat = cmbMetricFormat.SelectedValue.ToString();
            settings.Language = cmbLanguage.SelectedValue.ToString();
            // Each build adds one to the stored revision count; for example, 4 becomes 5.
            settings.RevisionCount = GeneralDeclaration.settings.RevisionCount + 1;

            // An indeterminate (null) checkbox state is saved as false.
            if (cbUpdateCheck.IsChecked.HasValue)
            {
                settings.IsAutomaticUpdateCheck = cbUpdateCheck.IsChecked.Value;
            }
            else
            {
                settings.IsAutomaticUpdateCheck = false;
            }
            return settings;
        }

        /// <summary>
        /// this method is used to bind data to controls
        /// </summary>
        public void FillControls()
        {
            Settings settings = new Settings();
            settings = GeneralDeclaration.settings;

            // Language is set first because its SelectionChanged handler can refill the format
            // lists; setting the formats afterwards applies them to the refilled lists.
            cmbLanguage.SelectedValue = settings.Language;
            currentSettingsId = settings.SettingID;
            cmbDateFormat.SelectedValue = settings.DateFormat;
            cmbTimeFormat.SelectedValue = settings.TimeFormat;
            cmbMetricFormat.SelectedValue = settings.MetricFormat;
            cbUpdateCheck.IsChecked = settings.IsAutomaticUpdateCheck;
        
            // If the stored URLs match neither region pair, neither button is changed.
            HVOnlineStorage urls = GeneralDeclaration.onlineStorage;
            if ((urls.ShellURL == GeneralDeclaration.healthVaultUKShellUrl) &&
               (urls.HealthServiceURL == GeneralDeclaration.healthVaultUKHealthServiceUrl))
                rbHealthVaultDeutschlandUK.IsChecked = true;
            else if ((urls.ShellURL == GeneralDeclaration.healthVaultUSShellUrl) &&
               (urls.HealthServiceURL == GeneralDeclaration.healthVaultUSHealthServiceUrl))
                rbHealthVaultUS.IsChecked = true;

        }

        //Method to ask user if user has changed any data
        public bool AskUserToDiscardChange()
        {
            // Compares the saved settings with a fresh build from the controls. It returns false
            // only when there are changes and the user answers no; otherwise it returns true.
            bool isSettingsChanged = HelperMethods.CheckIfSettingsChanged(GeneralDeclaration.settings, GetSettingsDetailsFromUserControl());
            if (isSettingsChanged)
            {
                string strMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // "[val]" is not a substring of "[val1]", so these two replacements do not
                // interfere.
                strMessage = strMessage.Replace("[val]", string.Empty);
                strMessage = strMessage.Replace("[val1]", "\n");
                bool result = App.ShowYesNoMsg(strMessage);
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Fill Combobox Methods

        /// <summary>
        /// FILL COMBO BOX VALUES
        /// </summary>
        private void BindCombo()
        {
            //Fill Language
            FillLanguages(GeneralDeclaration.settings.Language);

            // Selecting the default language above may already refill these lists through
            // SelectionChanged; these calls make sure they are filled for the saved language in
            // every case.
            FillDateFormats(GeneralDeclaration.settings.Language);
            FillTimeFormats(GeneralDeclaration.settings.Language);
            FillMetricFormat(GeneralDeclaration.settings.Language);
        }

        /// <summary>
        /// TO FILL LANGUAGES
        /// </summary>
        /// <param name="culture"></param>
        private void FillLanguages(string culture)
        {
            // Each Fill method makes its own CommonService and overwrites the shared field.
            commonService = new CommonService();
            languages = commonService.GetValuesByLookupName(Lookup.Language.ToString(), culture);
            // Clearing ItemsSource first detaches the previous list before the new one is bound.
            cmbLanguage.ItemsSource = null;
            cmbLanguage.ItemsSource = languages;
            cmbLanguage.DisplayMemberPath = "DisplayMember";
            cmbLanguage.SelectedValuePath = "ValueMember";
            // Selects the first row flagged IsDefualt. If none is flagged, FirstOrDefault yields
            // the type's default before ToString.
            cmbLanguage.SelectedValue = languages.Where(t => t.IsDefualt).Select(t => t.ValueMember).FirstOrDefault().ToString();
        }
        /// <summary>
        /// TO FILL DATE FORMATING
        /// </summary>
        /// <param name="culture"></param>
        private void FillDateFormats(string culture)
        {
            commonService = new CommonService();
            // Rows are fetched for the given culture, so both the display text and the default
            // entry follow the language passed in.
            dateFormat = commonService.GetValuesByLookupName(Lookup.DateFormat.ToString(), culture);
            cmbDateFormat.ItemsSource = null;
            cmbDateFormat.ItemsSource = dateFormat;
            cmbDateFormat.DisplayMemberPath = "DisplayMember";
            cmbDateFormat.SelectedValuePath = "ValueMember";
            // The culture's default format replaces any earlier selection until FillControls
            // restores the saved value.
            cmbDateFormat.SelectedValue = dateFormat.Where(t => t.IsDefualt).Select(t => t.ValueMember).FirstOrDefault().ToString();
        }

        /// <summary>
        /// TO FILL TIME FORMATTING DATA IN COMBO
        /// </summary>
        /// <param name="culture"></param>
        private void FillTimeFormats(string culture)
        {
            commonService = new CommonService();
            // Same lookup pattern as the date formats, for time formats.
            timeFormat = commonService.GetValuesByLookupName(Lookup.TimeFormat.ToString(), culture);
            cmbTimeFormat.ItemsSource = null;
            cmbTimeFormat.ItemsSource = timeFormat;
            cmbTimeFormat.DisplayMemberPath = "DisplayMember";
            cmbTimeFormat.SelectedValuePath = "ValueMember";
            cmbTimeFormat.SelectedValue = timeFormat.Where(t => t.IsDefualt).Select(t => t.ValueMember).FirstOrDefault().ToString();
        }

        /// <summary>
        /// TO FILL METRIC FORMATTING DATA IN COMBO
        /// </summary>
        /// <param name="culture"></param>
        private void FillMetricFormat(string culture)
        {
            commonService = new CommonService();
            // Same lookup pattern, for the metric format list.
            metricFormat = commonService.GetValuesByLookupName(Lookup.MetricFormat.ToString(), culture);
            cmbMetricFormat.ItemsSource = null;
            cmbMetricFormat.ItemsSource = metricFormat;
            cmbMetricFormat.DisplayMemberPath = "DisplayMember";
            cmbMetricFormat.SelectedValuePath = "ValueMember";
            cmbMetricFormat.SelectedValue = metricFormat.Where(t => t.IsDefualt).Select(t => t.ValueMember).FirstOrDefault().ToString();
        }

        #endregion
    }
}
