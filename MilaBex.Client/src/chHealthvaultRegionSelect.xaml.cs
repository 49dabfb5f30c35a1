/*
 * A region picker that fills hvOnlineStorage with HealthVault shell and health-service URLs for
 * the UK or US region, and records in isSaved whether Save was pressed. Both buttons close with
 * DialogResult false, so the caller must check isSaved before using hvOnlineStorage.
 */
namespace MilaBex.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    
    /// <summary>
    /// Interaction logic for chHealthvaultRegionSelect.xaml
    /// </summary>
    public partial class chHealthvaultRegionSelect : Window
    {
        /// <summary>
        /// A new instance is created per dialog, and only ShellURL and HealthServiceURL are set
        /// here.
        /// </summary>
        public HVOnlineStorage hvOnlineStorage = new HVOnlineStorage();
        public bool isSaved;
        #region constructor
        public chHealthvaultRegionSelect()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }
        #endregion constructor

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isSaved = false;
            this.DialogResult = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            isSaved = true;

            // An unchecked or null UK option falls through to the US URLs, so US is the default
            // region.
            if (rbHealthVaultDeutschlandUK.IsChecked.HasValue && rbHealthVaultDeutschlandUK.IsChecked.Value)
            {
                hvOnlineStorage.ShellURL = GeneralDeclaration.healthVaultUKShellUrl;
                hvOnlineStorage.HealthServiceURL = GeneralDeclaration.healthVaultUKHealthServiceUrl;
            }
            else
            {
                hvOnlineStorage.ShellURL = GeneralDeclaration.healthVaultUSShellUrl;
                hvOnlineStorage.HealthServiceURL = GeneralDeclaration.healthVaultUSHealthServiceUrl;
            }
            // DialogResult false closes the dialog even after a save; isSaved carries the outcome
            // instead.
            this.DialogResult = false;
        }
    }
}
