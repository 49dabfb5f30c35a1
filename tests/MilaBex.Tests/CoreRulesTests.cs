/*
 * Calls static rules of HelperMethods and GeneralMethods directly, with no database: WHO grading,
 * the start of a date range, rewriting a record's Source on edit, glucose unit conversion and
 * range checks, the time blocks of glucose readings, and the checks that decide whether an edit
 * changed a reading. Each test fixes a few worked inputs, so the asserted values pin down the
 * rounding and the boundaries these rules keep.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Rules of MilaBex.Core that the jobs rest on: grading, date ranges, unit conversion and the
    /// settings read from the client's App.config.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// The higher grade of the two values wins: 185/70 is Grade3 by its systolic, 120/110 by
        /// its diastolic. A zero systolic gives None, even with a diastolic of 80, which grades as
        /// Normal in 119/80.
        /// </summary>
        [Theory]
        [InlineData(185, 70, Enums.WHOGrade.Grade3)]
        [InlineData(120, 110, Enums.WHOGrade.Grade3)]
        [InlineData(160, 95, Enums.WHOGrade.Grade2)]
        [InlineData(139, 90, Enums.WHOGrade.Grade1)]
        [InlineData(130, 70, Enums.WHOGrade.HighNormal)]
        [InlineData(119, 80, Enums.WHOGrade.Normal)]
        [InlineData(119, 79, Enums.WHOGrade.Optimum)]
        [InlineData(0, 80, Enums.WHOGrade.None)]
        public void BloodPressureIsGradedByTheHigherOfItsTwoValues(double systolic, double diastolic, Enums.WHOGrade grade)
        {
            Assert.Equal(grade, HelperMethods.GetWHOGrade(systolic, diastolic));
        }

        [Fact]
        public void DateRangeCountsTheEndDay()
        {
            // GetFromDate counts the end day and drops its time: seven days back from 10 March
            // 18:30 starts at midnight on 4 March, and thirty days back starts on 10 February, as
            // February 2024 has 29 days.
            var toDate = new DateTime(2024, 3, 10, 18, 30, 0);
            Assert.Equal(new DateTime(2024, 3, 4), HelperMethods.GetFromDate(7, toDate));
            Assert.Equal(new DateTime(2024, 2, 10), HelperMethods.GetFromDate(30, toDate));
            // GetDateDiff from 4 March 00:00 to 10 March 18:30 is 6, one less than the seven days
            // the range covers.
            Assert.Equal(6, HelperMethods.GetDateDiff(HelperMethods.GetFromDate(7, toDate), toDate));
        }

        [Fact]
        public void AnEditsSourceTakesTheCurrentReleaseAndDeviceAndKeepsTheRecordNumber()
        {
            // The sixth glucose reading, saved under release 6 before the device id was known, edited under release 7.
            Assert.Equal("PC007000123GLM000006", GeneralMethods.UpdateSource("PC", "7", "000123", "PC006******GLM000006"));
        }

        [Fact]
        public void GlucoseIsConvertedBetweenUnitsAndCheckedInMgPerDl()
        {
            // 100 mg/dL gives 5.6 mmol/L, and 5.6 back gives 101, not 100: each direction rounds,
            // so a round trip can move a value by one.
            Assert.Equal(5.6m, GeneralMethods.ConvertMGDLtoMMOL(100m));
            Assert.Equal(101m, GeneralMethods.ConvertMMOLtoMGDL(5.6m));
            Assert.Equal(630m, GeneralMethods.ConvertMMOLtoMGDL(40m));
            // CheckForInvalidSugerLevel returns true for a level out of range: 120 mg/dL passes,
            // 12 mg/dL fails, and 40 given in mmol/L fails.
            Assert.False(HelperMethods.CheckForInvalidSugerLevel(120m, Enums.GlucoseUnit.mg_dL));
            Assert.True(HelperMethods.CheckForInvalidSugerLevel(12m, Enums.GlucoseUnit.mg_dL));
            Assert.True(HelperMethods.CheckForInvalidSugerLevel(40m, Enums.GlucoseUnit.mmol_L));
        }

        [Fact]
        public void GlucoseReadingsFallIntoTheTimeBlockOfTheirTime()
        {
            // 7:59:30 still falls in Pre_Breakfast, 13:00 sharp is already Post_Lunch, and 23:15
            // is Bedtime.
            Assert.Equal(Enums.GlucoseTimeBlocks.Pre_Breakfast, HelperMethods.GetMealTimingsBasedOnTime(new DateTime(2024, 3, 10, 7, 59, 30)));
            Assert.Equal(Enums.GlucoseTimeBlocks.Post_Lunch, HelperMethods.GetMealTimingsBasedOnTime(new DateTime(2024, 3, 10, 13, 0, 0)));
            Assert.Equal(Enums.GlucoseTimeBlocks.Bedtime, HelperMethods.GetMealTimingsBasedOnTime(new DateTime(2024, 3, 10, 23, 15, 0)));
        }

        [Fact]
        public void AnActivityEditOfOnlyOneDurationIsAChange()
        {
            // Every field but the two durations is the same in each call, so only they can make a
            // difference.
            Func<int, int, ASMeasurementDetails> detail = (normal, intensive) => new ASMeasurementDetails { MeasurementDate = new DateTime(2024, 3, 10), MeasurementTime = new DateTime(2024, 3, 10, 8, 15, 0), NormalDuration = normal, IntensiveDuration = intensive, StepWalked = 900, StepRun = 100, IncludeInGraph = true, Comment = "walk" };
            // Each duration is compared on its own, so a change to either one counts as an edit.
            Assert.False(HelperMethods.CheckIfASMeasurementChanged(detail(30, 10), detail(30, 10), "Edit"));
            Assert.True(HelperMethods.CheckIfASMeasurementChanged(detail(30, 10), detail(45, 10), "Edit"));
            Assert.True(HelperMethods.CheckIfASMeasurementChanged(detail(30, 10), detail(30, 20), "Edit"));
        }

        [Fact]
        public void AGlucoseEditWithinTheSameWholeNumberIsAChange()
        {
            // chAddEditGlucoseMeasurements.GetValuesFromUserControl reads the typed unit and converts the other.
            Func<decimal, decimal, string, GlucoseMeasurement> reading = (mgdl, mmol, unit) => new GlucoseMeasurement { MeasurementDate = new DateTime(2024, 3, 10), MeasurementTime = new DateTime(2024, 3, 10, 8, 15, 0), SugarLevelMgDL = mgdl, SugarLevelMMOLL = mmol, Unit = unit, IncludeInGraph = true, Marking = 1, Comment = "" };
            string mmolL = Enums.GlucoseUnit.mmol_L.ToString(), mgdL = Enums.GlucoseUnit.mg_dL.ToString();
            // Whether an edit is a change follows the second reading's unit. In mmol/L the equal
            // 5.6 values make 100 against 101 mg/dL no change, while in mg/dL the same pair is a
            // change. 5.2 against 5.9 mmol/L is a change although both lie within 5, so the
            // decimal place counts.
            Assert.False(HelperMethods.CheckIfGlucoseMeasurementChanged(reading(100, 5.6m, mgdL), reading(101, 5.6m, mmolL), "Edit"));
            Assert.True(HelperMethods.CheckIfGlucoseMeasurementChanged(reading(94, 5.2m, mmolL), reading(106, 5.9m, mmolL), "Edit"));
            Assert.True(HelperMethods.CheckIfGlucoseMeasurementChanged(reading(100, 5.6m, mgdL), reading(101, 5.6m, mgdL), "Edit"));
        }
    }
}
