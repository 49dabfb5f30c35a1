/*
 * Reads and writes patient profile fields and activity sensor settings by building SQL text and
 * running it through a new ConnectionClass on each call. FindUsersWithMissingDetails lists
 * patients with gaps in height, surname or birth date, and UpdateMissingDetails writes back
 * whichever of those fields the caller filled in, as one batch. The settings readers map
 * ASSettings rows onto ASSettings objects. The insert and update methods reload the stored row
 * through SelectASSettingsById and pass it to InsertASSettingsHistory unless
 * GeneralDeclaration.IsSynchronization is set. Every method logs exceptions through
 * HelperMethods.ApplicationErrorLog and returns null, or the count gathered so far, instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Core.Utility;

namespace MilaBex.Data
{
  public partial class UserRepository
  {

    /// <summary>
    /// GEtting list of users whose details are missing like height,weight,hour,min,dob
    /// </summary>
    /// <returns></returns>
    public List<Patient> FindUsersWithMissingDetails()
    {
      try
      {
        oConnectionClass = new ConnectionClass();
        // A patient matches when height is zero or null in either form (centimetres, or both feet
        // and inches), when the surname is empty or null, or when DOB is null. Deleted patients
        // are left out.
        string strQuery = "SELECT PatientID, FirstName, LastName, DOB, HeightCm, HeightFeet, HeightInch FROM Patient WHERE (((HeightInch = 0) AND (HeightFeet = 0)) OR (HeightCm = 0) OR ((HeightInch IS NULL) AND (HeightFeet IS NULL)) OR (HeightCm IS NULL) OR (LastName ='') OR (LastName Is NULL) OR (DOB IS NULL)) AND IsDeleted = false";
        DataTable dt = new DataTable();
        dt = oConnectionClass.ExecuteQuery(strQuery).Tables[0];
        return (from DataRow data in dt.AsEnumerable()
                              select new Patient
                              {
                                // PatientID is read as a non-nullable int, so a null id throws and
                                // the catch returns null. FullName joins the two names with a
                                // space, and a null part becomes an empty string, so a null
                                // LastName gives a trailing space, as in "Ann ".
                                PatientID = data.Field<int>("PatientID"),
                                FirstName = data.Field<string>("FirstName"),
                                LastName = data.Field<string>("LastName"),
                                FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                                DOB = data.Field<DateTime?>("DOB"),
                                HeightCm = data.Field<int?>("HeightCm"),
                                HeightFeet = data.Field<int?>("HeightFeet"),
                                HeightInch = data.Field<int?>("HeightInch")
                              }).ToList<Patient>();
      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        // Callers get null on any failure but an empty list when no patient matches, so they must
        // check for both.
        return null;
      }
    }     

    /// <summary>
    /// updating missing details in patinet table
    /// </summary>
    /// <param name="patients"></param>
    /// <returns></returns>
    public int UpdateMissingDetails(List<Patient> patients)
    {
      // isPrev says whether a SET clause has been written, so the next clause needs a leading
      // comma. isNullConditionAvailable says whether this patient produced any clause at all. Both
      // live outside the loop and are reset at its end.
      bool isPrev = false,isNullConditionAvailable = false;
      int result = 0;
      List<string> remainingItemsQueries = new List<string>();
      try
      {
        // One UPDATE statement is built per patient and collected, and nothing runs until the
        // whole list has been built.
        foreach (Patient patient in patients)
        {
          oConnectionClass = new ConnectionClass();
          StringBuilder sbQueryUpdatePatient = new StringBuilder();
          sbQueryUpdatePatient.Append("Update Patient set ");
          // A DOB equal to DateTime.MinValue is treated the same as no date, so no DOB clause is
          // written for it.
          if (patient.DOB != null && !patient.DOB.Equals(DateTime.MinValue))
          {
            sbQueryUpdatePatient.Append("DOB = '" + patient.DOB.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
            isPrev = true;
            isNullConditionAvailable = true;
          }
          // Height is written only when HeightCm is non-zero. Feet and inches are then written
          // with it through .Value, so a patient with HeightCm set but a null HeightFeet or
          // HeightInch throws. The catch then returns 0 before any statement in the batch has run.
          if (patient.HeightCm != 0 && patient.HeightCm != null)
          {
            if (isPrev)
              sbQueryUpdatePatient.Append(", ");
            sbQueryUpdatePatient.Append("HeightCm = " + patient.HeightCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
            sbQueryUpdatePatient.Append("HeightFeet = " + patient.HeightFeet.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
            sbQueryUpdatePatient.Append("HeightInch = " + patient.HeightInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + " ");
            isPrev = true;
            isNullConditionAvailable = true;
          }
          // The surname is always the last clause, so isPrev is not set here; no later field needs
          // a comma after it. A null LastName counts as empty, so nothing is written for it.
          if (!(patient.LastName ?? string.Empty).Trim().Equals(string.Empty))
          {
            if (isPrev)
              sbQueryUpdatePatient.Append(", ");
            sbQueryUpdatePatient.Append("LastName = '" + patient.LastName.Replace("'", "''") + "' ");
            isNullConditionAvailable = true;
          }
          // For example, a patient with id 12, a DOB, HeightCm 170, HeightFeet 5, HeightInch 7 and
          // LastName O'Neil gives "Update Patient set DOB = '…' , HeightCm = 170, HeightFeet = 5,
          // HeightInch = 7 , LastName = 'O''Neil'  where PatientID = 12".
          sbQueryUpdatePatient.Append(" where PatientID = " + patient.PatientID);
          // A patient with nothing to write would otherwise produce "Update Patient set  where …",
          // which is not a valid statement, so such patients are skipped.
          if (isNullConditionAvailable)
            remainingItemsQueries.Add(sbQueryUpdatePatient.ToString());
          // Without this reset, the next patient's first clause would get a leading comma and
          // could be queued even when it has no fields.
          isPrev = false;
          isNullConditionAvailable = false;
        }
        // All queued statements go to ExecuteNonQueryList in a single call on the connection
        // created in the last loop pass. The method returns whatever count that call gives back.
        result = oConnectionClass.ExecuteNonQueryList(remainingItemsQueries);
      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        return result;
      }
      return result;
    }
     
    /// Get List of Activity SensorSettings

    /// <summary>
    /// Select all activity sensor settings
    /// </summary>
    /// <returns></returns>
    public List<ASSettings> SelectAllActivitySensorSettings()
    {
      try
      {
        oConnectionClass = new ConnectionClass();
        // Only rows not marked deleted are read. The selected names differ in case from some names
        // read below, such as StrideWalkCm and StrideWalkCM; DataRow looks up columns
        // case-insensitively when there is no exact match.
        string query="SELECT ASSettingsID, PatientID, GoalSteps, WeightPound, WeightKg, StrideWalkCm, StrideWalkFt, StrideWalkInch, StrideRunCm, StrideRunFt, StrideRunInch,GoalUnit,GoalSleep,AlarmStatus,AlarmMinute,AlarmHour,MACAddress,UDID,Over100PctGoal,ActiveMode,CalorieBurnedPerStep,BMR,CalorieGoal,IsGoalReached, CreatedDate,RevisionCount,GlobalTime,[Source] From ASSettings WHERE IsDeleted = false";
        DataTable dt = new DataTable();
        dt = oConnectionClass.ExecuteQuery(query).Tables[0];
        return (from DataRow data in dt.AsEnumerable()
                                          select new ASSettings
                                          {
                                            // AlarmStatus, Over100PctGoal, IsGoalReached,
                                            // CalorieGoal and RevisionCount are read as
                                            // non-nullable types. A null in any row throws, and
                                            // the whole call then returns null.
                                            ASSettingsID = data.Field<int>("ASSettingsID").ConvertToInt(),
                                            PatientID = data.Field<int?>("PatientID").ConvertToInt(),
                                            GoalSteps = data.Field<int?>("GoalSteps").ConvertToInt(),
                                            WeightPound = data.Field<decimal?>("WeightPound").ConvertToDecimal(),
                                            WeightKg = data.Field<decimal?>("WeightKg").ConvertToDecimal(),
                                            StrideWalkCM = data.Field<int?>("StrideWalkCM").ConvertToInt(),
                                            StrideWalkFt = data.Field<int?>("StrideWalkFt").ConvertToInt(),
                                            StrideWalkInch = data.Field<int?>("StrideWalkInch").ConvertToInt(),
                                            StrideRunCM = data.Field<int?>("StrideRunCM").ConvertToInt(),
                                            StrideRunFt = data.Field<int?>("StrideRunFt").ConvertToInt(),
                                            GoalUnit = data.Field<int?>("GoalUnit").ConvertToInt(),
                                            GoalSleep = data.Field<int?>("GoalSleep").ConvertToInt(),
                                            AlarmStatus = data.Field<bool>("AlarmStatus"),
                                            AlarmMinute = data.Field<int?>("AlarmMinute").ConvertToInt(),
                                            AlarmHour = data.Field<int?>("AlarmHour").ConvertToInt(),
                                            MACAddress=data.Field<string>("MACAddress"),
                                            UDID=data.Field<string>("UDID"),
                                            Over100PctGoal=data.Field<bool>("Over100PctGoal"),
                                            ActiveMode=data.Field<int?>("ActiveMode").ConvertToInt(),
                                            CalorieBurnedPerStep= data.Field<decimal?>("CalorieBurnedPerStep").ConvertToDecimal(),
                                            BMR=data.Field<int?>("BMR").ConvertToInt(),
                                            CalorieGoal=data.Field<int>("CalorieGoal").ConvertToInt(),
                                            isGoalReached=data.Field<bool>("IsGoalReached"),
                                            CreatedDate=data.Field<DateTime?>("CreatedDate"),
                                            RevisionCount=data.Field<int>("RevisionCount"),
                                            GlobalTime=data.Field<DateTime?>("GlobalTime"),
                                            StrideRunInch=data.Field<int?>("StrideRunInch").ConvertToInt(),
                                            Source=data.Field<string>("Source")
                                          }).ToList<ASSettings>();             
         
      }
      catch (Exception ex)
      {
        // A failed read returns null, while a table with no live rows returns an empty list.
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        return null;
      }

    }

    /// <summary>
    ///  Select Activity sensor setting by patient id
    /// </summary>
    /// <param name="patientId"></param>
    /// <returns></returns>
    public ASSettings SelectASSettingsByPatientID(int patientId)
    {
      try
      {
        oConnectionClass = new ConnectionClass();
        // There is no ORDER BY. If a patient has several live settings rows, FirstOrDefault takes
        // whichever row the database returns first. CreatedDate is not selected here, so it stays
        // unset on the result.
        string query = "select ASSettingsID, PatientID, GoalSteps, WeightPound, WeightKg, StrideWalkCM, StrideWalkFt, StrideWalkInch, StrideRunCM, StrideRunFt, StrideRunInch,GoalUnit,GoalSleep,AlarmStatus,AlarmMinute,AlarmHour,MACAddress,UDID,Over100PctGoal,ActiveMode,CalorieBurnedPerStep,BMR,CalorieGoal,IsGoalReached,RevisionCount,GlobalTime,Source from ASSettings where IsDeleted = false and PatientID = " + patientId;
        DataTable dt = new DataTable();
        dt = oConnectionClass.ExecuteQuery(query).Tables[0];
        return (from DataRow data in dt.AsEnumerable()
                                      select new ASSettings
                                      {
                                        // The mapping matches SelectAllActivitySensorSettings
                                        // except that CreatedDate is absent. It reads
                                        // isGoalReached in a different case from the selected
                                        // IsGoalReached column, which the case-insensitive lookup
                                        // still resolves.
                                        ASSettingsID = data.Field<int>("ASSettingsID").ConvertToInt(),
                                        PatientID = data.Field<int?>("PatientID").ConvertToInt(),
                                        GoalSteps = data.Field<int?>("GoalSteps").ConvertToInt(),
                                        WeightPound = data.Field<decimal?>("WeightPound").ConvertToDecimal(),
                                        WeightKg = data.Field<decimal?>("WeightKg").ConvertToDecimal(),
                                        StrideWalkCM = data.Field<int?>("StrideWalkCM").ConvertToInt(),
                                        StrideWalkFt = data.Field<int?>("StrideWalkFt").ConvertToInt(),
                                        StrideWalkInch = data.Field<int?>("StrideWalkInch").ConvertToInt(),
                                        StrideRunCM = data.Field<int?>("StrideRunCM").ConvertToInt(),
                                        StrideRunFt = data.Field<int?>("StrideRunFt").ConvertToInt(),
                                        StrideRunInch = data.Field<int?>("StrideRunInch").ConvertToInt(),
                                        GoalUnit = data.Field<int?>("GoalUnit").ConvertToInt(),
                                        GoalSleep = data.Field<int?>("GoalSleep").ConvertToInt(),
                                        AlarmStatus = data.Field<bool>("AlarmStatus"),
                                        AlarmMinute = data.Field<int?>("AlarmMinute").ConvertToInt(),
                                        AlarmHour = data.Field<int?>("AlarmHour").ConvertToInt(),
                                        MACAddress=data.Field<string>("MACAddress"),
                                        UDID=data.Field<string>("UDID"),
                                        Over100PctGoal=data.Field<bool>("Over100PctGoal"),
                                        ActiveMode=data.Field<int?>("ActiveMode").ConvertToInt(),
                                        CalorieBurnedPerStep = data.Field<decimal?>("CalorieBurnedPerStep").ConvertToDecimal(),
                                        BMR=data.Field<int?>("BMR").ConvertToInt(),
                                        CalorieGoal=data.Field<int>("CalorieGoal").ConvertToInt(),
                                        isGoalReached=data.Field<bool>("isGoalReached"),
                                        Source=data.Field<string>("Source"),
                                        RevisionCount=data.Field<int>("RevisionCount"),
                                        GlobalTime=data.Field<DateTime?>("GlobalTime")
                                      }).FirstOrDefault<ASSettings>();

      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        // Null here means either that no live row exists for the patient or that the read failed;
        // the two cannot be told apart.
        return null;
      }

    }

    /// <summary>
    /// Select activity sensor setting by Id
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    public ASSettings SelectASSettingsById(int Id)
    {
      try
      {
        oConnectionClass = new ConnectionClass();
        // No IsDeleted filter is applied, so deleted rows are returned too. Unlike the other
        // readers, this one fills in the audit columns (UpdatedDate, Revision, DeletedDate,
        // IsDeleted, IsNewRecord, UpdatedSource), and the insert and update methods use it to
        // reload the stored row for history.
        string query = "select * from ASSettings where  ASSettingsID = " + Id;
        DataTable dt = new DataTable();
        dt = oConnectionClass.ExecuteQuery(query).Tables[0];
        return (from DataRow data in dt.AsEnumerable()
                                      select new ASSettings
                                      {
                                        // CreatedDate and CalorieBurnedPerStep are read as
                                        // non-nullable here. A null in either column throws, and
                                        // the method returns null, which then reaches
                                        // InsertASSettingsHistory from the insert and update
                                        // paths.
                                        ASSettingsID = data.Field<int>("ASSettingsID"),
                                        PatientID = data.Field<int?>("PatientID"),
                                        GoalSteps = data.Field<int?>("GoalSteps"),
                                        WeightPound = data.Field<decimal?>("WeightPound"),
                                        WeightKg = data.Field<decimal?>("WeightKg"),
                                        StrideWalkCM = data.Field<int?>("StrideWalkCm"),
                                        StrideWalkFt = data.Field<int?>("StrideWalkFt"),
                                        StrideWalkInch = data.Field<int?>("StrideWalkInch"),
                                        StrideRunCM = data.Field<int?>("StrideRunCm"),
                                        StrideRunFt = data.Field<int?>("StrideRunFt"),
                                        StrideRunInch = data.Field<int?>("StrideRunInch"),                                        
                                        GoalUnit = data.Field<int?>("GoalUnit"),
                                        AlarmStatus = data.Field<bool>("AlarmStatus"),
                                        MACAddress = data.Field<string>("MACAddress"),
                                        UDID = data.Field<string>("UDID"),
                                        Over100PctGoal = data.Field<bool>("Over100PctGoal"),
                                        ActiveMode = data.Field<int?>("ActiveMode").ConvertToInt(),
                                        isGoalReached = data.Field<bool>("IsGoalReached"),
                                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                        Revision = data.Field<int>("Revision"),
                                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                        IsDeleted = data.Field<bool>("IsDeleted"),
                                        RevisionCount=data.Field<int>("RevisionCount"),
                                        AlarmHour=data.Field<int?>("AlarmHour"),
                                        CalorieBurnedPerStep=data.Field<decimal>("CalorieBurnedPerStep"),
                                        AlarmMinute=data.Field<int?>("AlarmMinute"),
                                        BMR=data.Field<int?>("BMR"),
                                        CalorieGoal=data.Field<int?>("CalorieGoal"),
                                        GoalSleep=data.Field<int?>("GoalSleep"),
                                        GlobalTime=data.Field<DateTime?>("GlobalTime"),
                                        IsNewRecord=data.Field<bool>("IsNewRecord"),
                                        Source=data.Field<string>("Source"),
                                        UpdatedSource=data.Field<string>("UpdatedSource")
                                      }).FirstOrDefault<ASSettings>();

      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        return null;
      }

    }

    /// <summary>
    /// Insert activity sensor settings
    /// </summary>
    /// <param name="activitySensorSettings"></param>
    /// <returns></returns>
    public int InsertActivitySensorSettings(ASSettings activitySensorSettings)
    {
      // The returned count holds the insert's result even if a later step fails.
      int result = 0;
      try
      {
        ConnectionClass connection = new ConnectionClass();
        StringBuilder sbQuery = new StringBuilder();
        sbQuery.Append("Insert into ASSettings (PatientID, GoalSteps, WeightPound, WeightKg, StrideWalkCM, StrideWalkFt, StrideWalkInch, StrideRunCM, StrideRunFt, StrideRunInch,GoalUnit,GoalSleep,AlarmStatus,AlarmMinute,AlarmHour,MACAddress,UDID,Over100PctGoal,ActiveMode,CalorieBurnedPerStep,BMR,CalorieGoal,isGoalReached, CreatedDate,RevisionCount,GlobalTime,Source) values(");
        // PatientID and the three booleans go in unquoted; the numeric values go in as quoted
        // text. A null nullable int renders as an empty string, giving ''. Booleans render through
        // bool.ToString as True or False.
        sbQuery.Append(activitySensorSettings.PatientID + ",");
        sbQuery.Append("'" + activitySensorSettings.GoalSteps + "',");
        // Convert.ToDecimal on a null boxed decimal? returns 0, so a missing weight or
        // CalorieBurnedPerStep is stored as '0' rather than left null. The decimals are then
        // formatted with UserMachineCultureInfo.
        sbQuery.Append("'" + Convert.ToDecimal(activitySensorSettings.WeightPound).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
        sbQuery.Append("'" + Convert.ToDecimal(activitySensorSettings.WeightKg).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideWalkCM + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideWalkFt + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideWalkInch + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideRunCM + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideRunFt + "',");
        sbQuery.Append("'" + activitySensorSettings.StrideRunInch + "',");
        sbQuery.Append("'" + activitySensorSettings.GoalUnit + "',");
        sbQuery.Append("'" + activitySensorSettings.GoalSleep + "',");
        sbQuery.Append(activitySensorSettings.AlarmStatus + ",");
        sbQuery.Append("'" + activitySensorSettings.AlarmMinute + "',");
        sbQuery.Append("'" + activitySensorSettings.AlarmHour + "',");
        sbQuery.Append("'" + (activitySensorSettings.MACAddress ?? string.Empty).Replace("'", "''") + "',");
        sbQuery.Append("'" + (activitySensorSettings.UDID ?? string.Empty).Replace("'", "''") + "',");
        sbQuery.Append(activitySensorSettings.Over100PctGoal + ",");
        sbQuery.Append("'" + activitySensorSettings.ActiveMode + "',");
        sbQuery.Append("'" + Convert.ToDecimal(activitySensorSettings.CalorieBurnedPerStep).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
        sbQuery.Append("'" + activitySensorSettings.BMR + "',");
        sbQuery.Append("'" + activitySensorSettings.CalorieGoal + "',");
        sbQuery.Append(activitySensorSettings.isGoalReached + ",");
        // CreatedDate takes local time and GlobalTime takes UTC, both formatted as text with
        // UserMachineCultureInfo. The caller's CreatedDate and GlobalTime values are ignored.
        sbQuery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQuery.Append(activitySensorSettings.RevisionCount.ToString() + ", ");
        sbQuery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
        sbQuery.Append("'" + (activitySensorSettings.Source ?? string.Empty).Replace("'", "''") + "'");
        sbQuery.Append(")");

        result += connection.ExecuteNonQuery(sbQuery.ToString());
        if (result > 0)
        {
          // The new row's id is taken as the highest ASSettingsID in the table once the insert has
          // succeeded. This query runs through the oConnectionClass field, not the local
          // connection used for the insert.
          var strLastIdQuery = "select max(ASSettingsID) as result from ASSettings";
          DataTable dtLastId = new DataTable();
          dtLastId = oConnectionClass.ExecuteQuery(strLastIdQuery).Tables[0];
          var lastInsertedId = (from DataRow data in dtLastId.AsEnumerable()
                                select data.Field<int>("result")).FirstOrDefault<int>();

          // Outside synchronisation, the row is read back in full, including defaults the database
          // filled in, and recorded through InsertASSettingsHistory. During synchronisation no
          // history is written.
          if (!GeneralDeclaration.IsSynchronization)
          {
            ASSettings ASSettings = SelectASSettingsById(lastInsertedId);
            InsertASSettingsHistory(ASSettings);
          }
        }
      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        // If the id lookup or the history step throws after a successful insert, the positive
        // count is still returned. A positive result therefore does not prove that history was
        // recorded.
        return result;
      }
      return result;
    }

    /// <summary>
    ///  Update activity sensor settings
    /// </summary>
    /// <param name="activitySensorSettings"></param>
    /// <returns></returns>
    public int UpdateActivitySensorSettings(ASSettings activitySensorSettings)
    {
      int result = 0;
      try
      {
        // This local variable hides the oConnectionClass field, so this update leaves the field
        // unchanged.
        ConnectionClass oConnectionClass = new ConnectionClass();
        StringBuilder sbQueryUpdatePatient = new StringBuilder();
        sbQueryUpdatePatient.Append("Update ASSettings set ");
        // Only goals, weights, strides, revision fields, timestamps and UpdatedSource are written.
        // GoalUnit, GoalSleep, the alarm fields, MACAddress, UDID, ActiveMode, the calorie fields
        // and BMR keep their stored values.
        sbQueryUpdatePatient.Append("GoalSteps = '" + activitySensorSettings.GoalSteps + "', ");
        // The weight and stride values are read through .Value. A null in any of them throws
        // before the statement runs, and the method returns 0 with nothing changed.
        sbQueryUpdatePatient.Append("WeightPound = '" + activitySensorSettings.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("WeightKg = '" + activitySensorSettings.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("StrideWalkCM = '" + activitySensorSettings.StrideWalkCM.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("StrideWalkFt = '" + activitySensorSettings.StrideWalkFt.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("StrideWalkInch = '" + activitySensorSettings.StrideWalkInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("StrideRunCM = '" + activitySensorSettings.StrideRunCM.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("StrideRunFt = '" + activitySensorSettings.StrideRunFt.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        // RevisionCount is copied from the caller. Revision is instead incremented by the database
        // below, so two updates of a row with Revision 3 leave it at 5 whatever the caller sends.
        sbQueryUpdatePatient.Append("RevisionCount = '" + activitySensorSettings.RevisionCount + "',");
        // GlobalTime is refreshed to the current UTC time on every update, while UpdatedDate gets
        // local time.
        sbQueryUpdatePatient.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
        sbQueryUpdatePatient.Append("StrideRunInch = '" + activitySensorSettings.StrideRunInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
        sbQueryUpdatePatient.Append("UpdatedSource = '" + (activitySensorSettings.UpdatedSource ?? string.Empty).Replace("'", "''") + "', ");
        sbQueryUpdatePatient.Append("Revision = Revision + 1 ");
        // The row is matched only by ASSettingsID, with no IsDeleted check, so a row marked
        // deleted can still be updated.
        sbQueryUpdatePatient.Append("where ASSettingsID = " + activitySensorSettings.ASSettingsID);

        result += oConnectionClass.ExecuteNonQuery(sbQueryUpdatePatient.ToString());
        if (result > 0)
        {
          // As with insert, history is written from the freshly reloaded row only when not
          // synchronising, so the history holds the database's incremented Revision rather than
          // the caller's object.
          if (!GeneralDeclaration.IsSynchronization)
          {
            ASSettings ASSettings = SelectASSettingsById(activitySensorSettings.ASSettingsID);
            InsertASSettingsHistory(ASSettings);
          }
        }
      }
      catch (Exception ex)
      {
        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
        // Any failure before the statement runs returns 0. A failure in the history step after a
        // successful update returns the positive count.
        return result;
      }
      return result;
    }
  }
}
