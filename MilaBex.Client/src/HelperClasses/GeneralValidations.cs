/*
 * Provides static input filters for WPF text boxes. The key handlers for dates, times, whole
 * numbers and decimals set e.Handled to true to stop a key and to false to let it through. Allowed
 * separator keys depend on GeneralDeclaration.settings.Language, compared case-insensitively
 * against the culture names. The text-composition checks build the text the box would hold after
 * the typed text and return true for input they refuse: a value over its limit, a second digit
 * after the separator, one of the listed symbols, or text that fails to parse. The remaining
 * helpers count decimal separators and trim temperature text to digits and the app culture's
 * separator.
 */
using MilaBex.Core;
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client.HelperClasses
{
    internal class GeneralValidations
    {

        #region Date & Time Validations...
        /// <summary>
        /// Digits from the top row and keypad, Backspace and Tab always pass. The one extra
        /// separator key depends on the language: Divide or Oem2 for English, French, Italian and
        /// Spanish; OemPeriod or Decimal for German and Swedish; OemMinus or Oem2 for Dutch. Any
        /// other language allows no separator, and a null Language throws once a non-digit key
        /// reaches those checks.
        /// </summary>
        public static void ValidDateCharacters(object sender, KeyEventArgs e)
        {
            if (((e.Key >= Key.D0) && (e.Key <= Key.D9)) || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                   || (e.Key == Key.Back) || (e.Key == Key.Tab)
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.englishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.Divide || e.Key == Key.Oem2))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.germanCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemPeriod || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.frenchCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.Divide || e.Key == Key.Oem2))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.italianCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.Divide || e.Key == Key.Oem2))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.spanishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.Divide || e.Key == Key.Oem2))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.dutchCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemMinus || e.Key == Key.Oem2))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.swedishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemPeriod || e.Key == Key.Decimal)))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

    public static void ValidTimeCharacters(object sender, KeyEventArgs e)
    {
      // Does not depend on the language: besides digits, Backspace and Tab it passes the letters
      // A, P and M, Oem1 and both Shift keys.
      if (((e.Key >= Key.D0) && (e.Key <= Key.D9)) || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
             || e.Key == Key.Back || e.Key == Key.Tab || e.Key == Key.P || e.Key == Key.M || e.Key == Key.A || e.Key == Key.Oem1 || e.Key == Key.LeftShift || e.Key == Key.RightShift)
      {
        e.Handled = false;
      }
      else
      {
        e.Handled = true;
      }
    }
        #endregion

        #region Numeric Validations...
        /// <summary>
        /// Allow only Numbers as value in textbox and Not Alligned to right most time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void ValidNumbers(object sender, KeyEventArgs e)
        {

            // No separator or sign key passes, so only whole non-negative numbers can be typed.
            if (((e.Key >= Key.D0) && (e.Key <= Key.D9)) || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                    || (e.Key == Key.Back) || (e.Key == Key.Tab))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        public static void ValidDecimal(object sender, KeyEventArgs e)
        {
            // The keypad Decimal key passes for every listed language; the main-row separator is
            // OemPeriod for English and OemComma for the other six.
            if (((e.Key >= Key.D0) && (e.Key <= Key.D9)) || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                    || (e.Key == Key.Back) || (e.Key == Key.Tab)
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.germanCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.englishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemPeriod || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.frenchCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.italianCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.spanishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.dutchCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal))
                    || (GeneralDeclaration.settings.Language.Equals(GeneralDeclaration.swedishCulture, StringComparison.InvariantCultureIgnoreCase) && (e.Key == Key.OemComma || e.Key == Key.Decimal)))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Not allow false character in textbox
        /// </summary>
        /// <param name="keyboardCharacter"></param>
        /// <returns></returns>
        public static bool AreAllValidChars(string keyboardCharacter)
        {
            // Returns false only when the whole string is exactly one of these ten symbols; longer
            // strings, the empty string and null all return true.
            if (keyboardCharacter == "!" || keyboardCharacter == "@" || keyboardCharacter == "#" || keyboardCharacter == "$" || keyboardCharacter == "%" || keyboardCharacter == "^" || keyboardCharacter == "&" || keyboardCharacter == "*" || keyboardCharacter == "(" || keyboardCharacter == ")")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Check Valid Percentage
        /// </summary>
        /// <param name="percentageTextBox"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool ValidPercentage(TextBox percentageTextBox, TextCompositionEventArgs e)
        {
            // True here marks the typed text as refused and false as accepted.
            bool isvalid = false;
            try
            {
                if (percentageTextBox.Text.Trim() != string.Empty)
                {
                    // Parses the text the box would hold after this keystroke with
                    // Convert.ToDecimal in the current culture. For example "10" plus "1" gives
                    // 101, which is over 100 and refused; text that does not parse throws and is
                    // refused by the catch below.
                    if (Convert.ToDecimal(percentageTextBox.Text + e.Text) > 100)
                    {
                        isvalid = true;
                    }
                    else
                    {
                        if (AreAllValidChars(e.Text))
                        {
                            // Once the text holds a separator, only one digit may follow it: "12,"
                            // plus "5" gives "12,5", which matches and is accepted, while "12,5"
                            // plus "3" gives "12,53", which fails the pattern and is refused.
                            if (percentageTextBox.Text.Trim().Contains(","))
                            {
                                Regex check = new Regex(@"[0-9]+\,[0-9]{1}$");
                                if (check.IsMatch(percentageTextBox.Text.Trim() + e.Text)) isvalid = false;
                                else isvalid = true;
                            }
                            else if (percentageTextBox.Text.Trim().Contains("."))
                            {
                                Regex check = new Regex(@"[0-9]+\.[0-9]{1}$");
                                if (check.IsMatch(percentageTextBox.Text.Trim() + e.Text)) isvalid = false;
                                else isvalid = true;
                            }
                            else
                            {
                                // With no separator yet, any parsed value up to 100 is accepted.
                                isvalid = false;
                            }
                        }
                    }
                }
                else
                {
                    // For an empty box no limit is checked; only the symbol list decides.
                    if (AreAllValidChars(e.Text))
                    {
                        isvalid = false;
                    }
                    else
                    {
                        isvalid = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a format or overflow error from the parse, refuses the
                // input.
                isvalid = true;
            }
            return isvalid;
        }

        /// <summary>
        /// Check Weight
        /// </summary>
        /// <param name="weightTextBox"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool ValidWeight(TextBox weightTextBox, TextCompositionEventArgs e)
        {
            // Follows the same true-means-refused convention as ValidPercentage, but the 999 limit
            // is checked only while the text has no separator; text with a separator is matched
            // against the one-digit pattern without being parsed.
            bool isvalid = false;
            try
            {
                if (weightTextBox.Text.Trim() != string.Empty)
                {                    
                    {
                        if (AreAllValidChars(e.Text))
                        {
                            if (weightTextBox.Text.Trim().Contains(","))
                            {
                                Regex check = new Regex(@"[0-9]+\,[0-9]{1}$");
                                if (check.IsMatch(weightTextBox.Text.Trim() + e.Text)) isvalid = false;
                                else isvalid = true;
                            }
                            else if (weightTextBox.Text.Trim().Contains("."))
                            {
                                Regex check = new Regex(@"[0-9]+\.[0-9]{1}$");
                                if (check.IsMatch(weightTextBox.Text.Trim() + e.Text)) isvalid = false;
                                else isvalid = true;
                            }
                            else
                            {
                                // "99" plus "9" gives 999 and is accepted; "999" plus "1" gives
                                // 9991 and is refused, and a non-numeric result throws into the
                                // catch and is refused.
                                if (Convert.ToDecimal(weightTextBox.Text + e.Text) > 999)
                                {
                                    isvalid = true;
                                }
                                else
                                {
                                    isvalid = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (AreAllValidChars(e.Text))
                    {
                        isvalid = false;
                    }
                    else
                    {
                        isvalid = true;
                    }
                }
            }
            catch (Exception)
            {
                isvalid = true;
            }
            return isvalid;
        }

        /// <summary>
        /// Validate Value After Decimal
        /// </summary>
        /// <param name="IsValidString"></param>
        /// <returns></returns>
        public static bool ValidValueAfterDecimal(string IsValidString, int Values)
        {
            // This check tests the whole string as given, not a box plus typed text. It returns
            // false when the string ends in a separator followed by exactly Values digits. It
            // returns true when it has a separator but does not end that way. It returns false
            // when there is no separator or the string is a listed symbol. With Values 2, "3,45"
            // gives false and "3,4" gives true; with Values 0 the pattern only matches a string
            // ending in the separator.
            bool isvalid = false;
            if (AreAllValidChars(IsValidString))
            {
                if (IsValidString.Contains(","))
                {
                    Regex check = new Regex(@"[0-9]+\,[0-9]{" + Values + "}$");
                    if (check.IsMatch(IsValidString)) isvalid = false;
                    else isvalid = true;
                }
                else if (IsValidString.Contains("."))
                {
                    Regex check = new Regex(@"[0-9]+\.[0-9]{" + Values + "}$");
                    if (check.IsMatch(IsValidString)) isvalid = false;
                    else isvalid = true;
                }
                else
                {
                    isvalid = false;
                }
            }
            return isvalid;
        }

        /// <summary>
        /// Validation applied for Activity Suggestion
        /// </summary>
        /// <param name="activityTextBox"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool ValidActivityDegree(TextBox activityTextBox, TextCompositionEventArgs e)
        {
            // The candidate text must parse to a value above 0 and at most 5 to be accepted: "3"
            // is accepted, while "0" and "4" plus "5" (45) are refused. Text that fails to parse
            // is refused by the catch.
            bool isvalid = false;
            try
            {
                if (Convert.ToDecimal(activityTextBox.Text + e.Text) > 5 || Convert.ToDecimal(activityTextBox.Text + e.Text) <= 0)
                {
                    isvalid = true;
                }
                else
                {
                    if (AreAllValidChars(e.Text))
                    {
                        isvalid = false;
                    }
                }
            }
            catch (Exception)
            {
                isvalid = true;
            }
            return isvalid;
        }
        #endregion

        public static void NotAllowSpaceBar(object sender, KeyEventArgs e)
        {
            // Only Space is handled; every other key keeps whatever Handled value it already had.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        public static int GetDuplicateSepratorCount(string newString)
        {
            // Splits on the first character of the app culture's decimal separator, so the count
            // is pieces minus one: "1,2,3" with a comma separator splits into three pieces and
            // gives 2, and a string with no separator gives 0.
            string[] words = newString.Split(new char[] { GeneralDeclaration.CurrentAppCultureInfo.NumberFormat.NumberDecimalSeparator[0] });
            return words.Length - 1;
        }

        /// <summary>
        /// Checking if temperature value is valid with respect to current culture. If not, setting it to blank.
        /// </summary>
        /// <param name="newString"></param>
        /// <returns></returns>
        public static string CheckValidInputForTemperatureValue(string newString, string oldValue)
        {
            // When the culture separator is "." and a comma is present, or it is "," and a period
            // is present, the old value is returned unless a period is the last character. For
            // example, with a comma separator "36.5" returns oldValue while "36." goes on to the
            // loop.
            if(GeneralDeclaration.CurrentAppCultureInfo.NumberFormat.NumberDecimalSeparator == "." && newString.IndexOf(",")!=-1)
            {
                if(newString.IndexOf(".")!=newString.Length-1)
                {
                    return oldValue;
                }
            }
            else if (GeneralDeclaration.CurrentAppCultureInfo.NumberFormat.NumberDecimalSeparator == "," && newString.IndexOf(".")!=-1)
            {
                if (newString.IndexOf(".") != newString.Length - 1)
                {
                    return oldValue;
                }
            }
            // Keeps the leading run of digits and culture separators and cuts the string before
            // the first other character: with a comma separator "36,5x" gives "36,5" and "36."
            // gives "36".
            for (int i = 0; i < newString.Length; i++)
            {
                string perticularChar = newString[i].ToString();
                int number = 0;
                int.TryParse(perticularChar, out number);
                // TryParse leaves 0 both for the digit 0 and for a failed parse, so the character
                // itself is compared to tell them apart.
                if(number==0 && perticularChar=="0")
                {
                    continue;
                }
                if((number>=1 && number<=9)|| perticularChar== GeneralDeclaration.CurrentAppCultureInfo.NumberFormat.NumberDecimalSeparator)
                {
                    continue;
                }
                else
                {
                   return newString.Substring(0, i);
                }
            }
            return newString;
        }
    }
}
