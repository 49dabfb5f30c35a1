using System;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Security.Policy;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;



using MilaBex.Core;
using MilaBex.Service;
using System.Windows.Controls.Primitives;
using Microsoft.Health;
using Microsoft.Health.ItemTypes;
using SharpRaven.Data;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for UCHeader.xaml
    /// </summary>
    public partial class ucHeader : UserControl
    {
        void chHVRegionSelect_Closed(object sender, EventArgs e)
        {
            if (chHVRegionSelect.isSaved)
            {
                // Only when the region dialog closed with a save are the region's service
                // addresses stored; a cancelled dialog changes nothing.
                int result = patientService.UpdateHealthVaultURLsBasedOnSelectedRegion(chHVRegionSelect.hvOnlineStorage);
                SettingsService settingService = new SettingsService();
                // Reloads the addresses from settings after the update, so the shared storage
                // value matches what was persisted.
                GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                // Retries the upload by calling the icon click handler directly; it gets null
                // sender and args, so it must not read them.
                imgHealthVault_MouseLeftButtonUp(null, null);
            }
        }

        #region Event Declaration
        private void imgHealthVault_MouseEnter(object sender, MouseEventArgs e)
        {
            string toolTipText = string.Empty;
            ToolTip headerTip = new ToolTip();
            headerTip.Width = 320;
            // The tooltip and hand cursor apply only on the upload and patient-details tabs;
            // elsewhere the tooltip is set with empty text.
            if (GeneralDeclaration.currentSelectedTabCategory == Enums.TabControlCatagory.UploadData || GeneralDeclaration.currentSelectedTabCategory == Enums.TabControlCatagory.UserProfileTab)

                try
                {
                    // The hand cursor is shown either way, but only HealthVault patients get
                    // tooltip text.
                    if (GeneralDeclaration.currentPatientDetails.OnlineStorageMedium == Convert.ToString(Enums.OnlineStorage.HealthVault))
                    {
                        this.Cursor = Cursors.Hand;
                        toolTipText = Application.Current.Resources["Header_TIP_HealthVault"].ToString();
                    }
                    else
                    {
                        this.Cursor = Cursors.Hand;
                    }

                }
                catch (Exception ex)
                {
                    GeneralMethods.HandleError(ex);
                }

            headerTip.Content = toolTipText;
            imgHealthVault.ToolTip = headerTip;

        }

        private void imgHealthVault_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        #endregion Event Declaration


        #region Background Threads
        private void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                // In test mode no device transfer runs, yet the worker still completes normally.
                if (!GeneralDeclaration.testMode)
                StartDataTransfer(deviceName, userOnDevice,unit);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        private void dataTransferWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Progress events arrive on the UI thread, so the progress window can be updated
                // here directly.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion Background Threads

    }
}
