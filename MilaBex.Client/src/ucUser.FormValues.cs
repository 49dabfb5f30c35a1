/*
 * Validates, resets, reads and loads the user profile form in a WPF user control.
 * ValidateAllControls builds the shared validationMessage field in two parts, required-field
 * labels and then range or format errors, and also sets the invalidInput field. ClearValues puts
 * every control back to its add-mode defaults. GetPatientDetailsFromUserControl turns the control
 * values into a Patient, converting height between imperial and metric, and assumes the numeric
 * text already passed validation. FillPatientDetails loads the selected patient through
 * PatientService and stores it in GeneralDeclaration.currentPatientDetails, which
 * GetPatientDetailsFromUserControl later compares against to detect a storage change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;
using MilaBex.Service;
using MilaBex.Core.Utility;
using MilaBex.Core.Entity;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Threading;
using static MilaBex.Core.Enums;
using System.Windows.Media.Animation;
using SharpRaven;
using SharpRaven.Data;
using UserInRole = MilaBex.Core.Entity.UserInRole;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser : UserControl
    {
        #region Validations
        /// <summary>
        /// To validate all controls in user control area
        /// </summary>
        /// <returns>Returns true if all values are valid, otherwise false</returns>
        private bool ValidateAllControls()
        {
            // validationMessage is a field, so callers can show it after this returns; it is reset
            // here so messages from an earlier run do not carry over. Missing required fields
            // append their label text to it, and range or format errors go into
            // finalValidationMessage, which is merged into it at the end.
            validationMessage = string.Empty;
            string finalValidationMessage = string.Empty;
            int totalControlHeightInCentimeters;
            bool flag;

            // Validating Gender

            if (!(rbFemale.IsChecked.GetValueOrDefault() && rbFemale.IsChecked.HasValue) && !(rbMale.IsChecked.GetValueOrDefault() && rbMale.IsChecked.HasValue))
                validationMessage = validationMessage + "\n" + txtblkGender.Text;

            //Validate First Name
            if (txtFirstName.Text.Trim().Equals(string.Empty))
                validationMessage = validationMessage + "\n" + txtblkFirstName.Text;

            //Validate Last Name
            if (txtLastName.Text.Trim().Equals(string.Empty))
                validationMessage = validationMessage + "\n" + txtblkLastName.Text;

            //Validating Birth Date
            if (!dpDOB.SelectedDate.HasValue)
                validationMessage = validationMessage + "\n" + txtblkDOB.Text;

            // Validating feet or cm

            if (txtFeetOrCm.Text.Trim() == string.Empty && txtInch.Text.Trim() == string.Empty) // Error if both  the controls are blank.
                validationMessage = validationMessage + "\n" + txtblkHeight.Text;

            // Validating User Level 

            if (!rdAdvanceLevel.IsChecked.Value && !rdBasicLevel.IsChecked.Value) // Validate if any of the controls are checked.
                validationMessage = validationMessage + "\n" + txtblkUserLevel.Text;

            // Validating Height value
            if (txtFeetOrCm.Text.Trim() != string.Empty && !ValidDoubleValue(txtFeetOrCm.Text))
            {
                // The height text is checked here with ValidDoubleValue, while the stricter
                // whole-number range checks come later in the secondary section.
                validationMessage = validationMessage + "\n" + App.Current.Resources["InputValidation_HeightInvalid"].ToString();
                invalidInput = true;
            }

            //Validate Birth Date
            if (dpDOB.SelectedDate.HasValue)
            {
                // The comparison uses DateTime.Now, time of day included, so today's date is not
                // treated as a future date.
                if (dpDOB.SelectedDate > DateTime.Now)
                {
                    validationMessage = validationMessage + "\n" + App.Current.Resources["InputValidation_BirthDateInvalid"].ToString();
                    invalidInput = true;
                }

                // Only the year is compared. If the current year is Y, any date in year Y-100
                // passes, while any date in year Y-101 is flagged. The message shows today's date
                // minus 100 years in place of "[Date]".
                if (dpDOB.SelectedDate.Value.Year < DateTime.Now.Year - 100)
                {
                    DateTime maxDate = DateTime.Now.AddYears(-100);
                    validationMessage = validationMessage + "\n" + App.Current.Resources["DOBMinValue"].ToString().Replace("[Date]", maxDate.ToShortDateString());
                    invalidInput = true;
                }
            }
            else invalidInput = false;
            //Validate Height
            if (txtFeetOrCm.Text.Trim() == string.Empty && txtInch.Text.Trim() == string.Empty)
                invalidInput = false;

            //Validate Inch

            int inchCheck;
            // Inches must parse as an int no greater than 11. For example, "11" passes, while "12"
            // or "5.5" adds the inches message.
            if (txtInch.Text.Trim() != string.Empty && (!int.TryParse(txtInch.Text.Trim(), out inchCheck) || inchCheck > 11))
            {
                validationMessage = validationMessage + "\n" + App.Current.Resources["InputValidation_InchesInvalid"].ToString();
                invalidInput = true;
            }

            // From here on, each missing required field sets invalidInput back to false. So once
            // this block is done, invalidInput is false whenever any required field is empty,
            // whatever the earlier checks set.
            if (!(rbFemale.IsChecked.GetValueOrDefault() && rbFemale.IsChecked.HasValue) && !(rbMale.IsChecked.GetValueOrDefault() && rbMale.IsChecked.HasValue))
                invalidInput = false;

            //Validate First Name
            if (txtFirstName.Text.Trim().Equals(string.Empty))
                invalidInput = false;

            //Validate Last Name
            if (txtLastName.Text.Trim().Equals(string.Empty))
                invalidInput = false;

            //Validate User Level
            if (!rdAdvanceLevel.IsChecked.Value && !rdBasicLevel.IsChecked.Value)
                invalidInput = false;

            //Validate Storage Medium
            if (!rdHealthVault.IsChecked.Value && !rdNone.IsChecked.Value)
                invalidInput = false;


            // Cloud email and password are required only while the email box is shown and
            // editable. The confirm box is required only for a user who is not already a cloud
            // user.
            if (txtEmail.Visibility == System.Windows.Visibility.Visible && txtEmail.IsReadOnly == false)
            {
                if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
                {
                    validationMessage = validationMessage + "\n" + txtblkEmail.Text;
                    invalidInput = false;
                }
                if (string.IsNullOrEmpty(txtCloudPassword.Password))
                {
                    validationMessage = validationMessage + "\n" + txtblkCloudPassword.Text;
                    invalidInput = false;
                }
                if (!GeneralDeclaration.IsAlreadyCloudUser)
                {
                    if (string.IsNullOrEmpty(txtCloudConfirmPassword.Password))
                    {
                        validationMessage = validationMessage + "\n" + txtblkCloudConfirmPassword.Text;
                        invalidInput = false;
                    }
                }
            }

            // Sync settings are validated only when both sync options are visible. Automatic sync
            // also requires a non-empty interval.
            if (rdbAutomaticSync.Visibility == Visibility.Visible && rdbManualSync.Visibility == Visibility.Visible)
            {
                if (!rdbAutomaticSync.IsChecked.Value && !rdbManualSync.IsChecked.Value)
                    validationMessage = validationMessage + "\n" + txtblkSyncInterval.Text;


                if (rdbAutomaticSync.IsChecked.Value)
                {
                    if (txtInterval.Text.ConvertToString() == string.Empty)
                    {
                        validationMessage = validationMessage + "\n" + txtblkInterval.Text;
                        invalidInput = false;
                    }
                }
            }

            #region Secondary Validations
            // Everything from here goes into finalValidationMessage. After each "Range" text is
            // appended, "[val1]" is replaced at once, so each entry gets its own range text even
            // though Replace runs on the whole string.
            finalValidationMessage = string.Empty;
            //Validate Age Range
            if (!txtAge.Text.Trim().Equals(string.Empty))
            {
                // Accepts ages 0 to 100 inclusive. A non-numeric age gets the range message too.
                int ageValue;
                if (!(int.TryParse(txtAge.Text.Trim(), out ageValue) && ageValue >= 0 && ageValue <= 100))
                {
                    finalValidationMessage = finalValidationMessage + "\n" + txtblkAge.Text + " " + App.Current.Resources["Range"];
                    finalValidationMessage = finalValidationMessage.Replace("[val1]", App.Current.Resources["validAgeRange"].ToString());
                    invalidInput = true;
                }
            }

            //Validate Height Range
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                // Both values start at 0. An empty feet box stays 0, which the range test below
                // rejects, and feet text that is not numeric becomes -1 so it fails the range test
                // too.
                int inchValue = 0;
                int feetValue = 0;
                if (!(txtFeetOrCm.Text.Trim().Equals(string.Empty) && txtInch.Text.Trim().Equals(string.Empty)))
                {
                    if (txtFeetOrCm.Text.Trim() == string.Empty)
                        feetValue = 0;
                    else if (!int.TryParse(txtFeetOrCm.Text.Trim(), out feetValue))
                        feetValue = -1;
                    if (!txtInch.Text.Trim().Equals(string.Empty)) int.TryParse(txtInch.Text.Trim(), out inchValue);
                    else inchValue = 0;
                    totalControlHeightInCentimeters = ConvertFeetAndInchesToCentimeters(feetValue, inchValue);
                    // The accepted range is 1 ft 4 in through 7 ft 3 in. For example, feet 1 with
                    // inch 3 fails, feet 7 with inch 3 passes, feet 7 with inch 4 fails, and
                    // inches alone with an empty feet box fail because feet is 0.
                    if (!(feetValue >= 0 && feetValue <= 7 && (!(feetValue == 1) || inchValue >= 4) && (!(feetValue == 7) || inchValue <= 3) && !(feetValue == 0)))
                    {
                        finalValidationMessage = finalValidationMessage + "\n" + txtblkHeight.Text + " " + App.Current.Resources["Range"];
                        finalValidationMessage = finalValidationMessage.Replace("[val1]", App.Current.Resources["validHeightRangeInFeetAndInches"].ToString());
                        invalidInput = true;
                    }

                }
            }
            else
            {
                if (!txtFeetOrCm.Text.Trim().Equals(string.Empty))
                {
                    int cmValue;
                    // Centimeters must be a whole number from 40 to 220. "170" passes, while
                    // "170.5" fails TryParse and gets the range message.
                    if (!(int.TryParse(txtFeetOrCm.Text.Trim(), out cmValue) && cmValue >= 40 && cmValue <= 220))
                    {
                        finalValidationMessage = finalValidationMessage + "\n" + txtblkHeight.Text + " " + App.Current.Resources["Range"];
                        finalValidationMessage = finalValidationMessage.Replace("[val1]", App.Current.Resources["validHeightRangeInCentimeter"].ToString());
                        invalidInput = true;
                    }
                }
            }

            //Stop the application from transfer if the interval is wrong
            if (rdbAutomaticSync.Visibility == Visibility.Visible && rdbManualSync.Visibility == Visibility.Visible)
            {
                if (rdbAutomaticSync.IsChecked.Value)
                {
                    // With automatic sync, an interval of 20 or less is rejected, so 21 is the
                    // smallest value accepted.
                    if (txtInterval.Text.ConvertToString() != string.Empty && txtInterval.Text.ConvertToString().ConvertToInt32() <= 20)
                    {
                        finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["User_TB_InvalidInterval"].ToString();
                        invalidInput = true;
                    }
                }
            }

            if (txtEmail.Visibility == System.Windows.Visibility.Visible && txtEmail.IsReadOnly == false)
            {
                // Bool var to control logic flow
                flag = true;
                // The email pattern is anchored only at the end. For example, text with extra
                // characters before a well-formed address at its end still matches.
                if (!string.IsNullOrEmpty(txtEmail.Text.Trim()))
                {
                    if (!Regex.IsMatch(txtEmail.Text, @"[A-Z0-9a-z\._%+-]+@([A-Za-z0-9-]+\.)+[A-Za-z]{1,15}$"))
                    {
                        finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["EnterValidEmail"];
                        invalidInput = true;
                    }
                }
                if (!string.IsNullOrEmpty(txtCloudPassword.Password))
                {
                    if (!GeneralDeclaration.IsAlreadyCloudUser)
                    {
                        // Contains logic for passwords of new policy - with whitepace, length, pwd alphnumeric, local part
                        if (GeneralDeclaration.IsNewPasswordPolicy)
                        {
                            // Password contains whitespace
                            if (txtCloudPassword.Password.Contains(" "))
                            {
                                // flag is cleared after the first password error, so the later
                                // local-part and format checks are skipped and only one password
                                // message is shown.
                                finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["Validations_PasswordContainsWhiteSpace"];
                                invalidInput = true;
                                flag = false;
                            }

                            // Password contains local part 
                            if (!string.IsNullOrEmpty(txtEmail.Text.Trim()))
                            {
                                if (txtEmail.Text.Contains("@"))
                                {
                                    // email is valid email
                                    if (flag && txtCloudPassword.Password.Contains(txtEmail.Text.Trim().Substring(0, txtEmail.Text.ConvertToString().IndexOf("@"))))
                                    {
                                        finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["Validations_PasswordContainsUsername"];
                                        invalidInput = true;
                                        flag = false;
                                    }
                                }
                            }

                            // Length and Format Validations
                            if (flag && !string.IsNullOrEmpty(txtCloudPassword.Password))
                            {
                                // Length is less than of 8 ahnd not alphanumeric
                                if (!Regex.IsMatch(txtCloudPassword.Password, @"(^(?=.*\d)(?=.*[a-zA-Z]).{8,80})") || !(txtCloudPassword.Password.Length >= 8))
                                {
                                    // Throw error
                                    finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["Validations_PasswordFormatValidationMessage"];
                                    // The pattern requires at least one digit and one letter in a
                                    // password of at least 8 characters. For example, "abcdefg1"
                                    // passes, while "abcdefgh" (no digit) and "abc1" (too short)
                                    // fail.
                                    invalidInput = true;
                                    flag = false;
                                }
                            }
                        }
                        else
                        {
                            // contains less than 8 characters error handling
                            if (flag && !string.IsNullOrEmpty(txtCloudPassword.Password))
                            {
                                // Under the older policy, only the minimum length of 8 characters
                                // is checked.
                                if (!(txtCloudPassword.Password.Length >= 8))
                                {
                                    finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["PasswordMinLength"];
                                    invalidInput = true;
                                    flag = false;
                                }
                            }
                        }
                    }
                }
                // This check runs whether or not flag was cleared, and it applies only to new
                // cloud users. Two empty boxes compare equal, so they add no mismatch message.
                if (txtCloudPassword.Password != txtCloudConfirmPassword.Password)
                {
                    if (!GeneralDeclaration.IsAlreadyCloudUser)
                    {
                        finalValidationMessage = finalValidationMessage + "\n" + App.Current.Resources["PasswordMismatch"];
                        invalidInput = true;
                    }
                }
            }
            // The "FieldsRequired" heading is added only when at least one required field was
            // missing.
            if (!validationMessage.Equals(string.Empty))
                validationMessage = App.Current.Resources["FieldsRequired"] + validationMessage;

            // The format section gets the "ValidValue" heading. When required-field text is
            // already present, two newlines separate the two sections.
            if (!string.IsNullOrEmpty(finalValidationMessage))
            {
                if (string.IsNullOrEmpty(validationMessage))
                    finalValidationMessage = App.Current.Resources["ValidValue"].ToString() + finalValidationMessage;
                else
                    finalValidationMessage = Environment.NewLine + Environment.NewLine + App.Current.Resources["ValidValue"].ToString() + finalValidationMessage;
                validationMessage = validationMessage + finalValidationMessage;
            }

            #endregion

            // The result depends only on the merged message, so any required-field or format error
            // returns false whatever invalidInput holds.
            if (validationMessage.Equals(string.Empty))
                return true;
            else
                return false;
        }


        /// <summary>
        /// To clear all controls in user control area
        /// </summary>
        private void ClearValues()
        {
            // User Details
            rbMale.IsChecked = false;
            // Both gender buttons are unchecked, so the user must choose one again before
            // validation passes.
            rbFemale.IsChecked = false;
            txtAge.Text = string.Empty;
            txtZipcode.Text = string.Empty;
            txtCity.Text = string.Empty;
            txtInch.Text = string.Empty;
            txtFirstName.Text = string.Empty;
            txtFeetOrCm.Text = string.Empty;
            txtLastName.Text = string.Empty;
            txtStreet.Text = string.Empty;
            // Assigning a date first makes the later null assignment a real change of value, even
            // when the picker was already empty.
            dpDOB.SelectedDate = DateTime.Now;
            dpDOB.SelectedDate = null;
            chkAdminRole.IsChecked = false;
            chkNormalRole.IsChecked = false;
            // The user level defaults to Advanced, while its label and both options are hidden.
            rdAdvanceLevel.IsChecked = true;
            rdBasicLevel.IsChecked = false;
            txtblkUserLevel.Visibility = System.Windows.Visibility.Hidden;
            txtblkUserLevelStar.Visibility = System.Windows.Visibility.Hidden;
            rdBasicLevel.Visibility = System.Windows.Visibility.Hidden;
            rdAdvanceLevel.Visibility = System.Windows.Visibility.Hidden;
            rdHealthVault.IsChecked = false;
            // Clearing userPassword and the image data resets the security and picture state that
            // GetPatientDetailsFromUserControl and BindImageWithSource read. BindImageWithSource
            // is called with the now null data.
            userPassword = string.Empty;
            UserImageData = null;
            BindImageWithSource(UserImageData);
            // No online storage is the default choice, so the storage-medium required check is met
            // after a reset.
            rdNone.IsChecked = true;
            // The security area returns to its "not set" look: the remove option is hidden, the
            // set tooltip and warning text are restored, and the open-lock image is shown.
            brdRemoveUserSecurity.Visibility = System.Windows.Visibility.Collapsed;
            brdUserSecurity.ToolTip = App.Current.Resources["User_TT_SetSecurity"];
            txtblkPasswordValue.Text = App.Current.Resources["User_TT_SecurityWarning"].ToString();
            txtblkPasswordValue.SetValue(FrameworkElement.WidthProperty, Double.NaN);
            SecurityTextBG.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(229, 239, 244));
            OpenLock.Visibility = System.Windows.Visibility.Visible;
            ChangeSecurityImage.Visibility = System.Windows.Visibility.Collapsed;

            // The cloud email and password boxes are emptied so that no credentials remain for the
            // next user.
            txtCloudPassword.Password = string.Empty;
            txtCloudConfirmPassword.Password = string.Empty;
            txtEmail.Text = string.Empty;

            // Sync Setting Details
            rdbManualSync.IsChecked = true;
            // Sync resets to manual with an interval of 20. Choosing automatic sync then needs a
            // value above 20 to pass validation.
            txtInterval.Text = MilaBex.Core.Utility.ExtensionMethods.ConvertToString(20);
        }
        #endregion
        #region Get Patient Details from User Control
        /// <summary>
        /// To collect patient details from the user control
        /// </summary>
        /// <returns>Returns Patient object</returns>
        public Patient GetPatientDetailsFromUserControl()
        {
            // PatientNo is set to "0" here, and later Unit is set to 0. The first name and street
            // are trimmed, while the last name and city are kept as typed.
            Patient patientObject = new Patient();
            patientObject.UserRoles = new List<UserInRole>();
            patientObject.PatientNo = "0";
            patientObject.FirstName = txtFirstName.Text.Trim();
            patientObject.LastName = txtLastName.Text;
            // A selected date is used as is. With no selection, DOB becomes DateTime.MinValue,
            // because the picker's Text is not null in that case.
            patientObject.DOB = dpDOB.Text != null ? dpDOB.SelectedDate.HasValue ? dpDOB.SelectedDate.Value : DateTime.MinValue : (DateTime?)null;
            patientObject.HouseNumber = string.Empty;
            patientObject.Street = txtStreet.Text.Trim();
            patientObject.City = txtCity.Text;
            patientObject.State = string.Empty;
            patientObject.Country = string.Empty;
            patientObject.Telephone1 = string.Empty;
            patientObject.Telephone2 = string.Empty;
            patientObject.Email = txtEmail.Text;
            patientObject.CloudPassword = txtCloudPassword.Password;
            // Gender is Male only when rbMale is checked; in every other case, including when
            // neither button is checked, it is Female.
            patientObject.Gender = Convert.ToInt16(rbMale.IsChecked.GetValueOrDefault() && rbMale.IsChecked == true ? Gender.Male : Gender.Female);
            // This branch tests the Unit enum property MetricFormat1, while ValidateAllControls
            // tests the MetricFormat string. Convert.ToInt16 throws FormatException on text that
            // is not an integer, so the text must have passed validation first.
            if (GeneralDeclaration.settings.MetricFormat1 == MilaBex.Core.Enums.Unit.Imperial)
            {
                patientObject.HeightFeet = (int)Convert.ToInt16(txtFeetOrCm.Text.Trim() == string.Empty ? "0" : txtFeetOrCm.Text.Trim());
                patientObject.HeightInch = (int)Convert.ToInt16(txtInch.Text.Trim() == string.Empty ? "0" : txtInch.Text.Trim());
                int feetInCm, inchInCm;
                if (txtFeetOrCm.Text.Trim() == string.Empty) feetInCm = 0;
                else feetInCm = Convert.ToInt16(txtFeetOrCm.Text.Trim());
                if (txtInch.Text.Trim() == string.Empty) inchInCm = 0;
                else inchInCm = Convert.ToInt16(txtInch.Text.Trim());
                // HeightCm is derived from the entered feet and inches, and the same text is
                // stored unchanged in HeightFeet and HeightInch.
                patientObject.HeightCm = ConvertFeetAndInchesToCentimeters(feetInCm, inchInCm);
            }
            else
            {
                if (txtFeetOrCm.Text.Trim() == string.Empty)
                {
                    patientObject.HeightFeet = 0;
                    patientObject.HeightInch = 0;
                }
                else
                {
                    // In metric mode, the centimeter text is the source value. The helper returns
                    // feet at index 0 and inches at index 1.
                    List<int> heightInFtAndInch = ConvertCentimetersToFeetAndInches(Convert.ToInt16(txtFeetOrCm.Text.Trim()));
                    patientObject.HeightFeet = heightInFtAndInch[0];
                    patientObject.HeightInch = heightInFtAndInch[1];
                }
                patientObject.HeightCm = (int)Convert.ToInt16(txtFeetOrCm.Text.Trim() == string.Empty ? "0" : txtFeetOrCm.Text.Trim());
            }

            // Two role entries are always added, Admin first and then Normal. If a checkbox's
            // IsChecked is null, that entry keeps the default IsSelected.
            UserInRole userBinary = new UserInRole();
            if (chkAdminRole.IsChecked != null)
                userBinary.IsSelected = (bool)chkAdminRole.IsChecked;
            userBinary.RoleId = Convert.ToInt32(MilaBex.Core.Enums.UserInRole.Admin);
            patientObject.UserRoles.Add(userBinary);

            userBinary = new UserInRole();
            if (chkNormalRole.IsChecked != null)
                userBinary.IsSelected = (bool)chkNormalRole.IsChecked;
            userBinary.RoleId = Convert.ToInt32(MilaBex.Core.Enums.UserInRole.Normal);
            patientObject.UserRoles.Add(userBinary);

            // UserLevel is Advanced if that option is checked, else Basic if that one is checked.
            // If neither is checked, UserLevel is not set.
            if (rdAdvanceLevel.IsChecked.HasValue && rdAdvanceLevel.IsChecked.Value == true)
                patientObject.UserLevel = Convert.ToString(UserLevel.Advanced);
            else
            {
                if (rdBasicLevel.IsChecked.HasValue && rdBasicLevel.IsChecked.Value == true)
                    patientObject.UserLevel = Convert.ToString(UserLevel.Basic);
            }

            if (rdHealthVault.IsChecked.HasValue && rdHealthVault.IsChecked.Value == true)
                patientObject.OnlineStorageMedium = Convert.ToString(OnlineStorage.HealthVault);
            else
            {
                if (rdNone.IsChecked.HasValue && rdNone.IsChecked.Value == true)
                    patientObject.OnlineStorageMedium = Convert.ToString(OnlineStorage.None);
            }

            // A null or empty userPassword is stored as an empty string.
            patientObject.Password = !string.IsNullOrEmpty(userPassword) ? userPassword : "";

            // IsOnlineStorageUpdated is computed only when a patient was loaded by
            // FillPatientDetails. It is true when the chosen medium differs from the stored one.
            if (GeneralDeclaration.currentPatientDetails != null)
                patientObject.IsOnlineStorageUpdated = (!patientObject.OnlineStorageMedium.Equals(GeneralDeclaration.currentPatientDetails.OnlineStorageMedium));

            patientObject.Unit = 0;
            patientObject.Zipcode = txtZipcode.Text;
            return patientObject;
        }

        #endregion

        #region Fill Patient Details
        /// <summary>
        /// To Fill Patient Details
        /// </summary>
        private void FillPatientDetails()
        {
            try
            {
                // A positive id means an existing patient is being edited, and any other value
                // switches the control to add mode.
                if (GeneralDeclaration.currentSelectedPatientId > 0)
                {
                    patientService = new PatientService();
                    patient = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
                    // The loaded patient is stored globally before the controls are filled, so
                    // later reads of the form can compare against it.
                    GeneralDeclaration.currentPatientDetails = patient;
                    FillPatientDetailsFromPatientObj(patient);
                    FillSyncSettingForPatientByPatientID(GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // In add mode, the other profile controls are disabled and the current tab
                    // category is set to the user profile tab.
                    App.profileTabControl.DisableLoadControls();
                    operationMode = OperationMode.Add;
                    GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.UserProfileTab;
                }
            }
            catch (Exception ex)
            {
                // Errors from loading or filling, including service failures, are passed to
                // GeneralMethods.HandleError instead of being rethrown.
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion


    }
}
