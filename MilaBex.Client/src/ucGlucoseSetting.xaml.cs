/*
 * Builds and saves the glucose part of a patient's settings screen: target zone bounds in mg/dL or
 * mmol/L, a duration slider, and one row per blood glucose monitor with a select checkbox, a unit
 * combo and a default radio button. DoPageLoad fills the target fields from
 * GeneralDeclaration.GlucoseSettingForCurrentUser and rebuilds the rows from AllDevices and
 * UserDevicesForCurrentUser. Building a row whose box starts checked raises checkBox_Checked,
 * which seeds selectedDeviceIds and dictionaryComboBox. The checkbox, combo and radio handlers
 * then keep those collections and isDefault in step with the rows, finding controls through the
 * device id held in each Tag. SaveData validates and turns fields and collections into
 * GlucoseSettings, duration and UserDevices records for PatientService, while
 * AskUserToDiscardChange builds the same records to detect unsaved edits.
 */
namespace MilaBex.Client
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using MilaBex.Client.HelperClasses;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using Devices = MilaBex.Core.Entity.Devices;
    using MilaBex.Service;

    #endregion
    /// <summary>
    /// Interaction logic for ucGlucoseSetting.xaml
    /// </summary>
    public partial class ucGlucoseSetting : UserControl
    {
        /// <summary>
        /// Service used for reads and writes; a new instance replaces it on each DoPageLoad and
        /// each GetUserDevicesToSave call.
        /// </summary>
        private PatientService patientService;
        /// <summary>
        /// Ids of glucose devices whose row checkbox is checked; checkBox_Checked adds them,
        /// checkBox_Unchecked removes them, and validation and saving read them.
        /// </summary>
        private readonly List<int> selectedDeviceIds = new List<int>();
        /// <summary>
        /// Ids of devices flagged as default for their class; a device is saved with IsDefault true
        /// only if its id is here and it is also selected.
        /// </summary>
        private readonly List<int> isDefault = new List<int>();

        /// <summary>
        /// Maps a checked device id to its UserOnDevice value; checkBox_Checked stores 1, the only
        /// value this file writes, and unchecking or hiding the row's combo removes the entry.
        /// ValidateControls fails when a selected id has no entry.
        /// </summary>
        private readonly IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        /// <summary>
        /// Holds the row panel most recently built by FillDeviceClassInfo.
        /// </summary>
        private StackPanel stkDeviceInfo;
        /// <summary>
        /// While false, checking or unchecking a device box, including boxes set while rows are
        /// built, leaves GeneralDeclaration.isDeviceCheckboxChangeChange untouched.
        /// </summary>
        public bool pageLoadComplete;
        /// <summary>
        /// Re-entrancy guard for deviceUserComboBox_SelectionChanged; it is cleared just before the
        /// handler reverts the combo, so the SelectionChanged raised by that revert is ignored.
        /// </summary>
        public bool isComboSelectionChanged = true;

        #region Constructor

        /// <summary>
        /// Defers the data fill to Loaded; when GeneralDeclaration.isUSCloud is set, the device
        /// info expander is collapsed.
        /// </summary>
        public ucGlucoseSetting()
        {
            this.InitializeComponent();
            this.Loaded += this.ucGlucoseSetting_Loaded;

            if (GeneralDeclaration.isUSCloud)
            {
                radDeviceInfoExpander.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Registers this instance in App.glucoseSettings, then fills the page only if glucose
        /// settings is the chosen settings item or the profile tab index equals the GlucoseSetting
        /// enum value; otherwise the page stays empty until DoPageLoad is called.
        /// </summary>
        private void ucGlucoseSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                App.glucoseSettings = sender as ucGlucoseSetting; 
            }
            if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.GlucoseSetting)
            {
                this.DoPageLoad();
            }
            else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsComboItems.GlucoseSetting)
            {
                this.DoPageLoad();
            }

            // The size handler is attached on each Loaded, after the data fill.
            stkGlucoseDeviceClassInfo.SizeChanged += stkGlucoseDeviceClassInfo_SizeChanged;
        }

        /// <summary>
        /// Caps the device list's scroll viewer at the control's height minus a fixed 413, and
        /// recomputes it whenever the device panel changes size.
        /// </summary>
        void stkGlucoseDeviceClassInfo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //For scroll viewer size do here
            svGlucoseDevices.MaxHeight = this.ActualHeight - 413;
        }

        #endregion

        #region Page load

        /// <summary>
        /// Rebuilds the whole page from the current user's globals. The three collections are
        /// cleared first because rebuilding the rows raises checkBox_Checked and the radio Checked
        /// handler again for stored selections; without the clear, stale ids from earlier edits
        /// would remain.
        /// </summary>
        public void DoPageLoad()
        {
            this.selectedDeviceIds.Clear();
            isDefault.Clear();
            dictionaryComboBox.Clear();
            this.patientService = new PatientService();
            var childstkDeviceClassInfo = new StackPanel();
            // The panel that gets filled is the XAML stkGlucoseDeviceClassInfo itself; the
            // StackPanel created just above is discarded.
            childstkDeviceClassInfo = this.stkGlucoseDeviceClassInfo;

            // Runs in this order: target fields, slider, device rows, then registration as the
            // current page.
            this.FillGlucoseSettings();
            timePeriodSlider.DoPageLoad();
            this.FillDeviceClassInfo(childstkDeviceClassInfo);
            App.SetCurrentPage(PageType.UserControl, this);
        }


        /// <summary>
        /// Shows the stored target zone in the stored unit. mg/dL values use N0 (no decimals) and
        /// mmol/L values use N1 (one decimal), both formatted with the app culture. Nothing changes
        /// when the current user has no glucose setting.
        /// </summary>
        private void FillGlucoseSettings()
        {
            if (GeneralDeclaration.GlucoseSettingForCurrentUser != null)
            {
                // DisplayUnit holds the enum name, e.g. "mg_dL", so it is compared with
                // GlucoseUnit's ToString. Checking the radio also raises rdmgdl_Checked, which
                // writes the same values.
                if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                {
                    rdmgdl.IsChecked = true;
                    txtTargetZoneStart.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl).ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                    txtTargetZoneEnd.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl).ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                }
                // If DisplayUnit matches neither enum name, no radio is checked here and the text
                // boxes keep what they held.
                if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                {
                    rdmmol.IsChecked = true;
                    txtTargetZoneStart.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                    txtTargetZoneEnd.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);

                }
                // Turns the enum-style name into a label, e.g. "mmol_L" becomes "mmol/L".
                txtblkUnitValue.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
            }
        }

        /// <summary>
        /// Clears the panel and adds one row per blood glucose monitor in AllDevices, sorted by
        /// DeviceName. Devices that share a name are grouped as unit variants, and showDevice
        /// leaves at most one row per name visible.
        /// </summary>
        private void FillDeviceClassInfo(StackPanel stkDeviceClassInfo)
        {
            stkDeviceClassInfo.Children.Clear();
            // Keeps only devices whose class id equals the BloodGlucoseMonitor enum value.
            List<Devices> glucoseDevices = (GeneralDeclaration.AllDevices.Where(
                device =>
                device.DeviceClassId ==
                Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))).OrderBy(
                    deviceList => deviceList.DeviceName).ToList();

            UserDevices activeUserDevice;
            foreach (var glucoseDevice in glucoseDevices)
            {
                // The user's stored record for this device, or null when none exists.
                activeUserDevice = (GeneralDeclaration.UserDevicesForCurrentUser.Where(device => device.DeviceId == glucoseDevice.DeviceId)).FirstOrDefault();
                // Joins the user's records to AllDevices and counts the selected ones in this
                // device's class, which covers every selected glucose meter across names and
                // units.
                int allUnitDeviceCount = (from device in GeneralDeclaration.UserDevicesForCurrentUser
                                          join devices1 in GeneralDeclaration.AllDevices
                                            on device.DeviceId equals devices1.DeviceId
                                          where ((device.IsSelected == true && devices1.DeviceClassId == glucoseDevice.DeviceClassId))
                                          select device).Count();
                // Default radio buttons are offered only when more than one glucose device is
                // selected, e.g. a count of 2 shows them and a count of 1 hides them.
                bool showRadioButton = allUnitDeviceCount > 1 ? true : false;

                // Ids of every glucose device with this device's name, one per unit variant.
                var allUnitDevice = glucoseDevices.Where(device => device.DeviceName == glucoseDevice.DeviceName).Select(device => device.DeviceId).ToList();

                // How many of those same-name variants the user has selected.
                var allUnitDevices =
                   GeneralDeclaration.UserDevicesForCurrentUser.Where(data => allUnitDevice.Contains(Convert.ToInt32(data.DeviceId)) && data.IsSelected == true).ToList().Count;

                // Picks which variant's row stays visible. With no variant selected, only the
                // mg_dL variant is shown; with any selected, each selected variant is shown.
                // Example: ids 3 (mg_dL) and 4 (mmol_L) share a name; with nothing selected row 3
                // shows and row 4 collapses, and with 4 selected row 4 shows and row 3 collapses.
                bool showDevice = false;
                if (allUnitDevices == 0 && glucoseDevice.Unit.Equals(GlucoseUnit.mg_dL.ToString()))
                    showDevice = true;
                else if (allUnitDevices > 0)
                {
                    UserDevices userSelectedDevice = (GeneralDeclaration.UserDevicesForCurrentUser.Where(data => data.DeviceId == glucoseDevice.DeviceId && data.IsSelected == true)).FirstOrDefault();
                    if (userSelectedDevice != null)
                        showDevice = true;
                    else
                        showDevice = false;
                }

                // The new panel is replaced at once by the row that CreateDeviceInfoStackPanel
                // builds.
                stkDeviceInfo = new StackPanel();
                stkDeviceInfo = this.CreateDeviceInfoStackPanel(
                    activeUserDevice, glucoseDevice, showRadioButton, showDevice);
                stkDeviceClassInfo.Children.Add(stkDeviceInfo);
            }
        }

        /// <summary>
        /// Builds one horizontal row: a checkbox whose content is the device image and name, a unit
        /// combo, and a default radio button. The row and all three controls carry the device id in
        /// Tag, which is how the handlers map a control to its device and find its sibling
        /// controls.
        /// </summary>
        private StackPanel CreateDeviceInfoStackPanel(UserDevices userDevice, Devices device,bool showRadioButton,bool showDevice)
        {
            var deviceStack = new StackPanel { Orientation = Orientation.Horizontal,VerticalAlignment=VerticalAlignment.Top,Margin=new Thickness(0,0,10,0)};
            var checkboxSelectedDevice = new CheckBox{VerticalAlignment=VerticalAlignment.Center};
            var deviceInfoStack = new StackPanel { Orientation = Orientation.Horizontal };
            checkboxSelectedDevice.Margin = new Thickness(0, 0, 7, 0);
            checkboxSelectedDevice.Tag = device.DeviceId;
            // Handlers are attached before IsChecked is set, so a stored selection raises
            // checkBox_Checked right here and seeds selectedDeviceIds and dictionaryComboBox;
            // setting IsChecked in code does not raise Click.
            checkboxSelectedDevice.Checked += this.checkBox_Checked;
            checkboxSelectedDevice.Unchecked += this.checkBox_Unchecked;
            checkboxSelectedDevice.Click += this.checkBox_Click;

            // The box can be checked only when a user record exists, so a checked box implies
            // userDevice is not null, which the IsDefault read further down relies on.
            if (userDevice == null)
                checkboxSelectedDevice.IsChecked = false;
            else
                checkboxSelectedDevice.IsChecked = userDevice.IsSelected;
            // Checkbox, combo and radio all take the device id as TabIndex, so tab order follows
            // device ids.
            checkboxSelectedDevice.TabIndex = Convert.ToInt32(device.DeviceId);
            var deviceNameTextBlock = new TextBlock();
            deviceNameTextBlock.VerticalAlignment = VerticalAlignment.Center;
            deviceNameTextBlock.MinWidth = 50;
            // The displayed name comes from application resources, with DeviceName as the key.
            deviceNameTextBlock.Text = Application.Current.Resources[device.DeviceName].ToString();
            deviceNameTextBlock.Margin = new Thickness(2);
            deviceNameTextBlock.Style = Application.Current.Resources["TextNormal"] as Style;


            var deviceImage = new Image();

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // The image path is built from ImageName and resolved relative to the application;
            // e.g. ImageName "meter" gives /Images/Devices/meter_Medium.png.
            bitmapImage.UriSource = new Uri("/Images/Devices/" + device.ImageName + "_Medium.png", UriKind.Relative);
            bitmapImage.EndInit();
            deviceImage.Source = bitmapImage;
            deviceImage.Height = 38;
            deviceImage.Width = 40;
            deviceImage.Margin = new Thickness(3);
            var deviceBorder = new Border();
            deviceBorder.Child = deviceImage;
            deviceBorder.BorderThickness = new Thickness(0);
            deviceBorder.Margin = new Thickness(0, 2, 0, 2);
            deviceBorder.SnapsToDevicePixels = true;

            deviceInfoStack.Children.Add(deviceBorder);
            deviceInfoStack.Children.Add(deviceNameTextBlock);
            checkboxSelectedDevice.Content = deviceInfoStack;
            deviceStack.Children.Add(checkboxSelectedDevice);
            var cmbDeviceUnit = new ComboBox();
            cmbDeviceUnit.Style = Application.Current.Resources["PlainComboGlucoSetting"] as Style;
            cmbDeviceUnit.HorizontalAlignment = HorizontalAlignment.Right;
            cmbDeviceUnit.Margin = new Thickness(2);
            cmbDeviceUnit.Tag = device.DeviceId;
            cmbDeviceUnit.ItemsSource = null;
            // Unit items come from GeneralMethods.BindGlucoseUnitCombo; each shows UnitDisplayText
            // and is matched on Unit against device.Unit.
            cmbDeviceUnit.ItemsSource = (GeneralMethods.BindGlucoseUnitCombo());
            cmbDeviceUnit.DisplayMemberPath = "UnitDisplayText";
            cmbDeviceUnit.SelectedValuePath = "Unit";
            cmbDeviceUnit.MinWidth = 100;
            
            
            // The initial selection is made before SelectionChanged is hooked, so building a row
            // never triggers a device swap, and every later change has a previous item in
            // RemovedItems.
            cmbDeviceUnit.SelectedValue = device.Unit;
            cmbDeviceUnit.SelectionChanged += this.deviceUserComboBox_SelectionChanged;
            cmbDeviceUnit.TabIndex = Convert.ToInt32(device.DeviceId);
            // Visible row with a stored record: the combo is hidden (keeping its space) when the
            // device is not selected, and a stored default is added to isDefault once.
            if (userDevice != null && showDevice)
            {
                if (userDevice.IsSelected == false)
                {
                    cmbDeviceUnit.Visibility = Visibility.Hidden;
                }
                if (userDevice.IsDefault == true)
                {
                    if (!this.isDefault.Contains(device.DeviceId))
                    {
                        this.isDefault.Add(device.DeviceId);
                    }
                }
            }
            else if (userDevice == null && showDevice)
            {
                cmbDeviceUnit.Visibility = Visibility.Hidden;
            }
            else
            {
                deviceStack.Visibility = Visibility.Collapsed;
            }
            deviceStack.Children.Add(cmbDeviceUnit);
            var defaultUserRadioButton = new RadioButton{VerticalAlignment= VerticalAlignment.Center};
            // GroupName is the class id, so all glucose rows share one radio group and only one
            // radio can be checked at a time.
            defaultUserRadioButton.GroupName = device.DeviceClassId.ToString();
            defaultUserRadioButton.Margin = new Thickness { Left = 10,Right=7 };
            defaultUserRadioButton.Tag = device.DeviceId;
            defaultUserRadioButton.TabIndex = device.DeviceId;
            // Attached before IsChecked is set, so a stored default checked below also goes
            // through deviceUserRadioButton_Checked.
            defaultUserRadioButton.Checked += this.deviceUserRadioButton_Checked;

            // The radio is visible only on a checked row, and only when more than one glucose
            // device is selected; in every other case it is hidden.
            if (checkboxSelectedDevice.IsChecked == true)
            {
                if (showRadioButton)
                {
                    if (userDevice.IsDefault == true)
                    {
                        defaultUserRadioButton.IsChecked = true;
                    }
                    defaultUserRadioButton.Visibility = Visibility.Visible;

                }
                else
                {
                    defaultUserRadioButton.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                defaultUserRadioButton.Visibility = Visibility.Hidden;
            }

            deviceStack.Children.Add(defaultUserRadioButton);
            deviceStack.Tag = device.DeviceId;
            return deviceStack;
        }

        #endregion

        #region Logic to DO On data save

        /// <summary>
        /// Validates, then writes glucose settings, duration settings and every glucose device's
        /// user record through PatientService, in that order. With showSuccessmsg true it also
        /// refreshes the header combo, shows a success message, reloads settings and devices, and
        /// rebuilds this page; with false it only writes. Returns true once validation passes and
        /// the writes return, false when validation fails.
        /// </summary>
        public bool SaveData(bool showSuccessmsg = true)
        {
            var isSaved = false;
            if (this.ValidateControls())
            {
                var isGlusosesettingUpdated = true;
                //Save device Durations

                List<DeviceClassDurationSettings> deviceClassDurationSettings = new List<DeviceClassDurationSettings>();
                //To get updated device class durations from UserControl
                deviceClassDurationSettings = timePeriodSlider.GetDeviceClassDurationSettings();
                // Each duration record taken from the slider is written with its RevisionCount
                // raised by one.
                foreach(var item in deviceClassDurationSettings)
                {
                    item.RevisionCount = item.RevisionCount + 1;
                }

                var lstUserDevicesToSave = this.GetUserDevicesToSave();
                //Pass it to service to save
                isGlusosesettingUpdated = this.IsGlucoseSettingsUpdated();
                GlucoseSettings glucoseSettingsToSave = new GlucoseSettings();
                glucoseSettingsToSave = this.GetGlucoseSettingsToSave(isGlusosesettingUpdated);
                
                // Settings first, then durations, then the user device records built above.
                this.patientService.UpdateGlucoseSettings(glucoseSettingsToSave);
                this.patientService.UpdateDeviceDurations(deviceClassDurationSettings);
                this.patientService.UserDevicesInsertUpdate(lstUserDevicesToSave);

                string deviceImageToShow;
                if (showSuccessmsg)
                {
                    App.ucHeader.FillUserDeviceCombo();
                    // Sets the header combo index from the currently selected device class (0
                    // blood pressure, 1 temperature, 2 glucose, 5 pulse oximeter) and derives the
                    // medium image name from the selected class's thumbnail name.
                    switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                    {
                        case DeviceClassName.BloodPressureMonitor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                            deviceImageToShow = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png","Medium.png");
                            break;
                        case DeviceClassName.Temperature:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                            deviceImageToShow = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.BloodGlucoseMonitor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                            deviceImageToShow = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.PulseOximeter:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                            deviceImageToShow = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        default:
                            deviceImageToShow = "/Images\\noDeviceSelected_medium.png";
                            break;
                    }
                    //Display Message
                    App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());
                    // Reloads settings and devices for all users and then for the current patient,
                    // so the globals read by DoPageLoad reflect what was just written.
                    var helpFunc = new HelperClass();
                    helpFunc.SelectSettingsForAllUsers();
                    helpFunc.GetUserDevicesForAllUsers();

                    GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
                    // Reports missing drivers for the blood glucose class after the reload.
                    helpFunc.ShowMissingDriverInfo(DeviceClassName.BloodGlucoseMonitor);
                    //reload page
                    this.DoPageLoad();
                }
                isSaved = true;
            }
            else
            {
                // An empty message means only the selected-device check failed, since that check
                // sets no text, so the generic select-user warning is shown instead.
                if (string.IsNullOrEmpty(this.validationMessage))
                {
                    App.ShowWarningMsg(Application.Current.Resources["SelectUserOnDevice"].ToString());
                }
                else
                    App.ShowWarningMsg(this.validationMessage);
            }
            return isSaved;
        }

        /// <summary>
        /// Compares the target text, read as decimals, with the stored pair in the active unit, and
        /// returns false only when both ends are equal. Example: with mg/dL stored as 70–180, text
        /// 70 and 180 gives false, while text 75 and 180 gives true.
        /// </summary>
        private bool IsGlucoseSettingsUpdated()
        {
            if (rdmmol.IsChecked == true)
            {

                if (GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol == Convert.ToDecimal(this.txtTargetZoneStart.Text) &&
                    GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol == Convert.ToDecimal(this.txtTargetZoneEnd.Text))
                    return false;
                else
                    return true;

            }
            else
            {
                if (GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl == Convert.ToDecimal(this.txtTargetZoneStart.Text) &&
                    GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl == Convert.ToDecimal(this.txtTargetZoneEnd.Text))
                    return false;
                else
                    return true;
            }
           
        }

        /// <summary>
        /// Starts from a copy of the current user's stored setting with RevisionCount raised by one
        /// and UpdatedSource rebuilt from the PC prefix, release version, patient device id and
        /// stored Source, then applies the unit chosen by the radios.
        /// </summary>
        private GlucoseSettings GetGlucoseSettingsToSave(bool updateSugarLevelValues = true)
        {

            GlucoseSettings glucoseSetting = new GlucoseSettings()
            {
                GlucoseSettingID = GeneralDeclaration.GlucoseSettingForCurrentUser.GlucoseSettingID,
                PatientId = GeneralDeclaration.GlucoseSettingForCurrentUser.PatientId,
                TargetStartValue_mgdl = GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl,
                TargetEndValue_mgdl = GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl,
                TargetStartValue_mmol = GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol,
                TargetEndValue_mmol = GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol,
                DisplayUnit = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit,
                CreatedDate = GeneralDeclaration.GlucoseSettingForCurrentUser.CreatedDate,
                UpdatedDate = GeneralDeclaration.GlucoseSettingForCurrentUser.UpdatedDate,
                DeletedDate = GeneralDeclaration.GlucoseSettingForCurrentUser.DeletedDate,
                IsDeleted = GeneralDeclaration.GlucoseSettingForCurrentUser.IsDeleted,
                Revision = GeneralDeclaration.GlucoseSettingForCurrentUser.Revision,
                RevisionCount = (GeneralDeclaration.GlucoseSettingForCurrentUser.RevisionCount + 1),
                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),GeneralDeclaration.currentPatientDetails.DeviceId,GeneralDeclaration.GlucoseSettingForCurrentUser.Source)
             };

            if (rdmgdl.IsChecked == true)
                glucoseSetting.DisplayUnit = GlucoseUnit.mg_dL.ToString();
            if (rdmmol.IsChecked == true)
                glucoseSetting.DisplayUnit = GlucoseUnit.mmol_L.ToString();

            // For each target end whose text differs from its stored value in the active unit, the
            // typed value is stored and the other unit's value is derived from it; unchanged ends
            // keep the stored pair. Example: in mg/dL with stored start 70 and text 80, the start
            // becomes 80 mg/dL with mmol from ConvertMGDLtoMMOL(80), while the end keeps both
            // stored values.
            if (updateSugarLevelValues)
            {
                if (rdmgdl.IsChecked == true)
                {
                    // Update mmol values when user changes mgdl settings of target from control
                    if (Convert.ToDecimal(this.txtTargetZoneStart.Text) != GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl)
                    {
                        glucoseSetting.TargetStartValue_mmol = GeneralMethods.ConvertMGDLtoMMOL(HelperMethods.ConvertToDecimal(this.txtTargetZoneStart.Text));
                        glucoseSetting.TargetStartValue_mgdl = HelperMethods.ConvertToDecimal(this.txtTargetZoneStart.Text);
                    }
                    if (Convert.ToDecimal(this.txtTargetZoneEnd.Text) != GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl)
                    {
                        glucoseSetting.TargetEndValue_mmol = GeneralMethods.ConvertMGDLtoMMOL(HelperMethods.ConvertToDecimal(this.txtTargetZoneEnd.Text));
                        glucoseSetting.TargetEndValue_mgdl = HelperMethods.ConvertToDecimal(this.txtTargetZoneEnd.Text);
                    }
                }
                if (rdmmol.IsChecked == true)
                {
                    // Update mgdl values when user changes mmol settings of target from control
                    if (Convert.ToDecimal(this.txtTargetZoneStart.Text) != GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol)
                    {
                        glucoseSetting.TargetStartValue_mgdl = GeneralMethods.ConvertMMOLtoMGDL(HelperMethods.ConvertToDecimal(this.txtTargetZoneStart.Text));
                        glucoseSetting.TargetStartValue_mmol = HelperMethods.ConvertToDecimal(this.txtTargetZoneStart.Text);
                    }
                    if (Convert.ToDecimal(this.txtTargetZoneEnd.Text) != GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol)
                    {
                        glucoseSetting.TargetEndValue_mgdl = GeneralMethods.ConvertMMOLtoMGDL(HelperMethods.ConvertToDecimal(this.txtTargetZoneEnd.Text));
                        glucoseSetting.TargetEndValue_mmol = HelperMethods.ConvertToDecimal(this.txtTargetZoneEnd.Text);
                    }
                }
            }
            return glucoseSetting;
        }

        /// <summary>
        /// Message built by ValidateControls and shown by SaveData; if it is empty after a failure,
        /// only the device check failed.
        /// </summary>
        private string validationMessage = string.Empty;
        /// <summary>
        /// Checks in order: a unit is chosen and both targets are filled; both targets are numeric;
        /// start is not above end; both ends are within range for the unit; every selected device
        /// has a dictionaryComboBox entry. Returns false at the first group that fails.
        /// </summary>
        private bool ValidateControls()
        {
            this.validationMessage = string.Empty;

            // Add remaining required fields
            if ((rdmgdl.IsChecked == false && rdmmol.IsChecked == false))
            {
                // Each missing field adds its own label on a new line; the "FieldsRequired" text
                // is placed once in front of them below.
                this.validationMessage = this.validationMessage + "\n" + this.txtblkGlucoseUnit.Text;
            }

            if (this.txtTargetZoneStart == null || this.txtTargetZoneStart.Text.Trim().Equals(string.Empty) ||
                this.txtTargetZoneEnd == null || this.txtTargetZoneEnd.Text.Trim().Equals(string.Empty))
            {
                this.validationMessage = this.validationMessage + "\n" + this.txtblkTargetZone.Text;
            }

            if (!validationMessage.Trim().Equals(string.Empty))
            {
                this.validationMessage = Application.Current.Resources["FieldsRequired"] + this.validationMessage + "\n";
                return false;
            }
            else
            {
                double sugarResult = 0;
                // Both ends are parsed with double.TryParse in the current culture; sugarResult is
                // only a scratch out value.
                if (Double.TryParse(this.txtTargetZoneStart.Text, out sugarResult) && Double.TryParse(this.txtTargetZoneEnd.Text, out sugarResult))
                {
                    // Start equal to end passes; only a start above the end is rejected.
                    if (Convert.ToDecimal(this.txtTargetZoneStart.Text) > Convert.ToDecimal(this.txtTargetZoneEnd.Text))
                    {
                        this.validationMessage = Application.Current.Resources["InvalidTargetZone"] + this.validationMessage + "\n";
                        return false;
                    }
                    if (rdmgdl.IsChecked == true)
                    {
                        // mg/dL bounds are 20 to 630 inclusive for both ends, e.g. 15 or 700 fails
                        // and 20 passes.
                        if (Convert.ToDouble(txtTargetZoneStart.Text) < 20 || Convert.ToDouble(txtTargetZoneStart.Text) > 630 || Convert.ToDouble(txtTargetZoneEnd.Text) < 20 || Convert.ToDouble(txtTargetZoneEnd.Text) > 630)
                        {
                            this.validationMessage += Application.Current.Resources["ValidValue"] + "\n" + this.txtblkTargetZone.Text + " : " + Application.Current.Resources["validSugarmgdlRange"];
                            return false;
                        }
                    }
                    else
                    {
                        // mmol/L bounds are 1.1 to 35 inclusive for both ends, e.g. 0.9 fails and
                        // 1.1 passes.
                        if (Convert.ToDouble(txtTargetZoneStart.Text) < 1.1 || Convert.ToDouble(txtTargetZoneStart.Text) > 35 || Convert.ToDouble(txtTargetZoneEnd.Text) < 1.1 || Convert.ToDouble(txtTargetZoneEnd.Text) > 35)
                        {
                            this.validationMessage += Application.Current.Resources["ValidValue"] + "\n" + this.txtblkTargetZone.Text + " : " + Application.Current.Resources["validSugarmmolRange"];
                            return false;
                        }
                    }
                }
                else
                {
                    // Non-numeric text gets "ValidValue" followed by the target zone label.
                    this.validationMessage = this.validationMessage + "\n" + this.txtblkTargetZone.Text;
                    this.validationMessage = Application.Current.Resources["ValidValue"] + this.validationMessage;
                    return false;
                }

                // A selected device without a map entry fails with no message, which SaveData
                // reports as the select-user warning.
                foreach (var deviceid in this.selectedDeviceIds)
                {
                    if (!this.dictionaryComboBox.ContainsKey(deviceid))
                        return false;
                }

                return true;
            }


        }

        /// <summary>
        /// Returns one UserDevices record for each blood glucose monitor in AllDevices, selected or
        /// not, so a save writes every glucose device's state. AskUserToDiscardChange also calls it
        /// and keeps only the selected records.
        /// </summary>
        private List<UserDevices> GetUserDevicesToSave()
        {
            this.patientService = new PatientService();
            var glucoseDevices = GeneralDeclaration.AllDevices.Where(
                device =>
                device.DeviceClassId ==
                Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor)).ToList();

            // Stored records are read from the service so each device's existing Source can be
            // reused.
            var currentActiveUserDevices = this.patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);
            List<UserDevices> lstUserDevice = new List<UserDevices>();
            foreach (var item in glucoseDevices)
            {
                UserDevices glucoseUserDevice = new UserDevices();
                glucoseUserDevice.PatientId = GeneralDeclaration.currentSelectedPatientId;

                // A device is saved as selected only when it is both in selectedDeviceIds and in
                // the map; then UserOnDevice comes from the map and IsDefault from isDefault.
                if (this.dictionaryComboBox.ContainsKey(item.DeviceId) && this.selectedDeviceIds.Contains(item.DeviceId))
                {
                    glucoseUserDevice.UserOnDevice = Convert.ToInt32(this.dictionaryComboBox[item.DeviceId]);
                    glucoseUserDevice.IsSelected = true;
                    glucoseUserDevice.IsDefault = isDefault.Contains(item.DeviceId) ? true : false;
                }
                else
                {
                    // Any other device is saved as unselected, not default, with UserOnDevice 0.
                    glucoseUserDevice.IsSelected = false;
                    glucoseUserDevice.IsDefault = false;
                    glucoseUserDevice.UserOnDevice = 0;
                }


                glucoseUserDevice.DeviceId = Convert.ToInt32(item.DeviceId);
                // A stored record with a non-empty Source keeps that Source and gets a new
                // UpdatedSource. Any other device gets a new Source from GenerateSource with the
                // USD table prefix and the patient's last used UserDevices identity counter, which
                // is fetched once for each such device.
                if (currentActiveUserDevices != null && currentActiveUserDevices.Count > 0)
                {
                    var currentGlucoseDevice = currentActiveUserDevices.Where(t => t.DeviceId == item.DeviceId).FirstOrDefault();
                    if (currentGlucoseDevice != null && currentGlucoseDevice.Source != null && currentGlucoseDevice.Source != string.Empty)
                    {
                        glucoseUserDevice.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, currentGlucoseDevice.Source);
                        glucoseUserDevice.Source = currentGlucoseDevice.Source;
                    }
                    else
                        glucoseUserDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                    GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity(glucoseUserDevice.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);
                }
                else
                    glucoseUserDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                    GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity(glucoseUserDevice.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);

                // Each record gets the local time as UpdatedDate and Revision 0.
                glucoseUserDevice.UpdatedDate = DateTime.Now;

                glucoseUserDevice.Revision = 0;

                lstUserDevice.Add(glucoseUserDevice);
            }
            return lstUserDevice;
        }

        /// <summary>
        /// Returns true when the caller may leave: nothing changed, or the user agreed to discard
        /// the changes. Returns false when the user declines, and whenever there are changes while
        /// showConfirmationMsg is false.
        /// </summary>
        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            int currentDeviceClassId = Convert.ToInt16(DeviceClassName.BloodGlucoseMonitor);
            var lstCurrentUserDevice = new List<DeviceClassDurationSettings>();
            // Stored duration settings for the glucose class, compared below with the slider's
            // current values.
            lstCurrentUserDevice = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == currentDeviceClassId).ToList();
            decimal targetValue;
            // Both targets must parse as decimals; targetValue is only a scratch out value.
            var isTargetValid = decimal.TryParse(this.txtTargetZoneStart.Text, out targetValue) && decimal.TryParse(this.txtTargetZoneEnd.Text, out targetValue);
            // Unparseable target text counts as a change on its own, and the || then skips
            // CheckIfGlucoseSettingChanged, whose GetGlucoseSettingsToSave argument would convert
            // that text with Convert.ToDecimal. Otherwise the helper receives stored selected
            // glucose devices, the selected records a save would write, selected ids, slider and
            // stored durations, and the settings a save would write.
            var isSettingsUpdated = !isTargetValid || HelperMethods.CheckIfGlucoseSettingChanged(
  GeneralDeclaration.UserDevicesForCurrentUser.Where(
  ud => ud.IsSelected && ud.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor)).ToList(),
GetUserDevicesToSave().Where(ud => ud.IsSelected == true).ToList(), this.selectedDeviceIds,
  timePeriodSlider.GetDeviceClassDurationSettings(),lstCurrentUserDevice, GetGlucoseSettingsToSave());
            if (isSettingsUpdated)
            {
                if (showConfirmationMsg)
                {
                    var query = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    // Fills the message placeholders: [val] is removed and [val1] becomes a line
                    // break.
                    query = query.Replace("[val]", string.Empty);
                    query = query.Replace("[val1]", "\n");

                    var res = App.ShowYesNoMsg(query, "");
                    if (!res)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Change Device Class Info

        /// <summary>
        /// Swaps which unit variant of a meter is shown when its unit combo changes. The row of the
        /// combo's device is collapsed and unchecked, the row of the first other device with the
        /// same name is shown and checked, and a default held by the old row moves to the new one.
        /// </summary>
        private void ChangeGlucoseDevicesByUnit(ComboBox cmbSelectedGlucoseUnit)
        {
            if (stkGlucoseDeviceClassInfo != null)
            {
                var isRadioChecked = false;
                RadioButton radioToShow = null;
                //Find the device of selected unit and get its id
                string deviceIdToHide = cmbSelectedGlucoseUnit.Tag.ToString();
                var deviceName = (GeneralDeclaration.AllDevices.Where(data => data.DeviceId == Convert.ToInt32(deviceIdToHide)).Select(data => data.DeviceName)).FirstOrDefault();
                string deviceIdToShow = string.Empty;
                // First other device id with the same name; when there is none, FirstOrDefault
                // gives 0, the string becomes "0", and only a row tagged "0" would match.
                deviceIdToShow = ((GeneralDeclaration.AllDevices.Where(data => data.DeviceName == deviceName && !(data.DeviceId == Convert.ToInt32(deviceIdToHide))).Select(data => data.DeviceId)).FirstOrDefault()).ToString();

                // Walks the row panels of the device panel through the visual tree; each row's Tag
                // is its device id.
                for (int iGroup = 0; iGroup < VisualTreeHelper.GetChildrenCount(stkGlucoseDeviceClassInfo); iGroup++)
                {
                    var stkItem = VisualTreeHelper.GetChild(stkGlucoseDeviceClassInfo, iGroup) as StackPanel;
                    if (stkItem != null)
                    {
                        if (stkItem.Tag != null)
                        {
                            if (stkItem.Tag.ToString().Equals(deviceIdToHide))
                            {
                                //There may be multiple glucose devices , so uncheck them all(switching off one device)
                                stkItem.Visibility = Visibility.Collapsed;
                                // In the row being hidden, a checked radio is remembered so the
                                // default can move. Unchecking the checkbox raises
                                // checkBox_Unchecked, which drops the id from selectedDeviceIds
                                // and dictionaryComboBox.
                                for (int iChild = 0; iChild < VisualTreeHelper.GetChildrenCount(stkItem); iChild++)
                                {
                                    var chkItem = VisualTreeHelper.GetChild(stkItem, iChild);

                                    var radioButton = chkItem as RadioButton;
                                    if (radioButton != null)
                                    {
                                        if (radioButton.IsChecked == true)
                                            isRadioChecked = true;
                                    }
                                    var dItem = chkItem as CheckBox;
                                    if (dItem != null) // If we're not on another grid
                                    {
                                        dItem.IsChecked = false;
                                        // checkBox_Click is called directly with null args so the
                                        // combo, radios and defaults update as they would for a
                                        // user click; the null e skips the driver-info prompt.
                                        this.checkBox_Click(dItem, null);

                                    }
                                }

                            }

                            // The newly shown row is checked, which raises checkBox_Checked and
                            // adds its id and a map entry of 1.
                            if (stkItem.Tag.ToString().Equals(deviceIdToShow))
                            {
                                stkItem.Visibility = Visibility.Visible;
                                // Children are walked in row order, checkbox before radio, so
                                // checkBox_Click has already set this row's radio visibility when
                                // the radio is reached, and the radio is picked only if that call
                                // made it visible. Checking it afterwards raises
                                // deviceUserRadioButton_Checked, which moves the default to the
                                // new device.
                                for (int iChild = 0; iChild < VisualTreeHelper.GetChildrenCount(stkItem); iChild++)
                                {
                                    var chkItem = VisualTreeHelper.GetChild(stkItem, iChild);
                                    var dItem = chkItem as CheckBox;
                                    if (dItem != null) // If we're not on another grid
                                    {
                                        dItem.IsChecked = true;
                                        this.checkBox_Click(dItem, null);

                                    }
                                    var radioButton = chkItem as RadioButton;
                                    if (radioButton != null)
                                    {
                                        if (radioButton.Visibility == Visibility.Visible)
                                            radioToShow = radioButton;
                                    }
                                }
                            }
                        }
                    }
                }
                //If switching device, then automatically select the radio button of the visible device.
                if (radioToShow != null && isRadioChecked)
                    radioToShow.IsChecked = true;
            }
        }

        #endregion

        #region Logic on device class radio button click
        /// <summary>
        /// Drops the device, identified by the checkbox Tag, from the selected ids and removes its
        /// map entry.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            var cBox = sender as CheckBox;
            this.selectedDeviceIds.Remove(Convert.ToInt32(cBox.Tag));
            if (this.dictionaryComboBox.ContainsKey(Convert.ToInt32(cBox.Tag)))
            {
                this.dictionaryComboBox.Remove(Convert.ToInt32(cBox.Tag));
            }
        }

        /// <summary>
        /// Adds the id and a map entry of 1 only if each is absent, so repeated Checked events
        /// leave one id and one entry.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            var cBox = sender as CheckBox;
            var tag = Convert.ToInt32(cBox.Tag);
            if (!this.selectedDeviceIds.Contains(tag))
                this.selectedDeviceIds.Add(tag);
            if (!this.dictionaryComboBox.ContainsKey(tag))
                this.dictionaryComboBox.Add(tag, 1);
        }

        /// <summary>
        /// On a user click this runs after Checked or Unchecked, because a toggle button updates
        /// IsChecked before raising Click. ChangeGlucoseDevicesByUnit also calls it directly with e
        /// null. It syncs the clicked row's combo, then radio visibility and isDefault across all
        /// rows of the parent panel.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cBox = null;
            StackPanel parentStackItem=null;
            // Only a sender whose exact type is CheckBox sets cBox and its row; the row is the
            // checkbox's direct parent panel.
            if(sender.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
            {
                cBox = sender as CheckBox;
                parentStackItem = (StackPanel)((CheckBox)sender).Parent;
            }

            foreach (var childItem in parentStackItem.Children)
            {
                if (childItem.GetType().FullName.Equals("System.Windows.Controls.ComboBox"))
                {
                    var comboItem = childItem as ComboBox;
                    // Checked shows and enables the combo; unchecked removes the map entry and
                    // hides and disables the combo.
                    if ((bool)cBox.IsChecked)
                    {
                        comboItem.IsEnabled = true;
                        comboItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.dictionaryComboBox.Remove(Convert.ToInt32(comboItem.Tag));
                        comboItem.Visibility = Visibility.Hidden;
                        comboItem.IsEnabled = false;
                    }
                }
            }

            // Counts checked boxes in visible rows only, so collapsed unit variants are not
            // counted.
            var checkedCount = 0;
            StackPanel parentGroupStack = parentStackItem.Parent as StackPanel;

            foreach (var item in parentGroupStack.Children)
            {
                StackPanel stk = (StackPanel)item;
                foreach (var childItem in stk.Children)
                {
                    var childItem1 = childItem;
                    if (stk.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (childItem1.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkItem = childItem1 as CheckBox;
                            if ((bool)chkItem.IsChecked)
                            {
                                checkedCount++;
                            }
                        }
                    }
                }
            }
            // With exactly one checked box, each checked box's device is added to isDefault; it is
            // removed first so its id appears only once. Example: A checked and B unchecked adds
            // A.
            if (checkedCount == 1)
            {
                foreach (var item in parentGroupStack.Children)
                {
                    StackPanel stk = (StackPanel)item;
                    foreach (var childItem in stk.Children)
                    {
                        var childItem1 = childItem;
                        if (childItem1.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkItem = childItem1 as CheckBox;
                            if ((bool)chkItem.IsChecked)
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkItem.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkItem.Tag));
                                }
                                this.isDefault.Add(Convert.ToInt32(chkItem.Tag));

                            }
                        }
                    }
                }
            }
            // With several checked boxes, each row's checkbox state carries over to the radio that
            // follows it in the same row: checked rows show their radio, and unchecked rows hide
            // it and lose any default. This pass does not check row visibility.
            if (checkedCount > 1)
            {
                var isChecked = false;
                foreach (var item in parentGroupStack.Children)
                {
                    StackPanel stk = (StackPanel)item;
                    foreach (var childItem in stk.Children)
                    {
                        var childItem1 = childItem;
                        if (childItem1.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkItem = childItem1 as CheckBox;
                            if ((bool)chkItem.IsChecked)
                            {
                                isChecked = true;
                            }
                            else
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkItem.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkItem.Tag));
                                }
                                isChecked = false;
                            }
                        }
                        if (childItem1.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            if (isChecked)
                            {

                                var chkItem = childItem1 as RadioButton;
                                chkItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                var chkItem = childItem1 as RadioButton;
                                if (chkItem.GroupName != "GlucoseMeasureUnit")
                                {
                                    chkItem.Visibility = Visibility.Hidden;
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                // With zero or one checked boxes there is no default to choose, so radios are
                // hidden, except any in the GlucoseMeasureUnit group.
                foreach (var item in parentGroupStack.Children)
                {
                    StackPanel stk = (StackPanel)item;
                    foreach (var childItem in stk.Children)
                    {
                        var childItem1 = childItem;
                        if (childItem1.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            var chkItem = childItem1 as RadioButton;
                            if (chkItem.GroupName != "GlucoseMeasureUnit")
                            {
                                chkItem.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
            // Only calls with event args reach this; checking device 7 or 11 then asks HelperClass
            // to show missing driver info for the blood glucose class.
            if (e != null)
            {
                if ((bool)cBox.IsChecked)
                {
                    var currentDeviceId = Convert.ToInt32(cBox.Tag);
                    if (currentDeviceId == 7 || currentDeviceId == 11)
                    {
                        var helpFunc = new HelperClass();
                        helpFunc.ShowMissingDriverInfoOnCheckChange(DeviceClassName.BloodGlucoseMonitor, 0);
                    }
                }
            }

        }
        #endregion

        #region Combo Box Selection Change- Change here
        /// <summary>
        /// A unit change never changes the row's own combo: the handler swaps to the same-name
        /// device through ChangeGlucoseDevicesByUnit, clears the guard and puts the combo back to
        /// its previous item. The SelectionChanged raised by that revert finds the guard cleared
        /// and skips the swap, and the guard is then set true again.
        /// </summary>
        private void deviceUserComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isComboSelectionChanged)
            {
                var combo = sender as ComboBox;
                // A null SelectedValue skips the swap, but the combo is still reverted.
                if (combo.SelectedValue != null)
                {
                    GeneralDeclaration.isDeviceComboSelectionChange = true;
                    ChangeGlucoseDevicesByUnit(combo);
                }
                this.isComboSelectionChanged = false;
                // RemovedItems[0] is the prior selection; because the initial selection is made
                // before this handler is attached, a change always has one.
                combo.SelectedItem = e.RemovedItems[0];
            }
            this.isComboSelectionChanged = true;
            e.Handled = true;
        }
        #endregion

        #region Glucose Settings
        /// <summary>
        /// Switching to mg/dL reloads the stored mg/dL targets with N0 formatting, replacing any
        /// typed but unsaved values; the typed text is not converted.
        /// </summary>
        private void rdmgdl_Checked(object sender, RoutedEventArgs e)
        {
            txtblkUnitValue.Text = GlucoseUnit.mg_dL.ToString().Replace("_", "/");
            txtTargetZoneStart.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl).ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
            txtTargetZoneEnd.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl).ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);

        }

        /// <summary>
        /// Switching to mmol/L reloads the stored mmol/L targets with one decimal, replacing any
        /// unsaved text.
        /// </summary>
        private void rdmmol_Checked(object sender, RoutedEventArgs e)
        {
            txtblkUnitValue.Text = GlucoseUnit.mmol_L.ToString().Replace("_", "/");
            txtTargetZoneStart.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
            txtTargetZoneEnd.Text = Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
        }

        /// <summary>
        /// The group name holds the class id; every device of that class is removed from isDefault
        /// before the chosen device is added, which leaves one default per class. The Tag is read
        /// as Int16 and widened to int.
        /// </summary>
        private void deviceUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var selectedRadioButton = sender as RadioButton;
            var groupName = Convert.ToInt16(selectedRadioButton.GroupName);
            var devicetoset = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == groupName).Select(device => device.DeviceId).ToList();
            foreach (var deviceitem in devicetoset)
            {
                if (isDefault.Contains(deviceitem))
                {
                    isDefault.Remove(deviceitem);
                }
            }
            this.isDefault.Add(Convert.ToInt16(selectedRadioButton.Tag));
        }


        /// <summary>
        /// Saves with the success message, which also rebuilds the page.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
        }
        /// <summary>
        /// Rebuilds the page only when App.CheckForChanges(true) returns true.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            bool isRefresh = App.CheckForChanges(true);
            if (isRefresh) this.DoPageLoad();
        }

        /// <summary>
        /// After confirmation, resets glucose settings to defaults through HelperClass, reloads the
        /// current patient's settings and devices, and refills the target fields and slider; the
        /// device rows are not rebuilt here.
        /// </summary>
        private void btnRestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            bool showMessage = false;
            showMessage = App.ShowYesNoMsg(Application.Current.Resources["AskForResetGlucoseSettings"].ToString(), "");
            if (showMessage)
            {
                HelperClass helpFunc = new HelperClass();
                helpFunc.ResetDefaultSettings(GeneralDeclaration.currentSelectedPatientId, ResetSettings.GlucoseSettings);
                GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
                this.FillGlucoseSettings();
                timePeriodSlider.DoPageLoad();
                App.ShowOkMsg(Application.Current.Resources["GlucoseSettingRestoreSuccess"].ToString());
            }
        }

        /// <summary>
        /// Key filtering depends on the unit: ValidNumbers is used in mg/dL and ValidDecimal in
        /// mmol/L.
        /// </summary>
        private void txtTargetZone_KeyDown(object sender, KeyEventArgs e)
        {
            if (rdmgdl.IsChecked == true)
            {
                GeneralValidations.ValidNumbers(sender, e);
            }
            else
            {
                GeneralValidations.ValidDecimal(sender, e);
            }
        }

        /// <summary>
        /// Typed text is rejected when AreAllValidChars returns false for it.
        /// </summary>
        private void txtTargetZone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }
        #endregion
    }
}
