/*
 * Builds and saves the patient's device selection page. For the device classes with Sequence 1 to
 * 3, it lists each catalogue device of the class as a row. A row has a selection check box, a
 * user-number combo box (except for blood glucose meters) and a default-device radio button, and
 * glucose meters also get a mg/dL or mmol/L choice. FillUserDeviceSettings loads devices, classes
 * and the patient's stored user devices from PatientService and builds the rows, and building rows
 * raises the check box events that seed the shared state. That state is three collections kept in
 * step by the event handlers: ticked device ids, default device ids, and a map from device id to
 * user number on the device. SaveData checks the map against the selection, drops glucose meters
 * of the other unit, turns the state into one UserDevices record per catalogue device, passes the
 * list to PatientService.UserDevicesInsertUpdate, and can then reload the page.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Entity.Devices;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Media;
using Microsoft.Win32;

namespace MilaBex.Client
{
    public partial class ucUserDeviceSetting : UserControl
    {
        /// <summary>
        /// Service instance created anew in FillUserDeviceSettings and again in
        /// GetUserDevicesToSave; SaveData writes through whichever instance was created last.
        /// </summary>
        PatientService patientService;
        /// <summary>
        /// Device catalogue from GetAllDevices, used by the event handlers to map a device id to
        /// its class and unit, so it must be loaded before any row is built.
        /// </summary>
        List<Devices> allDevices;
        /// <summary>
        /// Device classes sorted by Sequence; checkBox_Checked joins against this list to tell
        /// whether a ticked device is a glucose meter.
        /// </summary>
        List<DeviceClasses> deviceClasses;
        /// <summary>
        /// The patient's stored device rows as loaded; used to pre-tick rows, to count selected
        /// devices per class, and by AskUserToDiscardChange as the baseline to compare against.
        /// </summary>
        List<UserDevices> userDevices;
        /// <summary>
        /// Scratch reference reused for whichever panel is being built; it carries no state between
        /// calls.
        /// </summary>
        StackPanel stkDeviceInfo;
        /// <summary>
        /// Ids of devices whose check box is ticked, filled by checkBox_Checked, including when
        /// rows are built with IsChecked already true.
        /// </summary>
        List<int> selectedDeviceIds = new List<int>();
        /// <summary>
        /// Ids of devices marked as default of their class; written by row building, checkBox_Click
        /// and the default radio buttons, and read when IsDefault is saved.
        /// </summary>
        List<int> isDefault = new List<int>();
        /// <summary>
        /// Glucose unit now chosen; it is set while the unit radio buttons are built, which happens
        /// before the glucose rows of that class are created, because those rows are shown or
        /// hidden by comparing against it.
        /// </summary>
        public GlucoseUnit currentSelectedGlucoseUnit;
        /// <summary>
        /// Gates the change flag in the check box handlers and all work in
        /// ChangeGlucoseDevicesByUnit; while false, ticks made by row building are not reported as
        /// user edits.
        /// </summary>
        public bool pageLoadComplete = false;
        /// <summary>
        /// Maps device id to the user number on that device; a device is only saved as selected if
        /// it has an entry here. Glucose meters get the value 1 when ticked, because their rows
        /// have no combo box to supply one.
        /// </summary>
        IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        public ucUserDeviceSetting()
        {
            InitializeComponent();
            // Filling is deferred to Loaded, which WPF raises again each time the control
            // re-enters the visual tree, so the page can be rebuilt from the database on each
            // return.
            this.Loaded += new RoutedEventHandler(ucUserDeviceSetting_Loaded);
        }

        public void ucUserDeviceSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null) App.userDeviceSetting = sender as ucUserDeviceSetting;
            // Only rebuilds when My Devices is the current settings item; otherwise the rows and
            // state already present are kept.
            if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.MyDevices)
                FillUserDeviceSettings();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Passing true shows the success message, refreshes the header device combo and
            // rebuilds this page after saving.
            SaveData(true);
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Edits are discarded by rebuilding from the database, but only when
            // App.CheckForChanges(true) returns true; otherwise the current unsaved state stays.
            bool changeExistsOrNot = App.CheckForChanges(true);
            if (changeExistsOrNot)
            {
                FillUserDeviceSettings();
            }
        }

        private void rbMGDL_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag holds the enum name as a string, so a button tagged "mmol_L" selects
            // GlucoseUnit.mmol_L; the displayed text "mmol/L" is not what is compared.
            if ((sender as RadioButton).Tag.Equals(GlucoseUnit.mg_dL.ToString()))
                currentSelectedGlucoseUnit = GlucoseUnit.mg_dL;
            else if ((sender as RadioButton).Tag.Equals(GlucoseUnit.mmol_L.ToString()))
                currentSelectedGlucoseUnit = GlucoseUnit.mmol_L;

            // Also reached when building sets IsChecked on a unit button; while pageLoadComplete
            // is false ChangeGlucoseDevicesByUnit does nothing.
            ChangeGlucoseDevicesByUnit(sender as RadioButton);
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (pageLoadComplete) GeneralDeclaration.isDeviceCheckboxChangeChange = true;

            CheckBox checkBox = sender as CheckBox;
            // Unticking drops both the id and its user-number entry, so a device ticked again must
            // get a new user number (or the value 1 for a glucose meter) before ValidateControls
            // passes.
            selectedDeviceIds.Remove(Convert.ToInt32(checkBox.Tag));
            if (dictionaryComboBox.ContainsKey(Convert.ToInt32(checkBox.Tag)))
            {
                dictionaryComboBox.Remove(Convert.ToInt32(checkBox.Tag));
            }
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (pageLoadComplete) GeneralDeclaration.isDeviceCheckboxChangeChange = true;

            CheckBox checkBox = sender as CheckBox;
            // Guarded so an id is listed at most once.
            if (!selectedDeviceIds.Contains(Convert.ToInt32(checkBox.Tag)))
                selectedDeviceIds.Add(Convert.ToInt32(checkBox.Tag));

            // Looks up the class name of the ticked device by joining the catalogue with
            // deviceClasses; the result is null when the device's class is not among the loaded
            // classes.
            string deviceClassNameForSelectedDevice = (from device in allDevices
                                                       join deviceClass in deviceClasses on
                                                       device.DeviceClassId equals deviceClass.DeviceClassId
                                                       select new
                                                       {
                                                           device,
                                                           deviceClass
                                                       }).Where(a => a.device.DeviceId == Convert.ToInt32(checkBox.Tag)).Select(a => a.deviceClass.DeviceClassName).FirstOrDefault();

            // Glucose meter rows have no user combo, so ticking one stores user number 1 directly;
            // without this entry ValidateControls would reject every ticked glucose meter.
            if (deviceClassNameForSelectedDevice != null && deviceClassNameForSelectedDevice.Equals(DeviceClassName.BloodGlucoseMonitor.ToString()))
            {
                if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(checkBox.Tag)))
                    dictionaryComboBox.Add(Convert.ToInt32(checkBox.Tag), 1);
            }


        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {

            CheckBox selectedDevice = null;
            StackPanel deviceStackPanel = null;
            // Only a CheckBox sender is handled; its parent is the device row built by
            // CreateDeviceInfoStackPanel.
            if (sender.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
            {
                selectedDevice = sender as CheckBox;
                deviceStackPanel = (StackPanel)((CheckBox)sender).Parent;
            }

            // Click is raised after the toggle, so checkBox_Checked or checkBox_Unchecked has
            // already run. Ticking shows and enables the row's combo with no selection, so the
            // user must pick a user number; unticking hides it and removes the device's map entry.
            foreach (var t in deviceStackPanel.Children)
            {
                if (t.GetType().FullName.Equals("System.Windows.Controls.ComboBox"))
                {
                    ComboBox userComboBox = t as ComboBox;
                    if (selectedDevice.IsChecked == true)
                    {
                        userComboBox.IsEnabled = true;
                        userComboBox.SelectedIndex = -1;
                        userComboBox.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dictionaryComboBox.Remove(Convert.ToInt32(userComboBox.Tag));
                        userComboBox.Visibility = Visibility.Collapsed;
                        userComboBox.SelectedIndex = -1;
                        userComboBox.IsEnabled = false;
                    }
                }
            }

            // Counts ticked boxes in the class panel (the row's parent), skipping rows that are
            // not Visible, such as glucose meters of the other unit. Every child of the class
            // panel is a StackPanel, the glucose unit panel included, so the foreach cast holds.
            int counter = 0;
            StackPanel outerStackPanel = deviceStackPanel.Parent as StackPanel;
            foreach (StackPanel childStackPanel in outerStackPanel.Children)
            {
                foreach (var t in childStackPanel.Children)
                {
                    if (childStackPanel.Visibility == Visibility.Visible)
                    {
                        if (t.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chkSelect = t as CheckBox;
                            if (chkSelect.IsChecked == true)
                            {
                                counter++;
                            }
                        }
                    }
                }
            }
            // With exactly one ticked device, that device becomes default without showing a radio;
            // its id is removed first so it is listed once. Example: ticking only device 7 leaves
            // 7 in isDefault a single time.
            if (counter == 1)
            {
                foreach (StackPanel childStackPanel in outerStackPanel.Children)
                {
                    foreach (var t in childStackPanel.Children)
                    {
                        if (t.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chkSelect = t as CheckBox;
                            if (chkSelect.IsChecked == true)
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkSelect.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkSelect.Tag));
                                }
                                isDefault.Add(Convert.ToInt32(chkSelect.Tag));
                            }
                        }
                    }
                }
            }

            // With two or more ticked devices a choice is needed. In each row the check box comes
            // before the radio, so val carries that row's tick state to its own radio: ticked rows
            // show it, unticked rows hide it and lose default status.
            if (counter > 1)
            {
                bool val = false;
                foreach (StackPanel childStackPanel in outerStackPanel.Children)
                {
                    foreach (var t in childStackPanel.Children)
                    {
                        if (t.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            CheckBox chkSelect = t as CheckBox;
                            if (chkSelect.IsChecked == true)
                            {
                                val = true;
                            }
                            else
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkSelect.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkSelect.Tag));
                                }
                                val = false;
                            }
                        }

                        if (t.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            if (val)
                            {
                                RadioButton defaultDevice = t as RadioButton;
                                defaultDevice.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                RadioButton defaultDevice = t as RadioButton;
                                // The glucose unit buttons are also RadioButtons inside a child
                                // panel of the class panel; the group name test keeps them
                                // visible.
                                if (defaultDevice.GroupName != "GlucoseMeasureUnit")
                                {
                                    defaultDevice.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With zero or one ticked device no default needs choosing, so every default radio
                // except the unit buttons is collapsed.
                foreach (StackPanel childStackPanel in outerStackPanel.Children)
                {
                    foreach (var t in childStackPanel.Children)
                    {
                        if (t.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            RadioButton defaultDevice = t as RadioButton;
                            if (defaultDevice.GroupName != "GlucoseMeasureUnit")
                            {
                                defaultDevice.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        private void deviceUserComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // A selection reset to -1, as checkBox_Click does, gives a null SelectedValue and is
            // ignored, so clearing a combo never changes the map.
            if (comboBox.SelectedValue != null)
            {
                // Marks a user edit; unlike the check box flag this one is not gated by
                // pageLoadComplete.
                GeneralDeclaration.isDeviceComboSelectionChange = true;
                //If combo already has a selected value then remove the existing value and then add the new value
                //else add the new value for the device
                if (dictionaryComboBox.ContainsKey(Convert.ToInt32(comboBox.Tag)))
                {
                    dictionaryComboBox.Remove(Convert.ToInt32(comboBox.Tag));
                    // SelectedValuePath is UserOnDevice, so SelectedValue is the user number
                    // itself.
                    dictionaryComboBox.Add(Convert.ToInt32(comboBox.Tag), Convert.ToInt32(comboBox.SelectedValue));
                }
                else
                    dictionaryComboBox.Add(Convert.ToInt32(comboBox.Tag), Convert.ToInt32(comboBox.SelectedValue));
            }
        }

        /// <summary>
        /// Rebuilds the whole page from the database. The three collections are cleared first
        /// because building rows raises checkBox_Checked, which adds to them again.
        /// </summary>
        public void FillUserDeviceSettings()
        {
            //reset all variables

            selectedDeviceIds.Clear();
            isDefault.Clear();
            dictionaryComboBox.Clear();

            //bind device info to check box and combobox

            //get device classes info
            patientService = new PatientService();
            allDevices = new List<Devices>();
            // Replaced before any row is built, since checkBox_Checked reads it while rows are
            // being created.
            allDevices = patientService.GetAllDevices();

            deviceClasses = new List<DeviceClasses>();
            List<DeviceClasses> devClasses = patientService.GetDefaultUserDevicesByPatientID
                (GeneralDeclaration.currentSelectedPatientId,ImageSize._Medium);
            //order the device classes according to the sequence number from the table DeviceClasses
            deviceClasses = (from deviceClass in devClasses
                             orderby deviceClass.Sequence
                             select deviceClass).ToList();

            //get user device info
            userDevices = new List<UserDevices>();
            // Stored rows for the patient; their IsSelected, IsDefault and UserOnDevice values
            // seed the rows and the shared state.
            userDevices = patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);

            //Set device header for each device class
            SetDeviceClassHeader(deviceClasses);

            // Only classes with Sequence 1, 2 or 3 go into one of the three panels on the page; a
            // class with another Sequence is built into a new StackPanel that is never added to
            // the page.
            foreach (var deviceClass in deviceClasses)
            {
                stkDeviceInfo = new StackPanel();
                if (deviceClass.Sequence == 1)
                    stkDeviceInfo = stkFirstDeviceClassInfo;
                else if (deviceClass.Sequence == 2)
                    stkDeviceInfo = stkSecondDeviceClassInfo;
                else if (deviceClass.Sequence == 3)
                    stkDeviceInfo = stkThirdDeviceClassInfo;

                FillDeviceClassInfo(deviceClass, stkDeviceInfo);
            }


            App.SetCurrentPage(PageType.UserControl, this, null);
        }

        /// <summary>
        /// Needs at least three classes: items 0 to 2 are read directly, so fewer throw
        /// ArgumentOutOfRangeException. Class names are resource keys, and a missing key returns
        /// null, so ToString then throws.
        /// </summary>
        private void SetDeviceClassHeader(List<DeviceClasses> deviceClassesObj)
        {
            //get name resources based on the device class image

            List<string> deviceClassNameList = (from deviceClassName in deviceClassesObj
                                                orderby deviceClassName.Sequence
                                                select deviceClassName.DeviceClassName).ToList();

            // Both lists are sorted by Sequence in the same way, so index i in each belongs to the
            // same class.
            List<string> deviceClassImageList = (from deviceClassImage in deviceClassesObj
                                                 orderby deviceClassImage.Sequence
                                                 select deviceClassImage.Image).ToList();
            //set the images for device classes

            imgFirstDeviceClassImage.Source = (ImageSource)GetBitmapImageForDeviceClassHeader(deviceClassImageList[0]);
            txtblkFirstDeviceClassName.Text = Application.Current.Resources[deviceClassNameList[0]].ToString();

            imgSecondDeviceClassImage.Source = (ImageSource)GetBitmapImageForDeviceClassHeader(deviceClassImageList[1]);
            txtblkSecondDeviceClassName.Text = Application.Current.Resources[deviceClassNameList[1]].ToString();

            imgThirdDeviceClassImage.Source = (ImageSource)GetBitmapImageForDeviceClassHeader(deviceClassImageList[2]);
            txtblkThirdDeviceClassName.Text = Application.Current.Resources[deviceClassNameList[2]].ToString();
        }

        /// <summary>
        /// UriSource is set between BeginInit and EndInit so the image loads from the relative URI
        /// when initialisation ends.
        /// </summary>
        private static BitmapImage GetBitmapImageForDeviceClassHeader(string deviceClassImage)
        {
            BitmapImage deviceClassIcon = new BitmapImage();
            deviceClassIcon.BeginInit();
            deviceClassIcon.UriSource = new Uri(deviceClassImage, UriKind.Relative);
            deviceClassIcon.EndInit();
            return deviceClassIcon;
        }

        private void FillDeviceClassInfo(DeviceClasses deviceClass, StackPanel stkDeviceClassInfo)
        {
            // Clearing first makes a reload replace the rows instead of appending a second set.
            stkDeviceClassInfo.Children.Clear();
            if (deviceClass.DeviceClassName.Equals(DeviceClassName.BloodGlucoseMonitor.ToString()))
            {
                // Takes the unit of the patient's selected glucose meters. If selected meters
                // differ in unit, Distinct keeps both values and FirstOrDefault takes whichever
                // comes first in userDevices order.
                string selectedGlucoseUnit = (from a in (from userDevice in userDevices
                                                         join device in allDevices on
                                                         userDevice.DeviceId equals device.DeviceId
                                                         select new { userDevice, device })
                                              where a.device.DeviceClassId == deviceClass.DeviceClassId &&
                                              a.userDevice.IsSelected == true
                                              select a.device.Unit
                                              ).Distinct().FirstOrDefault();

                // No selected glucose meter gives null, which becomes empty and falls through to
                // the mg/dL default when the unit buttons are built.
                selectedGlucoseUnit = selectedGlucoseUnit ?? string.Empty;
                {
                    stkDeviceInfo = new StackPanel();
                    // The unit panel is added before any device row, so it is the first child of
                    // the class panel and currentSelectedGlucoseUnit is set before
                    // CreateDeviceInfoStackPanel hides rows by unit.
                    stkDeviceInfo = GetGlucoseMeasureMeasurementRadioButtons(selectedGlucoseUnit);

                    stkDeviceClassInfo.Children.Add(stkDeviceInfo);
                }
            }

            List<Devices> devicesList = (from devices in allDevices
                                         where devices.DeviceClassId == deviceClass.DeviceClassId
                                         select devices).ToList();

            foreach (var devices in devicesList)
            {
                // Null when the patient has no stored row for this device, which leaves its check
                // box unticked.
                UserDevices userDevice = (from device in userDevices
                                          where device.DeviceId == devices.DeviceId
                                          select device).FirstOrDefault();

                // Counts selected stored rows in this device's class; each row of the class gets
                // the same result. Example: two selected blood pressure devices give a count of 2,
                // so visible is true and ticked rows show their default radio.
                int count = (from a in (from userDevice1 in userDevices
                                        join devices1 in allDevices on
                                        userDevice1.DeviceId equals devices1.DeviceId
                                        select new { userDevice1, devices1 })
                             where a.userDevice1.IsSelected == true
                             && a.devices1.DeviceClassId == devices.DeviceClassId
                             select a.userDevice1).Count();

                bool visible = count > 1;

                stkDeviceInfo = new StackPanel();
                stkDeviceInfo = CreateDeviceInfoStackPanel(userDevice, devices, visible);

                stkDeviceClassInfo.Children.Add(stkDeviceInfo);
            }
        }
        //stkDeviceInfo bind the radio button
        private StackPanel GetGlucoseMeasureMeasurementRadioButtons(string userGlucoseDeviceUnit)
        {
            // Both unit buttons share the group name GlucoseMeasureUnit, which the default-radio
            // loops test so that they never collapse these buttons.
            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Horizontal;
            stk.Margin = new Thickness(0, 10, 0, 5);

            // Create Radio button                      
            RadioButton radioButtonScaleMGDL = new RadioButton();
            radioButtonScaleMGDL.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            radioButtonScaleMGDL.GroupName = "GlucoseMeasureUnit";
            radioButtonScaleMGDL.Margin = new Thickness(10, 0, 7, 0);
            TextBlock txtblkMGDL = new TextBlock();
            txtblkMGDL.Style = Application.Current.Resources["TextNormal"] as Style;
            // The underscore becomes a slash for display, so mg_dL is shown as mg/dL.
            txtblkMGDL.Text = (GlucoseUnit.mg_dL).ToString().Replace('_', '/');
            radioButtonScaleMGDL.Content = txtblkMGDL;
            radioButtonScaleMGDL.Tag = GlucoseUnit.mg_dL.ToString();
            // The handler is attached before IsChecked is set below, so the initial check also
            // raises rbMGDL_Checked.
            radioButtonScaleMGDL.Checked += new RoutedEventHandler(rbMGDL_Checked);
            stk.Children.Add(radioButtonScaleMGDL);

            // Create Radio button                      
            RadioButton radioButtonScaleMMOL = new RadioButton();
            radioButtonScaleMMOL.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            radioButtonScaleMMOL.GroupName = "GlucoseMeasureUnit";
            radioButtonScaleMMOL.Margin = new Thickness(10, 0, 7, 0);
            TextBlock txtblkMMOL = new TextBlock();
            txtblkMMOL.Style = Application.Current.Resources["TextNormal"] as Style;
            txtblkMMOL.Text = (GlucoseUnit.mmol_L).ToString().Replace('_', '/');
            radioButtonScaleMMOL.Content = txtblkMMOL;
            radioButtonScaleMMOL.Tag = GlucoseUnit.mmol_L.ToString();
            radioButtonScaleMMOL.Checked += new RoutedEventHandler(rbMGDL_Checked);
            stk.Children.Add(radioButtonScaleMMOL);

            //Check if the user glucose device unit is for mmol/l or mg/dl
            if (userGlucoseDeviceUnit.Equals(GlucoseUnit.mg_dL.ToString()))
            {
                radioButtonScaleMGDL.IsChecked = true;
                currentSelectedGlucoseUnit = GlucoseUnit.mg_dL;
            }
            else if (userGlucoseDeviceUnit.Equals(GlucoseUnit.mmol_L.ToString()))
            {
                radioButtonScaleMMOL.IsChecked = true;
                currentSelectedGlucoseUnit = GlucoseUnit.mmol_L;
            }

            else
            {
                radioButtonScaleMGDL.IsChecked = true;
                currentSelectedGlucoseUnit = GlucoseUnit.mg_dL;
            }

            return stk;
        }

        /// <summary>
        /// Builds one device row: check box with icon and name, then the combo for non-glucose
        /// devices, then the default radio last. Other methods rely on that order and on the Tags:
        /// device id on the check box, combo and radio, and the unit on the row itself for glucose
        /// meters.
        /// </summary>
        private StackPanel CreateDeviceInfoStackPanel(UserDevices userDevice, Devices device, bool visible)
        {
            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Horizontal;
            stk.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            stk.Margin = new Thickness(0, 0, 10, 0);
            // Create Checkbox
            CheckBox chkSelect = new CheckBox();
            chkSelect.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            StackPanel stkTemp = new StackPanel();
            stkTemp.Orientation = Orientation.Horizontal;
            chkSelect.Margin = new Thickness(10, 0, 7, 0);
            chkSelect.Tag = device.DeviceId;
            // Handlers are attached before IsChecked is set, so a stored selected device raises
            // checkBox_Checked here and enters selectedDeviceIds and, for a glucose meter, the
            // map.
            chkSelect.Checked += new RoutedEventHandler(checkBox_Checked);
            chkSelect.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            chkSelect.Click += new RoutedEventHandler(checkBox_Click);
            if (userDevice == null)
                chkSelect.IsChecked = false;
            else
                chkSelect.IsChecked = userDevice.IsSelected;
            // Tab order follows DeviceId, not the order rows appear in.
            chkSelect.TabIndex = Convert.ToInt32(device.DeviceId);
            //Create Text Block
            TextBlock txtdeviceName = new TextBlock();
            txtdeviceName.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtdeviceName.MinWidth = 50;
            // The device name is a resource key; the text shown is the resource value.
            txtdeviceName.Text = Application.Current.Resources[device.DeviceName].ToString();

            txtdeviceName.Margin = new Thickness(2);
            txtdeviceName.Style = Application.Current.Resources["TextNormal"] as Style;

            Image imgDevice = new Image();
            BitmapImage deviceIcon = new BitmapImage();
            deviceIcon.BeginInit();
            // Example: an ImageName of Abc loads /Images/Devices/Abc_Medium.png.
            deviceIcon.UriSource = new Uri(@"/Images/Devices/" + device.ImageName + "_Medium.png", UriKind.Relative);
            deviceIcon.EndInit();
            imgDevice.Source = (ImageSource)deviceIcon;
            imgDevice.Height = 38;
            imgDevice.Width = 40;
            imgDevice.Margin = new Thickness(3);

            Border bdrImgDevice = new Border();
            bdrImgDevice.Child = imgDevice;
            bdrImgDevice.BorderThickness = new Thickness(0);
            bdrImgDevice.Margin = new Thickness(0, 2, 0, 2);
            bdrImgDevice.SnapsToDevicePixels = true;

            stkTemp.Children.Add(bdrImgDevice);
            stkTemp.Children.Add(txtdeviceName);

            chkSelect.Content = stkTemp;
            stk.Children.Add(chkSelect);

            ComboBox cmbDeviceUser = new ComboBox();
            cmbDeviceUser.Style = Application.Current.Resources["PlainCombo"] as Style;
            cmbDeviceUser.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            cmbDeviceUser.Margin = new Thickness(2);
            cmbDeviceUser.Tag = device.DeviceId;
            cmbDeviceUser.ItemsSource = null;
            // Items expose UserOnDeviceDisplayText for display and UserOnDevice as the value,
            // matching the two paths set below.
            cmbDeviceUser.ItemsSource = GeneralMethods.BindCombo(device.NoOfUserSupported, Application.Current.Resources["TabControl_TB_User"].ToString(), device.DeviceName);
            cmbDeviceUser.DisplayMemberPath = "UserOnDeviceDisplayText";
            cmbDeviceUser.SelectedValuePath = "UserOnDevice";
            cmbDeviceUser.MinWidth = 100;

            cmbDeviceUser.SelectionChanged += new SelectionChangedEventHandler(deviceUserComboBox_SelectionChanged);

            if (userDevice != null)
            {
                // Restores the stored user number into the map; UserOnDevice is nullable here, and
                // Convert.ToInt32 turns a null into 0.
                if (userDevice.UserOnDevice != 0 || userDevice.UserOnDevice == null ||
                    device.DeviceName==MilaBex.Core.Enums.Devices.ACCTIV_Schrittzähler.ToString())
                {
                    
                    if (userDevice.IsSelected)
                    {
                        // Both adds are guarded by ContainsKey, so an entry already made by
                        // checkBox_Checked, such as 1 for a glucose meter, is kept.
                        if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(cmbDeviceUser.Tag)))
                        {
                            dictionaryComboBox.Add(Convert.ToInt32(cmbDeviceUser.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                        }

                    }
                    if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(cmbDeviceUser.Tag)))
                        dictionaryComboBox.Add(Convert.ToInt32(cmbDeviceUser.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                }
                if (userDevice.UserOnDevice != null)
                {
                    cmbDeviceUser.SelectedValue = userDevice.UserOnDevice;
                }
                // A stored but unselected device shows no combo; ticking it later shows one
                // through checkBox_Click.
                cmbDeviceUser.IsEnabled = userDevice.IsSelected;
                if (!userDevice.IsSelected)
                {
                    cmbDeviceUser.Visibility = Visibility.Collapsed;
                }
                // Stored defaults are put into isDefault whether or not the radio ends up visible.
                if (userDevice.IsDefault)
                {
                    if (!isDefault.Contains(device.DeviceId))
                    {
                        isDefault.Add(device.DeviceId);
                    }
                }
            }
            else
            {
                cmbDeviceUser.IsEnabled = false;
                cmbDeviceUser.Visibility = Visibility.Collapsed;
            }

            cmbDeviceUser.TabIndex = Convert.ToInt32(device.DeviceId);
            // This relies on the numeric value of DeviceClassName.BloodGlucoseMonitor matching the
            // DeviceClassId stored for glucose devices.
            if (device.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))
            {
                // The row Tag holds the unit; ChangeGlucoseDevicesByUnit compares it with the
                // chosen unit to show or hide the row.
                stk.Tag = device.Unit;

                // Here Unit is tested with Contains, while ChangeGlucoseDevicesByUnit uses Equals.
                // Hidden keeps the row's space in the layout. Example: with mg/dL chosen, a meter
                // whose Unit is mmol_L is hidden.
                if (currentSelectedGlucoseUnit == GlucoseUnit.mg_dL)
                {
                    if (!device.Unit.Contains(GlucoseUnit.mg_dL.ToString()))
                    {
                        stk.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else if (currentSelectedGlucoseUnit == GlucoseUnit.mmol_L)
                {
                    if (!device.Unit.Contains(GlucoseUnit.mmol_L.ToString()))
                    {
                        stk.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
            {
                if (device.DeviceClassId != Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))
                {
                    // Only non-glucose rows get the combo; glucose rows rely on the fixed user
                    // number 1.
                    stk.Children.Add(cmbDeviceUser);
                }
            }
            // Create Radio button                      
            RadioButton chkRadioDefault = new RadioButton();
            chkRadioDefault.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Grouping by class id makes WPF untick the other defaults of the same class, and
            // deviceUserRadioButton_Checked parses the group name back into the class id.
            chkRadioDefault.GroupName = device.DeviceClassId.ToString();
            chkRadioDefault.Margin = new Thickness(10, 0, 7, 0);
            chkRadioDefault.Tag = device.DeviceId;
            chkRadioDefault.TabIndex = device.DeviceId;
            chkRadioDefault.Checked += new RoutedEventHandler(deviceUserRadioButton_Checked);

            if (chkSelect.IsChecked == true)
            {
                if (visible)
                {
                    // userDevice is non-null here, because a row with no stored device always
                    // starts unticked.
                    if (userDevice.IsDefault)
                    {
                        chkRadioDefault.IsChecked = true;
                    }
                    chkRadioDefault.Visibility = Visibility.Visible;
                }
                else
                {
                    chkRadioDefault.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                chkRadioDefault.Visibility = Visibility.Collapsed;
            }
            stk.Children.Add(chkRadioDefault);

            return stk;
        }

        private void deviceUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // The group name is the class id as text; Convert.ToInt16 requires it to fit in a
            // short.
            int groupName = Convert.ToInt16(radioButton.GroupName);
            List<int> deviceIds = (from device in allDevices
                                   where device.DeviceClassId == groupName
                                   select device.DeviceId).ToList();
            // Example: class 2 has devices 4 and 5 and isDefault holds 4 and 9; checking the radio
            // of device 5 leaves 9 and 5.
            foreach (var id in deviceIds)
            {
                if (isDefault.Contains(id))
                {
                    isDefault.Remove(id);
                }
            }
            isDefault.Add((int)Convert.ToInt16(radioButton.Tag));
        }

        private void ChangeGlucoseDevicesByUnit(RadioButton rbSelectedGlucoseUnit)
        {
            if (pageLoadComplete)
            {
                // The unit button's parent is the unit panel, whose parent is the class panel;
                // this walks the visual tree, so it only finds them once the page is attached.
                StackPanel stackPanel = VisualTreeHelper.GetParent(rbSelectedGlucoseUnit) as StackPanel;
                StackPanel parentStack = VisualTreeHelper.GetParent(stackPanel) as StackPanel;

                if (parentStack != null)
                {
                    for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parentStack); index++)
                    {
                        var child = VisualTreeHelper.GetChild(parentStack, index);
                        StackPanel childStackPanel = child as StackPanel;
                        if (childStackPanel != null)
                        {
                            if (childStackPanel.Tag != null)
                            {
                                // Only glucose rows carry a Tag; a row whose unit name differs
                                // from the chosen unit becomes Hidden.
                                if (childStackPanel.Tag.Equals(currentSelectedGlucoseUnit.ToString()))
                                {
                                    childStackPanel.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    childStackPanel.Visibility = Visibility.Hidden;
                                }
                            }
                        }
                    }
                }
                // Same count as in checkBox_Click, done after rows were shown or hidden; a ticked
                // box counts only when both its row and the box itself are visible.
                int counter = 0;
                if (parentStack != null)
                {
                    foreach (StackPanel childStackPanel in parentStack.Children)
                    {
                        foreach (var t in childStackPanel.Children)
                        {
                            if (childStackPanel.Visibility == Visibility.Visible)
                            {
                                if (t.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                                {
                                    CheckBox chkSelect = t as CheckBox;
                                    if (chkSelect.IsChecked == true)
                                    {
                                        if (chkSelect.Visibility == System.Windows.Visibility.Hidden || chkSelect.Visibility == System.Windows.Visibility.Collapsed)
                                        {

                                        }
                                        else
                                        {
                                            counter++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Ticked rows show their default radio and others hide it; unlike checkBox_Click,
                // isDefault is left unchanged here.
                if (counter > 1)
                {
                    bool val = false;
                    if (parentStack != null)
                        foreach (StackPanel childStackPanel in parentStack.Children)
                        {
                            foreach (var t in childStackPanel.Children)
                            {
                                if (t.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                                {
                                    CheckBox chkSelect = t as CheckBox;
                                    if (chkSelect.IsChecked == true)
                                    {
                                        val = true;
                                    }
                                    else
                                    {
                                        val = false;
                                    }
                                }
                                if (t.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                                {
                                    if (val)
                                    {
                                        RadioButton defaultDevice = t as RadioButton;
                                        defaultDevice.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        RadioButton defaultDevice = t as RadioButton;
                                        if (defaultDevice.GroupName != "GlucoseMeasureUnit")
                                        {
                                            defaultDevice.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                        }
                }
                else
                {
                    // With zero or one ticked visible device, every default radio except the unit
                    // buttons is collapsed.
                    if (parentStack != null)
                        foreach (StackPanel childStackPanel in parentStack.Children)
                        {
                            foreach (var t in childStackPanel.Children)
                            {
                                if (t.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                                {
                                    RadioButton defaultDevice = t as RadioButton;
                                    if (defaultDevice.GroupName != "GlucoseMeasureUnit")
                                    {
                                        defaultDevice.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Every ticked device needs a user-number entry, and the first one without it fails the
        /// check; an empty selection passes.
        /// </summary>
        private bool ValidateControls()
        {
            //Checks if for all combo boxes the device user is selected
            foreach (int deviceId in selectedDeviceIds)
            {
                if (!dictionaryComboBox.ContainsKey(deviceId))
                    return false;
            }
            return true;
        }

        private void FilterGlucoseDevicesBasedOnUnitSelected()
        {
            // Ticked glucose meters whose Unit is not exactly the current unit name are removed
            // from the selection and the map, so they are saved as unselected. This changes state
            // before GetUserDevicesToSave runs, while their boxes stay ticked until the page is
            // rebuilt.
            List<int> selectedDeviceIdsNotRequired = (from glucoseDevices in allDevices
                                                      where selectedDeviceIds.Contains(glucoseDevices.DeviceId) &&
                                                  glucoseDevices.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor) &&
                                                      !glucoseDevices.Unit.Equals(currentSelectedGlucoseUnit.ToString())
                                                      select glucoseDevices.DeviceId).ToList();
            if (selectedDeviceIdsNotRequired.Count > 0)
            {
                foreach (int id in selectedDeviceIdsNotRequired)
                {
                    selectedDeviceIds.Remove(id);
                    dictionaryComboBox.Remove(id);
                }
            }
        }


        /// <summary>
        /// Builds a record for every catalogue device, sorted by class, not just for changed ones.
        /// It re-reads devices and stored rows from a new service instance, and the local
        /// allDevices hides the field.
        /// </summary>
        private List<UserDevices> GetUserDevicesToSave()
        {
            //Get all the devices
            patientService = new PatientService();
            List<Devices> allDevices = (from device in patientService.GetAllDevices()
                                        orderby device.DeviceClassId
                                        select device).ToList();
            List<UserDevices> allUserDevices = new List<UserDevices>();
            //Get the userdevices
            allUserDevices = patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);
            //Create the usedevices objects with updated information
            List<UserDevices> UserDevicesToSave = new List<UserDevices>();
            foreach (var item in allDevices)
            {

                UserDevices userDevice = new UserDevices();
                userDevice.PatientId = GeneralDeclaration.currentSelectedPatientId;
                // A device is saved as selected only when it is both ticked and has a user number;
                // otherwise it gets user 0, not selected and not default.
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

                // A stored non-empty Source is kept and UpdatedSource is derived from it.
                // Otherwise a new Source is generated from the PC prefix, release version, the
                // patient details' DeviceId, the USD table prefix and the last-used identity
                // counter from CommonService.
                if (allUserDevices != null && allUserDevices.Count > 0)
                {
                    UserDevices userDeviceSource = allUserDevices.Where(t => t.DeviceId == item.DeviceId).FirstOrDefault();
                    if (userDeviceSource != null && userDeviceSource.Source != null && userDeviceSource.Source != string.Empty)
                    {
                        userDevice.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            GeneralDeclaration.currentPatientDetails.DeviceId, userDeviceSource.Source);
                        userDevice.Source = userDeviceSource.Source;
                    }
                    else
                        userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(),
                            new CommonService().GetLastUsedIdentity(userDevice.PatientId.Value,MedicationTableList.UserDevices.ToString()).Counter);
                }
                else
                    userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(),
                        new CommonService().GetLastUsedIdentity(userDevice.PatientId.Value,MedicationTableList.UserDevices.ToString()).Counter);

                // Every record gets the current time and Revision 0, whether or not it changed.
                userDevice.UpdatedDate = System.DateTime.Now;
                userDevice.Revision = 0;
                UserDevicesToSave.Add(userDevice);
            }
            return UserDevicesToSave;
        }

        /// <summary>
        /// Returns true when the page may be left. It compares the selected stored rows with the
        /// selected rows built from current state; on a change it asks when showConfirmationMsg is
        /// true, returns false if the user declines, and returns false at once when asking is not
        /// allowed.
        /// </summary>
        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            bool scaleSettingsChanged = HelperMethods.CheckIfScaleDeviceSelectionChanged(userDevices.Where(ud => ud.IsSelected == true).ToList(),
                GetUserDevicesToSave().Where(ud => ud.IsSelected == true).ToList(), selectedDeviceIds);
            if (scaleSettingsChanged)
            {
                if (showConfirmationMsg)
                {
                    string toDisplayInMsg = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    // The resource text has [val] removed and [val1] turned into a line break.
                    toDisplayInMsg = toDisplayInMsg.Replace("[val]", string.Empty);
                    toDisplayInMsg = toDisplayInMsg.Replace("[val1]", "\n");
                    bool discardConfirmation = App.ShowYesNoMsg(toDisplayInMsg,"");

                    if (!discardConfirmation)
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
        /// Needs at least one patient in the header combo; returns true only after the records were
        /// passed to UserDevicesInsertUpdate.
        /// </summary>
        public bool SaveData(bool showSuccessmsg = true)
        {
            bool saveSuccess = false;
            if (App.ucHeader.cmbPatientName.Items.Count != 0)
            {
                if (!ValidateControls())
                    App.ShowWarningMsg(Application.Current.Resources["SelectUserOnDevice"].ToString());
                else
                {
                    //Filter out the glucose unit values
                    FilterGlucoseDevicesBasedOnUnitSelected();

                    //Insert or Update User Device setting
                    List<UserDevices> UserDevicesToSave = GetUserDevicesToSave();
                    // patientService here is the instance created inside GetUserDevicesToSave on
                    // the line above.
                    patientService.UserDevicesInsertUpdate(UserDevicesToSave);

                    if (showSuccessmsg)
                    {
                        // The header combo is refilled before an index is picked. The indices
                        // assume fixed positions in it: blood pressure 0, diagnostic scale 1,
                        // glucose 2, activity 5, sleep 6.
                        App.ucHeader.FillUserDeviceCombo();
                        string storedImage;
                        switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                        {
                            case DeviceClassName.BloodPressureMonitor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                                // Switches the stored image path from the thumbnail file to the
                                // medium one, so a path ending Thumbnail.png ends Medium.png.
                                storedImage = ((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.DiagnosticScaleMonitor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                                storedImage = ((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.BloodGlucoseMonitor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                                storedImage = ((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.ActivitySensor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                                storedImage = ((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.Sleep:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 6;
                                storedImage = ((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            default:
                                storedImage = @"/Images\noDeviceSelected_medium.png";
                                break;
                        }
                        App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());
                        // Rebuilding resets all state from the saved data. With showSuccessmsg
                        // false the page is not rebuilt, so state, including glucose entries
                        // removed by the filter, stays as it is.
                        FillUserDeviceSettings();
                    }

                    saveSuccess = true;
                }
            }
            else
            {
                // With no patient in the header combo nothing is saved and false is returned.
                App.ShowErrorMsg(Application.Current.Resources["SelectPatientToSaveDevices"].ToString(), "");
            }
            return saveSuccess;
        }
    }
}
