/*
 * Passes medication and measurement-medication link requests from callers to a medication
 * repository and returns its results. Most methods hand their arguments straight through. Two
 * methods do extra work before delegating. Inserting single links first gives each item a Source
 * string built from a counter. Storing sync responses for links first swaps each record-source
 * string for the matching local id. The two synchronization read methods use their own repository
 * instances instead of the shared field.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Data;
using System.Collections.Generic;

namespace MilaBex.Service
{
    public class MedicationService
    {

        /// <summary>
        /// Created with the service and used by every method except the two synchronization read
        /// methods, which each build their own instance.
        /// </summary>
        private MedicationRepository medicationRepository = new MedicationRepository();

        public List<Medication> SelectMedicationByPatientId(int patientId)
        {            
            return medicationRepository.SelectMedicationByPatientId(patientId);
        }

        public Medication SelectMedicationById(int medicationId)
        {
            return medicationRepository.SelectMedicationById(medicationId);
        }

        public List<Medication> SelectAllMedication()
        {
            return medicationRepository.SelectAllMedication();
        }

        public string InsertMedication(Medication medication)
        {
            return medicationRepository.InsertMedication(medication);
        }

        public string UpdateMedication(Medication medication)
        {
            return medicationRepository.UpdateMedication(medication);
        } 

        public int DeleteMedicationList(List<Medication> medicationList)
        {
            return medicationRepository.DeleteMedicationList(medicationList);
        }

        public int DeletefromMedicationHistoryTable(int patientId)
        {
            return medicationRepository.DeletefromMedicationHistoryTable(patientId);  
        }

        public int DeletefromMeasurementMedicationRefHistoryTable(int patientId)
        {
            return medicationRepository.DeletefromMeasurementMedicationRefHistoryTable(patientId);  
        }
      
        public string InsertMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            return medicationRepository.InsertMeasurementMedicationRef(measurementMedicationRefObj);
        }

        /// <summary>
        /// MeasurementId defaults to 0 and, like currentTab, reaches the repository unchanged; only
        /// each item's Source is set here. Items are changed in place (assigning to the foreach
        /// variable's property compiles only for a class), so the caller's objects carry the new
        /// Source values afterwards.
        /// </summary>
        public string InsertSingleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, int MeasurementId = 0)
        {
            // generate source
            if(measurementMedicationRefObj!=null && measurementMedicationRefObj.Count>0)
            {
                CommonRepository commonRepository = new CommonRepository();
                // The counter is read once, for the patient of the first item only, keyed by the
                // MeasurementMedicationRef table name. Every item in the list is numbered from it,
                // whatever its own PatientId.
                int lastCounter = commonRepository.GetLastUsedIdentity(measurementMedicationRefObj[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                foreach (var item in measurementMedicationRefObj)
                {
                    // The counter is used before it is advanced, so a returned Counter of 7 with
                    // three items builds the Sources with 7, 8 and 9. The device id comes from the
                    // current patient details, not from the item.
                    item.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), lastCounter);
                    lastCounter++;
                }

            }
            
            // Reached for null and empty lists too, so how those are handled depends on the
            // repository.
            return medicationRepository.InsertSingleMeasurementMedicationRef(measurementMedicationRefObj,currentTab,MeasurementId);
        }

        public string InsertMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, List<int> MeasurementId)
        {
            return medicationRepository.InsertMultipleMeasurementMedicationRef(measurementMedicationRefObj,currentTab,MeasurementId);
        }

        public string UpdateMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            return medicationRepository.UpdateMeasurementMedicationRef(measurementMedicationRefObj);
        }

        /// <summary>
        /// When no device class is passed, the lookup is made for BloodPressureMonitor.
        /// </summary>
        public List<Medication> SelectMedicationByMeasurementId(int MeasurementId, DeviceClassName deviceClassName = DeviceClassName.BloodPressureMonitor)
        {
            return medicationRepository.SelectMedicationByMeasurementId(MeasurementId,deviceClassName);
        }

        public List<MeasurementMedicationRef> SelectMedicationByMedicationRefId(int measurementMedicationId)
        {
            return medicationRepository.SelectMedicationByMedicationRefId(measurementMedicationId);
        }

        public List<MeasurementMedicationRef> GetSelectedMedicinesByPatientID(int patientId,DeviceClassName deviceClassName)
        {
            return medicationRepository.GetSelectedMedicinesByPatientID(patientId,deviceClassName);
        }

        public List<MeasurementMedicationRef> SelectMeasurementMedicationRefs()
        {
            return medicationRepository.SelectMeasurementMedicationRefs();
        }

        public List<UserMedication> SelectAllUserMedication()
        {
            return medicationRepository.SelectAllUserMedication();
        }

        public List<MeasurementMedicationRef> SelectMedications()
        {
            return medicationRepository.SelectMedications();
        }

        public List<Medication> SelectMedicationsforsynchronization(int patientId)
        {
            // Uses a new repository instead of the shared field and returns its result as is.
            MedicationRepository _medicationRepository = new MedicationRepository();
            return _medicationRepository.SelectMedicationsforsynchronization(patientId);
        }

        /// <summary>
        /// Returns the repository's list as it came back; null and empty results are passed back
        /// unchanged.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationrefforsynchronization(int patientId)
        {           
            MedicationRepository _medicationRepository = new MedicationRepository();          
            var list = _medicationRepository.SelectMedicationrefforsynchronization(patientId);
            if(list!=null && list.Count>0)
            {
                foreach (MeasurementMedicationRef obj in list)
                {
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
                    Medication mdata = _medicationRepository.SelectMedicationById(obj.MedicationId);
                  
                }
                  
            }
            return list;
        }

        public List<int> InsertUpdateSyncResponceforMedications(List<Medication> medicationData)
        {
            return medicationRepository.InsertUpdateSyncResponceforMedications(medicationData);
        }


        /// <summary>
        /// Before storing the sync response, each link's record-source strings are turned into
        /// local ids. Each non-empty source is looked up in its own table, and if a record is
        /// found, its id overwrites the matching id field on the link. If no record matches, the
        /// existing id stays as it was. A null or empty source skips that lookup.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationsRef(List<MeasurementMedicationRef> measurementMedicationRef)
        {
            // A null list throws here before any lookup. Items are changed in place, so the
            // caller's objects also end up holding the resolved ids.
            foreach (var data in measurementMedicationRef)
            {
                // The nine lookups are independent of each other, so one link can get several ids
                // set in one pass. For example, a link whose glucose and scale sources are both
                // filled gets both ids.
                if (!string.IsNullOrEmpty(data.GlucoseMeasurementRecordSource))
                {
                    GlucoseMeasurementRepository _glucoseMeasurementRepository = new GlucoseMeasurementRepository();
                    GlucoseMeasurement gmData = _glucoseMeasurementRepository.GetGlucoseMeasurementBySource(data.GlucoseMeasurementRecordSource);
                    // With no match, the item keeps whatever GlucoseMeasurementId it already
                    // carried; each lookup below works the same way.
                    if (gmData !=null)
                        data.GlucoseMeasurementId = gmData.GlucoseMeasurementID;
                }
                if (!string.IsNullOrEmpty(data.ScaleMeasurementRecordSource))
                {
                    ScaleMeasurementRepository _scaleMeasurementRepository = new ScaleMeasurementRepository();
                    ScaleMeasurement scData = _scaleMeasurementRepository.GetScaleMeasurementBySource(data.ScaleMeasurementRecordSource);
                    if (scData != null)
                        data.ScaleMeasurementId = scData.ScaleMeasurementID;
                }
                if (!string.IsNullOrEmpty(data.BPMeasurementsRecordSource))
                {
                    MeasurementsRepository _measurementRepository = new MeasurementsRepository();
                    Measurements bpdata = _measurementRepository.SelectMeasurementsBySource (data.BPMeasurementsRecordSource);
                    if (bpdata != null)
                        data.BPMeasurementId = bpdata.MeasurementID;
                }
                if (!string.IsNullOrEmpty(data.ASMeasurementDetailsRecordSource))
                {
                    ASMeasurementRepository _aSMeasurementRepository = new ASMeasurementRepository();
                    ASMeasurementDetails ASdata = _aSMeasurementRepository.SelectASMeasurementsDetailsBySource(data.ASMeasurementDetailsRecordSource);
                    if (ASdata != null)
                        data.ASMeasurementDetailId = ASdata.ASMeasurementDetailID;
                }
             
                if (!string.IsNullOrEmpty(data.SleepMasterRecordSource))
                {
                    SleepMeasurementRepository _sleepMeasurementRepository = new SleepMeasurementRepository();
                    SleepMaster sleepdata = _sleepMeasurementRepository.SelectMeasurementsBySource(data.SleepMasterRecordSource);
                    if (sleepdata != null)
                    {
                        data.SleepMasterId = sleepdata.SleepMasterId;
                    }
                }
               
                if (!string.IsNullOrEmpty(data.PulseOximeterRecordSource))
                {
                    PulseOximeterRepository _pOxymeterMeasurementRepository = new PulseOximeterRepository();
                    PulseOximeter podata = _pOxymeterMeasurementRepository.SelectMeasurementsBySource(data.PulseOximeterRecordSource);
                    if (podata != null)
                    {
                        data.POMeasurementID = podata.POMeasurementId;
                    }
                }
                
                if (!string.IsNullOrEmpty(data.PulseMeasurementRecordSource))
                {
                    PulseRepository _pulseRepository = new PulseRepository();
                    PulseMeasurements pulsedata = _pulseRepository.SelectMeasurementsBySource(data.PulseMeasurementRecordSource);
                    if (pulsedata != null)
                    {
                        data.PulseMeasurementID = pulsedata.PulseMeasurementID;
                    }
                }

                if (!string.IsNullOrEmpty(data.TemperatureMeasurementRecordSource))
                {
                        TemperatureRepository _temperatureRepository = new TemperatureRepository();
                        TemperatureMeasurement tempdata = _temperatureRepository.SelectMeasurementsBySource(data.TemperatureMeasurementRecordSource);
                        if (tempdata != null)
                        {
                            data.TemperatureMeasurementID = tempdata.TemperatureMeasurementID;
                        }
                }
                
                // The medication lookup uses the shared repository field, while the measurement
                // lookups above each create a new repository for every item.
                if(!string.IsNullOrEmpty(data.MedicationRecordSource))
                {
                    Medication mdata = medicationRepository.SelectMedicationBySource(data.MedicationRecordSource);
                    if(mdata!=null)
                    {
                        data.MedicationId = mdata.MedicationId;
                    }
                }
            }
          
            // The same list, now carrying the resolved ids, is passed to the repository, which
            // supplies the returned ints.
            return medicationRepository.InsertUpdateSyncResponceforMedicationsRef(measurementMedicationRef);

        }

        public List<int> InsertUpdateSyncResponceforMedicationMaster(List<MedicationMaster> medicationData)
        {
            return medicationRepository.InsertUpdateSyncResponceforMedicationMaster(medicationData);
        }

        public List<MedicationMaster> GetallmedicationMasterlist()
        {
            return medicationRepository.GetallmedicationMasterlist();
        }



        public List<MeasurementMedicationRef> GetSelectedMeasurementMedicationRefByPatientID(int patientId)
        {
            return medicationRepository.GetSelectedMeasurementMedicationRefByPatientID(patientId);
        }

    }
}
