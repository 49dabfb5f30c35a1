/*
 * Serves as a facade over CommonRepository for lookup, version, identity-counter and device-source
 * data. Most methods pass their arguments to the repository and return its result unchanged.
 * GetValuesByLookupName instead reshapes lookup details into sorted ComboBoxValues for list
 * controls. Each service instance builds its own repository in the constructor, and every method
 * then uses that repository.
 */
#region

using System.Collections.Generic;
using System.Linq;
using MilaBex.Core.Entity;
using MilaBex.Data;

#endregion

namespace MilaBex.Service
{
  public class CommonService
  {
    /// <summary>
    /// Assigned once in the constructor and never replaced, so all calls on one service share the
    /// same repository instance.
    /// </summary>
    private readonly CommonRepository commonRepository;

    #region Constructor

    public CommonService()
    {
      commonRepository = new CommonRepository();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The name mentions a master id, but the call passes the lookup name and culture to the
    /// repository's by-name query, the same query GetValuesByLookupName uses.
    /// </summary>
    public List<LookupDetails> GetLookupDetailsByLookupMasterId(string lookupName, string culture)
    {
      return commonRepository.GetLookupDetailsByLookupName(lookupName, culture);
    }

    public List<LookupDetails> GetAllLookupDetails(string culture)
    {
      return commonRepository.GetAllLookupDetails(culture);
    }

    public List<LookupMaster> GetLookupMaster(string lookupName)
    {
      return commonRepository.GetLookupMaster(lookupName);
    }

    public List<LookupDetails> GetLookupDetails(string culture)
    {
      return commonRepository.GetLookupDetails(culture);
    }
    public List<LookupMaster> GetAllLookupMaster()
    {
      return commonRepository.GetAllLookupMaster();
    }

    /// <summary>
    /// Builds combo-box items for one lookup and culture. Details are ordered ascending by
    /// DisplayText, then DisplayText, Value and IsDefault map to DisplayMember, ValueMember and
    /// IsDefualt. For example, details "B" and "A" come back as items A then B.
    /// </summary>
    public List<ComboBoxValues> GetValuesByLookupName(string lookupName, string culture)
    {
      // This empty list is replaced by the query result before it is returned.
      var result = new List<ComboBoxValues>();

      var lookupDetails = commonRepository.GetLookupDetailsByLookupName(lookupName, culture);
      result = lookupDetails.OrderBy(data => data.DisplayText).Select(data =>
                                                                                new ComboBoxValues
                                                                                {
                                                                                  DisplayMember = data.DisplayText,
                                                                                  ValueMember = data.Value,
                                                                                  IsDefualt = data.IsDefault
                                                                                }).ToList();
      return result;
    }

    /// <summary>
    /// Both lists go to the repository together in one call, and the returned integers are whatever
    /// the repository produces.
    /// </summary>
    public List<int> InsertUpdateSyncResponceforlookupdetails(List<LookupDetails> lookupDetails, List<LookupMaster> lookupMasterData)
    {
      return commonRepository.InsertUpdateSyncResponceforlookupdetails(lookupDetails, lookupMasterData);
    }

    public ReleaseVersionMaster GetVersionDetail()
    {
      return commonRepository.GetVersionDetail();
    }

    /// <summary>
    /// Get Last Used Identity
    /// </summary>
    public LastUsedIdentity GetLastUsedIdentity(int patientId, string tableName)
    {
      return commonRepository.GetLastUsedIdentity(patientId, tableName);
    }

    /// <summary>
    /// Update Last Used Identity
    /// </summary>
    public int UpdateLastUsedIdentity(int patientId, string tableName, int counter)
    {
      return commonRepository.UpdateLastUsedIdentity(patientId, tableName, counter);
    }

    /// <summary>
    /// Returns nothing, so callers cannot tell from this call whether any row changed.
    /// </summary>
    public void UpdateSourceForDeviceId(int PatientId, string deviceId)
    {
      commonRepository.UpdateSourceForDeviceId(PatientId, deviceId);
    }
    public string GetReleaseSyncVersion()
    {
      return commonRepository.GetReleaseSyncVersion();
    }

    #endregion Methods
  }

}
