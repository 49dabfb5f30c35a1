/*
 * Shows days of AS measurements, each holding its detail rows, in an embedded grid, lets the user
 * edit single details, and saves the whole list on a background worker. Loaded pushes the public
 * lstASMeasurements into the grid and points the app-wide busy indicator at this window until
 * Closing points it back. When the grid raises OnASUpdate, the edited detail is written into the
 * list and moved to another day if its date changed. The day totals are then rebuilt before the
 * grid and GeneralDeclaration.ASMeasurementsFromDevice get the new list. Save runs
 * saveMeasurements off the UI thread, then showResult reports the inserted count, closes the
 * window and raises OnInsert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Service;
using MilaBex.Core.Entity;
using System.ComponentModel;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chShowASDataTransfer.xaml
    /// </summary>
    public partial class chShowASDataTransfer : Window
    {
        /// <summary>
        /// Runs saveMeasurements off the UI thread; its handlers are attached once in the
        /// constructor, and btnSave_Click starts it only while the busy indicator is idle.
        /// </summary>
        BackgroundWorker insertMeasurementsWorker;
        /// <summary>
        /// Created anew on each save inside saveMeasurements.
        /// </summary>
        ASMeasurementService ASMeasurementService;
        /// <summary>
        /// Raised by showResult after a save that inserted at least one row, with null sender and
        /// null arguments.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        public chShowASDataTransfer()
        {
            InitializeComponent();
            Loaded += chShowASDataTransfer_Loaded;
            Closing += new System.ComponentModel.CancelEventHandler(chShowASDataTransfer_Closing);
            // Makes the main window the owner, so this window stays in front of it.
            Owner = Application.Current.MainWindow;

            insertMeasurementsWorker = new BackgroundWorker();
            insertMeasurementsWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(insertMeasurementsWorker_DoWork);
            insertMeasurementsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(insertMeasurementsWorker_RunWorkerCompleted);

            // Every edit confirmed in the grid is routed to ASDataGrid_OnASUpdate, which rebuilds
            // lstASMeasurements.
            ASDataGrid.OnASUpdate += ASDataGrid_OnASUpdate;
        }

        /// <summary>
        /// The working set of days shown and saved: Loaded displays it, ASDataGrid_OnASUpdate
        /// replaces its contents in place, and saveMeasurements inserts all of it.
        /// </summary>
        public List<ASMeasurements> lstASMeasurements = new List<ASMeasurements>();

        #region EventHandlers
        private void chShowASDataTransfer_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Points the shared busy indicator at this window, so ShowHideBusyIndicator and the
            // IsBusy check in btnSave_Click act on it until Closing restores the main window's
            // one.
            App.busyIndicator = dataTransferBusyIndicator;
            ASDataGrid.gridOwner = Core.Enums.GridOwner.DataTransfer;
            ASDataGrid.DoPageLoad();
            ASDataGrid.dgASMeasurements.ItemsSource = null;
            ASDataGrid.UpdateGridSource(lstASMeasurements);
        }

        void chShowASDataTransfer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hands the shared busy indicator back to the main window once this window closes.
            App.busyIndicator = App.mainWindow.busyIndicator;
        }

        void ASDataGrid_OnASUpdate(object sender, RoutedEventArgs e)
        {
            // Days that keep at least one detail after the edit are collected here and, after the
            // loop, replace the contents of lstASMeasurements.
            List<ASMeasurements>  lstNewMeasurements = new List<ASMeasurements>();
            ASDataGrid.dgASMeasurements.ItemsSource = null;
            // Holds the day that receives a detail moved to a new date; it stays this fresh object
            // unless a date change is handled, and the swap after the loop runs only when it
            // carries a positive ID.
            ASMeasurements asmUpdate = new ASMeasurements();
            
            foreach (ASMeasurements data in lstASMeasurements)
            {
                List<ASMeasurementDetails> asmldUpdate = new List<ASMeasurementDetails>();
                foreach (ASMeasurementDetails details in data.ASMeasurementDetails)
                {
                    // Only the detail whose ID matches the edited one is changed; all other
                    // details pass through unchanged.
                    if (details.ASMeasurementDetailID == ASDataGrid.addEditASMeasurement.asMeasurementUpdate.ASMeasurementDetailID)
                    {
                        details.MeasurementTime = ASDataGrid.addEditASMeasurement.asMeasurementUpdate.MeasurementTime;
                        details.Comment = ASDataGrid.addEditASMeasurement.asMeasurementUpdate.Comment;
                        details.IncludeInGraph = ASDataGrid.addEditASMeasurement.asMeasurementUpdate.IncludeInGraph;
                        details.MeasurementMedicationRefToInsert = ASDataGrid.addEditASMeasurement.memoryUpdatedMedications;

                        // Builds CommentWithMedication from medication names joined by "; " and
                        // placed after the comment with " / " when a comment exists. For comment
                        // "Tired" and medications A and B the result is "Tired / A; B"; with no
                        // comment it is "A; B".
                        if (ASDataGrid.addEditASMeasurement.memoryUpdatedMedications != null && ASDataGrid.addEditASMeasurement.memoryUpdatedMedications.Any())
                        {
                            List<String> medicationNames = ASDataGrid.addEditASMeasurement.memoryUpdatedMedications.Select(t => t.MedicationName).ToList();
                            string medicationComments = string.Empty;
                            if (medicationNames != null && medicationNames.Any())
                            {


                                foreach (string name in medicationNames)
                                {
                                    if (!string.IsNullOrEmpty(medicationComments)) medicationComments += "; ";
                                    medicationComments += name;
                                }

                                if (!string.IsNullOrEmpty(details.Comment)) medicationComments = " / " + medicationComments;
                            }
                            details.CommentWithMedication = details.Comment + medicationComments;
                        }
                        else
                            details.CommentWithMedication = details.Comment;

                        // A changed date moves the detail to another day: the continue below
                        // leaves it out of this day's kept details, and it is added to the day for
                        // the new date.
                        if (ASDataGrid.addEditASMeasurement.IsMeasurementDateChanged)
                        {
                            details.MeasurementDate = ASDataGrid.addEditASMeasurement.asMeasurementUpdate.MeasurementDate;
                            // Looks up the day whose calendar date matches the new date, in the
                            // list as it was before this edit, and works on a copy of it with
                            // IsChecked cleared on every detail. FirstOrDefault gives null when no
                            // day matches.
                            asmUpdate = lstASMeasurements.Where(masterData => masterData.MeasurementDate.Date == ASDataGrid.addEditASMeasurement.asMeasurementUpdate.MeasurementDate.Date).Select(masterData => new ASMeasurements
                            {
                                ASMeasurementId = masterData.ASMeasurementId,
                                PatientID = masterData.PatientID,
                                MeasurementDate = masterData.MeasurementDate,
                                TotalDuration = masterData.TotalDuration,
                                TotalIntensiveDuration = masterData.TotalIntensiveDuration,
                                TotalNormalDuration = masterData.TotalNormalDuration,
                                TotalSteps = masterData.TotalSteps,
                                TotalStepsRun = masterData.TotalStepsRun,
                                TotalStepsWalked = masterData.TotalStepsWalked,
                                SmileLevel = masterData.SmileLevel,
                                TotalDistanceKm = masterData.TotalDistanceKm,
                                TotalNormalDistanceKm = masterData.TotalNormalDistanceKm,
                                TotalIntensiveDistanceKm = masterData.TotalIntensiveDistanceKm,
                                StrideWalkCm = masterData.StrideWalkCm,
                                StrideRunCm = masterData.StrideRunCm,
                                DeviceId = masterData.DeviceId,
                                FatBurntGram = masterData.FatBurntGram,
                                FatBurntOunce = masterData.FatBurntOunce,
                                DailyKKcal = masterData.DailyKKcal,
                                ASMeasurementDetails = masterData.ASMeasurementDetails.Select(detailsData => new ASMeasurementDetails
                                {
                                    ASMeasurementDetailID = detailsData.ASMeasurementDetailID,
                                    ASMeasurementId = detailsData.ASMeasurementId,
                                    PatientID = detailsData.PatientID,
                                    MeasurementDate = detailsData.MeasurementDate,
                                    MeasurementTime = detailsData.MeasurementTime,
                                    NormalDuration = detailsData.NormalDuration,
                                    IntensiveDuration = detailsData.IntensiveDuration,
                                    StepWalked = detailsData.StepWalked,
                                    StepRun = detailsData.StepRun,
                                    IncludeInGraph = detailsData.IncludeInGraph,
                                    IsAddedManually = detailsData.IsAddedManually,
                                    IsUpdatedManually = detailsData.IsUpdatedManually,
                                    Comment = detailsData.Comment,
                                    CommentWithMedication = detailsData.CommentWithMedication,
                                    MeasurementMedicationRefToInsert = detailsData.MeasurementMedicationRefToInsert,
                                    IsChecked = false
                                }).ToList()
                            }).FirstOrDefault();
                            // The target day exists, so its totals grow by this detail's steps and
                            // durations and the derived values are recomputed. For example, 3000
                            // walked steps plus a moved detail with 500 gives 3000 + 500 = 3500,
                            // and TotalSteps is then walked plus run.
                            if (asmUpdate != null && asmUpdate.ASMeasurementId > 0)
                            {
                                details.ASMeasurementId = asmUpdate.ASMeasurementId;
                                asmUpdate.ASMeasurementDetails.Add(details);
                                asmUpdate.TotalStepsWalked = asmUpdate.TotalStepsWalked + details.StepWalked;
                                asmUpdate.TotalStepsRun = asmUpdate.TotalStepsRun + details.StepRun;
                                asmUpdate.TotalSteps = asmUpdate.TotalStepsWalked + asmUpdate.TotalStepsRun;
                                // SmileLevel follows the total of walked and run steps together.
                                asmUpdate.SmileLevel = Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked((int)asmUpdate.TotalSteps));
                                asmUpdate.TotalIntensiveDuration = asmUpdate.TotalIntensiveDuration + details.IntensiveDuration;
                                asmUpdate.TotalNormalDuration = asmUpdate.TotalNormalDuration + details.NormalDuration;
                                asmUpdate.TotalDuration = (int)asmUpdate.TotalNormalDuration + (int)asmUpdate.TotalIntensiveDuration;
                                // Distances come from step counts and the day's own stride
                                // lengths, walking for the normal part and running for the
                                // intensive part, and the mile values are converted from those
                                // kilometres.
                                asmUpdate.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)asmUpdate.TotalStepsWalked, (int)asmUpdate.StrideWalkCm);
                                asmUpdate.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)asmUpdate.TotalStepsRun, (int)asmUpdate.StrideRunCm);
                                asmUpdate.TotalDistanceKm = asmUpdate.TotalNormalDistanceKm + asmUpdate.TotalIntensiveDistanceKm;
                                asmUpdate.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)asmUpdate.TotalNormalDistanceKm);
                                asmUpdate.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)asmUpdate.TotalIntensiveDistanceKm);
                                asmUpdate.TotalDistanceMile = asmUpdate.TotalNormalDistanceMile + asmUpdate.TotalIntensiveDistanceMile;
                            }
                            else
                            {
                                // No day exists for the new date, so a new one is made from this
                                // single detail. The new ID is one more than the highest ID in the
                                // list, and that ID also marks it for the swap after the loop.
                                asmUpdate = new ASMeasurements();
                                // Max throws on an empty sequence, but the list cannot be empty
                                // here because the loop is iterating over it.
                                asmUpdate.ASMeasurementId = lstASMeasurements.Max(m => m.ASMeasurementId) + 1;
                                asmUpdate.PatientID = details.PatientID;
                                asmUpdate.MeasurementDate = ASDataGrid.addEditASMeasurement.asMeasurementUpdate.MeasurementDate;
                                asmUpdate.TotalStepsRun = details.StepRun;
                                asmUpdate.TotalStepsWalked = details.StepWalked;
                                asmUpdate.TotalSteps = details.StepRun + details.StepWalked;
                                asmUpdate.SmileLevel = Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked((int)asmUpdate.TotalSteps));
                                asmUpdate.TotalIntensiveDuration = details.IntensiveDuration;
                                asmUpdate.TotalNormalDuration = details.NormalDuration;
                                asmUpdate.TotalDuration = details.IntensiveDuration + details.NormalDuration;
                                // The new day has no stride lengths of its own yet, so those of
                                // the source day, data, are used for the distances and copied in
                                // below.
                                asmUpdate.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)asmUpdate.TotalStepsWalked, (int)data.StrideWalkCm);
                                asmUpdate.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)asmUpdate.TotalStepsRun, (int)data.StrideRunCm);
                                asmUpdate.TotalDistanceKm = asmUpdate.TotalNormalDistanceKm + asmUpdate.TotalIntensiveDistanceKm;
                                asmUpdate.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)asmUpdate.TotalNormalDistanceKm);
                                asmUpdate.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)asmUpdate.TotalIntensiveDistanceKm);
                                asmUpdate.TotalDistanceMile = asmUpdate.TotalNormalDistanceMile + asmUpdate.TotalIntensiveDistanceMile;
                                asmUpdate.StrideWalkCm = data.StrideWalkCm;
                                asmUpdate.StrideRunCm = data.StrideRunCm;

                                // Calorie and fat values are not derived here and start at zero.
                                asmUpdate.DailyKKcal = 0;

                                asmUpdate.FatBurntGram = 0;

                                asmUpdate.FatBurntOunce = 0;
                                details.ASMeasurementId = asmUpdate.ASMeasurementId;
                                asmUpdate.ASMeasurementDetails.Add(details);
                                // Added now so the swap after the loop finds it by ID and re-adds
                                // it, leaving it in the list once.
                                lstNewMeasurements.Add(asmUpdate);
                                
                            }
                            // Skips the add below, which is what removes the moved detail from its
                            // source day.
                            continue;
                        }
                    }   
                    asmldUpdate.Add(details);
                }

                // When the date changed, every day's totals are rebuilt from the details it keeps,
                // so the source day loses the moved detail's steps, durations and distances. The
                // duration sums read .Value, so each kept detail must have both durations set.
                if (ASDataGrid.addEditASMeasurement.IsMeasurementDateChanged)
                {
                    data.TotalStepsWalked = asmldUpdate.Sum(t => t.StepWalked);
                    data.TotalStepsRun = asmldUpdate.Sum(t => t.StepRun);
                    data.TotalSteps = data.TotalStepsWalked + data.TotalStepsRun;
                    data.SmileLevel = Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked((int)data.TotalSteps));
                    data.TotalIntensiveDuration = asmldUpdate.Sum(t => t.IntensiveDuration.Value);
                    data.TotalNormalDuration = asmldUpdate.Sum(t => t.NormalDuration.Value);
                    data.TotalDuration = (int)data.TotalNormalDuration + (int)data.TotalIntensiveDuration;
                    data.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)data.TotalStepsWalked, (int)data.StrideWalkCm);
                    data.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)data.TotalStepsRun, (int)data.StrideRunCm);
                    data.TotalDistanceKm = data.TotalNormalDistanceKm + data.TotalIntensiveDistanceKm;
                    data.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)data.TotalNormalDistanceKm);
                    data.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles((decimal)data.TotalIntensiveDistanceKm);
                    data.TotalDistanceMile = data.TotalNormalDistanceMile + data.TotalIntensiveDistanceMile;
                }

                // A day left with no details is dropped from the new list. Kept details end up
                // ordered by MeasurementTime, with MeasurementDate deciding only ties, because the
                // later OrderBy sets the primary key.
                if (asmldUpdate.Count > 0)
                {
                    data.ASMeasurementDetails.Clear();
                    data.ASMeasurementDetails.AddRange(asmldUpdate.OrderBy(d => d.MeasurementDate).OrderBy(d => d.MeasurementTime).ToList());
                    lstNewMeasurements.Add(data);
                }
            }

            // Replaces the entry with the same ID, whether the original target day or the new day
            // added above, with the updated copy built during the loop.
            if (asmUpdate != null && asmUpdate.ASMeasurementId > 0)
            {
                ASMeasurements asmToRemove = new ASMeasurements();
                foreach (ASMeasurements myObject in lstNewMeasurements)
                {
                    if (myObject.ASMeasurementId == asmUpdate.ASMeasurementId)
                        asmToRemove = myObject;
                }

                lstNewMeasurements.Remove(asmToRemove);
                lstNewMeasurements.Add(asmUpdate);
            }
            // The grid gets a date-sorted copy, while GeneralDeclaration.ASMeasurementsFromDevice
            // holds this list itself in build order.
            ASDataGrid.UpdateGridSource(lstNewMeasurements.OrderBy(d => d.MeasurementDate).ToList());
            GeneralDeclaration.ASMeasurementsFromDevice = lstNewMeasurements;
            // Contents are replaced rather than the field reassigned, so lstASMeasurements stays
            // the same list object.
            lstASMeasurements.Clear();
            lstASMeasurements.AddRange(lstNewMeasurements);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starting the worker while it runs would throw, so an indicator that is already
                // showing means a save is in progress and the click does nothing.
                if (!App.busyIndicator.IsBusy)
                {
                    App.ShowHideBusyIndicator(true);
                    insertMeasurementsWorker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                this.Cursor = Cursors.Arrow;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window without saving anything.
            DialogResult = false;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ASDataGrid.toggleDatagrid(true);
        }
        #endregion

        #region BackgroundWorker
        private void insertMeasurementsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; the returned count, boxed as an object, reaches
            // RunWorkerCompleted as e.Result.
            e.Result = saveMeasurements();
        }

        private void insertMeasurementsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed save hides the indicator and reports the error; the window stays open and
            // showResult is not called.
            if (e.Error != null)
            {
                App.ShowHideBusyIndicator(false);
                Cursor = Cursors.Arrow;
                GeneralMethods.HandleError(e.Error);
                return;
            }
            // e.Result holds the Int32 from saveMeasurements, which BeginInvoke passes on to
            // showResult.
            Dispatcher.BeginInvoke(new Action<int>(showResult), e.Result);
        }
        #endregion

        #region Private Methods
        object saveMeasurements()
        {
            // Stays 0 when there is nothing to save, which showResult treats like a failed insert
            // and answers with a warning.
            Int32 iResult = 0;
            if ((lstASMeasurements != null) && (lstASMeasurements.Count > 0))
            {
                ASMeasurementService = new ASMeasurementService();
                foreach (ASMeasurements asmeasurement in lstASMeasurements)
                {
                    // Every day and every detail is sent with RevisionCount set to 1.
                    asmeasurement.RevisionCount = 1;
                    if ((asmeasurement.ASMeasurementDetails != null) && (asmeasurement.ASMeasurementDetails.Count > 0))
                    {
                        foreach (ASMeasurementDetails asmd in asmeasurement.ASMeasurementDetails)
                        {
                            asmd.RevisionCount = 1;
                        }
                    }
                }
                // The whole list goes to the service in one call, and showResult reads its return
                // value as the number of rows inserted.
                iResult = ASMeasurementService.InsertASMeasurements(lstASMeasurements);
            }

            return iResult;
        }

        void showResult(Int32 result)
        {
            App.ShowHideBusyIndicator(false);
            // Any count of one or more counts as success; the window then closes and OnInsert is
            // raised.
            if (result >= 1)
            {
                // The templates are filled in when the detail total is at least the count: for 12
                // details and 9 inserted, VALUE1 is 12, VALUE2 is 12 - 9 = 3 and VALUE3 is 9. If
                // the count exceeds the total, only the first message is shown.
                if (lstASMeasurements.Sum(d => d.ASMeasurementDetails.Count()) >= result)
                {
                    string s = Application.Current.Resources["SaveMeasurementMessage1"] + "\n\n"
                                        + Application.Current.Resources["SaveMeasurementMessage2"] + "\n"
                                        + Application.Current.Resources["SaveMeasurementMessage3"] + "\n"
                                        + Application.Current.Resources["SaveMeasurementMessage4"];
                    s = s.Replace("[VALUE1]", Convert.ToString(lstASMeasurements.Sum(d => d.ASMeasurementDetails.Count())));
                    s = s.Replace("[VALUE2]", Convert.ToString(lstASMeasurements.Sum(d => d.ASMeasurementDetails.Count()) - result));
                    s = s.Replace("[VALUE3]", Convert.ToString(result));
                    App.ShowOkMsg(s);
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["SaveMeasurementMessage1"].ToString());
                }
                DialogResult = false;
                Cursor = Cursors.Arrow;
                if (OnInsert != null) OnInsert(null, null);
            }
            else
            {
                Cursor = Cursors.Arrow;
                // A count of zero leaves the window open with the list unchanged.
                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
            }
            // Also runs on the success path, where the indicator was already hidden at the start
            // of the method.
            App.ShowHideBusyIndicator(false);
        }
        #endregion
    }
}
