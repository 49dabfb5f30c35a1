/*
 * Shows a progress window, owned by the application's main window, whose bar rises by one each
 * second from a WinForms timer or jumps to a value that callers set. When the bar reaches its
 * maximum, windowInitiator picks the outcome. For GlossoMX101 it disposes the header's
 * data-transfer worker and calls its completion handler with a cancelled result. Otherwise it only
 * stops the timer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chDataTransferProgress.xaml
    /// </summary>
    public partial class chDataTransferProgress
    {
        #region Private Fields

        private Timer timerDataTransfer;
        private double value;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Set this before the bar can reach its maximum, because setLocalValue reads it at that
        /// moment; the default only stops the timer.
        /// </summary>
        public TransferWindowOwner windowInitiator = TransferWindowOwner.DataTransfer;

        #endregion Public Fields

        #region Public Constructors

        public chDataTransferProgress()
        {
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
            Loaded += chDataTransferProgress_Loaded;
            // The bar starts at 0 and each tick adds 1, so if the maximum were 100 the bar would
            // fill after about 100 seconds.
            pbDataTransfer.Value = value = 0;
            timerDataTransfer = new Timer();
            timerDataTransfer.Interval = 1000;
            startTimer();
            timerDataTransfer.Tick += timerDataTransfer_Tick;
        }
        #endregion Public Constructors

        #region Private Methods

        private void chDataTransferProgress_Loaded(object sender, RoutedEventArgs e)
        {
            Title = GeneralDeclaration.applicationTitle;
        }

        private void timerDataTransfer_Tick(object sender, EventArgs e)
        {
            value += 1;
            setLocalValue(value);
        }

        #endregion Private Methods

        #region Public Methods

        public void startTimer()
        {
            timerDataTransfer.Start();
        }

        public void stopTimer()
        {
            // This sets the bar straight to Maximum without going through setLocalValue, so the
            // completion branch does not run here.
            pbDataTransfer.SetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, pbDataTransfer.Maximum);
            timerDataTransfer.Stop();
        }

        public void SetProgressBarValue(double thisValue)
        {
            value = thisValue;
            setLocalValue(value);
        }

        private void setLocalValue(double value)
        {
            pbDataTransfer.SetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, value);
            // RangeBase clamps Value to Maximum, so a larger value passed to SetProgressBarValue
            // still passes this exact comparison.
            if (pbDataTransfer.Value == pbDataTransfer.Maximum)
            {
                if (windowInitiator == TransferWindowOwner.GlossoMX101)
                {
                    App.ucHeader.dataTransferWorker.Dispose();
                    App.ucHeader.dataTransferWorker_RunWorkerCompleted(new object(), new RunWorkerCompletedEventArgs(new object(),null,true));
                }
                else
                {
                    timerDataTransfer.Stop();
                }
            }
        }
    }
}
#endregion Private Methods
