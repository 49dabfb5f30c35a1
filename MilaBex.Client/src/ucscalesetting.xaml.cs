/*
 * Builds and manages the scale settings page. For every device of the DiagnosticScaleMonitor class
 * it creates one row holding a checkbox, a user-slot combo box, a "select user" hint label and a
 * default-device radio button, and saves the choices as UserDevices records for the current
 * patient. DoPageLoad clears the three tracking collections and rebuilds the rows from
 * GeneralDeclaration data. While a row is built, setting IsChecked, SelectedValue and the radio's
 * IsChecked fires the event handlers, which load the stored state into selectedDeviceIds,
 * dictionaryComboBox and isDefault. Later clicks and selections keep those collections in step
 * with the UI, and SaveData and AskUserToDiscardChange turn them into records through
 * GetUserDevicesToSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Client.HelperClasses;
using Devices = MilaBex.Core.Entity.Devices;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucScaleSetting.xaml
    /// </summary>
    public partial class ucScaleSetting : UserControl
    {
        #region Declarations
        /// <summary>
        /// Created in DoPageLoad and created again in GetUserDevicesToSave, so SaveData always has
        /// an instance by the time it calls UserDevicesInsertUpdate.
        /// </summary>
        private PatientService patientService;
        /// <summary>
        /// Holds the row most recently added by FillDeviceClassInfo; each row is also kept as a
        /// child of the page panel.
        /// </summary>
        private StackPanel stkDeviceInfo;
        /// <summary>
        /// Public and never set in this class. While it is false, the checkbox handlers do not
        /// raise the global checkbox-change flag, so the Checked events fired while rows are built
        /// do not count as user edits.
        /// </summary>
        public bool pageLoadComplete = false;
        // To store selected devices
        private readonly List<int> selectedDeviceIds = new List<int>();
        // To store isDefault Devices
        private readonly List<int> isDefault = new List<int>();
        // To store device id and selected userondevice id for later verification if all devices 
        // have a selected user or not
        private readonly IDictionary<int, int> dictionaryComboBox = new Dictionary<int, int>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ucScaleSetting"/> class.
        /// </summary>
        public ucScaleSetting()
        {
            // The Loaded handler is attached after InitializeComponent. Loaded can fire again each
            // time the control re-enters the visual tree, so the page may be rebuilt every time it
            // is shown.
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucScaleSetting_Loaded);
        }

        #endregion

        #region Page Methods
        /// <summary>
        /// Page Load
        /// </summary>
        private void ucScaleSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The rows are rebuilt only when scale settings is the selected settings item, or when
            // the profile tab control's selected index equals that enum value.
            if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.ScaleSetting)
                DoPageLoad();
            else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsComboItems.ScaleSetting)
                DoPageLoad();

            // The control registers itself in App.scaleSettings on every Loaded, even when the
            // page was not rebuilt.
            if(sender!=null)
                App.scaleSettings = sender as ucScaleSetting;
        }

        /// <summary>
        /// Do Page Load
        /// </summary>
        public void DoPageLoad()
        {
            // All three collections are cleared first because rebuilding the rows re-fires the
            // Checked, SelectionChanged and radio handlers, which add entries again; without the
            // clear, ids from before the rebuild would stay.
            selectedDeviceIds.Clear();
            isDefault.Clear();
            dictionaryComboBox.Clear();
            // Each reload starts with a fresh service instance.
            patientService = new PatientService();
            var stkDeviceClassInfo = new StackPanel();
            // The rows always go into the panel declared in XAML; the StackPanel created on the
            // line above is discarded.
            stkDeviceClassInfo = stkScaleDeviceClassInfo;
            FillDeviceClassInfo(stkDeviceClassInfo);
            // The control is registered as the current page only after the rows exist.
            App.SetCurrentPage(PageType.UserControl, this);
        }

        /// <summary>
        /// Fill Device Class Info
        /// </summary>
        private void FillDeviceClassInfo(StackPanel stkDeviceClassInfo)
        {
            //Remove all Children from StackPanel
            stkDeviceClassInfo.Children.Clear();

            #region Devices
            // Scale-class devices are sorted by DeviceName, which fixes the top-to-bottom order of
            // the rows.
            var allNotSyncGlucoDevices = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.DiagnosticScaleMonitor)).OrderBy(deviceList => deviceList.DeviceName).ToList();
            
            foreach (var scaleDevice in allNotSyncGlucoDevices)
            {
                // This is null when the current user has no record for the device;
                // CreateDeviceInfoStackPanel then shows the row unchecked with its combo hidden.
                var userDevice = GeneralDeclaration.UserDevicesForCurrentUser.Where(device => device.DeviceId == scaleDevice.DeviceId).FirstOrDefault();
                // The join looks up each of the user's records in AllDevices to get its class,
                // then counts the selected records of the same class as this device.
                var count = GeneralDeclaration.UserDevicesForCurrentUser.Join(GeneralDeclaration.AllDevices,
                            device => device.DeviceId,
                            devices1 => devices1.DeviceId,
                            (device, devices1) => new { device, devices1 }).Where(a => a.device.IsSelected && (a.devices1.DeviceClassId == scaleDevice.DeviceClassId)).Select(a => a.device).Count();

                // The radio buttons only appear when more than one device of the class is stored
                // as selected. For example, two selected scales give a count of 2, so visible is
                // true; a single selected scale gives 1, so the radios stay hidden.
                var visible = count > 1;

                #region StackPanel To Add Child Controls
                stkDeviceInfo = new StackPanel();

                // The returned row replaces the empty panel created on the line above.
                stkDeviceInfo = CreateDeviceInfoStackPanel(userDevice, scaleDevice, visible);
                #endregion StackPanel To Add Child Controls

                //Add StackPanel to parent stackpanel
                stkDeviceClassInfo.Children.Add(stkDeviceInfo);
            }
            #endregion Devices

        }

        /// <summary>
        /// Create Device info stack panel
        /// </summary>
        private StackPanel CreateDeviceInfoStackPanel(UserDevices userDevice, Devices device, bool visible)
        {
            // Children are added in the order checkbox, combo box, hint label, radio button.
            // checkBox_Click and ShowHideLabelFromStackPanel rely on this order and on each row
            // being a StackPanel.
            StackPanel stkDeviceInfo = new StackPanel();
            stkDeviceInfo.Orientation = Orientation.Horizontal;
            stkDeviceInfo.VerticalAlignment = VerticalAlignment.Top;
            stkDeviceInfo.Margin = new Thickness(0, 0, 10, 0);

            #region Create chkBox
            CheckBox chkBoxDevices = new CheckBox();
            chkBoxDevices.VerticalAlignment = VerticalAlignment.Center;

            StackPanel stkDevice = new StackPanel();
            stkDevice.Orientation = System.Windows.Controls.Orientation.Horizontal;
            chkBoxDevices.Margin = new Thickness(0, 0, 7, 0);
            // The device id in Tag is the key the handlers use for selectedDeviceIds,
            // dictionaryComboBox and isDefault.
            chkBoxDevices.Tag = device.DeviceId;
            // The handlers are attached before IsChecked is set below, so a stored selection fires
            // checkBox_Checked during the build and adds the device to selectedDeviceIds.
            chkBoxDevices.Checked += new RoutedEventHandler(checkBox_Checked);
            chkBoxDevices.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            chkBoxDevices.Click += new RoutedEventHandler(checkBox_Click);
            if (userDevice == null)
                chkBoxDevices.IsChecked = false;
            else
                chkBoxDevices.IsChecked = userDevice.IsSelected;
            // TabIndex is set to the device id on the checkbox, the combo and the radio, so tab
            // order follows device ids rather than row order.
            chkBoxDevices.TabIndex = Convert.ToInt32(device.DeviceId);

            TextBlock txtBlkDeviceName = new TextBlock();
            txtBlkDeviceName.VerticalAlignment = VerticalAlignment.Center;
            txtBlkDeviceName.MinWidth = 50;
            // The device name is used as a resource key to get the display text shown next to the
            // image.
            txtBlkDeviceName.Text = Application.Current.Resources[device.DeviceName].ToString();
            txtBlkDeviceName.Margin = new Thickness(2);
            txtBlkDeviceName.Style = Application.Current.Resources["TextNormal"] as Style;
            #region NewImageStackPanel
            Image img = new Image();
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            // The image path is built from ImageName with a "_Medium.png" suffix as a relative
            // URI.
            bi3.UriSource = new Uri(@"/Images/Devices/" + device.ImageName + "_Medium.png", UriKind.Relative);
            bi3.EndInit();
            img.Source = bi3;
            img.Height = 38;
            img.Width = 40;
            img.Margin = new Thickness(3);

            Border border = new Border();
            border.Child = img;
            border.BorderThickness = new Thickness(0);
            border.Margin = new Thickness(0, 2, 0, 2);
            border.SnapsToDevicePixels = true;


            //Inside StackPanel

            stkDevice.Children.Add(border);
            stkDevice.Children.Add(txtBlkDeviceName);

            // The image and name form the checkbox content, so clicking them toggles the checkbox.
            chkBoxDevices.Content = stkDevice;
            #endregion NewImageStackPanel

            stkDeviceInfo.Children.Add(chkBoxDevices);
            #endregion

            #region Create cmbBox
            ComboBox cmbBoxPatients = new ComboBox();
            cmbBoxPatients.Style = Application.Current.Resources["PlainCombo"] as Style;
            cmbBoxPatients.HorizontalAlignment = HorizontalAlignment.Right;
            cmbBoxPatients.Margin = new Thickness(2);
            cmbBoxPatients.Tag = device.DeviceId;
            cmbBoxPatients.ItemsSource = null;
            // The items come from GeneralMethods.BindCombo using the device's NoOfUserSupported;
            // the two paths below expect each item to expose UserOnDeviceDisplayText and
            // UserOnDevice.
            cmbBoxPatients.ItemsSource = GeneralMethods.BindCombo(device.NoOfUserSupported, Application.Current.Resources["TabControl_TB_User"].ToString(), device.DeviceName);
            cmbBoxPatients.DisplayMemberPath = "UserOnDeviceDisplayText";
            cmbBoxPatients.SelectedValuePath = "UserOnDevice";
            cmbBoxPatients.MinWidth = 330;

            // SelectionChanged is attached before SelectedValue is assigned below. Assigning a
            // value that matches an item therefore fires the handler during the build, which
            // writes the slot into dictionaryComboBox and sets the global combo-change flag.
            cmbBoxPatients.SelectionChanged += new SelectionChangedEventHandler(deviceUserComboBox_SelectionChanged);
            cmbBoxPatients.IsVisibleChanged += new DependencyPropertyChangedEventHandler(deviceUserComboBox_IsVisibleChanged);

            //To Fill Patient Data
            if (userDevice != null)
            {
                // When this condition holds, the stored user slot is put in dictionaryComboBox so
                // that an assignment that was already saved passes ValidateControls without being
                // picked again.
                if (userDevice.UserOnDevice != 0 || userDevice.UserOnDevice == null || device.DeviceName == MilaBex.Core.Enums.Devices.BodyAnalysisScale.ToString())
                {
                    //if a device is selected then and then only add it to dictionary
                    if (userDevice.IsSelected)
                    {
                        if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(cmbBoxPatients.Tag)))
                        {
                            dictionaryComboBox.Add(Convert.ToInt32(cmbBoxPatients.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                        }
                    }
                    // This check also adds the slot for devices that are not selected. For
                    // selected devices the block above has already added the key, so nothing is
                    // added twice.
                    if (!dictionaryComboBox.ContainsKey(Convert.ToInt32(cmbBoxPatients.Tag)))
                        dictionaryComboBox.Add(Convert.ToInt32(cmbBoxPatients.Tag), Convert.ToInt32(userDevice.UserOnDevice));
                }
                if (userDevice.UserOnDevice != null)
                    cmbBoxPatients.SelectedValue = userDevice.UserOnDevice;

                // The combo can only be used and seen when the stored record is selected.
                cmbBoxPatients.IsEnabled = userDevice.IsSelected;
                if (!userDevice.IsSelected)
                    cmbBoxPatients.Visibility = Visibility.Hidden;

                // Stored defaults are collected into isDefault so that GetUserDevicesToSave writes
                // them back unchanged unless the user changes them.
                if (userDevice.IsDefault)
                {
                    if (!isDefault.Contains(device.DeviceId))
                        isDefault.Add(device.DeviceId);
                }
            }
            else
            {
                // A device with no stored record starts with its combo disabled and hidden;
                // checkBox_Click shows it once the device is checked.
                cmbBoxPatients.IsEnabled = false;
                cmbBoxPatients.Visibility = Visibility.Hidden;
            }


            cmbBoxPatients.TabIndex = Convert.ToInt32(device.DeviceId);
            stkDeviceInfo.Children.Add(cmbBoxPatients);
            #endregion Create cmbBox


            #region txtBlock just to show a small message "Select User" just to the left of cmb
            // This label sits over the combo as a prompt while no user is chosen.
            TextBlock txtBlkSelectCondition = new TextBlock();
            // The label shares the combo's Tag object, which ShowHideLabelFromStackPanel uses to
            // find it.
            txtBlkSelectCondition.Tag = cmbBoxPatients.Tag;
            txtBlkSelectCondition.VerticalAlignment = VerticalAlignment.Center;
            txtBlkSelectCondition.MinWidth = 50;
            txtBlkSelectCondition.Text = Application.Current.Resources["User_TB_SelectUser"].ToString();
            txtBlkSelectCondition.TextAlignment = TextAlignment.Left;
            txtBlkSelectCondition.HorizontalAlignment = HorizontalAlignment.Left;
            // The negative left margin pulls the label back over the combo, which is at least 330
            // wide. Because the label is not hit-test visible, clicks pass through it to the
            // combo.
            txtBlkSelectCondition.Margin = new Thickness(-325, 0, 0, 0);
            txtBlkSelectCondition.Style = Application.Current.Resources["TextNormal"] as Style;
            // The label starts out matching the combo's visibility; ShowHideLabelFromStackPanel
            // adjusts it later.
            txtBlkSelectCondition.Visibility = cmbBoxPatients.Visibility;
            txtBlkSelectCondition.IsHitTestVisible = false;
            stkDeviceInfo.Children.Add(txtBlkSelectCondition);
            #endregion txtBlock just to show a small message "Select User" just to the left of cmb

            #region To Create radio button
            RadioButton radioDeviceClassId = new RadioButton();
            radioDeviceClassId.VerticalAlignment = VerticalAlignment.Center;
            // The group name is the device class id, so only one radio button per class can be
            // checked. deviceUserRadioButton_Checked parses it back into that id.
            radioDeviceClassId.GroupName = device.DeviceClassId.ToString();
            radioDeviceClassId.Margin = new Thickness(10, 0, 7, 0);
            radioDeviceClassId.Tag = device.DeviceId;
            radioDeviceClassId.TabIndex = device.DeviceId;
            // The handler is attached before IsChecked is set, so a stored default re-adds itself
            // to isDefault through deviceUserRadioButton_Checked during the build.
            radioDeviceClassId.Checked += new RoutedEventHandler(deviceUserRadioButton_Checked);

            // The checkbox is only true when userDevice is not null, so reading IsDefault inside
            // this branch does not touch a null record.
            if (chkBoxDevices.IsChecked == true && visible)
            {
                if (userDevice.IsDefault)
                {
                    radioDeviceClassId.IsChecked = true;
                }
                radioDeviceClassId.Visibility = Visibility.Visible;
            }
            else
            {
                radioDeviceClassId.Visibility = Visibility.Hidden;
            }
            stkDeviceInfo.Children.Add(radioDeviceClassId);
            #endregion
            return stkDeviceInfo;
        }

        /// <summary>
        /// Device user combo box IsVisibleChanged event
        /// </summary>
        void deviceUserComboBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the combo is shown or hidden, the hint label is shown or hidden to match.
            ShowHideLabelFromStackPanel(sender as ComboBox);
        }

        /// <summary>
        /// Save Data
        /// </summary>
        /// <returns></returns>
        public bool SaveData(bool showSuccessmsg = true)
        {
            // Returns true only when records were written; a failed validation or an empty patient
            // list returns false.
            var retValue = false;
            //To check patient are there or not
            if (App.ucHeader.cmbPatientName.Items.Count != 0)
            {
                // Validation fails when any checked device has no user slot in dictionaryComboBox.
                if (!ValidateControls())
                {
                    App.ShowWarningMsg(Application.Current.Resources["SelectUserOnDevice"].ToString());
                }
                else
                {
                    List<UserDevices> userDevicesList = GetUserDevicesToSave();
                    // Every scale device is written, including unchecked ones, which are saved as
                    // not selected with slot 0.
                    patientService.UserDevicesInsertUpdate(userDevicesList);
                    // When showSuccessmsg is false, the save happens but the header, the global
                    // device lists and this page are not refreshed.
                    if (showSuccessmsg)
                    {
                        // The header's device combo is refilled before an index is picked from it.
                        App.ucHeader.FillUserDeviceCombo();
                        string deviceImageToShow;
                        // A fixed header combo index is chosen for the current device class.
                        // deviceImageToShow is computed here, but this method does not use it
                        // afterwards.
                        switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                        {
                            case DeviceClassName.None:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                                deviceImageToShow =
                                    (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.DiagnosticScaleMonitor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                                deviceImageToShow =
                                    (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.BloodPressureMonitor:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                                deviceImageToShow =
                                    (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            case DeviceClassName.Temperature:
                                App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                                deviceImageToShow =
                                    (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                                break;
                            default:
                                deviceImageToShow = "/Images\\noDeviceSelected_medium.png";
                                break;
                        }
                        App.ShowOkMsg(Application.Current.Resources["SettingsSavedSuccessMessage"].ToString());
                        var helpClass = new HelperClass();
                        // The global device lists are reloaded from the saved data before
                        // DoPageLoad, so the rebuilt rows show the new state.
                        helpClass.GetUserDevicesForAllUsers();

                        GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);

                        // Rebuilding the page clears and refills the three collections from the
                        // reloaded data.
                        DoPageLoad();
                    }

                    retValue = true;
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["SelectPatientToSaveDevices"].ToString(), "");
            }

            return retValue;
        }

        private bool ValidateControls()
        {
            // Every checked device must have a user slot. When nothing is checked, the loop does
            // not run and validation passes.
            foreach (var id in selectedDeviceIds)
            {
                if (!dictionaryComboBox.ContainsKey(id))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Get user devices to save
        /// </summary>
        private List<UserDevices> GetUserDevicesToSave()
        {
            // One record is built for every scale-class device, whether checked or not, so
            // unchecking a device is saved as well.
            patientService = new PatientService();

            var cs = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == Convert.ToInt32(DeviceClassName.DiagnosticScaleMonitor)).ToList();
            List<UserDevices> userDevices = new List<UserDevices>();
            List<UserDevices> source = new List<UserDevices>();
            // The patient's stored records (fetched by a method named WithoutDefault) are used
            // only to reuse the Source of a device that already has one.
            source = patientService.GetUserDevicesByPatientIDWithoutDefault(GeneralDeclaration.currentSelectedPatientId);
            foreach (var item in cs)
            {
                UserDevices userDevice = new UserDevices();
                userDevice.PatientId = GeneralDeclaration.currentSelectedPatientId;

                // A device counts as selected only when it is checked and has a user slot. A
                // checked device without a slot is written as unselected, although SaveData's
                // validation stops that case first.
                if (dictionaryComboBox.ContainsKey(item.DeviceId) && selectedDeviceIds.Contains(item.DeviceId))
                {
                    userDevice.UserOnDevice = dictionaryComboBox[item.DeviceId];
                    userDevice.IsSelected = true;
                    // IsDefault is taken from isDefault, which the radio, click and build handlers
                    // maintain.
                    userDevice.IsDefault = isDefault.Contains(item.DeviceId);
                }
                else
                {
                    userDevice.IsSelected = false;
                    userDevice.IsDefault = false;
                    userDevice.UserOnDevice = 0;
                }
                userDevice.DeviceId = item.DeviceId;
                if (source != null && source.Count > 0)
                {
                    UserDevices src = source.Where(t => t.DeviceId == item.DeviceId).FirstOrDefault();
                    // An existing non-empty Source is kept, and UpdatedSource is filled in through
                    // GeneralMethods.UpdateSource.
                    if (src != null && src.Source != null && src.Source != string.Empty)
                    {
                        userDevice.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, src.Source);
                        userDevice.Source = src.Source;
                    }
                    else
                        userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                             GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity(userDevice.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);
                }
                else
                    userDevice.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                             GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonService().GetLastUsedIdentity(userDevice.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);

                userDevice.UpdatedDate = DateTime.Now;
                // Every record is written with revision 0 and the current local time.
                userDevice.Revision = 0;
                userDevices.Add(userDevice);
            }
            return userDevices;
        }

        public bool AskUserToDiscardChange(bool showConfirmationMsg)
        {
            // The stored selected scale records are compared with the selected records this page
            // would save, together with the checked ids, to detect pending edits.
            bool isDiffer = HelperMethods.CheckIfScaleDeviceSelectionChanged(GeneralDeclaration.UserDevicesForCurrentUser.Where(ud => ud.IsSelected && ud.DeviceClassId == Convert.ToInt32(MilaBex.Core.Enums.DeviceClassName.DiagnosticScaleMonitor)).ToList(),
                GetUserDevicesToSave().Where(ud => ud.IsSelected).ToList(), selectedDeviceIds);

            // The method returns true when nothing differs or the user agrees to discard. It
            // returns false when something differs and either no prompt is allowed or the user
            // declines.
            if (isDiffer)
            {
                if (showConfirmationMsg)
                {
                    string message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                    // The placeholders in the resource text are filled in: [val] is removed and
                    // [val1] becomes a line break.
                    message = message.Replace("[val]", string.Empty);
                    message = message.Replace("[val1]", "\n");

                    bool yesNo = App.ShowYesNoMsg(message, "");
                    if (!yesNo)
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
        public void ShowHideLabelFromStackPanel(ComboBox comboBox)
        {
            // The parent is null when this runs from the SelectionChanged fired during the build,
            // because the combo is not yet in its row; the null check covers that case.
            StackPanel mainStkPanel = (StackPanel)comboBox.Parent;
            if (mainStkPanel != null)
            {
                foreach (var item in mainStkPanel.Children)
                {
                    // Only direct children of the row are searched. The device-name TextBlock sits
                    // inside the checkbox content, so the hint label is the only TextBlock found
                    // here.
                    if (item.GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                    {
                        TextBlock txtBlock = item as TextBlock;
                        // This is a reference comparison of Tag objects. It matches because the
                        // label's Tag was assigned the combo's own boxed device id.
                        if (txtBlock.Tag == comboBox.Tag)
                        {
                            // The hint is shown only while nothing is selected, and then only if
                            // the combo itself is visible. For example, SelectedIndex -1 on a
                            // visible combo shows the label, and any selection hides it.
                            txtBlock.Visibility = (comboBox.SelectedIndex == -1) ? comboBox.Visibility : Visibility.Hidden;
                            break;
                        }
                    }
                }
            }
        }
        #endregion Page Methods

        #region Event Handler methods
        /// <summary>
        /// Events fire when Some Checkbox is unchecked
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Only unchecks that happen after the page load has completed mark the settings as
            // changed.
            if (pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            var cb = sender as CheckBox;
            // List.Remove and the guarded dictionary removal do nothing when the id is absent, so
            // unchecking a device that was never tracked is harmless.
            selectedDeviceIds.Remove(Convert.ToInt32(cb.Tag));
            if (dictionaryComboBox.ContainsKey(Convert.ToInt32(cb.Tag)))
            {
                // Dropping the slot means that checking the device again requires a new user
                // choice before saving.
                dictionaryComboBox.Remove(Convert.ToInt32(cb.Tag));
            }
        }
        /// <summary>
        /// Events fire when Some Checkbox is Checked
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (pageLoadComplete)
                GeneralDeclaration.isDeviceCheckboxChangeChange = true;
            var cb = sender as CheckBox;
            // The guard keeps ids unique, because Checked fires both during the build and on user
            // clicks.
            if (!selectedDeviceIds.Contains(Convert.ToInt32(cb.Tag)))
                selectedDeviceIds.Add(Convert.ToInt32(cb.Tag));
        }

        /// <summary>
        /// Events fire when Some Checkbox is Clicked
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            // A WPF ToggleButton updates IsChecked and raises Checked or Unchecked before Click,
            // so this handler sees the new state and an already updated selectedDeviceIds.
            CheckBox checkBox = null;
            StackPanel stkPanel = null;
            if (sender.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
            {
                checkBox = sender as CheckBox;
                //Get Parent StackPanel
                stkPanel = (StackPanel)((CheckBox)sender).Parent;

                //Get child of above selected StackPanel
                //Foreach item in StackPanel
            }
            
            // Only the device checkboxes raise this handler, so the row panel is set by the time
            // the loop runs.
            foreach (var item in stkPanel.Children)
            {
                if (item.GetType().FullName.Equals("System.Windows.Controls.ComboBox"))
                {
                    var comboBox = item as ComboBox;
                    if (checkBox.IsChecked == true)
                    {
                        comboBox.IsEnabled = true;
                        comboBox.Visibility = Visibility.Visible;
                        // Checking a device always discards any earlier slot and clears the combo,
                        // so a user must be picked again and the hint label reappears.
                        dictionaryComboBox.Remove(Convert.ToInt32(comboBox.Tag));
                        // Setting SelectedIndex to -1 fires SelectionChanged with a null
                        // SelectedValue, so the dictionary is left alone and only the label is
                        // updated.
                        comboBox.SelectedIndex = -1;
                    }
                    else
                    {
                        dictionaryComboBox.Remove(Convert.ToInt32(comboBox.Tag));
                        comboBox.Visibility = Visibility.Hidden;
                        comboBox.IsEnabled = false;
                        comboBox.SelectedIndex = -1;
                    }
                }

            }


            // This counts checked devices across all rows on the page, looking only at rows whose
            // panel is visible.
            int deviceTotalChecked = 0;
            // The row's parent is the page panel that holds every device row.
            var mainStkPanel1 = stkPanel.Parent as StackPanel;
            foreach (var item in mainStkPanel1.Children)
            {
                var mainStkPanel2 = (StackPanel)item;
                foreach (var stktemp in mainStkPanel2.Children)
                {
                    var temp = stktemp;

                    if (mainStkPanel2.Visibility == Visibility.Visible)
                    {
                        if (temp.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkBox = temp as CheckBox;

                            if (chkBox.IsChecked == true)
                            {
                                deviceTotalChecked++;
                            }
                        }
                    }
                }
            }
            #region Code to set only one device as default

            // With exactly one device checked, that device's id is removed and re-added to
            // isDefault, which makes sure it is present there. Ids already in the list are left as
            // they are.
            if (deviceTotalChecked == 1)
            {
                foreach (var item in mainStkPanel1.Children)
                {
                    var mainStkPanel3 = (StackPanel)item;
                    foreach (var stktemp in mainStkPanel3.Children)
                    {
                        var temp = stktemp;

                        if (temp.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkBox = temp as CheckBox;

                            if (chkBox.IsChecked == true)
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkBox.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkBox.Tag));
                                }
                                isDefault.Add(Convert.ToInt32(chkBox.Tag));
                            }
                        }
                    }
                }
            }
            #endregion Code to set only one device as default


            #region To Enable or Disable default device RadioButtons if multiple devices are checked.
            // With more than one device checked, each row's radio button follows its own checkbox.
            // Unchecked devices are also dropped from isDefault.
            if (deviceTotalChecked > 1)
            {
                // The flag is set by each row's checkbox, which comes before the radio in the row,
                // so it always describes the current row when its radio is reached.
                bool isAnyCheckBoxChecked = false;
                foreach (var item in mainStkPanel1.Children)
                {
                    var mainStkPanel3 = (StackPanel)item;
                    foreach (var stktemp in mainStkPanel3.Children)
                    {
                        var temp = stktemp;

                        if (temp.GetType().FullName.Equals("System.Windows.Controls.CheckBox"))
                        {
                            var chkBox = temp as CheckBox;

                            if (chkBox.IsChecked == true)
                            {
                                isAnyCheckBoxChecked = true;
                            }
                            else
                            {
                                if (isDefault.Contains(Convert.ToInt32(chkBox.Tag)))
                                {
                                    isDefault.Remove(Convert.ToInt32(chkBox.Tag));
                                }
                                isAnyCheckBoxChecked = false;
                            }
                        }
                        // A row's radio is visible exactly when its checkbox is checked, so the
                        // user can pick a default among the checked devices.
                        if (temp.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            if (isAnyCheckBoxChecked)
                            {
                                RadioButton chkBox = temp as RadioButton;
                                chkBox.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                RadioButton chkBox = temp as RadioButton;
                                if (chkBox.GroupName != "GlucoseMeasureUnit")
                                {
                                    chkBox.Visibility = Visibility.Hidden;
                                }
                            }
                        }
                    }
                }
            }
            #endregion To Enable or Disable default device RadioButtons if multiple devices are checked.
            else
            {
                // To Hide RadioButtons
                foreach (var item in mainStkPanel1.Children)
                {
                    var mainStkPanel3 = (StackPanel)item;
                    foreach (var stktemp in mainStkPanel3.Children)
                    {
                        var temp = stktemp;
                        if (temp.GetType().FullName.Equals("System.Windows.Controls.RadioButton"))
                        {
                            RadioButton chkBox = temp as RadioButton;
                            if (chkBox.GroupName != "GlucoseMeasureUnit")
                            {
                                chkBox.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Device user combo selection change event handler
        /// </summary>
        private void deviceUserComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            // A null SelectedValue, such as after a reset to -1, leaves the dictionary unchanged
            // and only updates the label.
            if (cmb.SelectedValue != null)
            {
                // This flag is set even for the selection assigned during the build; the
                // pageLoadComplete gate is not applied here.
                GeneralDeclaration.isDeviceComboSelectionChange = true;
                // The old entry is removed and the new one added, so each device keeps at most one
                // slot, the latest one chosen.
                if (dictionaryComboBox.ContainsKey(Convert.ToInt32(cmb.Tag)))
                {
                    dictionaryComboBox.Remove(Convert.ToInt32(cmb.Tag));
                    dictionaryComboBox.Add(Convert.ToInt32(cmb.Tag), Convert.ToInt32(cmb.SelectedValue));
                }
                else
                    dictionaryComboBox.Add(Convert.ToInt32(cmb.Tag), Convert.ToInt32(cmb.SelectedValue));
            }

            ShowHideLabelFromStackPanel(cmb);
            // Marking the event handled stops this SelectionChanged from reaching handlers on
            // ancestor elements.
            e.Handled = true;
        }

        /// <summary>
        /// Device user radio button checked event handler
        /// </summary>
        private void deviceUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radioBtn = sender as RadioButton;
            // The group name holds the device class id, which is parsed back into a number to find
            // every device of that class.
            var groupName = Convert.ToInt16(radioBtn.GroupName);
            var glucoDevices = GeneralDeclaration.AllDevices.Where(device => device.DeviceClassId == groupName).Select(device => device.DeviceId).ToList();
            // Every device of the class is removed from isDefault before this one is added, so
            // there is at most one default per class. For example, with scales 3 and 7 where 3 is
            // the default, checking 7's radio leaves only 7 in the list.
            foreach (var devices in glucoDevices)
            {
                if (isDefault.Contains(devices))
                {
                    isDefault.Remove(devices);
                }
            }
            // The boxed device id in Tag is converted to Int16 and widened back to int for the
            // list.
            isDefault.Add(Convert.ToInt16(radioBtn.Tag));
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The page is rebuilt from the stored data only when App.CheckForChanges returns true.
            bool reset = App.CheckForChanges();
            if (reset)
            {
                DoPageLoad();
            }
        }

        #endregion Event Handler Handling

    }
}
