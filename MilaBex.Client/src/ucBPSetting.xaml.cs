/*
 * Builds and runs the blood pressure device settings panel. On load it adds one row per blood
 * pressure monitor, each with a checkbox, a user-slot combo box, an overlay prompt label and a
 * default-device radio button, seeded from the current user's stored device rows. Three in-memory
 * collections hold the edit state and the event handlers keep them in step with the controls:
 * checked device ids, the chosen slot per device, and default device ids. SaveData validates that
 * state, turns it into rows through GetUserDevicesToSave, writes it with the slider's duration
 * settings and rebuilds the page. DoPageLoad must run before SaveData because it creates
 * patientService.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Devices = MilaBex.Core.Entity.Devices;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPSetting.xaml
    /// </summary>
    public partial class ucBPSetting : UserControl
    {
        /// <summary>
        /// Ids of devices whose checkbox is checked. The Checked handler fills it, including while
        /// rows are built, because the handler is attached before IsChecked is assigned.
        /// checkBox_Unchecked removes ids one by one.
        /// </summary>
        readonly List<int> selectedDeviceIds = new List<int>();
        /// <summary>
        /// Device ids flagged as default. The radio handler replaces every id of the radio's device
        /// class with the chosen one, and checkBox_Click adjusts it when the number of checked
        /// devices changes.
        /// </summary>
        readonly List<int> isDefault = new List<int>();
        /// <summary>
        /// Maps device id to the chosen user slot (UserOnDevice). A missing key means no slot is
        /// chosen, which ValidateControls rejects for a checked device and GetUserDevicesToSave
        /// treats as not selected.
        /// </summary>
        readonly IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        PatientService patientService;
        /// <summary>
        /// Reused in FillDeviceClassInfo as the holder for each newly built row.
        /// </summary>
        StackPanel stkDeviceInfo;
        /// <summary>
        /// Checkbox toggles set the global checkbox-change flag only while this is true, so
        /// IsChecked assignments made while it is false are not counted.
        /// </summary>
        public bool pageLoadComplete = false;

        public ucBPSetting()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucBPSetting_Loaded);
        }

        private void ucBPSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance globally. The page is filled only when the BP settings item
            // is the current settings selection, or when the profile tab index equals that enum
            // value.
            if (sender != null)
                App.bpSettings = sender as ucBPSetting;
            if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.BPSetting)
                DoPageLoad();
            else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsComboItems.BPSetting)
                DoPageLoad();
            // Keeps the device list's height limit in line with the panel as the device rows grow
            // or shrink.
            stkBloodPresureDeviceClassInfo.SizeChanged += new SizeChangedEventHandler(stkBloodPresureDeviceClassInfo_SizeChanged);
        }

        private void stkBloodPresureDeviceClassInfo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves room for the time-slot expander, the buttons and a fixed 150 margin. For
            // example, 800 - 200 - 50 - 150 gives a MaxHeight of 400.
            svBloodPressureDevices.MaxHeight = this.ActualHeight - radTimeSlotsExpander.ActualHeight - stkButtons.ActualHeight - 150;
        }

        public void DoPageLoad()
        {
            // The state is cleared before the rows are rebuilt, because the new checkboxes, radios
            // and combo boxes refill these collections through their handlers as their initial
            // values are assigned.
            selectedDeviceIds.Clear();
            isDefault.Clear();
            dictionaryComboBox.Clear();
            // A fresh service instance; SaveData depends on this being set.
            patientService = new PatientService();
            StackPanel stkDeviceClassInfo = new StackPanel();
            // The new panel is replaced at once, so the rows always go into the XAML container.
            stkDeviceClassInfo = stkBloodPresureDeviceClassInfo;
            FillDeviceClassInfo(stkDeviceClassInfo);
            // The time-period slider loads its own duration settings separately from the device
            // rows.
            timePeriodSlider.DoPageLoad();
            App.SetCurrentPage(PageType.UserControl, this, null);
        }

        private void FillDeviceClassInfo(StackPanel stkDeviceClassInfo)
        {
            // Old rows and their controls are dropped. The collections were already cleared by
            // DoPageLoad.
            stkDeviceClassInfo.Children.Clear();
            // Only devices of the blood pressure class, sorted by name, which sets the row order
            // on screen.
            var deviceList = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor))
                                                    .OrderBy(device => device.DeviceName).ToList();
            UserDevices userDevice;
            int selectedDeviceCount;
            bool visible;
            foreach (var bloodPresureDevice in deviceList)
            {
                // The current user's stored row for this device, or null if the device was never
                // configured for them.
                userDevice = GeneralDeclaration.UserDevicesForCurrentUser.Where(device => device.DeviceId == bloodPresureDevice.DeviceId).FirstOrDefault();
                // Counts the user's selected devices in the same class. The count does not depend
                // on which device is being iterated, so every row gets the same value. For
                // example, two selected devices give a count of 2, so visible is true and the
                // radios are shown for checked rows.
                selectedDeviceCount = (from device in GeneralDeclaration.UserDevicesForCurrentUser
                                       join devices1 in GeneralDeclaration.AllDevices on device.DeviceId equals devices1.DeviceId
                                       where device.IsSelected && devices1.DeviceClassId == bloodPresureDevice.DeviceClassId
                                       select device).Count();
                visible = selectedDeviceCount > 1;
                stkDeviceInfo = new StackPanel();
                stkDeviceInfo = CreateDeviceInfoStackPanel(userDevice, bloodPresureDevice, visible);

                stkDeviceClassInfo.Children.Add(stkDeviceInfo);
            }
        }

        /// <summary>
        /// Builds one horizontal row for a device. Every control's Tag is the DeviceId, which the
        /// handlers use to find the device and to pair the prompt label with its combo box.
        /// </summary>
        private StackPanel CreateDeviceInfoStackPanel(UserDevices userDevice, Devices device, bool visible)
        {
            StackPanel stkDeviceInfo = new StackPanel();
            stkDeviceInfo.Orientation = Orientation.Horizontal;
            stkDeviceInfo.VerticalAlignment = VerticalAlignment.Top;
            stkDeviceInfo.Margin = new Thickness(0, 0, 10, 0);
            CheckBox chkDevice = new CheckBox();
            chkDevice.VerticalAlignment = VerticalAlignment.Center;
            StackPanel stkDeviceImageName = new StackPanel();
            stkDeviceImageName.Orientation = Orientation.Horizontal;
            chkDevice.Margin = new Thickness(0, 0, 7, 0);
            chkDevice.Tag = device.DeviceId;
            // The handlers are attached before IsChecked is set, so a stored selected device
            // raises Checked and is added to selectedDeviceIds.
            chkDevice.Checked += new RoutedEventHandler(checkBox_Checked);
            chkDevice.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            chkDevice.Click += new RoutedEventHandler(checkBox_Click);
            if (userDevice == null)
                chkDevice.IsChecked = false;
            else
                chkDevice.IsChecked = userDevice.IsSelected;
            // TabIndex is the device id, so tab order follows ids rather than the sorted row
            // order.
            chkDevice.TabIndex = Convert.ToInt32(device.DeviceId);

            TextBlock txtDeviceName = new TextBlock();
            txtDeviceName.VerticalAlignment = VerticalAlignment.Center;
            txtDeviceName.MinWidth = 100;
            // Each DeviceName must exist as an application resource key, because the display text
            // is looked up by that name.
            txtDeviceName.Text = Application.Current.Resources[device.DeviceName].ToString();
            txtDeviceName.Margin = new Thickness(2);
            txtDeviceName.Style = Application.Current.Resources["TextNormal"] as Style;

            Image img = new Image();

            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            // Relative image path built from ImageName plus the "_Medium.png" suffix.
            bmp.UriSource = new Uri("/Images/Devices/" + device.ImageName + "_Medium.png", UriKind.Relative);
            bmp.EndInit();
            img.Source = bmp;
            img.Height = 38;
            img.Width = 40;
            img.Margin = new Thickness(3);
            Border border = new Border();
            border.Child = img;
            border.BorderThickness = new Thickness(0);
            border.Margin = new Thickness(0, 2, 0, 2);
            border.SnapsToDevicePixels = true;
            stkDeviceImageName.Children.Add(border);
            stkDeviceImageName.Children.Add(txtDeviceName);
            chkDevice.Content = stkDeviceImageName;
            stkDeviceInfo.Children.Add(chkDevice);

            ComboBox comboUserNames = new ComboBox();
            comboUserNames.Style = Application.Current.Resources["PlainCombo"] as Style;
            comboUserNames.HorizontalAlignment = HorizontalAlignment.Right;
            comboUserNames.Margin = new Thickness(2);
            comboUserNames.Tag = device.DeviceId;
            comboUserNames.ItemsSource = null;

            // The items come from BindCombo using the device's supported user count.
            // DisplayMemberPath and SelectedValuePath name the properties of those items that are
            // shown and stored.
            comboUserNames.ItemsSource = GeneralMethods.BindCombo(device.NoOfUserSupported, Application.Current.Resources["TabControl_TB_User"].ToString(), device.DeviceName);
            comboUserNames.DisplayMemberPath = "UserOnDeviceDisplayText";
            comboUserNames.SelectedValuePath = "UserOnDevice";
            comboUserNames.MinWidth = 330;
            comboUserNames.SelectionChanged += new SelectionChangedEventHandler(deviceUserComboBox_SelectionChanged);
            // Visibility changes re-evaluate whether the overlay prompt label should show.
            comboUserNames.IsVisibleChanged += new DependencyPropertyChangedEventHandler(deviceUserComboBox_IsVisibleChanged);

            if (userDevice != null)
            {
                // A slot is pre-recorded only when a non-zero slot is stored, or when the device
                // matches one enum-named device for which a zero slot is also accepted.
                if (userDevice.UserOnDevice != 0 || device.DeviceName == MilaBex.Core.Enums.Devices.EvmeriaHealthManager.ToString())
                {
                    if (userDevice.IsSelected)
                    {
                        if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(comboUserNames.Tag)))
                        {
                            dictionaryComboBox.Add(Convert.ToInt32(comboUserNames.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                        }
                    }
                    // This also records the slot for unselected devices. GetUserDevicesToSave
                    // ignores such entries unless the device is also checked.
                    if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(comboUserNames.Tag)))
                    {
                        dictionaryComboBox.Add(Convert.ToInt32(comboUserNames.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                    }
                }
                if (userDevice.UserOnDevice != null)
                {
                    // The SelectionChanged handler is already attached, so assigning a matching
                    // value here also writes the slot into dictionaryComboBox.
                    comboUserNames.SelectedValue = userDevice.UserOnDevice;
                }
                // The slot picker can be used, and is visible, only for devices the user has
                // selected.
                comboUserNames.IsEnabled = userDevice.IsSelected;
                if (userDevice.IsSelected == false)
                {
                    comboUserNames.Visibility = Visibility.Collapsed;
                }
                // A stored default is carried into isDefault without duplicates.
                if (userDevice.IsDefault == true)
                {
                    if (!isDefault.Contains(device.DeviceId))
                    {
                        isDefault.Add(device.DeviceId);
                    }
                }
            }
            else
            {
                // Devices with no stored row start with their slot picker hidden and disabled.
                comboUserNames.IsEnabled = false;
                comboUserNames.Visibility = Visibility.Collapsed;
            }
            comboUserNames.TabIndex = Convert.ToInt32(device.DeviceId);
            stkDeviceInfo.Children.Add(comboUserNames);

            // The prompt label sits over the combo box: the -325 left margin pulls it back across
            // the combo, whose MinWidth is 330. Because hit testing is off, clicks reach the
            // combo. It shares the combo's Tag object for pairing.
            TextBlock txtBlockComboInfo = new TextBlock();
            txtBlockComboInfo.Tag = comboUserNames.Tag;
            txtBlockComboInfo.VerticalAlignment = VerticalAlignment.Center;
            txtBlockComboInfo.MinWidth = 50;
            txtBlockComboInfo.Text = Application.Current.Resources["User_TB_SelectUser"].ToString();
            txtBlockComboInfo.TextAlignment = TextAlignment.Left;
            txtBlockComboInfo.HorizontalAlignment = HorizontalAlignment.Left;
            txtBlockComboInfo.Margin = new Thickness(-325, 0, 0, 0);
            txtBlockComboInfo.Style = Application.Current.Resources["TextNormal"] as Style;
            // The label starts with the same visibility as its combo. ShowHideLabelFromStackPanel
            // later hides it once a value is selected.
            txtBlockComboInfo.Visibility = comboUserNames.Visibility;
            txtBlockComboInfo.IsHitTestVisible = false;
            stkDeviceInfo.Children.Add(txtBlockComboInfo);

            RadioButton radDeviceUserSelect = new RadioButton();
            radDeviceUserSelect.VerticalAlignment = VerticalAlignment.Center;
            // The group name is the device class id, so radios in the same class are mutually
            // exclusive. deviceUserRadioButton_Checked parses the id back from this name.
            radDeviceUserSelect.GroupName = device.DeviceClassId.ToString();
            radDeviceUserSelect.Margin = new Thickness(10, 0, 7, 0);
            radDeviceUserSelect.Tag = device.DeviceId;
            radDeviceUserSelect.TabIndex = device.DeviceId;
            // The handler is attached before IsChecked is set, so a stored default raises Checked
            // and re-enters isDefault.
            radDeviceUserSelect.Checked += new RoutedEventHandler(deviceUserRadioButton_Checked);
            // A radio shows only for a checked device, and only when more than one device of the
            // class is selected. With a single selected device it stays collapsed.
            if (chkDevice.IsChecked == true)
            {
                if (visible)
                {
                    if (userDevice.IsDefault)
                    {
                        radDeviceUserSelect.IsChecked = true;
                    }
                    radDeviceUserSelect.Visibility = Visibility.Visible;
                }
                else
                    radDeviceUserSelect.Visibility = Visibility.Collapsed;
            }
            else
                radDeviceUserSelect.Visibility = Visibility.Collapsed;
            stkDeviceInfo.Children.Add(radDeviceUserSelect);
            return stkDeviceInfo;
        }

        /// <summary>
        /// Returns true only after both writes finish. It returns false when the header lists no
        /// patient or when a checked device lacks a slot. With showSuccessmsg false it skips the
        /// header refresh, messages, global reload and rebuild.
        /// </summary>
        public bool SaveData(bool showSuccessmsg = true)
        {
            bool isDataSaved = false;
            // At least one patient must be listed in the header for a save to happen.
            if (App.ucHeader.cmbPatientName.Items.Count > 0)
            {
                if (ValidateControls() == false)
                {
                    App.ShowWarningMsg(Application.Current.Resources["SelectUserOnDevice"].ToString());
                    return isDataSaved;
                }

                List<DeviceClassDurationSettings> deviceClassDurationSettingList = new List<DeviceClassDurationSettings>();
                deviceClassDurationSettingList = timePeriodSlider.GetDeviceClassDurationSettings();

                //update revision in device class duration 
                foreach (var deviceClassDurationSetting in deviceClassDurationSettingList)
                {
                    // Each duration setting's RevisionCount goes up by one before it is written,
                    // for example from 3 to 4.
                    deviceClassDurationSetting.RevisionCount = deviceClassDurationSetting.RevisionCount + 1;
                }

                List<UserDevices> userDevices = GetUserDevicesToSave();
                // Durations are written first, then the device rows.
                patientService.UpdateDeviceDurations(deviceClassDurationSettingList);
                patientService.UserDevicesInsertUpdate(userDevices);
                if (showSuccessmsg)
                {
                    // After the header device combo is refilled, its selection is restored by
                    // class: blood pressure 0, scale 1, glucose 2, temperature 5. Any other class
                    // keeps whatever FillUserDeviceCombo left selected.
                    App.ucHeader.FillUserDeviceCombo();
                    switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                    {
                        case DeviceClassName.BloodPressureMonitor:
                            {
                                App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                                break;
                            }
                        case DeviceClassName.DiagnosticScaleMonitor:
                            {
                                App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                                break;
                            }
                        case DeviceClassName.BloodGlucoseMonitor:
                            {
                                App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                                break;
                            }
                        case DeviceClassName.Temperature:
                            {
                                App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                                break;
                            }
                    }

                    App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());

                    HelperClass helperClass = new HelperClass();

                    //Update all users Setting
                    helperClass.SelectSettingsForAllUsers();

                    //Update all users device List
                    helperClass.GetUserDevicesForAllUsers();

                    // Reloads the current patient's settings and device lists, which DoPageLoad
                    // reads when it rebuilds the rows.
                    GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);

                    // Checks driver information for the blood pressure class after saving.
                    helperClass.ShowMissingDriverInfo(DeviceClassName.BloodPressureMonitor);

                    DoPageLoad();
                }

                isDataSaved = true;
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["SelectPatientToSaveDevices"].ToString(), "");
            }

            return isDataSaved;
        }

        /// <summary>
        /// Every checked device id must have a slot in dictionaryComboBox. With nothing checked it
        /// returns true.
        /// </summary>
        private bool ValidateControls()
        {
            foreach (int id in selectedDeviceIds)
            {
                if (dictionaryComboBox.ContainsKey(id) == false)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Produces one row for every device in the blood pressure class, not just the checked
        /// ones. Unchecked devices are written as deselected, not default, with slot 0.
        /// </summary>
        private List<UserDevices> GetUserDevicesToSave()
        {
            patientService = new PatientService();
            var deviceDetailList = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor)).ToList();
            List<UserDevices> currentDevices = new List<UserDevices>();
            // Stored rows for the patient, used here only to carry over the existing Source value.
            currentDevices = patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);
            List<UserDevices> userDeviceList = new List<UserDevices>();
            foreach (var item in deviceDetailList)
            {
                UserDevices userDevice = new UserDevices();

                userDevice.PatientId = GeneralDeclaration.currentSelectedPatientId;
                // A row counts as selected only when the device is both checked and has a slot.
                // After ValidateControls passes, every checked device meets both conditions.
                if (dictionaryComboBox.ContainsKey(item.DeviceId) && selectedDeviceIds.Contains(item.DeviceId))
                {
                    userDevice.UserOnDevice = dictionaryComboBox[item.DeviceId];
                    userDevice.IsSelected = true;
                    userDevice.IsDefault = isDefault.Contains(item.DeviceId);
                }
                else
                {
                    userDevice.IsSelected = false;
                    userDevice.IsDefault = false;
                    userDevice.UserOnDevice = 0;
                }
                userDevice.DeviceId = item.DeviceId;

                if (currentDevices != null && currentDevices.Count > 0)
                {
                    UserDevices userDeviceOriginal = currentDevices.Where(t => t.DeviceId == item.DeviceId).FirstOrDefault();
                    // A non-empty stored Source is kept and an UpdatedSource is derived from it.
                    // Otherwise a new Source is generated from the software prefix, release
                    // version, the patient's DeviceId, the table prefix and the last used identity
                    // counter.
                    if (userDeviceOriginal != null && userDeviceOriginal.Source != null && userDeviceOriginal.Source != string.Empty)
                    {
                        userDevice.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            GeneralDeclaration.currentPatientDetails.DeviceId, userDeviceOriginal.Source);
                        userDevice.Source = userDeviceOriginal.Source;
                    }
                    else
                        userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity((int)userDevice.PatientId, MedicationTableList.UserDevices.ToString()).Counter);
                }
                else
                    userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity((int)userDevice.PatientId, MedicationTableList.UserDevices.ToString()).Counter);


                // Every row is stamped with the local time and a Revision of 0.
                userDevice.UpdatedDate = DateTime.Now;
                userDevice.Revision = 0;
                userDeviceList.Add(userDevice);
            }
            return userDeviceList;
        }


        /// <summary>
        /// Returns true when nothing changed or the user confirms discarding. Returns false when
        /// there are changes and the user declines, or when there are changes and
        /// showConfirmationMsg is false. Each call also rebuilds the save rows through
        /// GetUserDevicesToSave.
        /// </summary>
        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            int currentDeviceClassId = Convert.ToInt16(DeviceClassName.BloodPressureMonitor);
            List<DeviceClassDurationSettings> deviceClassDurationSettingListDefault = new List<DeviceClassDurationSettings>();
            deviceClassDurationSettingListDefault = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == currentDeviceClassId).ToList();

            // Compares the stored selected rows with the selected rows that would be saved, and
            // the slider's current durations with the stored ones, along with the checked ids.
            bool changes = HelperMethods.CheckIfBPSettingChanged(GeneralDeclaration.UserDevicesForCurrentUser.Where(ud => ud.IsSelected && ud.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor)).ToList(),
                    GetUserDevicesToSave().Where(ud => ud.IsSelected == true).ToList(), selectedDeviceIds, timePeriodSlider.GetDeviceClassDurationSettings(), deviceClassDurationSettingListDefault);

            if (changes)
            {
                if (showConfirmationMsg)
                {
                    string errorMsg = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    // "[val]" becomes the page title and "[val1]" becomes a line break.
                    errorMsg = errorMsg.Replace("[val]", Application.Current.Resources["UserProfileTabControl_TB_BPSetting"].ToString());
                    errorMsg = errorMsg.Replace("[val1]", "\n");

                    bool discardConfirmed = App.ShowYesNoMsg(errorMsg, "");
                    if (discardConfirmed == false)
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
        /// <summary>
        /// Shows a combo's prompt label only while nothing is selected, with the same visibility as
        /// the combo. The Tag comparison is reference equality on object, which matches because
        /// each label holds the very boxed value its combo holds.
        /// </summary>
        public void ShowHideLabelFromStackPanel(ComboBox comboBox)
        {
            var stackPanel = comboBox.Parent as StackPanel;
            if (stackPanel != null)
            {
                foreach (object child in stackPanel.Children)
                {
                    // Types are matched by full name, so subclasses of TextBlock are not treated
                    // as labels.
                    if (child.GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                    {
                        TextBlock tx = child as TextBlock;
                        if (tx.Tag == comboBox.Tag)
                        {
                            tx.Visibility = comboBox.SelectedIndex == -1 ? comboBox.Visibility : Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The flag is only raised for toggles made after the page is marked as loaded.
            if (pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            CheckBox chkBox = sender as CheckBox;
            // Unchecking drops both the device id and its slot, so a later re-check needs a fresh
            // slot choice.
            selectedDeviceIds.Remove(Convert.ToInt32(chkBox.Tag));

            if (dictionaryComboBox.ContainsKey(Convert.ToInt32(chkBox.Tag)))
            {
                dictionaryComboBox.Remove(Convert.ToInt32(chkBox.Tag));
            }
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            CheckBox chkBox = sender as CheckBox;
            // The guard keeps each id in the list once.
            if (!selectedDeviceIds.Contains(Convert.ToInt32(chkBox.Tag)))
                selectedDeviceIds.Add(Convert.ToInt32(chkBox.Tag));
        }

        /// <summary>
        /// Click follows the user toggle, so Checked or Unchecked has already updated
        /// selectedDeviceIds. The method then resets this row's combo and recomputes default flags
        /// and radio visibility across all rows of the class.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = null;
            StackPanel stackPanel = null;
            if (sender.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
            {
                chkBox = sender as CheckBox;
                stackPanel = ((CheckBox)sender).Parent as StackPanel;
            }
            foreach (var comboBox in stackPanel.Children)
            {
                if (comboBox.GetType().FullName.Equals("System.Windows.Controls.ComboBox"))
                {
                    ComboBox comboBoxItem = comboBox as ComboBox;
                    if (chkBox.IsChecked == true)
                    {
                        comboBoxItem.IsEnabled = true;
                        comboBoxItem.Visibility = Visibility.Visible;
                        // The slot is cleared and the selection reset to -1 either way, so the
                        // user must pick a slot again. SelectionChanged then sees a null value and
                        // only updates the label.
                        dictionaryComboBox.Remove(Convert.ToInt32(comboBoxItem.Tag));
                        comboBoxItem.SelectedIndex = -1;
                    }
                    else
                    {
                        dictionaryComboBox.Remove(Convert.ToInt32(comboBoxItem.Tag));
                        comboBoxItem.Visibility = Visibility.Collapsed;
                        comboBoxItem.SelectedIndex = -1;
                        comboBoxItem.IsEnabled = false;
                    }
                }
            }

            // Counts checked devices in visible rows. stkParent is the container that holds every
            // device row.
            int deviceCounter = 0;
            var stkParent = stackPanel.Parent as StackPanel;
            foreach (var child in stkParent.Children)
            {
                StackPanel stkChild = (StackPanel)child;
                foreach (var stkChildItem in stkChild.Children)
                {
                    object obj = stkChildItem;
                    if (stkChild.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (obj.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox checkbox = obj as CheckBox;
                            if (checkbox.IsChecked == true)
                            {
                                deviceCounter++;
                            }
                        }
                    }
                }
            }

            // With exactly one device checked, that device becomes the default. It is removed
            // first so it is not added twice.
            if (deviceCounter == 1)
            {
                foreach (var child in stkParent.Children)
                {
                    StackPanel stkChild = (StackPanel)child;
                    foreach (var stkChildItem in stkChild.Children)
                    {
                        object obj = stkChildItem;
                        if (obj.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox checkbox = obj as CheckBox;
                            if (checkbox.IsChecked == true)
                            {
                                if (isDefault.Contains(Convert.ToInt32(checkbox.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(checkbox.Tag));
                                }
                                isDefault.Add(Convert.ToInt32(checkbox.Tag));
                            }
                        }
                    }
                }
            }
            // With more than one checked, each row's checkbox comes before its radio, so isChecked
            // reflects the same row when its radio is reached. Checked rows show their radio, and
            // unchecked rows lose their default flag and hide their radio.
            if (deviceCounter > 1)
            {
                bool isChecked = false;
                foreach (var child in stkParent.Children)
                {
                    StackPanel stkChild = (StackPanel)child;
                    foreach (var stkChildItem in stkChild.Children)
                    {
                        object obj = stkChildItem;
                        if (obj.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox checkbox = obj as CheckBox;
                            if (checkbox.IsChecked == true)
                            {
                                isChecked = true;
                            }
                            else
                            {
                                if (isDefault.Contains(Convert.ToInt32(checkbox.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(checkbox.Tag));
                                }
                                isChecked = false;
                            }
                        }
                        if (obj.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            if (isChecked)
                            {
                                RadioButton radiobutton = obj as RadioButton;
                                radiobutton.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                RadioButton radiobutton = obj as RadioButton;
                                // Radios in the "GlucoseMeasureUnit" group are left untouched.
                                if (radiobutton.GroupName != "GlucoseMeasureUnit")
                                {
                                    radiobutton.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With zero or one device checked, no default choice is offered, so all radios in
                // the class are hidden.
                foreach (var child in stkParent.Children)
                {
                    StackPanel stkChild = (StackPanel)child;
                    foreach (var stkChildItem in stkChild.Children)
                    {
                        object obj = stkChildItem;
                        if (obj.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            RadioButton radiobutton = obj as RadioButton;
                            if (radiobutton.GroupName != "GlucoseMeasureUnit")
                            {
                                radiobutton.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            // The per-device driver check runs only for a real click event on a checked device
            // whose id is not one of the four listed.
            if (e != null && chkBox.IsChecked.Value == true && Convert.ToInt32(chkBox.Tag) != 2 && Convert.ToInt32(chkBox.Tag) != 20 && Convert.ToInt32(chkBox.Tag) != 21 && Convert.ToInt32(chkBox.Tag) != 19)
                new HelperClass().ShowMissingDriverInfoOnCheckChange(DeviceClassName.BloodPressureMonitor, Convert.ToInt32(chkBox.Tag));
        }

        /// <summary>
        /// Records the chosen slot for the combo's device, replacing any earlier value. A null
        /// SelectedValue, as after a reset to -1, leaves the dictionary unchanged.
        /// </summary>
        private void deviceUserComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedValue != null)
            {
                GeneralDeclaration.isDeviceComboSelectionChange = true;
                if (dictionaryComboBox.ContainsKey(Convert.ToInt32(comboBox.Tag)))
                {
                    dictionaryComboBox.Remove(Convert.ToInt32(comboBox.Tag));
                    dictionaryComboBox.Add(Convert.ToInt32(comboBox.Tag), Convert.ToInt32(comboBox.SelectedValue));
                }
                else
                    dictionaryComboBox.Add(Convert.ToInt32(comboBox.Tag), Convert.ToInt32(comboBox.SelectedValue));
            }
            ShowHideLabelFromStackPanel(comboBox);
            // Marking the event handled stops it from bubbling to parent selectors.
            e.Handled = true;
        }
        private void deviceUserComboBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ShowHideLabelFromStackPanel(sender as ComboBox);
        }
        /// <summary>
        /// Makes this radio's device the only default in its class. It parses the class id from
        /// GroupName, removes every id of that class from isDefault, then adds this one. The device
        /// id must fit in a short.
        /// </summary>
        private void deviceUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radiobutton = sender as RadioButton;
            short groupName = Convert.ToInt16(radiobutton.GroupName);
            List<int> deviceIdListSameDeviceClass = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == groupName).Select(device => device.DeviceId).ToList();
            foreach (int deviceId in deviceIdListSameDeviceClass)
            {
                if (isDefault.Contains(deviceId))
                {
                    isDefault.Remove(deviceId);
                }
            }
            isDefault.Add(Convert.ToInt16(radiobutton.Tag));
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveData();
        }
        /// <summary>
        /// The rows are rebuilt from stored data only when App.CheckForChanges returns true.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            bool isChangesAvailable = App.CheckForChanges();
            if (isChangesAvailable)
                DoPageLoad();
        }
        /// <summary>
        /// Restoring resets only the BP duration settings and reloads the slider. The device rows
        /// are not rebuilt.
        /// </summary>
        private void btnRestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            bool confirm = false;
            confirm = App.ShowYesNoMsg(Application.Current.Resources["AskForResetBPSettings"].ToString(), "");
            if (confirm)
            {
                HelperClass helperClass = new HelperClass();
                helperClass.ResetDefaultSettings(GeneralDeclaration.currentSelectedPatientId, ResetSettings.BPDurationSettings);
                GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
                timePeriodSlider.DoPageLoad();
                App.ShowOkMsg(Application.Current.Resources["BPSettingRestoreSuccess"].ToString());
            }
        }
    }
}
