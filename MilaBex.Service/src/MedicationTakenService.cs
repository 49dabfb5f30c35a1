/*
 * Wraps MedicationTakenRepository for medications, taken entries and the links between medications
 * and measurements; most members forward to one repository field, while the taken-entry inserts,
 * the taken-entry sync, the pulse oximeter delete and both synchronization reads build a fresh
 * repository per call. On the outgoing side, SelectMedicationrefforsynchronization reads links
 * through MedicationRepository and returns them unchanged. On the incoming side,
 * InsertUpdateSyncResponceforMedicationsRef first turns each link's source keys into local ids and
 * only then saves. InsertSingleMeasurementMedicationRef stamps source keys from a counter and from
 * global patient and release state, so those globals must be set before it runs.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Data;
using System.Collections.Generic;

namespace MilaBex.Service
{
    /// <summary>
    /// Service for medications taken and their measurement links. Apart from the medication-sync
    /// reads, which use MedicationRepository, it works through MedicationTakenRepository.
    /// </summary>
    public class MedicationTakenService
    {

        /// <summary>
        /// Created once with the service and shared by every forwarding member, so each new
        /// MedicationTakenService gets its own instance.
        /// </summary>
        private MedicationTakenRepository medicationTakenRepository = new MedicationTakenRepository();

        /// <summary>
        /// The patient id goes through unchanged; what comes back for a patient with no medications
        /// is decided by the repository.
        /// </summary>
        public List<Medication> SelectMedicationByPatientId(int patientId)
        {            
            return medicationTakenRepository.SelectMedicationByPatientId(patientId);
        }

        public Medication SelectMedicationById(int medicationId)
        {
            return medicationTakenRepository.SelectMedicationById(medicationId);
        }

        /// <summary>
        /// Unlike SelectMedicationByPatientId, no patient filter is passed to the repository.
        /// </summary>
        public List<Medication> SelectAllMedication()
        {
            return medicationTakenRepository.SelectAllMedication();
        }

        /// <summary>
        /// Inserts the taken entries through InsertUserMedicationRef on a new repository instance.
        /// </summary>
        public List<int> InsertMedicationTaken(List<MedicationTaken> medication)
        {
            MedicationTakenRepository _medicationTakenRepository = new MedicationTakenRepository();
            return _medicationTakenRepository.InsertUserMedicationRef(medication);
        }
        /// <summary>
        /// Uses a new repository instance rather than the field and returns the repository's list
        /// of ints as it is.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationTaken(List<MedicationTaken> medication)
        {
            MedicationTakenRepository _medicationTakenRepository = new MedicationTakenRepository();
            return _medicationTakenRepository.InsertUpdateSyncResponceforMedicationTaken(medication);
        }

        /// <summary>
        /// Deletes pulse oximeter readings through their own repository. The result type from that
        /// repository is passed back unchanged as object.
        /// </summary>
        public object DeleteSelectedPOMeasurements(List<PulseOximeter> measurementsToDelete)
        {
            PulseOximeterRepository POMeasurementRepository = new PulseOximeterRepository();
            return POMeasurementRepository.DeleteSelectedPOMeasurements(measurementsToDelete);
        }
        /// <summary>
        /// Updates go through the shared field, while the taken-entry inserts above use their own
        /// instances.
        /// </summary>
        public string UpdateMedicationTaken(MedicationTaken medicationTaken)
        {
            return medicationTakenRepository.UpdateMedicationTaken(medicationTaken);
        }


        /// <summary>
        /// The repository's int result is returned without being checked.
        /// </summary>
        public int DeleteMedicationList(List<Medication> medicationList)
        {
            return medicationTakenRepository.DeleteMedicationList(medicationList);
        }

        /// <summary>
        /// The patient id is passed through, and the int from the repository comes back unchanged.
        /// </summary>
        public int DeletefromMedicationHistoryTable(int patientId)
        {
            return medicationTakenRepository.DeletefromMedicationHistoryTable(patientId);  
        }

        /// <summary>
        /// Works like the delete above, on the measurement-medication link history instead of the
        /// medication history.
        /// </summary>
        public int DeletefromMeasurementMedicationRefHistoryTable(int patientId)
        {
            return medicationTakenRepository.DeletefromMeasurementMedicationRefHistoryTable(patientId);  
        }
      
        /// <summary>
        /// Unlike InsertSingleMeasurementMedicationRef, no source key is stamped here, so the
        /// object goes to the repository with whatever Source the caller set.
        /// </summary>
        public string InsertMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            return medicationTakenRepository.InsertMeasurementMedicationRef(measurementMedicationRefObj);
        }

        /// <summary>
        /// Same source stamping as MedicationService: the counter is read once using the first
        /// item's PatientId and goes up by one per item. For example, a read of 12 and two items
        /// give 12 and 13. A null or empty list skips the stamping.
        /// </summary>
        public string InsertSingleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, int MeasurementId = 0)
        {
            // generate source
            if(measurementMedicationRefObj!=null && measurementMedicationRefObj.Count>0)
            {
                // The table name passed to the counter lookup is the string form of
                // MedicationTableList.MeasurementMedicationRef.
                CommonRepository commonRepository = new CommonRepository();
                // The counter comes only from the first item's PatientId, even when later items
                // carry other patient ids.
                int lastCounter = commonRepository.GetLastUsedIdentity(measurementMedicationRefObj[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                foreach (var item in measurementMedicationRefObj)
                {
                    // The device id comes from GeneralDeclaration.currentPatientDetails, not from
                    // item.PatientId. Both GeneralDeclaration values are dereferenced here, so
                    // they must be set before the call or it throws.
                    item.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), lastCounter);
                    // The increment follows list order, so reordering the list before the call
                    // changes which item receives which counter.
                    lastCounter++;
                }

            }
            
            // The list is passed on even when null or empty, and MeasurementId keeps its default
            // of 0 when the caller leaves it out.
            return medicationTakenRepository.InsertSingleMeasurementMedicationRef(measurementMedicationRefObj,currentTab,MeasurementId);
        }

        /// <summary>
        /// No source stamping happens on this path, so each item's Source goes to the repository as
        /// the caller left it.
        /// </summary>
        public string InsertMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, List<int> MeasurementId)
        {
            return medicationTakenRepository.InsertMultipleMeasurementMedicationRef(measurementMedicationRefObj,currentTab,MeasurementId);
        }

        /// <summary>
        /// The single link is forwarded to the shared field with no source or id changes.
        /// </summary>
        public string UpdateMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            return medicationTakenRepository.UpdateMeasurementMedicationRef(measurementMedicationRefObj);
        }

        /// <summary>
        /// When the device class is omitted it defaults to BloodPressureMonitor, so callers for
        /// other device kinds must pass it explicitly.
        /// </summary>
        public List<Medication> SelectMedicationByMeasurementId(int MeasurementId, DeviceClassName deviceClassName = DeviceClassName.BloodPressureMonitor)
        {
            return medicationTakenRepository.SelectMedicationByMeasurementId(MeasurementId,deviceClassName);
        }

        public List<MeasurementMedicationRef> SelectMedicationByMedicationRefId(int measurementMedicationId)
        {
            return medicationTakenRepository.SelectMedicationByMedicationRefId(measurementMedicationId);
        }

        /// <summary>
        /// The device class is required here and passed through unchanged.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMedicinesByPatientID(int patientId,DeviceClassName deviceClassName)
        {
            return medicationTakenRepository.GetSelectedMedicinesByPatientID(patientId,deviceClassName);
        }

        /// <summary>
        /// Takes no filter, so which links come back is decided by the repository.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMeasurementMedicationRefs()
        {
            return medicationTakenRepository.SelectMeasurementMedicationRefs();
        }

       

        public List<MeasurementMedicationRef> SelectMedications()
        {
            return medicationTakenRepository.SelectMedications();
        }

        /// <summary>
        /// Reads through MedicationRepository, not this service's MedicationTakenRepository, so it
        /// returns the same data as MedicationService.
        /// </summary>
        public List<Medication> SelectMedicationsforsynchronization(int patientId)
        {
            MedicationRepository _medicationRepository = new MedicationRepository();
            return _medicationRepository.SelectMedicationsforsynchronization(patientId);
        }

        /// <summary>
        /// The lookups in the loop below are not kept, so the list comes back just as
        /// MedicationRepository returned it. A null or empty list skips them.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationrefforsynchronization(int patientId)
        {           
            MedicationRepository _medicationRepository = new MedicationRepository();          
            // The list comes from MedicationRepository, the same source that MedicationService
            // reads.
            var list = _medicationRepository.SelectMedicationrefforsynchronization(patientId);
            if(list!=null && list.Count>0)
            {
                // Only glucose, scale, blood pressure and AS ids are checked in this loop; sleep,
                // pulse oximeter, pulse and temperature ids are not, unlike the write path below.
                foreach (MeasurementMedicationRef obj in list)
                {
                    // Each reading kind is tested on its own nullable id, so one link can trigger
                    // several lookups, each with a new repository instance.
                    if (obj.GlucoseMeasurementId.HasValue)
                    {
                        GlucoseMeasurementRepository _glucoseMeasurementRepository = new GlucoseMeasurementRepository();
                        GlucoseMeasurement gmData = _glucoseMeasurementRepository.GetGlucoseMeasurementById(obj.GlucoseMeasurementId.Value);

                    }
                    if (obj.ScaleMeasurementId.HasValue)
                    {
                        ScaleMeasurementRepository _scaleMeasurementRepository = new ScaleMeasurementRepository();
                        ScaleMeasurement scData = _scaleMeasurementRepository.GetScaleMeasurementById(obj.ScaleMeasurementId.Value);

                    }
                    if (obj.BPMeasurementId.HasValue)
                    {
                        MeasurementsRepository _measurementRepository = new MeasurementsRepository();
                        Measurements bpdata = _measurementRepository.SelectMeasurementsByMeasurementId(obj.BPMeasurementId.Value);
                    }
                    if (obj.ASMeasurementDetailId.HasValue)
                    {
                        ASMeasurementRepository _aSMeasurementRepository = new ASMeasurementRepository();
                        ASMeasurementDetails ASdata = _aSMeasurementRepository.SelectASMeasurementsDetailsById(obj.ASMeasurementDetailId.Value);

                    }
                    // This lookup runs for every link, without a HasValue check, because
                    // MedicationId is used directly.
                    Medication mdata = _medicationRepository.SelectMedicationById(obj.MedicationId);
                  
                }
                  
            }
            // The returned list is the same instance that the repository produced.
            return list;
        }

        /// <summary>
        /// Goes through MedicationTakenRepository, while the synchronization reads above use
        /// MedicationRepository.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedications(List<Medication> medicationData)
        {
            return medicationTakenRepository.InsertUpdateSyncResponceforMedications(medicationData);
        }


        /// <summary>
        /// Maps each link's source keys to local ids before the save. An empty key or an unknown
        /// source leaves the current id in place. A null list throws at the loop.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationsRef(List<MeasurementMedicationRef> measurementMedicationRef)
        {
            // Every kind of reading is checked on its own, so one link may fill several ids.
            foreach (var data in measurementMedicationRef)
            {
                // The id is overwritten only when a record is found, so a null result keeps the
                // link's existing GlucoseMeasurementId.
                if (!string.IsNullOrEmpty(data.GlucoseMeasurementRecordSource))
                {
                    GlucoseMeasurementRepository _glucoseMeasurementRepository = new GlucoseMeasurementRepository();
                    GlucoseMeasurement gmData = _glucoseMeasurementRepository.GetGlucoseMeasurementBySource(data.GlucoseMeasurementRecordSource);
                    if (gmData !=null)
                        data.GlucoseMeasurementId = gmData.GlucoseMeasurementID;
                }
                // Scale readings are resolved through their own repository and copy
                // ScaleMeasurementID into the link.
                if (!string.IsNullOrEmpty(data.ScaleMeasurementRecordSource))
                {
                    ScaleMeasurementRepository _scaleMeasurementRepository = new ScaleMeasurementRepository();
                    ScaleMeasurement scData = _scaleMeasurementRepository.GetScaleMeasurementBySource(data.ScaleMeasurementRecordSource);
                    if (scData != null)
                        data.ScaleMeasurementId = scData.ScaleMeasurementID;
                }
                // Blood pressure readings resolve through MeasurementsRepository, and their
                // MeasurementID fills BPMeasurementId.
                if (!string.IsNullOrEmpty(data.BPMeasurementsRecordSource))
                {
                    MeasurementsRepository _measurementRepository = new MeasurementsRepository();
                    Measurements bpdata = _measurementRepository.SelectMeasurementsBySource (data.BPMeasurementsRecordSource);
                    if (bpdata != null)
                        data.BPMeasurementId = bpdata.MeasurementID;
                }
                // AS detail records map to ASMeasurementDetailId by their ASMeasurementDetailID.
                if (!string.IsNullOrEmpty(data.ASMeasurementDetailsRecordSource))
                {
                    ASMeasurementRepository _aSMeasurementRepository = new ASMeasurementRepository();
                    ASMeasurementDetails ASdata = _aSMeasurementRepository.SelectASMeasurementsDetailsBySource(data.ASMeasurementDetailsRecordSource);
                    if (ASdata != null)
                        data.ASMeasurementDetailId = ASdata.ASMeasurementDetailID;
                }
             
                // For example, a link carrying both a blood pressure source and a sleep source
                // that each match a local record leaves this pass with both BPMeasurementId and
                // SleepMasterId set.
                if (!string.IsNullOrEmpty(data.SleepMasterRecordSource))
                {
                    SleepMeasurementRepository _sleepMeasurementRepository = new SleepMeasurementRepository();
                    SleepMaster sleepdata = _sleepMeasurementRepository.SelectMeasurementsBySource(data.SleepMasterRecordSource);
                    if (sleepdata != null)
                    {
                        data.SleepMasterId = sleepdata.SleepMasterId;
                    }
                }
               
                // The pulse oximeter result's POMeasurementId is copied into the link's
                // POMeasurementID.
                if (!string.IsNullOrEmpty(data.PulseOximeterRecordSource))
                {
                    PulseOximeterRepository _pOxymeterMeasurementRepository = new PulseOximeterRepository();
                    PulseOximeter podata = _pOxymeterMeasurementRepository.SelectMeasurementsBySource(data.PulseOximeterRecordSource);
                    if (podata != null)
                    {
                        data.POMeasurementID = podata.POMeasurementId;
                    }
                }
                
                // Pulse readings use PulseRepository, and a match sets PulseMeasurementID.
                if (!string.IsNullOrEmpty(data.PulseMeasurementRecordSource))
                {
                    PulseRepository _pulseRepository = new PulseRepository();
                    PulseMeasurements pulsedata = _pulseRepository.SelectMeasurementsBySource(data.PulseMeasurementRecordSource);
                    if (pulsedata != null)
                    {
                        data.PulseMeasurementID = pulsedata.PulseMeasurementID;
                    }
                }

                // A temperature source with no local match leaves TemperatureMeasurementID at its
                // current value.
                if (!string.IsNullOrEmpty(data.TemperatureMeasurementRecordSource))
                {
                        TemperatureRepository _temperatureRepository = new TemperatureRepository();
                        TemperatureMeasurement tempdata = _temperatureRepository.SelectMeasurementsBySource(data.TemperatureMeasurementRecordSource);
                        if (tempdata != null)
                        {
                            data.TemperatureMeasurementID = tempdata.TemperatureMeasurementID;
                        }
                }
                
                // Unlike the read path, the medication is resolved through
                // MedicationTakenRepository, so the source must match a record that repository can
                // find.
                if(!string.IsNullOrEmpty(data.MedicationRecordSource))
                {
                    Medication mdata = medicationTakenRepository.SelectMedicationBySource(data.MedicationRecordSource);
                    if(mdata!=null)
                    {
                        data.MedicationId = mdata.MedicationId;
                    }
                }
            }
          
            // The linked records must already be stored locally, or their ids stay unresolved when
            // the rows are saved.
            return medicationTakenRepository.InsertUpdateSyncResponceforMedicationsRef(measurementMedicationRef);

        }

        /// <summary>
        /// Reads the medication master list through the shared field, with no filter passed.
        /// </summary>
        public List<MedicationMaster> GetallmedicationMasterlist()
        {
            return medicationTakenRepository.GetallmedicationMasterlist();
        }
       

        /// <summary>
        /// The patient id is forwarded and the repository's list is returned unchanged.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMeasurementMedicationRefByPatientID(int patientId)
        {
            return medicationTakenRepository.GetSelectedMeasurementMedicationRefByPatientID(patientId);
        }

    }
}
