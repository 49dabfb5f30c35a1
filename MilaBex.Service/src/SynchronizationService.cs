/*
 * Service layer for synchronization that passes every call straight to one
 * SynchronizationRepository held for the life of the service instance. Uploads, sync history,
 * history details and the synchronization queue are all handled there, and this class adds no
 * logic, checks or ordering of its own.
 */
using System;
using System.Collections.Generic;
using MilaBex.Data;
using MilaBex.Core.Entity;
namespace MilaBex.Service
{
    public class SynchronizationService
    {
        /// <summary>
        /// Created once per service instance and shared by every method, unlike the per-call
        /// repositories in the other services.
        /// </summary>
        SynchronizationRepository objSynchronizationRepository = new SynchronizationRepository();

        
        /// <summary>
        /// Hands the uploaded JSON object to the repository and returns the SyncDownload it
        /// produces.
        /// </summary>
        public SyncDownload UploadData(SynchronizationByJsonObject objSynchronizationByJsonObject)
        {
            return objSynchronizationRepository.UploadData(objSynchronizationByJsonObject);
        }

        public List<JsonDataRecordsList> GetJsonDataRecordsListByUserID(int UserID)
        {
            return objSynchronizationRepository.GetJsonDataRecordsListByUserID(UserID);
        }

        public SyncDownload GetSyncRecordHistory(int patientId)
        {
            return objSynchronizationRepository.GetSyncRecordHistory(patientId);
        }


        /// <summary>
        /// Null comes back unchanged from the repository; this method does not replace it with a
        /// default.
        /// </summary>
        public DateTime? GetLastSyncTimeFromSyncHistory(int patientId)
        {
            return objSynchronizationRepository.GetLastSyncTimeFromSyncHistory(patientId);
        }

        public void InsertUpdateSyncHistoryDetail(List<SynchronizationHistoryDetails> synchronizationHistoryDetails, bool isUpload)
        {
            objSynchronizationRepository.InsertUpdateSyncHistoryDetail(synchronizationHistoryDetails,isUpload);
        }

        public List<SynchronizationHistoryDetails> GetSynchronizationHistoryDetailsBySynchMasterID(int syncHistoryId)
        {
            return objSynchronizationRepository.GetSynchronizationHistoryDetailsBySynchMasterID(syncHistoryId);
        }
        
        public int UpdateSyncRecordHistory(List<SyncRecordHistory> objSyncRecordHistoryList)
        {
            return objSynchronizationRepository.UpdateSyncRecordHistory(objSyncRecordHistoryList);
        }

        public int DeletefromSynchronizationQueueTableByPatientID(int patientId)
        {
            return objSynchronizationRepository.DeletefromSynchronizationQueueTableByPatientID(patientId);
        }        

        /// <summary>
        /// A PatientID of 0 is the default and is passed to the repository as is; any meaning of 0
        /// is decided there.
        /// </summary>
        public bool IsSynchronizationQueueHasdata(int PatientID = 0)
        {
            return objSynchronizationRepository.IsSynchronizationQueueHasdata(PatientID);
        }

        /// <summary>
        /// Shares the default of 0 with the other queue methods; the value is passed through
        /// untouched.
        /// </summary>
        public void InsertSynchQueue(int PatientID = 0)
        {
            objSynchronizationRepository.InsertSynchQueue(PatientID);
        }

        public bool IsInsertIntoSyncQueue(int PatientID = 0)
        {
            return objSynchronizationRepository.IsInsertIntoSyncQueue(PatientID);
        }

        public void DeleteSyncQueueForOnlineUser()
        {
            objSynchronizationRepository.DeleteSyncQueueForOnlineUser();
        }

        public bool IsAnyOnlineUserhaveSynchronizationQueuedata()
        {
            return objSynchronizationRepository.IsAnyOnlineUserhaveSynchronizationQueuedata();
        }

        /// <summary>
        /// Like the other queue calls, the default patientId of 0 goes to the repository unchanged.
        /// </summary>
        public int DeleteSynchronizationQueueTable(int patientId = 0)
        {
            return objSynchronizationRepository.DeleteSynchronizationQueueTable(patientId);
        }        
    }
}
