-- The template database (the installer's Evmeria.mdb) as SQL for the SQLite-backed OleDb stand-in
-- (stubs/OleDb), which runs this script when the data file named in the connection string does not exist.
-- Declared types give the .NET column types: INT int, SMALLINT short, BIT bool, DATETIME DateTime,
-- DECIMAL decimal, DOUBLE double, IMAGE byte[], TEXT string (COLLATE NOCASE: Jet compared text without case). Seed rows are those the code only reads.
-- The Access database's relationships: a user's rows in the per-user tables go with its Patient row (ON DELETE CASCADE);
-- LastUsedIdentity and SynchronizationQueue also hold user id 0 and have none.
CREATE TABLE ASMeasurementDetails (
  ASMeasurementDetailID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, ASMeasurementID INT DEFAULT 0,
  MeasurementDate DATETIME, MeasurementTime DATETIME, NormalDuration INT DEFAULT 0, IntensiveDuration INT DEFAULT 0,
  StepWalked INT DEFAULT 0, StepRun INT DEFAULT 0, Comment TEXT COLLATE NOCASE, IncludeInGraph BIT NOT NULL DEFAULT 0,
  IsAddedManually BIT NOT NULL DEFAULT 0, IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ASMeasurements (
  ASMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  TotalDuration INT DEFAULT 0, DeviceId INT, TotalNormalDuration INT DEFAULT 0, TotalIntensiveDuration INT DEFAULT 0,
  TotalSteps INT DEFAULT 0, TotalStepsWalked INT DEFAULT 0, TotalStepsRun INT DEFAULT 0,
  TotalDistanceKm DECIMAL DEFAULT 0, TotalNormalDistanceKm DECIMAL DEFAULT 0,
  TotalIntensiveDistanceKm DECIMAL DEFAULT 0, TotalDistanceMiles DECIMAL DEFAULT 0,
  TotalNormalDistanceMiles DECIMAL DEFAULT 0, TotalIntensiveDistanceMiles DECIMAL DEFAULT 0, StrideWalkCm INT DEFAULT 0,
  StrideRunCm INT DEFAULT 0, SmileLevel INT, DailyCalConsumption DECIMAL DEFAULT 0, FatBurntGram DECIMAL DEFAULT 0,
  FatBurntOunce DECIMAL DEFAULT 0, BMR INT DEFAULT 0, Goal INT DEFAULT 0, GoalUnit INT DEFAULT 0,
  CalorieGoal INT DEFAULT 0, IsPartiallyTransferData BIT NOT NULL DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0,
  GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ASSettings (
  ASSettingsID INTEGER PRIMARY KEY AUTOINCREMENT, PatientID INT REFERENCES Patient ON DELETE CASCADE, GoalSteps INT, WeightPound DECIMAL, WeightKg DECIMAL,
  StrideWalkCm INT, StrideWalkFt INT, StrideWalkInch INT, StrideRunCm INT, StrideRunFt INT, StrideRunInch INT,
  GoalUnit INT, GoalSleep INT, AlarmStatus BIT NOT NULL DEFAULT 0, AlarmMinute INT, AlarmHour INT, MACAddress TEXT COLLATE NOCASE,
  UDID TEXT COLLATE NOCASE, Over100PctGoal BIT NOT NULL DEFAULT 0, ActiveMode INT, CalorieBurnedPerStep DECIMAL DEFAULT 0, BMR INT,
  CalorieGoal INT DEFAULT 0, IsGoalReached BIT NOT NULL DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0,
  GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE DeviceClassDurationSettings (
  DeviceClassDurationSettingId INTEGER PRIMARY KEY AUTOINCREMENT, PatientID INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, DeviceClassId INT DEFAULT 0,
  Duration TEXT COLLATE NOCASE, StartTime DATETIME, EndTime DATETIME, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0,
  GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE DeviceClasses (
  DeviceClassID INT PRIMARY KEY, Name TEXT COLLATE NOCASE, ImageName TEXT COLLATE NOCASE, Sequence INT DEFAULT 0, IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Devices (
  DeviceId INT PRIMARY KEY, DeviceClassId INT DEFAULT 0, DeviceName TEXT COLLATE NOCASE, Unit TEXT COLLATE NOCASE, NoOfUserSupported INT DEFAULT 0,
  ImageName TEXT COLLATE NOCASE, Sequence INT, IsShowDevice BIT NOT NULL DEFAULT 0, CreatedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE DiaryFilter (
  ID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, FilterData TEXT COLLATE NOCASE);
CREATE TABLE GlucoseMeasurement (
  GlucoseMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  MeasurementTime DATETIME, SugarLevel_mgdl DECIMAL DEFAULT 0, SugarLevel_mmol DECIMAL DEFAULT 0,
  hBA1c DECIMAL DEFAULT 0, BreadUnits DECIMAL DEFAULT 0, InsulinLong DECIMAL DEFAULT 0, Insulin DECIMAL DEFAULT 0,
  Comment TEXT COLLATE NOCASE, IncludeInGraph BIT NOT NULL DEFAULT 0, StressLevel INT, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT, Unit TEXT COLLATE NOCASE, DeviceClassDurationSettingId INT DEFAULT 0,
  Marking SMALLINT DEFAULT 0, Sports TEXT COLLATE NOCASE, IsInvalidData BIT NOT NULL DEFAULT 0, SerialNumber TEXT COLLATE NOCASE,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE GlucoseSettings (
  GlucoseSettingId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, DisplayUnit TEXT COLLATE NOCASE,
  TargetStartValue_mmol DECIMAL, TargetEndValue_mmol DECIMAL, TargetStartValue_mgdl DECIMAL,
  TargetEndValue_mgdl DECIMAL, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE LastUsedIdentity (
  LastUsedIdentityId INTEGER PRIMARY KEY AUTOINCREMENT, TableName TEXT COLLATE NOCASE, Counter INT DEFAULT 0, UserId INT DEFAULT 0);
CREATE TABLE LookupDetails (
  LookupDetailsId INTEGER PRIMARY KEY AUTOINCREMENT, LookupMasterId INT DEFAULT 0, Culture TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE,
  Value TEXT COLLATE NOCASE, DisplayText TEXT COLLATE NOCASE, PrintText TEXT COLLATE NOCASE, Sequence INT, IsDefault BIT NOT NULL DEFAULT 0, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE LookupMaster (
  LookupMasterId INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE, ValueFormat TEXT COLLATE NOCASE, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE MeasurementMedicationRef (
  MeasurementMedicationId INTEGER PRIMARY KEY AUTOINCREMENT, MedicationId INT DEFAULT 0, GlucoseMeasurementId INT,
  MeasurementID INT, ScaleMeasurementID INT, ASMeasurementDetailID INT, SleepMasterId INT, POMeasurementID INT,
  PulseMeasurementID INT, TemperatureMeasurementID INT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, Dose DECIMAL DEFAULT 0, DoseUnit TEXT COLLATE NOCASE,
  HowOftenTaken TEXT COLLATE NOCASE, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Measurements (
  MeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, Systolic INT, Diastolic INT, Pulse INT,
  HeartRhythmDisorder BIT, RestingIndicator BIT, MeasurementDate DATETIME, MeasurementTime DATETIME, Comment TEXT COLLATE NOCASE,
  IncludeInGraph BIT NOT NULL DEFAULT 0, StressLevel DOUBLE, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT, DeviceClassDurationSettingId INT, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0,
  RevisionCount INT DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Medication (
  MedicationId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MedicationName TEXT COLLATE NOCASE,
  Strength DECIMAL DEFAULT 0, StrengthUnit TEXT COLLATE NOCASE, Dose DECIMAL DEFAULT 0, DoseUnit TEXT COLLATE NOCASE, HowTaken TEXT COLLATE NOCASE,
  HowOftenTaken TEXT COLLATE NOCASE, ReasonForTaking TEXT COLLATE NOCASE, Note TEXT COLLATE NOCASE, IsAutocomplete BIT NOT NULL DEFAULT 0, MedicationMasterId INT,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE MedicationMaster (
  MedicationId INTEGER PRIMARY KEY AUTOINCREMENT, MedicationName TEXT COLLATE NOCASE, IsUpdated BIT, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0,
  RevisionCount INT DEFAULT 0, GlobalTime DATETIME);
CREATE TABLE MedicationTaken (
  MedicationTakenId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MedicationName TEXT COLLATE NOCASE,
  Strength DECIMAL DEFAULT 0, StrengthUnit TEXT COLLATE NOCASE, DoseUnit TEXT COLLATE NOCASE, HowTaken TEXT COLLATE NOCASE, HowOftenTaken TEXT COLLATE NOCASE, ReasonForTaking TEXT COLLATE NOCASE,
  Note TEXT COLLATE NOCASE, MedicationId INT DEFAULT 0, MedicationTakenDate DATETIME, MedicationTakenTime DATETIME,
  MedicationSource TEXT COLLATE NOCASE, Dose DECIMAL DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0,
  DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE OnlineStorage (
  ApplicationId TEXT COLLATE NOCASE, ShellURL TEXT COLLATE NOCASE, HealthServiceURL TEXT COLLATE NOCASE);
CREATE TABLE POMeasurements (
  POMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, StartDate DATETIME, StartTime DATETIME,
  EndDate DATETIME, EndTime DATETIME, PulseMaxVal INT DEFAULT 0, PulseMinVal INT DEFAULT 0, PulseAvgVal INT DEFAULT 0,
  SPO2MaxVal INT DEFAULT 0, SPO2MinVal INT DEFAULT 0, SPO2AvgVal INT DEFAULT 0, Duration INT DEFAULT 0, Comment TEXT COLLATE NOCASE,
  IncludeInGraph BIT NOT NULL DEFAULT 0, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0, DeviceClientRelationshipId INT DEFAULT 0,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Patient (
  PatientID INTEGER PRIMARY KEY AUTOINCREMENT, PatientNo TEXT COLLATE NOCASE, FirstName TEXT COLLATE NOCASE, LastName TEXT COLLATE NOCASE, DOB DATETIME,
  HouseNumber TEXT COLLATE NOCASE, Street TEXT COLLATE NOCASE, City TEXT COLLATE NOCASE, State TEXT COLLATE NOCASE, Country TEXT COLLATE NOCASE, Telephone1 TEXT COLLATE NOCASE, Telephone2 TEXT COLLATE NOCASE, HeightCm INT,
  HeightFeet INT, HeightInch INT, Gender SMALLINT, Zipcode TEXT COLLATE NOCASE, Password TEXT COLLATE NOCASE, UserLevel TEXT COLLATE NOCASE,
  OnlineStorageMedium TEXT COLLATE NOCASE, EmailId TEXT COLLATE NOCASE, CloudPassword TEXT COLLATE NOCASE, DeviceId TEXT COLLATE NOCASE, UpgradedFromVersion TEXT COLLATE NOCASE,
  IsInsertedInSyncQueue BIT, ProfileImage IMAGE, HV_ApplicationID TEXT COLLATE NOCASE, HV_PersonID TEXT COLLATE NOCASE, HV_RecoedID TEXT COLLATE NOCASE,
  HV_IsProvisioned BIT NOT NULL DEFAULT 0, HV_Email TEXT COLLATE NOCASE, FinalIdentifier TEXT COLLATE NOCASE, TargetSystolic INT, TargetDiastolic INT,
  Unit SMALLINT, WeightKg DECIMAL, WeightPound DECIMAL, BMI DECIMAL, AssociatedEmails TEXT COLLATE NOCASE,
  HasLastAccessed BIT NOT NULL DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0,
  DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE PulseMeasurements (
  PulseMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  StartTime DATETIME, EndTime DATETIME, PulseMin INT DEFAULT 0, PulseMax INT DEFAULT 0, PulseAverage INT DEFAULT 0,
  RestingHeartRate INT DEFAULT 0, Type INT DEFAULT 0, PulseRawData TEXT COLLATE NOCASE, Duration INT DEFAULT 0, Comment TEXT COLLATE NOCASE,
  IncludeInGraph BIT NOT NULL DEFAULT 0, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0, DeviceClientRelationshipId INT DEFAULT 0,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ReleaseVersionMaster (
  ID INT PRIMARY KEY, SyncVersion TEXT COLLATE NOCASE, VersionNr SMALLINT DEFAULT 0, Application TEXT COLLATE NOCASE, OriginalVersion TEXT COLLATE NOCASE,
  ReleaseDate DATETIME);
CREATE TABLE RoleMaster (
  RoleId INT PRIMARY KEY, RoleName TEXT COLLATE NOCASE, IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE ScaleDeviceProfileInfo (
  ScaleDeviceProfileInfoId INTEGER PRIMARY KEY AUTOINCREMENT, PatientID INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, HeightCm DECIMAL DEFAULT 0,
  DOB DATETIME, Gender SMALLINT DEFAULT 0, ActivityLevel INT DEFAULT 0, TargetWeight DECIMAL DEFAULT 0,
  CreatedDate DATETIME);
CREATE TABLE ScaleMeasurement (
  ScaleMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  MeasurementTime DATETIME, WeightKg DECIMAL, WeightPound DECIMAL, BodyFatPct DECIMAL, BodyFatPctUpper DECIMAL,
  BodyFatPctLower DECIMAL, WaterPct DECIMAL, MusclePct DECIMAL, MusclePctUpper DECIMAL, MusclePctLower DECIMAL,
  BoneMassKg DECIMAL, BoneMassPound DECIMAL, BMI DECIMAL, BMRKCal INT DEFAULT 0, AMRKCal INT DEFAULT 0,
  ActivityGrade INT DEFAULT 0, WaistCircumferenceCm DECIMAL, HipCircumferenceCm DECIMAL, WHR DECIMAL, Comment TEXT COLLATE NOCASE,
  IncludeInGraph BIT NOT NULL DEFAULT 0, StressLevel INT DEFAULT 0, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0, Impedance INT, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0,
  RevisionCount INT DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Settings (
  SettingID INTEGER PRIMARY KEY AUTOINCREMENT, DateFormat TEXT COLLATE NOCASE, TimeFormat TEXT COLLATE NOCASE, MetricFormat TEXT COLLATE NOCASE, Language TEXT COLLATE NOCASE,
  Vesrion TEXT COLLATE NOCASE, UpdateCheck BIT NOT NULL DEFAULT 0, FirstDayofWeek INT DEFAULT 0, DataUploadEnvironment TEXT COLLATE NOCASE,
  InterimVersion TEXT COLLATE NOCASE, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE SleepDetails (
  SleepDetailId INTEGER PRIMARY KEY AUTOINCREMENT, PatientID INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, SleepMasterId INT DEFAULT 0,
  DateTime DATETIME, ByteValue INT, SleepMode INT, DeviceId INT, CreatedDate DATETIME, UpdatedDate DATETIME,
  DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE SleepMaster (
  SleepMasterId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, TotalSleep INT DEFAULT 0,
  DeepSleep INT DEFAULT 0, LightSleep INT DEFAULT 0, Awake INT DEFAULT 0, GoalSleep INT DEFAULT 0, Date DATETIME,
  Comment TEXT COLLATE NOCASE, IncludeInGraph BIT NOT NULL DEFAULT 0, IsAddedManually BIT NOT NULL DEFAULT 0,
  IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE SyncRecordHistory (
  ID INTEGER PRIMARY KEY AUTOINCREMENT, TableName TEXT COLLATE NOCASE, LastsyncHistoryID INT DEFAULT 0, UserId INT REFERENCES Patient ON DELETE CASCADE);
CREATE TABLE SynchronizationHistory (
  SynchronizationHistoryID INTEGER PRIMARY KEY AUTOINCREMENT, StartTime DATETIME, GlobalStartTime DATETIME,
  EndTime DATETIME, GlobalEndTime DATETIME, PatientID INT REFERENCES Patient ON DELETE CASCADE, Status INT, Source TEXT COLLATE NOCASE);
CREATE TABLE SynchronizationHistoryDetail (
  SynchronizationHistoryDetailID INTEGER PRIMARY KEY AUTOINCREMENT, SynchronizationHistoryID INT DEFAULT 0,
  UploadStartTime DATETIME, UploadEndTime DATETIME, TableName TEXT COLLATE NOCASE, UploadedRecords INT, UploadStatus INT DEFAULT 0,
  DownloadStartTime DATETIME, DownloadEndTime DATETIME, DownloadedRecords INT, DownloadStatus INT, EndTime DATETIME,
  Status INT, Source TEXT COLLATE NOCASE);
CREATE TABLE SynchronizationQueue (
  ID INTEGER PRIMARY KEY AUTOINCREMENT, UserId INT, TableName TEXT COLLATE NOCASE, RecordData TEXT COLLATE NOCASE);
CREATE TABLE TemperatureMeasurements (
  TemperatureMeasurementID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  MeasurementTime DATETIME, Fahrenheit DECIMAL DEFAULT 0, Celsius DECIMAL DEFAULT 0, HasFever BIT NOT NULL DEFAULT 0,
  MeasurementType INT DEFAULT 0, Comment TEXT COLLATE NOCASE, IncludeInGraph BIT NOT NULL DEFAULT 0,
  IsAddedManually BIT NOT NULL DEFAULT 0, IsUpdatedManually BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0,
  DeviceClientRelationshipId TEXT COLLATE NOCASE, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0,
  DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1,
  Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE TemperatureSettings (
  TemperatureSettingsID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, TemperatureUnit INT DEFAULT 0,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserDevices (
  UserDeviceID INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, IsSelected BIT NOT NULL DEFAULT 0,
  IsDefault BIT NOT NULL DEFAULT 0, DeviceId INT DEFAULT 0, UserOnDevice INT DEFAULT 0, UserDetectionLimits INT,
  ScaleName TEXT COLLATE NOCASE, PowerSavingMode BIT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0,
  DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserMedication (
  MeasurementMedicationId INTEGER PRIMARY KEY AUTOINCREMENT, MeasurementRecordIdentifier TEXT COLLATE NOCASE,
  UserRecordIdentifier TEXT COLLATE NOCASE, JsonData TEXT COLLATE NOCASE, IsDeleted BIT NOT NULL DEFAULT 0);
CREATE TABLE UserProfilePicture (
  UserProfilePictureId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, ImageData IMAGE,
  IsDeleted BIT NOT NULL DEFAULT 0, CreatedDate DATETIME, UpdatedDate DATETIME, DeletedDate DATETIME,
  GlobalTime DATETIME, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UsersInRole (
  UserInRoleId INTEGER PRIMARY KEY AUTOINCREMENT, PatientID INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, RoleId INT DEFAULT 0,
  IsSelected BIT NOT NULL DEFAULT 0);
CREATE TABLE UserSyncSettings (
  SyncSettingsId INTEGER PRIMARY KEY AUTOINCREMENT, UserId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, IsAutoSync BIT NOT NULL DEFAULT 0,
  SyncTimeInterval INT DEFAULT 0, AccessToken TEXT COLLATE NOCASE, AccessTokenExpirationDateTime DATETIME, Revision INT DEFAULT 0,
  IsDeleted BIT NOT NULL DEFAULT 0, GlobalTime DATETIME, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserTargetWeight (
  TargetWeightId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, TargetStartDate DATETIME,
  CurrentWeight DECIMAL DEFAULT 0, CurrentWeightPound DECIMAL DEFAULT 0, TargetDate DATETIME,
  TargetWeightKg DECIMAL DEFAULT 0, TargetWeightPound DECIMAL DEFAULT 0, Comment TEXT COLLATE NOCASE, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME, IsDeleted BIT NOT NULL DEFAULT 0,
  RevisionCount INT DEFAULT 0, GlobalTime DATETIME, IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserWHRManagement (
  UserWHRId INTEGER PRIMARY KEY AUTOINCREMENT, PatientId INT DEFAULT 0 REFERENCES Patient ON DELETE CASCADE, MeasurementDate DATETIME,
  MeasurementTime DATETIME, WaistCircumferenceCm DECIMAL DEFAULT 0, HipCircumferenceCm DECIMAL DEFAULT 0,
  WaistCircumferenceInch DECIMAL DEFAULT 0, HipCircumferenceInch DECIMAL DEFAULT 0, WHR DECIMAL DEFAULT 0, Comment TEXT COLLATE NOCASE,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT DEFAULT 0, DeletedDate DATETIME,
  IsDeleted BIT NOT NULL DEFAULT 0, RevisionCount INT DEFAULT 0, GlobalTime DATETIME,
  IsNewRecord BIT NOT NULL DEFAULT 1, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ASMeasurementDetails_History (
  ASMeasurementDetailID INT, PatientId INT, ASMeasurementID INT, MeasurementDate DATETIME, MeasurementTime DATETIME,
  NormalDuration INT, IntensiveDuration INT, StepWalked INT, StepRun INT, Comment TEXT COLLATE NOCASE, IncludeInGraph BIT,
  IsAddedManually BIT, IsUpdatedManually BIT, DeviceId INT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT,
  DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ASMeasurements_History (
  ASMeasurementID INT, PatientId INT, MeasurementDate DATETIME, TotalDuration INT, DeviceId INT,
  TotalNormalDuration INT, TotalIntensiveDuration INT, TotalSteps INT, TotalStepsWalked INT, TotalStepsRun INT,
  TotalDistanceKm DECIMAL, TotalNormalDistanceKm DECIMAL, TotalIntensiveDistanceKm DECIMAL, TotalDistanceMiles DECIMAL,
  TotalNormalDistanceMiles DECIMAL, TotalIntensiveDistanceMiles DECIMAL, StrideWalkCm INT, StrideRunCm INT,
  SmileLevel INT, DailyCalConsumption DECIMAL, FatBurntGram DECIMAL, FatBurntOunce DECIMAL, BMR INT, Goal INT,
  GoalUnit INT, CalorieGoal INT, IsPartiallyTransferData BIT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT,
  DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ASSettings_History (
  ASSettingsID INT, PatientID INT, GoalSteps INT, WeightPound DECIMAL, WeightKg DECIMAL, StrideWalkCm INT,
  StrideWalkFt INT, StrideWalkInch INT, StrideRunCm INT, StrideRunFt INT, StrideRunInch INT, GoalUnit INT,
  GoalSleep INT, AlarmStatus BIT, AlarmMinute INT, AlarmHour INT, MACAddress TEXT COLLATE NOCASE, UDID TEXT COLLATE NOCASE, Over100PctGoal BIT,
  ActiveMode INT, CalorieBurnedPerStep DECIMAL, BMR INT, CalorieGoal INT, IsGoalReached BIT, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME,
  IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE DeviceClassDurationSettings_History (
  DeviceClassDurationSettingId INT, PatientID INT, DeviceClassId INT, Duration TEXT COLLATE NOCASE, StartTime DATETIME,
  EndTime DATETIME, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT,
  RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE GlucoseMeasurement_History (
  GlucoseMeasurementID INT, PatientId INT, MeasurementDate DATETIME, MeasurementTime DATETIME, SugarLevel_mgdl DECIMAL,
  SugarLevel_mmol DECIMAL, hBA1c DECIMAL, BreadUnits DECIMAL, InsulinLong DECIMAL, Insulin DECIMAL, Comment TEXT COLLATE NOCASE,
  IncludeInGraph BIT, StressLevel INT, IsAddedManually BIT, IsUpdatedManually BIT, DeviceId INT, Unit TEXT COLLATE NOCASE,
  DeviceClassDurationSettingId INT, Marking SMALLINT, Sports TEXT COLLATE NOCASE, IsInvalidData BIT, SerialNumber TEXT COLLATE NOCASE,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT,
  GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE GlucoseSettings_History (
  GlucoseSettingId INT, PatientId INT, DisplayUnit TEXT COLLATE NOCASE, TargetStartValue_mmol DECIMAL, TargetEndValue_mmol DECIMAL,
  TargetStartValue_mgdl DECIMAL, TargetEndValue_mgdl DECIMAL, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT,
  DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE MeasurementMedicationRef_History (
  MeasurementMedicationId INT, MedicationId INT, GlucoseMeasurementId INT, MeasurementID INT, ScaleMeasurementID INT,
  ASMeasurementDetailID INT, SleepMasterId INT, POMeasurementID INT, PulseMeasurementID INT,
  TemperatureMeasurementID INT, PatientId INT, Dose DECIMAL, DoseUnit TEXT COLLATE NOCASE, HowOftenTaken TEXT COLLATE NOCASE, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME,
  IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Measurements_History (
  MeasurementID INT, PatientId INT, Systolic INT, Diastolic INT, Pulse INT, HeartRhythmDisorder BIT,
  RestingIndicator BIT, MeasurementDate DATETIME, MeasurementTime DATETIME, Comment TEXT COLLATE NOCASE, IncludeInGraph BIT,
  StressLevel DOUBLE, IsAddedManually BIT, IsUpdatedManually BIT, DeviceId INT, DeviceClassDurationSettingId INT,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT,
  GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Medication_History (
  MedicationId INT, PatientId INT, MedicationName TEXT COLLATE NOCASE, Strength DECIMAL, StrengthUnit TEXT COLLATE NOCASE, Dose DECIMAL,
  DoseUnit TEXT COLLATE NOCASE, HowTaken TEXT COLLATE NOCASE, HowOftenTaken TEXT COLLATE NOCASE, ReasonForTaking TEXT COLLATE NOCASE, Note TEXT COLLATE NOCASE, IsAutocomplete BIT,
  MedicationMasterId INT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT,
  RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Patient_History (
  PatientID INT, PatientNo TEXT COLLATE NOCASE, FirstName TEXT COLLATE NOCASE, LastName TEXT COLLATE NOCASE, DOB DATETIME, HouseNumber TEXT COLLATE NOCASE, Street TEXT COLLATE NOCASE, City TEXT COLLATE NOCASE,
  State TEXT COLLATE NOCASE, Country TEXT COLLATE NOCASE, Telephone1 TEXT COLLATE NOCASE, Telephone2 TEXT COLLATE NOCASE, HeightCm INT, HeightFeet INT, HeightInch INT,
  Gender SMALLINT, Zipcode TEXT COLLATE NOCASE, Password TEXT COLLATE NOCASE, UserLevel TEXT COLLATE NOCASE, OnlineStorageMedium TEXT COLLATE NOCASE, EmailId TEXT COLLATE NOCASE,
  CloudPassword TEXT COLLATE NOCASE, DeviceId TEXT COLLATE NOCASE, UpgradedFromVersion TEXT COLLATE NOCASE, IsInsertedInSyncQueue BIT, ProfileImage IMAGE,
  HV_ApplicationID TEXT COLLATE NOCASE, HV_PersonID TEXT COLLATE NOCASE, HV_RecoedID TEXT COLLATE NOCASE, HV_IsProvisioned BIT, HV_Email TEXT COLLATE NOCASE, FinalIdentifier TEXT COLLATE NOCASE,
  TargetSystolic INT, TargetDiastolic INT, Unit SMALLINT, WeightKg DECIMAL, WeightPound DECIMAL, BMI DECIMAL,
  AssociatedEmails TEXT COLLATE NOCASE, HasLastAccessed BIT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT,
  DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE,
  UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE ScaleMeasurement_History (
  ScaleMeasurementID INT, PatientId INT, MeasurementDate DATETIME, MeasurementTime DATETIME, WeightKg DECIMAL,
  WeightPound DECIMAL, BodyFatPct DECIMAL, BodyFatPctUpper DECIMAL, BodyFatPctLower DECIMAL, WaterPct DECIMAL,
  MusclePct DECIMAL, MusclePctUpper DECIMAL, MusclePctLower DECIMAL, BoneMassKg DECIMAL, BoneMassPound DECIMAL,
  BMI DECIMAL, BMRKCal INT, AMRKCal INT, ActivityGrade INT, WaistCircumferenceCm DECIMAL, HipCircumferenceCm DECIMAL,
  WHR DECIMAL, Comment TEXT COLLATE NOCASE, IncludeInGraph BIT, StressLevel INT, IsAddedManually BIT, IsUpdatedManually BIT,
  DeviceId INT, Impedance INT, CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME,
  IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE Settings_History (
  SettingID INT, DateFormat TEXT COLLATE NOCASE, TimeFormat TEXT COLLATE NOCASE, MetricFormat TEXT COLLATE NOCASE, Language TEXT COLLATE NOCASE, Vesrion TEXT COLLATE NOCASE, UpdateCheck BIT,
  FirstDayofWeek INT, DataUploadEnvironment TEXT COLLATE NOCASE, InterimVersion TEXT COLLATE NOCASE, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT,
  Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserDevices_History (
  UserDeviceID INT, PatientId INT, IsSelected BIT, IsDefault BIT, DeviceId INT, UserOnDevice INT,
  UserDetectionLimits INT, ScaleName TEXT COLLATE NOCASE, PowerSavingMode BIT, CreatedDate DATETIME, UpdatedDate DATETIME,
  Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME, IsNewRecord BIT,
  Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserTargetWeight_History (
  TargetWeightId INT, PatientId INT, TargetStartDate DATETIME, CurrentWeight DECIMAL, CurrentWeightPound DECIMAL,
  TargetDate DATETIME, TargetWeightKg DECIMAL, TargetWeightPound DECIMAL, Comment TEXT COLLATE NOCASE, CreatedDate DATETIME,
  UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT, GlobalTime DATETIME,
  IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
CREATE TABLE UserWHRManagement_History (
  UserWHRId INT, PatientId INT, MeasurementDate DATETIME, MeasurementTime DATETIME, WaistCircumferenceCm DECIMAL,
  HipCircumferenceCm DECIMAL, WaistCircumferenceInch DECIMAL, HipCircumferenceInch DECIMAL, WHR DECIMAL, Comment TEXT COLLATE NOCASE,
  CreatedDate DATETIME, UpdatedDate DATETIME, Revision INT, DeletedDate DATETIME, IsDeleted BIT, RevisionCount INT,
  GlobalTime DATETIME, IsNewRecord BIT, Source TEXT COLLATE NOCASE, UpdatedSource TEXT COLLATE NOCASE);
INSERT INTO Settings (SettingID, DateFormat, TimeFormat, MetricFormat, [Language], Vesrion, UpdateCheck, FirstDayofWeek)
  VALUES (1, 'dd.MM.yyyy', '24-hours', 'Metric', 'en-US', '3.14', 1, 1);
INSERT INTO ReleaseVersionMaster (ID, Application, VersionNr, OriginalVersion, ReleaseDate, SyncVersion)
  VALUES (1, 'HealthManager', 314, '3.14', '2020-01-01 00:00:00', '1');
INSERT INTO OnlineStorage (ApplicationId, ShellURL, HealthServiceURL) VALUES (NULL, '', '');
INSERT INTO RoleMaster (RoleId, RoleName) VALUES (1, 'Admin'), (2, 'Normal');
INSERT INTO DeviceClasses (DeviceClassID, Name, ImageName, Sequence) VALUES (1, 'BloodPressureMonitor', 'BloodPressure', 1),
  (3, 'DiagnosticScaleMonitor', 'Scale', 2), (2, 'BloodGlucoseMonitor', 'Glucose', 3), (4, 'ActivitySensor', 'ActivitySensor', 4),
  (5, 'Sleep', 'Sleep', 5), (6, 'PulseOximeter', 'PulseOximeter', 6), (7, 'Pulse', 'Pulse', 7), (8, 'Temperature', 'Temperature', 8);
INSERT INTO Devices (DeviceId, DeviceClassId, DeviceName, Unit, NoOfUserSupported, ImageName, Sequence, IsShowDevice) VALUES
  (1, 1, 'BM58', NULL, 2, 'BM58', 1, 1), (2, 1, 'BM70', NULL, 2, 'BM70', 2, 1), (3, 1, 'BM65', NULL, 2, 'BM65', 3, 1),
  (4, 3, 'BF100', 'kg_lb', 10, 'BF100', 4, 1), (5, 3, 'BG64', 'kg_lb', 10, 'BG64', 5, 1),
  (6, 2, 'GL40', 'mmol_L', 1, 'GL40', 6, 1), (7, 2, 'GL32', 'mmol_L', 1, 'GL32', 7, 1), (8, 2, 'GL50', 'mmol_L', 1, 'GL50', 8, 1),
  (9, 2, 'GL44', 'mmol_L', 1, 'GL44', 9, 1), (10, 2, 'GL40', 'mg_dL', 1, 'GL40', 10, 1),
  (11, 2, 'GL32', 'mg_dL', 1, 'GL32', 11, 1), (12, 2, 'GL50', 'mg_dL', 1, 'GL50', 12, 1),
  (13, 2, 'GL44', 'mg_dL', 1, 'GL44', 13, 1), (14, 1, 'BC58', NULL, 2, 'BC58', 14, 1), (15, 4, 'AS50', NULL, 1, 'AS50', 15, 1),
  (16, 1, 'BM47Connect', NULL, 2, 'BM47Connect', 16, 1), (17, 3, 'BF480', 'kg_lb', 10, 'BF480', 17, 1),
  (19, 1, 'BM85', NULL, 2, 'BM85', 19, 1), (20, 1, 'BM55', NULL, 2, 'BM55', 20, 1), (21, 1, 'BM75', NULL, 2, 'BM75', 21, 1),
  (22, 3, 'BF700', 'kg_lb', 10, 'BF700', 22, 0), (23, 4, 'AS80', NULL, 1, 'AS80', 23, 0),
  (24, 2, 'GL50EVO', 'mg_dL', 1, 'GL50EVO', 24, 1), (25, 2, 'GL50EVO', 'mmol_L', 1, 'GL50EVO', 25, 1),
  (26, 3, 'GS485', 'kg_lb', 10, 'GS485', 26, 0), (27, 1, 'BC80', NULL, 2, 'BC80', 27, 1), (35, 2, 'GL43', 'mmol_L', 1, 'GL43', 35, 1),
  (36, 2, 'GL43', 'mg_dL', 1, 'GL43', 36, 1), (37, 1, 'BM77', NULL, 2, 'BM77', 37, 0), (38, 4, 'AS95', NULL, 1, 'AS95', 38, 0),
  (39, 3, 'BF600', 'kg_lb', 10, 'BF600', 39, 0), (40, 4, 'AS87', NULL, 1, 'AS87', 40, 0), (41, 3, 'BF850', 'kg_lb', 10, 'BF850', 41, 0),
  (42, 3, 'BF713', 'kg_lb', 10, 'BF713', 42, 0), (43, 4, 'AS97', NULL, 1, 'AS97', 43, 0), (44, 3, 'BF105', 'kg_lb', 10, 'BF105', 44, 1);
INSERT INTO LookupMaster (LookupMasterId, Name) VALUES (1, 'Language'), (2, 'DateFormat'), (3, 'TimeFormat'),
  (4, 'MetricFormat'), (5, 'DoseUnit'), (6, 'StrengthUnit'), (7, 'HowTaken');
INSERT INTO LookupDetails (LookupMasterId, Culture, [Value], DisplayText, Sequence, IsDefault) VALUES
  (1, 'en-US', 'en-US', 'English', 1, 1),
  (2, 'en-US', 'dd.MM.yyyy', 'DD.MM.YYYY', 1, 1), (2, 'en-US', 'dd/MM/yyyy', 'DD/MM/YYYY', 2, 0),
  (2, 'en-US', 'MM/dd/yyyy', 'MM/DD/YYYY', 3, 0), (2, 'en-US', 'yyyy-MM-dd', 'YYYY-MM-DD', 4, 0),
  (3, 'en-US', '24-hours', '24 hours', 1, 1), (3, 'en-US', '12-hours', '12 hours (AM/PM)', 2, 0),
  (4, 'en-US', 'Metric', 'Metric (kg, cm)', 1, 1),
  (4, 'en-US', 'Imperial', 'Imperial (lb, in)', 2, 0),
  (5, 'en-US', 'Applicatorfuls', 'Applicatorfuls', 1, 0), (5, 'en-US', 'Bags', 'Bags', 2, 0),
  (5, 'en-US', 'Bars', 'Bars', 3, 0), (5, 'en-US', 'Capsules', 'Capsules', 4, 0),
  (5, 'en-US', 'Doses', 'Doses', 5, 0), (5, 'en-US', 'Dropperfuls', 'Dropperfuls', 6, 0),
  (5, 'en-US', 'Drops', 'Drops', 7, 0), (5, 'en-US', 'Grams', 'Grams (g)', 8, 0),
  (5, 'en-US', 'Inhalations', 'Inhalations', 9, 0), (5, 'en-US', 'Lozenges', 'Lozenges', 10, 0),
  (5, 'en-US', 'Micrograms', 'Micrograms (mcg)', 11, 0),
  (5, 'en-US', 'Milligrams', 'Milligrams (mg)', 12, 0),
  (5, 'en-US', 'Milliliters', 'Milliliters (ml)', 13, 0), (5, 'en-US', 'Packets', 'Packets', 14, 0),
  (5, 'en-US', 'Pads', 'Pads', 15, 0), (5, 'en-US', 'Patches', 'Patches', 16, 0),
  (5, 'en-US', 'DosePer', 'Percent (%)', 17, 0), (5, 'en-US', 'Puffs', 'Puffs', 18, 0),
  (5, 'en-US', 'Scoops', 'Scoops', 19, 0), (5, 'en-US', 'Shots', 'Shots', 20, 0),
  (5, 'en-US', 'Sprays', 'Sprays', 21, 0), (5, 'en-US', 'Suppositories', 'Suppositories', 22, 0),
  (5, 'en-US', 'Syringe', 'Syringe', 23, 0), (5, 'en-US', 'Tablets', 'Tablets', 24, 0),
  (5, 'en-US', 'Tablespoons', 'Tablespoons (tbsp)', 25, 0),
  (5, 'en-US', 'Teaspoons', 'Teaspoons (tsp)', 26, 0), (5, 'en-US', 'Units', 'Units (U)', 27, 0),
  (6, 'en-US', 'Grams', 'g', 1, 0), (6, 'en-US', 'Micrograms', 'mcg', 2, 0), (6, 'en-US', 'Milligrams', 'mg', 3, 0),
  (6, 'en-US', 'Milliliters', 'ml', 4, 0), (6, 'en-US', 'Units', 'U', 5, 0), (6, 'en-US', 'DosePer', '%', 6, 0),
  (7, 'en-US', 'Oral', 'Oral', 1, 0), (7, 'en-US', 'Sublingual', 'Sublingual', 2, 0),
  (7, 'en-US', 'Inhaled', 'Inhaled', 3, 0), (7, 'en-US', 'Injected', 'Injected', 4, 0),
  (7, 'en-US', 'Topical', 'Topical', 5, 0), (7, 'en-US', 'Rectal', 'Rectal', 6, 0),
  (7, 'en-US', 'Other', 'Other', 7, 0);
