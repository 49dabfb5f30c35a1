/*
 * Shows a localized loading message in the splash window. The constructor builds the XAML content,
 * logs before and after setup, and hooks Loaded. The Loaded handler picks German or English text
 * from the parent name of the machine's culture.
 */
using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;
using System.Globalization;
using System;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            HelperMethods.WriteLog("SplashScreen start");
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SplashScreen_Loaded);
            HelperMethods.WriteLog("SplashScreen end");
        }

        private void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            HelperMethods.WriteLog("SplashScreen_Loaded start");
            try
            {
                CultureInfo cultureInfo = GeneralDeclaration.UserMachineCultureInfo;
                // Only a parent culture named "de" or "en" replaces the text. Any other culture
                // keeps the text set in the XAML. An exception while reading the culture is
                // swallowed, so the splash still appears.
                if (cultureInfo.Parent.ToString() == "de")
                {
                    txtLoading.Text = GeneralDeclaration.germanSplashScreen;
                }
                if (cultureInfo.Parent.ToString() == "en")
                {
                    txtLoading.Text = GeneralDeclaration.englishSplashScreen;
                }
            }
            catch (Exception)
            {
                
            }     

            HelperMethods.WriteLog("SplashScreen_Loaded end");
        }
    }
}
