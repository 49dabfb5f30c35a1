/*
 * Lets the user edit the current patient's activity sensor settings and choose which activity
 * sensor devices they use, with one device marked as the default. On load, DoPageLoad fills the
 * step-goal list and the stride and weight fields from GeneralDeclaration.ASSettingForCurrentUser,
 * in imperial or metric units. It then builds one row per activity sensor device, each with a
 * checkbox and a default radio button. The checkbox and radio handlers keep selectedDeviceIds,
 * dictionaryComboBox and isDefault in step with those rows. Save validates the fields, then builds
 * the settings object and the user-device rows from those collections and writes both through
 * PatientService. AskUserToDiscardChange builds the same objects to compare them with the stored
 * data before the page is left.
 */
namespace MilaBex.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MilaBex.Client.HelperClasses;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using Devices = MilaBex.Core.Entity.Devices;
    using System.Windows.Media.Imaging;
    using MilaBex.Service;

    /// <summary>
    /// Interaction logic for ucASSetting.xaml
    /// </summary>
    public partial class ucASSetting : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created in DoPageLoad and again in GetUserDevicesToSave. Save calls it before
        /// GetUserDevicesToSave runs, so DoPageLoad must have run before Save.
        /// </summary>
        private PatientService patientService;
        /// <summary>
        /// Ids of devices whose checkbox is checked. checkBox_Checked adds an id once and
        /// checkBox_Unchecked removes it. The list is cleared on each DoPageLoad and refilled as
        /// the rows are built.
        /// </summary>
        private List<int> selectedDeviceIds = new List<int> { };

        /// <summary>
        /// Ids of devices chosen as default. The radio handler keeps one id per device class, and
        /// checkBox_Click adds or drops ids as the number of checked devices changes.
        /// GetUserDevicesToSave reads it to set IsDefault.
        /// </summary>
        private List<int> isDefault = new List<int> { };
        /// <summary>
        /// Holds the row panel most recently added by FillDeviceClassInfo.
        /// </summary>
        private StackPanel stkDeviceInfo;

        /// <summary>
        /// Maps a checked device id to its user-on-device number. checkBox_Checked adds it with the
        /// value 1, and GetUserDevicesToSave copies the value into UserOnDevice. An id counts as
        /// selected only when it is in both this map and selectedDeviceIds.
        /// </summary>
        private IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        /// <summary>
        /// Filled by ValidateControls and shown by Save when validation fails.
        /// </summary>
        private string validationMessage = string.Empty;

        /// <summary>
        /// While this is false, checkbox changes do not raise
        /// GeneralDeclaration.isDeviceCheckboxChangeChange. This keeps the Checked events fired
        /// while rows are built from counting as user edits.
        /// </summary>
        public bool pageLoadComplete;

        public ucASSetting()
        {
            // Subscribes after InitializeComponent so that the XAML controls exist when the Loaded
            // handler fills them.
            this.InitializeComponent();
            this.Loaded += this.ucASSetting_Loaded;
        }

        /// <summary>
        /// ucASSetting load event
        /// </summary>
        /// <param name="sender">object value</param>
        /// <param name="e">RoutedEventArgs value</param>
         private void ucASSetting_Loaded(object sender, RoutedEventArgs e)
         {
             // The page is filled only when the selected settings item is the activity sensor
             // page, or when the profile tab index equals that enum value. Otherwise the control
             // loads without data.
             if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.ASSetting)
                 DoPageLoad();
             else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsComboItems.ASSetting)
                 DoPageLoad();

             // Registers this instance on App so other code can call Save or
             // AskUserToDiscardChange on it.
             if (sender != null)
                 App.ASSetting = sender as ucASSetting;
         }

        /// <summary>
        /// Btn Save Click event
        /// </summary>
        /// <param name="sender">object value</param>
        /// <param name="e">RoutedEventArgs value</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {           
            // Uses the default showSuccessmsg of true, so a successful save also refreshes the
            // header, the caches and this form.
            Save();
        }

        /// <summary>
        /// btn Reset click event
        /// </summary>
        /// <param name="sender">object value</param>
        /// <param name="e">RoutedEventArgs value</param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Only when App.CheckForChanges returns true is the form rebuilt from the current
            // user's settings and devices in GeneralDeclaration. This discards the unsaved edits.
            bool isReset = App.CheckForChanges(true);
            if (isReset)
            {
                this.DoPageLoad();
            }
        }

        /// <summary>
        /// checkBox_Unchecked method
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // WPF raises Unchecked before Click, so this handler keeps the lists current before
            // checkBox_Click reads the row state.
            if (this.pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            CheckBox cbx = sender as CheckBox;
            // Tag holds the device id set in CreateDeviceInfoStackPanel. List.Remove does nothing
            // when the id is absent.
            selectedDeviceIds.Remove(Convert.ToInt32(cbx.Tag));
            if (dictionaryComboBox.ContainsKey(Convert.ToInt32(cbx.Tag)))
            {
                dictionaryComboBox.Remove(Convert.ToInt32(cbx.Tag));
            }
                
        }

        /// <summary>
        /// checkBox_Checked method
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            CheckBox cbx = sender as CheckBox;
            // The Contains checks stop repeated Checked events, such as one on load and another
            // from a click, from adding duplicates.
            int deviceId = Convert.ToInt32(cbx.Tag);
            if (!selectedDeviceIds.Contains(deviceId))
                selectedDeviceIds.Add(deviceId);
            // New selections start with user-on-device number 1.
            if (!dictionaryComboBox.ContainsKey(deviceId))
                dictionaryComboBox.Add(deviceId, 1);
        }

        /// <summary>
        /// checkBox_Click method
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cbx = null;
            StackPanel stk = null;
            // By the time Click is raised, IsChecked already holds its new value. The row is the
            // checkbox's parent panel, whose parent holds all device rows.
            if (sender.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
            {
                cbx = sender as CheckBox;
                stk = (StackPanel)((CheckBox)sender).Parent;
            }

            foreach (var chld in stk.Children)
            {
                if (chld.GetType().FullName.Equals("System.Windows.Controls.ComboBox"))
                {
                    ComboBox cmbo = chld as ComboBox;
                    if (cbx.IsChecked == true)
                    {
                        cmbo.IsEnabled = true;
                        cmbo.Visibility = Visibility.Visible;
                        cmbo.SelectedIndex = -1;
                    }
                    else
                    {
                        dictionaryComboBox.Remove(Convert.ToInt32(cmbo.Tag));
                        cmbo.Visibility = Visibility.Collapsed;
                        cmbo.IsEnabled = false;
                        cmbo.SelectedIndex = -1;
                    }
                }
            }

            // Counts the checked devices across all rows, skipping rows whose panel is not
            // Visible. For example, two of three devices checked gives GroupCount 2.
            int GroupCount = 0;
            StackPanel parnt = (stk.Parent as StackPanel);
            foreach (var prnt in parnt.Children)
            {

                StackPanel chld = (StackPanel)prnt;
                foreach (var chld1 in chld.Children)
                {

                    object chld2 = chld1;
                    if (chld.Visibility == Visibility.Visible)
                    {
                        if (chld2.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chk = chld2 as CheckBox;
                            if (chk.IsChecked == true)
                                GroupCount = GroupCount + 1;
                        }
                    }
                }
            }
            // When exactly one device is checked, that device becomes a default. It is removed
            // before it is added so that its id appears only once in isDefault.
            if (GroupCount == 1)
            {
                foreach (var prnt in parnt.Children)
                {

                    StackPanel chld = (StackPanel)prnt;
                    foreach (var chld1 in chld.Children)
                    {

                        object chld2 = chld1;

                        if (chld2.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chk = chld2 as CheckBox;
                            if (chk.IsChecked == true)
                            {
                                if (isDefault.Contains(Convert.ToInt32(chk.Tag)))
                                    isDefault.Remove(Convert.ToInt32(chk.Tag));
                                isDefault.Add(Convert.ToInt32(chk.Tag));
                            }
                        }
                    }
                }
            }
            // When several devices are checked, each row's radio is shown only if that row's
            // checkbox is checked. This relies on the checkbox coming before the radio in each
            // row, as CreateDeviceInfoStackPanel adds them. Unchecked devices are dropped from
            // isDefault.
            if (GroupCount > 1)
            {
                bool chkBox = false;
                foreach (var item in parnt.Children)
                {
                    StackPanel chld = (StackPanel)item;
                    foreach (var chld1 in chld.Children)
                    {
                        object chld2 = chld1;

                        if (chld2.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chk = chld2 as CheckBox;
                            if (chk.IsChecked == true)
                                chkBox = true;
                            else
                            {
                                if (isDefault.Contains(Convert.ToInt32(chk.Tag)))
                                    isDefault.Remove(Convert.ToInt32(chk.Tag));
                                chkBox = false;
                            }
                        }

                        if (chld2.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            if (chkBox)
                            {
                                RadioButton rbn = chld2 as RadioButton;
                                rbn.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                RadioButton rbn = chld2 as RadioButton;
                                // Radios in the GlucoseMeasureUnit group are never hidden here.
                                // Device radios use the device class id as their group name.
                                if (rbn.GroupName != "GlucoseMeasureUnit")
                                    rbn.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            else
            {
                // With zero or one device checked, there is no default to choose, so every device
                // radio is hidden.
                foreach (var item in parnt.Children)
                {
                    StackPanel chld = (StackPanel)item;
                    foreach (var chld1 in chld.Children)
                    {
                        object chld2 = chld1;
                        if (chld2.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            RadioButton rbn = chld2 as RadioButton;
                            if (rbn.GroupName != "GlucoseMeasureUnit")
                                rbn.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// deviceUserRadioButton_Checked method
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void deviceUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            // The group name is the device class id written as text by CreateDeviceInfoStackPanel,
            // so it parses back to a number.
            var groupName = Convert.ToInt16(radio.GroupName);
            // Clears the default flag from every device of this class before the chosen one is
            // added. For example, if devices 10 and 11 share a class and 10 was default, choosing
            // 11 leaves only 11 in isDefault.
            List<int> deviceIds = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == groupName).Select(device => device.DeviceId).ToList();
            foreach (int item in deviceIds)
            {
                if (isDefault.Contains(item))
                {
                    isDefault.Remove(item);
                }
            }
            isDefault.Add(Convert.ToInt16(radio.Tag));
        }

        /// <summary>
        /// KeyDown event for textboxes to restrict numbers and characters
        /// </summary>
        /// <param name="sender">object value</param>
        /// <param name="e">KeyEventArgs value</param>
        private void txtCentimeter_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// PreviewTextInput event for textboxes
        /// </summary>
        /// <param name="sender">object value</param>
        /// <param name="e">TextCompositionEventArgs value</param>
        private void txtCentimeter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The event is marked handled, so the typed text is discarded, whenever it contains a
            // character that AreAllValidChars rejects.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtInch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A value above 11 only raises a warning and the text stays as typed. A value of 12
            // inches or more is a whole foot or more.
            if ((sender as TextBox).Text.Trim() != string.Empty && HelperMethods.ConvertToInt((sender as TextBox).Text.Trim()) > 11)
                App.ShowWarningMsg(Application.Current.Resources["InputValidation_InchesInvalid"].ToString());
        }

        /// <summary>
        /// Returns true once validation passes and both writes have been made. With showSuccessmsg
        /// false, it skips the header refresh, the message, the cache reload and the form reload.
        /// </summary>
        public bool Save(bool showSuccessmsg = true)
        {
            bool isSaved = false;

            if (this.ValidateControls())
            {
                ASSettings entActivitySensorSettings = new ASSettings();
                // When the user has no stored settings, this call also creates default settings
                // for them with ASSettingsID 0, which the branch below relies on.
                entActivitySensorSettings = this.GetActivitySensorSettingsToSave();

                // With no stored settings the defaults are inserted first, and the update below
                // writes the form values to that new row.
                if (entActivitySensorSettings.ASSettingsID == 0)
                {
                    this.patientService.InsertActivitySensorSettings(GeneralDeclaration.ASSettingForCurrentUser);
                    // The new row's id is read back by patient id so that the update below targets
                    // it.
                    entActivitySensorSettings.ASSettingsID = this.patientService.SelectASSettingsByPatientID(GeneralDeclaration.currentSelectedPatientId).ASSettingsID;
                }
                this.patientService.UpdateActivitySensorSettings(entActivitySensorSettings);

                List<UserDevices> entUserDevices = this.GetUserDevicesToSave();
                // Writes one row for every activity sensor device, both selected and unselected,
                // as built by GetUserDevicesToSave.
                this.patientService.UserDevicesInsertUpdate(entUserDevices);
                if (showSuccessmsg)
                {
                    // The header device list is refilled before an index is chosen in it, so the
                    // selection refers to the refreshed items.
                    App.ucHeader.FillUserDeviceCombo();
                    string image;

                    // Reselects the header entry for the current device class by a fixed position:
                    // 0, 1, 2, 3 or 5. Its image path is turned from a thumbnail name into a
                    // medium one, so "X_Thumbnail.png" becomes "X_Medium.png".
                    switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                    {
                        case DeviceClassName.BloodPressureMonitor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                            image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.DiagnosticScaleMonitor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                            image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.BloodGlucoseMonitor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                            image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.ActivitySensor:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 3;
                            image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        case DeviceClassName.PulseOximeter:
                            App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                            image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                            break;
                        default:
                            // Used when the current class is none of the listed ones.
                            image = @"/Images\noDeviceSelected_medium.png";
                            break;
                    }

                    App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());

                    // Reloads the settings and devices for all users, then the current user's
                    // copy. DoPageLoad runs last because it reads those GeneralDeclaration values.
                    HelperClass hpc = new HelperClass();
                    hpc.SelectSettingsForAllUsers();
                    hpc.GetUserDevicesForAllUsers();
                    GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
                    this.DoPageLoad();
                }
                isSaved = true;

            }
            else
            {
                // The message holds either the missing fields or the out-of-range fields from
                // ValidateControls.
                App.ShowWarningMsg(validationMessage);
            }

            return isSaved;
        }

        /// <summary>
        /// methor to fill controls and clear variables
        /// </summary>
        public void DoPageLoad()
        {
            // The step list is filled before FillSettingControls sets its SelectedValue, so the
            // stored goal can match an item.
            this.FillStepsCombo();
            this.FillSettingControls();
            // The lists are cleared before the rows are rebuilt. Building a row with a checked
            // checkbox or a checked default radio raises the handlers that refill them from the
            // stored data.
            this.selectedDeviceIds.Clear();
            this.isDefault.Clear();

            this.dictionaryComboBox.Clear();
            // A new service instance is created on each load and is the one Save uses.
            this.patientService = new PatientService();

            StackPanel stpnl_DeviceClassInfo = new StackPanel();
            stpnl_DeviceClassInfo = this.stkASDeviceClassInfo;
            // Rows are built inside the XAML panel stkASDeviceClassInfo; the StackPanel created on
            // the line before is replaced by it.
            this.FillDeviceClassInfo(stpnl_DeviceClassInfo);

            // Registers this control as the application's current page.
            App.SetCurrentPage(PageType.UserControl, this, null);
        }

        /// <summary>
        /// fill steps combobox
        /// </summary>
        private void FillStepsCombo()
        {        
            List<int> stepsList = new List<int>();
            // Keeps the multiples of 1000 from 1000 to 20000, giving 20 values: 1000, 2000, ...
            // 20000.
            for (int i = 1000; i <= 20000; i++)
            {
                if (i % 1000 == 0)
                    stepsList.Add(i);
            }

            // Setting the source to null first makes the combo drop its old items before the new
            // list is bound.
            cmbSteps.ItemsSource = null;
            cmbSteps.ItemsSource = stepsList;
        }

        /// <summary>
        /// MethodToFillSettingControls
        /// </summary>
        public void FillSettingControls()
        {
            // With the imperial format, strides are entered in feet and inches and weight in
            // pounds. Any other format uses centimetres and kilograms.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                this.stkRunFeetInch.Visibility = Visibility.Visible;
                this.stkRunCentimeter.Visibility = Visibility.Collapsed;

                this.stkWalkFeetInch.Visibility = Visibility.Visible;
                this.stkWalkCentimeter.Visibility = Visibility.Collapsed;

                this.txtblkWeightUnit.Text = Application.Current.Resources["ASSetting_TB_WeightPound"].ToString();

            }
            else
            {
                this.stkRunFeetInch.Visibility = Visibility.Collapsed;
                this.stkRunCentimeter.Visibility = Visibility.Visible;

                this.stkWalkFeetInch.Visibility = Visibility.Collapsed;
                this.stkWalkCentimeter.Visibility = Visibility.Visible;

                this.txtblkWeightUnit.Text = Application.Current.Resources["ASSetting_TB_WeightKg"].ToString();
            }

            // When the user has no settings, the text boxes keep whatever they held before.
            if (GeneralDeclaration.ASSettingForCurrentUser != null)
            {
                // A goal that matches none of the 20 list values leaves the combo unselected, and
                // ValidateControls then reports the steps field as missing.
                this.cmbSteps.SelectedValue = GeneralDeclaration.ASSettingForCurrentUser.GoalSteps;
                this.txtWeight.Text = GeneralDeclaration.ASSettingForCurrentUser.WeightDisplayString;
                this.txtWalkCentimeter.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM.ToString();
                this.txtWalkFeet.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkFt.ToString();
                this.txtWalkInch.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkInch.ToString();
                this.txtRunCentimeter.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM.ToString();
                this.txtRunFeet.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideRunFt.ToString();
                this.txtRunInch.Text = GeneralDeclaration.ASSettingForCurrentUser.StrideRunInch.ToString();
            }
            
        }

        private void FillDeviceClassInfo(StackPanel stkDeviceClassInfo)
        {

            // Removes the rows from the previous load so devices are not listed twice.
            stkDeviceClassInfo.Children.Clear();

            // Lists only activity sensor devices, sorted by name, so the rows appear in name
            // order.
            List<Devices> ASDevices = GeneralDeclaration.AllDevices
                                                        .Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.ActivitySensor))
                                                        .OrderBy(deviceList => deviceList.DeviceName).ToList();
           
            UserDevices ud;
            foreach (Devices item in ASDevices)
            {
                // This is null when the user has no row for the device, and the checkbox then
                // starts unchecked.
                ud = GeneralDeclaration.UserDevicesForCurrentUser.Where(u => u.DeviceId == item.DeviceId).FirstOrDefault();
                // Counts the user's selected devices in the same class as this device. Every
                // device in the loop is an activity sensor, so the count is the same on each pass.
                int count = GeneralDeclaration.UserDevicesForCurrentUser.Join(
                                    GeneralDeclaration.AllDevices,
                                    device => device.DeviceId,
                                    devices1 => devices1.DeviceId,
                                    (device, devices1) => new { device, devices1 })
                                    .Where(a => a.device.IsSelected == true && a.devices1.DeviceClassId == item.DeviceClassId)
                                    .Select(a => a.device).Count();
                // Radios are offered only when more than one device is selected. For example, two
                // selected devices give a count of 2, so bgroup is true.
                bool bgroup = count > 1 ? true : false;
                stkDeviceInfo = new StackPanel();
                // The StackPanel created on the line before is replaced by the row this call
                // returns.
                stkDeviceInfo = this.CreateDeviceInfoStackPanel(ud, item, bgroup);
                stkDeviceClassInfo.Children.Add(stkDeviceInfo);
            }
        }

        private StackPanel CreateDeviceInfoStackPanel(UserDevices userDevice, Devices device, bool visible)
        {
            // Each row is [checkbox whose content is image and label][default radio].
            // checkBox_Click depends on this order and on the row being a child of the device
            // panel.
            StackPanel stkOuterDevInfo = new StackPanel();
            stkOuterDevInfo.Orientation = Orientation.Horizontal;
            stkOuterDevInfo.VerticalAlignment = VerticalAlignment.Top;
            stkOuterDevInfo.Margin = new Thickness(0, 0, 10, 0);
            CheckBox chkDevice = new CheckBox();
            chkDevice.VerticalAlignment = VerticalAlignment.Center;
            StackPanel stkInnerDevRadio = new StackPanel();
            stkInnerDevRadio.Orientation = Orientation.Horizontal;            
            chkDevice.Margin = new Thickness(0, 0, 7, 0);
            // The device id in Tag is what every handler reads to update the lists.
            chkDevice.Tag = device.DeviceId;
            // The handlers are attached before IsChecked is set, so a stored selection raises
            // checkBox_Checked and enters the lists during load.
            chkDevice.Checked += new RoutedEventHandler(this.checkBox_Checked);
            chkDevice.Unchecked += new RoutedEventHandler(this.checkBox_Unchecked);
            chkDevice.Click += new RoutedEventHandler(this.checkBox_Click);
            if (userDevice == null)
                chkDevice.IsChecked = false;
            else
                chkDevice.IsChecked = userDevice.IsSelected;

            // The tab order follows the device ids.
            chkDevice.TabIndex = Convert.ToInt32(device.DeviceId);

            TextBlock lblTxt = new TextBlock();
            lblTxt.VerticalAlignment = VerticalAlignment.Center;
            lblTxt.MinWidth = 50;
            // The device name is used as a resource key to get the displayed text.
            lblTxt.Text = Application.Current.Resources[device.DeviceName].ToString();
            lblTxt.Margin = new Thickness(2);

            lblTxt.Style = Application.Current.Resources["TextNormal"] as Style;

            Image img = new Image();

            BitmapImage imgDeviceThumbnail = new BitmapImage();
            imgDeviceThumbnail.BeginInit();
            // Loads the device image from the relative path
            // /Images/Devices/{ImageName}_Medium.png.
            imgDeviceThumbnail.UriSource = new Uri("/Images/Devices/" + device.ImageName + "_Medium.png", UriKind.Relative);
            imgDeviceThumbnail.EndInit();
            img.Source = imgDeviceThumbnail;

            img.Height = 38;

            img.Width = 40;
            img.Margin = new Thickness(3);
            Border brdr = new Border();
            brdr.Child = img;
            brdr.BorderThickness = new Thickness(0);
            brdr.Margin = new Thickness(0, 2, 0, 2);
            brdr.SnapsToDevicePixels = true;
            stkInnerDevRadio.Children.Add(brdr);

            stkInnerDevRadio.Children.Add(lblTxt);
            chkDevice.Content = stkInnerDevRadio;
            stkOuterDevInfo.Children.Add(chkDevice);

            RadioButton radDevUser = new RadioButton();
            radDevUser.VerticalAlignment = VerticalAlignment.Center;
            // The group name is the class id as text, so the radios of one class exclude each
            // other. deviceUserRadioButton_Checked reads it back.
            radDevUser.GroupName = device.DeviceClassId.ToString();
            radDevUser.Margin = new Thickness(10, 0, 7, 0);
            radDevUser.Tag = device.DeviceId;
            radDevUser.TabIndex = device.DeviceId;
            radDevUser.Checked += new RoutedEventHandler(this.deviceUserRadioButton_Checked);

            // The radio is shown only for a checked device when several are selected. userDevice
            // is non-null here, because the checkbox is checked only when a user row exists.
            if (chkDevice.IsChecked == true)
            {
                if (visible)
                {
                    // Setting this raises deviceUserRadioButton_Checked, which puts the stored
                    // default into isDefault.
                    if (userDevice.IsDefault)
                    {
                        radDevUser.IsChecked = true;
                    }
                    radDevUser.Visibility = Visibility.Visible;
                }
                else
                {
                    radDevUser.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                radDevUser.Visibility = Visibility.Collapsed;
            }
            stkOuterDevInfo.Children.Add(radDevUser);

            return stkOuterDevInfo;
        }

        /// <summary>
        /// shows hide label from stackpanel
        /// </summary>
        /// <param name="comboBox">as ComboBox</param>
        public void ShowHideLabelFromStackPanel(ComboBox comboBox)
        {
            // Shows a TextBlock in the combo's panel with the same visibility as the combo while
            // nothing is selected, and collapses it once an item is chosen.
            StackPanel stk = ((StackPanel)comboBox.Parent);
            if (stk != null)
            {
                foreach (var item in stk.Children)
                {
                    if (item.GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                    {
                        TextBlock txt = item as TextBlock;
                        // Tags are compared as objects, so == matches only when both refer to the
                        // same object.
                        if (txt.Tag == comboBox.Tag)
                            (txt).Visibility = comboBox.SelectedIndex == -1 ? comboBox.Visibility : Visibility.Collapsed;
                    }
                }
            }
        }

        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            // Compares the user's stored selected activity sensor devices and settings with those
            // built from the form. Building them can create default settings for a user who has
            // none, and reads the user's stored device rows through PatientService.
            bool isChanged = HelperMethods.CheckIfASSettingsChanged(GeneralDeclaration.UserDevicesForCurrentUser.Where(ud => ud.IsSelected == true && ud.DeviceClassId == Convert.ToInt32(DeviceClassName.ActivitySensor)).ToList(), this.GetUserDevicesToSave().Where(ud => ud.IsSelected == true).ToList(), selectedDeviceIds, this.GetActivitySensorSettingsToSave());

            if (isChanged)
            {
                if (showConfirmationMsg)
                {
                    string confirmMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    // The [val] placeholder is removed and [val1] becomes a line break in the
                    // confirmation text.
                    confirmMessage = confirmMessage.Replace("[val]", string.Empty);
                    confirmMessage = confirmMessage.Replace("[val1]", "\n");
                    // Returns false when the user declines, so the caller keeps the page and its
                    // edits.
                    bool result = App.ShowYesNoMsg(confirmMessage,"");
                    if (!result)
                        return false;
                }
                else
                    return false;
            }
            // True means the caller may continue: either nothing changed or the user agreed to
            // discard. When something changed and showConfirmationMsg is false, the method returns
            // false without asking.
            return true;
        }

        /// <summary>
        /// method to get UserDevices to save
        /// </summary>
        /// <returns>List of UserDevices</returns>
        private List<UserDevices> GetUserDevicesToSave()
        {
            // Replaces patientService with a new instance, which Save then keeps using.
            this.patientService = new PatientService();
            List<Devices> listASDevices = GeneralDeclaration.AllDevices
                                                        .Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.ActivitySensor))
                                                        .ToList();

            List<UserDevices> lstRetrieveUserDevicesWithoutDefaultFlagSet = new List<UserDevices>();
            // Provides the user's existing device rows so that their Source is kept and only
            // UpdatedSource is recomputed.
            lstRetrieveUserDevicesWithoutDefaultFlagSet = this.patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);

            List<UserDevices> lstDevicesList = new List<UserDevices>();
            // One row is produced for each activity sensor device, whether or not it is selected,
            // so deselected devices are stored as unselected.
            foreach (var item in listASDevices)
            {
                UserDevices objUserDevices = new UserDevices();
                objUserDevices.PatientId = GeneralDeclaration.currentSelectedPatientId;
                
                // A device counts as selected only when it is both in selectedDeviceIds and in
                // dictionaryComboBox; the checkbox handlers add and remove both together. A
                // selected device is default when it is in the isDefault list or is the only
                // selected device.
                if (dictionaryComboBox.ContainsKey(item.DeviceId) && selectedDeviceIds.Contains(item.DeviceId))
                {
                    objUserDevices.UserOnDevice = dictionaryComboBox[item.DeviceId];
                    objUserDevices.IsSelected = true;
                    // For example, with 10 and 11 selected and isDefault holding 11, device 11 is
                    // default and 10 is not. With only 10 selected, 10 is default even when
                    // isDefault is empty.
                    objUserDevices.IsDefault = isDefault.Contains(item.DeviceId) || selectedDeviceIds.Count(id => dictionaryComboBox.ContainsKey(id)) == 1;
                }
                else
                {
                    objUserDevices.IsSelected = false;
                    objUserDevices.IsDefault = false;
                    // Unselected devices are saved with no default flag and user number 0.
                    objUserDevices.UserOnDevice = 0;
                }
                objUserDevices.DeviceId = item.DeviceId;

                // Devices without an existing row, or with an empty Source, get a new Source built
                // from the last used identity counter for the UserDevices table.
                if (lstRetrieveUserDevicesWithoutDefaultFlagSet != null && lstRetrieveUserDevicesWithoutDefaultFlagSet.Count > 0)
                {
                    UserDevices objTempUserDevices = lstRetrieveUserDevicesWithoutDefaultFlagSet.Where(t => t.DeviceId == item.DeviceId).FirstOrDefault();
                    if (objTempUserDevices != null && objTempUserDevices.Source != null && objTempUserDevices.Source != string.Empty)
                    {
                        objUserDevices.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, objTempUserDevices.Source);
                        objUserDevices.Source = objTempUserDevices.Source;
                    }
                    else
                        objUserDevices.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),GeneralDeclaration.currentPatientDetails.DeviceId,TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.UserDevices.ToString()).Counter);
                }
                else
                    objUserDevices.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(),new CommonService().GetLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.UserDevices.ToString()).Counter);
                
                // Each row is stamped with the local time and revision 0 on every build.
                objUserDevices.UpdatedDate = DateTime.Now;
                objUserDevices.Revision = 0;
                lstDevicesList.Add(objUserDevices);

            }
            return lstDevicesList;
        }
        /// <summary>
        /// method to get ASSettings to save
        /// </summary>
        /// <returns>ASSettings</returns>
        private ASSettings GetActivitySensorSettingsToSave()
        {
            // A patient with no stored settings gets the defaults a new profile gets, not yet
            // stored (ASSettingsID 0), so that Save inserts them. CreateDefaultASSettings fills the
            // current user's object and reads the static gender, age and height, so those are set
            // first.
            if (GeneralDeclaration.ASSettingForCurrentUser == null)
            {
                // The defaults below read these static values, so they are set from the current
                // patient first. Any gender value other than male is treated as female, and a
                // missing height becomes 0.
                GeneralMethods.gender = GeneralDeclaration.currentPatientDetails.Gender == (short)Gender.Male ? Gender.Male : Gender.Female;
                GeneralMethods.age = GeneralMethods.GetCurrentUserAge();
                GeneralMethods.height = GeneralDeclaration.currentPatientDetails.HeightCm.GetValueOrDefault();
                GeneralDeclaration.ASSettingForCurrentUser = new ASSettings() { PatientID = GeneralDeclaration.currentSelectedPatientId };
                GeneralDeclaration.ASSettingForCurrentUser = GeneralMethods.CreateDefaultASSettings();
                // The new settings get a Source built with counter 0.
                GeneralDeclaration.ASSettingForCurrentUser.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.ASS.ToString(), 0);
            }
            // The object starts as a copy of the current settings with the revision count
            // incremented, so any field the user did not change is saved with its current value.
            ASSettings ActivitySensorSettingsToSave = new ASSettings()
            {
                ASSettingsID = GeneralDeclaration.ASSettingForCurrentUser.ASSettingsID,
                PatientID = GeneralDeclaration.ASSettingForCurrentUser.PatientID,
                GoalSteps = GeneralDeclaration.ASSettingForCurrentUser.GoalSteps,
                WeightKg = GeneralDeclaration.ASSettingForCurrentUser.WeightKg,
                WeightPound = GeneralDeclaration.ASSettingForCurrentUser.WeightPound,
                StrideWalkCM = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM,
                StrideWalkFt = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkFt,
                StrideWalkInch = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkInch,
                StrideRunCM = GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM,
                StrideRunFt = GeneralDeclaration.ASSettingForCurrentUser.StrideRunFt,
                StrideRunInch = GeneralDeclaration.ASSettingForCurrentUser.StrideRunInch,
                RevisionCount = GeneralDeclaration.ASSettingForCurrentUser.RevisionCount + 1,
                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, GeneralDeclaration.ASSettingForCurrentUser.Source)
            };

            // A null selection converts to 0. Save validates the selection first, but
            // AskUserToDiscardChange does not.
            ActivitySensorSettingsToSave.GoalSteps = Convert.ToInt32(this.cmbSteps.SelectedValue);
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                // Weight is replaced only when the typed value differs from the stored pounds.
                // When the stored value has a decimal separator, it must also differ from the
                // stored value cut to one decimal place. The kilogram value is then recomputed
                // from the new pounds.
                if (HelperMethods.ConvertToDecimal(txtWeight.Text) != GeneralDeclaration.ASSettingForCurrentUser.WeightPound)
                {
                    // For example, a stored "150.37" has its separator at index 3, and
                    // Substring(0, 5) gives "150.3". Typing 150.3 therefore keeps 150.37 and the
                    // stored kilogram value.
                    string s = GeneralDeclaration.ASSettingForCurrentUser.WeightPound.ToString();
                    if (s.Contains(".") || s.Contains(","))
                    {
                        int i = s.IndexOf(".");
                        if (i == -1)
                            i = s.IndexOf(",");
                        string str = s.Substring(0, i + (2));
                        if (HelperMethods.ConvertToDecimal(txtWeight.Text) != HelperMethods.ConvertToDecimal(str))
                        {
                            ActivitySensorSettingsToSave.WeightPound = HelperMethods.ConvertToDecimal(txtWeight.Text);
                            ActivitySensorSettingsToSave.WeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(ActivitySensorSettingsToSave.WeightPound), true));
                        }
                    }
                    else
                    {
                        ActivitySensorSettingsToSave.WeightPound = HelperMethods.ConvertToDecimal(txtWeight.Text);
                        ActivitySensorSettingsToSave.WeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(ActivitySensorSettingsToSave.WeightPound), true));

                    }

                }

                // If either feet or inches changed, both are taken from the form and the
                // centimetre value is recomputed from them. This keeps the three stride fields
                // consistent.
                if (HelperMethods.ConvertToInt(this.txtWalkFeet.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideWalkFt 
                    || HelperMethods.ConvertToInt(this.txtWalkInch.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideWalkInch)
                {
                    ActivitySensorSettingsToSave.StrideWalkFt = HelperMethods.ConvertToInt(this.txtWalkFeet.Text);
                    ActivitySensorSettingsToSave.StrideWalkInch = HelperMethods.ConvertToInt(this.txtWalkInch.Text);
                    ActivitySensorSettingsToSave.StrideWalkCM =  GeneralMethods.ConvertFeetAndInchesToCentimeters((int)ActivitySensorSettingsToSave.StrideWalkFt, (int)ActivitySensorSettingsToSave.StrideWalkInch);
                     
                }

                if (HelperMethods.ConvertToInt(this.txtRunFeet.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideRunFt 
                    || HelperMethods.ConvertToInt(this.txtRunInch.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideRunInch)
                {
                    ActivitySensorSettingsToSave.StrideRunFt = HelperMethods.ConvertToInt(this.txtRunFeet.Text);
                    ActivitySensorSettingsToSave.StrideRunInch = HelperMethods.ConvertToInt(this.txtRunInch.Text);
                    ActivitySensorSettingsToSave.StrideRunCM = GeneralMethods.ConvertFeetAndInchesToCentimeters((int)ActivitySensorSettingsToSave.StrideRunFt, (int)ActivitySensorSettingsToSave.StrideRunInch);

                }
            }
            else
            {
                // This is the metric version of the weight rule. For example, a stored 70.25 is
                // compared as "70.2", and a new kilogram value also recomputes pounds. Only a "."
                // separator is looked for here.
                if (HelperMethods.ConvertToDecimal(this.txtWeight.Text) != GeneralDeclaration.ASSettingForCurrentUser.WeightKg)
                {
                    string s = GeneralDeclaration.ASSettingForCurrentUser.WeightKg.ToString();
                    if (s.Contains("."))
                    {
                        int i = s.IndexOf(".");
                        string str = s.Substring(0, i + (2));
                        if (HelperMethods.ConvertToDecimal(this.txtWeight.Text) != HelperMethods.ConvertToDecimal(str))
                        {
                             ActivitySensorSettingsToSave.WeightKg = HelperMethods.ConvertToDecimal(this.txtWeight.Text);
                             ActivitySensorSettingsToSave.WeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(ActivitySensorSettingsToSave.WeightKg), true));
                        }
                    }
                    else
                    {
                        ActivitySensorSettingsToSave.WeightKg = HelperMethods.ConvertToDecimal(this.txtWeight.Text);
                        ActivitySensorSettingsToSave.WeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(ActivitySensorSettingsToSave.WeightKg), true));

                    }

                }

                // A changed centimetre stride also rewrites feet and inches, taken as elements 0
                // and 1 of the array from ConvertCentimetersToFeetAndInches.
                if (HelperMethods.ConvertToInt(this.txtWalkCentimeter.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM)
                { 
                    ActivitySensorSettingsToSave.StrideWalkCM = HelperMethods.ConvertToInt(this.txtWalkCentimeter.Text);
                    var arrStrideCm = GeneralMethods.ConvertCentimetersToFeetAndInches((int)ActivitySensorSettingsToSave.StrideWalkCM);
                    ActivitySensorSettingsToSave.StrideWalkFt = arrStrideCm[0];
                    ActivitySensorSettingsToSave.StrideWalkInch = arrStrideCm[1];
                }

                if (HelperMethods.ConvertToInt(this.txtRunCentimeter.Text) != GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM)
                {
                    ActivitySensorSettingsToSave.StrideRunCM = HelperMethods.ConvertToInt(this.txtRunCentimeter.Text);
                    var arrStrideCm = GeneralMethods.ConvertCentimetersToFeetAndInches((int)ActivitySensorSettingsToSave.StrideRunCM);
                    ActivitySensorSettingsToSave.StrideRunFt = arrStrideCm[0];
                    ActivitySensorSettingsToSave.StrideRunInch = arrStrideCm[1];
                }
            }

            return ActivitySensorSettingsToSave;
        }

        /// <summary>
        /// method to validate the controls for save 
        /// </summary>
        /// <returns>bool</returns>
        private bool ValidateControls()
        {
            // Reset on each call so that messages from an earlier save attempt do not carry over.
            validationMessage = string.Empty;
            if (this.cmbSteps.SelectedItem == null)
                validationMessage += "\n" + this.txtblkSteps.Text;

            if (this.txtWeight == null || this.txtWeight.Text.Trim().Equals(string.Empty))
                validationMessage += "\n" + this.txtblkWeight.Text;

            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                // An imperial stride counts as missing only when both feet and inches are empty.
                // Either one alone is enough.
                if ((this.txtRunFeet == null || this.txtRunFeet.Text.Trim().Equals(string.Empty)) && (this.txtRunInch == null || this.txtRunInch.Text.Trim().Equals(string.Empty)))
                    validationMessage += "\n" + this.txtblkRun.Text;

                if ((this.txtWalkFeet == null || this.txtWalkFeet.Text.Trim().Equals(string.Empty)) && (this.txtWalkInch == null || this.txtWalkInch.Text.Trim().Equals(string.Empty)))
                    validationMessage += "\n" + this.txtblkWalk.Text;
            }
            else
            {
                if (this.txtRunCentimeter == null || this.txtRunCentimeter.Text.Trim().Equals(string.Empty))
                    validationMessage += "\n" + this.txtblkRun.Text;

                if (this.txtWalkCentimeter == null || this.txtWalkCentimeter.Text.Trim().Equals(string.Empty))
                    validationMessage += "\n" + this.txtblkWalk.Text;
            }

            // The range checks below run only when every required field has text, so the Convert
            // calls never see an empty box.
            if (!validationMessage.Trim().Equals(string.Empty))
            {
                // The required-fields resource text comes before the list of missing field labels.
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage;
                return false;
            }
            else
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    if (Convert.ToDouble(this.txtWeight.Text) < 45 || Convert.ToDouble(this.txtWeight.Text) > 485)
                    {
                        validationMessage += "\n" + this.txtblkWeight.Text + " " + Application.Current.Resources["Range"];
                        // Replace runs over the whole message, but earlier placeholders are
                        // already filled, so only this line's [val1] receives the range text.
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidWeightRangePound"].ToString());
                    }

                    int txtWalkft = 0;
                    int txtWalkin = 0;
                    txtWalkft = HelperMethods.ConvertToInt(this.txtWalkFeet.Text);
                    txtWalkin = HelperMethods.ConvertToInt(this.txtWalkInch.Text);
                    // A stride passes when feet are 0 to 9, excluding 0 feet with under 8 inches
                    // and 8 feet with over 2 inches. For example, 2'6" passes, while 0'7", 8'3"
                    // and 10'0" fail.
                    if (!((txtWalkft >= 0 && txtWalkft <= 9 && !(txtWalkft == 0 && txtWalkin < 8) && !(txtWalkft == 8 && txtWalkin > 2) )))
                    {
                        validationMessage += "\n" + this.txtblkWalk.Text + " " + Application.Current.Resources["Range"];
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidStrideFeetAndInch"].ToString());
                    }

                    int txtRunft = 0;
                    int txtRunin = 0;
                    txtRunft = HelperMethods.ConvertToInt(this.txtRunFeet.Text);
                    txtRunin = HelperMethods.ConvertToInt(this.txtRunInch.Text);
                    if (!((txtRunft >= 0 && txtRunft <= 9 && !(txtRunft == 0 && txtRunin < 8) && !(txtRunft == 8 && txtRunin > 2) )))
                    {
                        validationMessage += "\n" + this.txtblkRun.Text + " " + Application.Current.Resources["Range"];
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidStrideFeetAndInch"].ToString());
                    }
                }
                else
                {
                    // Kilograms must be between 20 and 220.
                    if (Convert.ToDouble(this.txtWeight.Text) < 20 || Convert.ToDouble(this.txtWeight.Text) > 220)
                    {
                        validationMessage += "\n" + this.txtblkWeight.Text + " " + Application.Current.Resources["Range"];
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidWeightRangeKG"].ToString());
                    }

                    // Centimetre strides must be whole numbers from 20 to 250. Convert.ToInt32
                    // throws FormatException on text with a decimal point.
                    if (Convert.ToInt32(this.txtWalkCentimeter.Text) < 20 || Convert.ToInt32(this.txtWalkCentimeter.Text) > 250)
                    {
                        validationMessage += "\n" + this.txtblkWalk.Text + " " + Application.Current.Resources["Range"];
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidStrideCentimeter"].ToString());
                    }

                    if (Convert.ToInt32(this.txtRunCentimeter.Text) < 20 || Convert.ToInt32(this.txtRunCentimeter.Text) > 250)
                    {
                        validationMessage += "\n" + this.txtblkRun.Text + " " + Application.Current.Resources["Range"];
                        validationMessage = validationMessage.Replace("[val1]", Application.Current.Resources["ASValidStrideCentimeter"].ToString());
                    }
                }

                // Any range error gets the ValidValue resource text as a prefix and makes the save
                // stop.
                if (!validationMessage.Equals(string.Empty))
                {
                    validationMessage = Application.Current.Resources["ValidValue"].ToString() + validationMessage;
                    return false;
                }
            }

            // Reached only when every required field has a value and all ranges hold.
            return true;
        }
    }
}
