/*
 * Exercises the instrument, result and folder tables of the task database, the error calculation
 * and the protobuf transfer of instruments. NewTransmitter builds one fully specified transmitter
 * that most tests start from. Serialize and SearchFor build the same inputs the remote commands
 * hand to the managers. Database tests give each row a fresh GUID-derived tag, so their searches
 * and counts match only their own rows. The error tests use no storage at all: they convert the
 * transfer object to its business object and check the numbers TErrorCalculation derives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using SOLVIZA.Documenting;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataAccess;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Base.TestInfo;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// Calibration tasks (011): storage in the SQLite task database, error maths, protobuf transfer.
    /// </summary>
    public class DocumentingTests
    {
        // An analog 0-100 kPa transmitter with a 4-20 mA output, ±0.5 %FS of the output span, tested up
        // and down at 0, 50 and 100 kPa with the loop powered; its note carries a search tag.
        private static DIPressureTransmitter NewTransmitter(string tag)
        {
            // Input range, 0 to 100 kPa for both ranges; the arguments after the name are passed
            // as given and not interpreted here.
            DITRange input = new DITRange("P", 6, 0, 100, 0, 100, PressureUnit.kPa, "");
            // Output range, 4 to 20 mA, so the output span is 16 mA; every ideal value and span
            // tolerance in the error tests is derived from it.
            DITRange output = new DITRange("I", 6, 4, 20, 4, 20, ElectricUnit.mA, "");
            // One error segment over the whole 0 to 100 kPa input, judged on the output as a
            // percentage of span with an accuracy of 0.5, giving ±0.08 mA.
            DITError error = new DITError(ErrorDivideType.Value, ErrorCalType.Output, new[] {
                new DISegmentError(new SegmentError(ErrorType.RELATIVETOSPAN,
                    new SegmentInfo(new TValue(0, 0), new TValue(100, 0), PressureUnit.kPa), new SpanErrorTolerance(new TValue(0.5, 1)))) });
            // Process settings read back by the first test: a dwell of 5 seconds, set points 0, 50
            // and 100, and the trailing true that comes back as LoopCurrent.
            DITTestInfo testInfo = new DITTestInfo(false, new DITTransmitterProcessTestSettings(1, Stroke.NUpNDown, 1, 5, 0,
                new List<DITPoint> { new DITPoint(0, 0), new DITPoint(50, 0), new DITPoint(100, 0) }, true));
            // The tag appears in the name, serial number and note, and again in the fuzzy search
            // key, so a search for the tag matches this instrument alone.
            return new DIPressureTransmitter(Guid.NewGuid(), "PT-" + tag, "SN-" + tag, "note " + tag, "owner", "line 3", "M1",
                CreationFlag.Local, InstrumentCategory.PressureTransmitter, input, output,
                new DIStandardXferFunction(XferFunType.Linear, input, output), error, testInfo, Guid.Empty, 0,
                new DITaskFuzzySearchKey("PT-" + tag, "SN-" + tag, "owner", "line 3", "note " + tag),
                DateTime.Now, DateTime.Now, PressureType.Gauge, TransmitterType.Analog, HARTProcessType.NULL);
        }

        /// <summary>
        /// Writes the value with protobuf-net as type T. Passing DIInstrument as T means the bytes
        /// are encoded through the base type, the form LoadInstrument and
        /// Deserialize&lt;DIInstrument&gt; read back.
        /// </summary>
        private static byte[] Serialize<T>(T value)
        {
            MemoryStream stream = new MemoryStream();
            Serializer.Serialize<T>(stream, value);
            return stream.ToArray();
        }

        /// <summary>
        /// A search condition holding the single key, with the same flags, category and all-time
        /// date range in every test.
        /// </summary>
        private static SearchCondition SearchFor(string key)
        {
            return new SearchCondition(new[] { key }, false, InstrumentCategory.Group, false, false, DateTimeInternal.allTime, DateTimeInternal.allTime);
        }

        [Fact]
        public void AnInstrumentSentAsATaskIsFoundByItsTagAndLoadsBackWithItsSettings()
        {
            // Eight hex characters of a new GUID keep this test's tag apart from any other rows
            // the database holds, so Assert.Single holds.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            DIPressureTransmitter sent = NewTransmitter(tag);
            // Changed after construction and before serializing, so the test proves a non-default
            // transmitter type survives transfer, storage and load.
            sent.TransmitterType = TransmitterType.HART;

            // As the SCPI command that adds a task does it: the class name and the protobuf bytes.
            DIInstrument received = InstrumentTableManager.LoadInstrument("DIPressureTransmitter", Serialize<DIInstrument>(sent));
            // Stores the instrument rebuilt from the bytes, not the original object, so what is
            // found later went through the transfer path.
            InstrumentTableManager.Add(received);

            // The last two arguments are passed to Search unchanged; a limit of 10 is more than
            // enough, since only one row can carry this tag.
            List<DITTaskHeader> found = InstrumentTableManager.Search(SearchFor(tag), 0, 10);
            Assert.Single(found);
            Assert.Equal(sent.ID, found[0].ID);
            Assert.Equal("SN-" + tag, found[0].SN);

            // Load must rebuild the concrete subclass, not just a DIInstrument, or the
            // transmitter-specific checks below could not run.
            DIPressureTransmitter loaded = Assert.IsType<DIPressureTransmitter>(InstrumentTableManager.Load(sent.ID));
            Assert.Equal(TransmitterType.HART, loaded.TransmitterType);
            Assert.Equal(20, loaded.OutputRange.URV);
            DITTransmitterProcessTestSettings settings = Assert.IsType<DITTransmitterProcessTestSettings>(loaded.TestInfo.ProcessSetting);
            Assert.True(settings.LoopCurrent);
            Assert.Equal(5, settings.DwellTimeSeconds);
            // Comparing the set values in order checks the test points come back complete and in
            // their stored order.
            Assert.Equal(new[] { 0.0, 50, 100 }, settings.TestPointList.ConvertAll(p => p.SetValue).ToArray());
        }

        [Fact]
        public void AResultIsListedForItsInstrumentCountedInItAndDeleted()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            DIPressureTransmitter instrument = NewTransmitter(tag);
            InstrumentTableManager.Add(instrument);

            // The operator name carries the tag, so the search word it adds to the instrument can
            // be found and shown to go again.
            DITResultInfo result = new DITResultInfo { ID = Guid.NewGuid(), InstrumentID = instrument.ID, IsPassed = true,
                Operator = "op" + tag, ExecuteDateTime = DateTime.Now };
            ResultTableManager.Add(result);

            // Results are listed by the owning instrument's ID; each header carries the
            // instrument's category, checked next.
            List<DITRsultInfoHeader> listed = ResultTableManager.LoadResultsByTaskID(instrument.ID);
            Assert.Single(listed);
            Assert.Equal(result.ID, listed[0].ID);
            Assert.Equal(InstrumentCategory.PressureTransmitter, listed[0].Catecary);
            // The instrument's result count follows the result table: 1 after the add, back to 0
            // after the delete.
            Assert.Equal(1, InstrumentTableManager.Load(instrument.ID).ResultCount);
            // The operator becomes a search word of the instrument.
            Assert.Single(InstrumentTableManager.Search(SearchFor("op" + tag), 0, 10));

            // Deleting the result removes it from the list and the ID check, and takes back the
            // count and the operator search word.
            ResultTableManager.Delete(result.ID);
            Assert.Empty(ResultTableManager.LoadResultsByTaskID(instrument.ID));
            Assert.False(ResultTableManager.IsGuidExist(result.ID));
            Assert.Equal(0, InstrumentTableManager.Load(instrument.ID).ResultCount);
            Assert.Empty(InstrumentTableManager.Search(SearchFor("op" + tag), 0, 10));
        }

        [Fact]
        public void TheRemoteSearchOfATasksResultsListsItsOwnNewestFirst()
        {
            DIPressureTransmitter mine = NewTransmitter(Guid.NewGuid().ToString("N").Substring(0, 8));
            DIPressureTransmitter other = NewTransmitter(Guid.NewGuid().ToString("N").Substring(0, 8));
            InstrumentTableManager.Add(mine);
            InstrumentTableManager.Add(other);
            // Two results for the same instrument a day apart; the third, for the other
            // instrument, must never appear in this task's search.
            DITResultInfo newer = new DITResultInfo { ID = Guid.NewGuid(), InstrumentID = mine.ID, ExecuteDateTime = DateTime.Now };
            DITResultInfo older = new DITResultInfo { ID = Guid.NewGuid(), InstrumentID = mine.ID, ExecuteDateTime = DateTime.Now.AddDays(-1) };
            ResultTableManager.Add(newer);
            ResultTableManager.Add(older);
            ResultTableManager.Add(new DITResultInfo { ID = Guid.NewGuid(), InstrumentID = other.ID, ExecuteDateTime = DateTime.Now });

            // As the SCPI command reads "5,<id>", then "4,1;5,<id>" (the latest one).
            SCPIResultSearchCondition condition = new SCPIResultSearchCondition { TaskID = mine.ID };
            // The count uses the same condition as the list and agrees with it: 2, leaving out the
            // other instrument's result.
            Assert.Equal(2, ResultTableManager.GetSCPISearchCount(condition));
            List<DITRsultInfoHeader> found = ResultTableManager.GetSCPISearchResults(condition, 0, 10);
            Assert.Equal(2, found.Count);
            Assert.All(found, h => Assert.Equal(mine.ID, h.InstrumentID));

            // Capping at the single latest result keeps only the newer one, even though both were
            // added in newer-then-older order.
            condition.LatestCount = 1;
            Assert.Equal(newer.ID, Assert.Single(ResultTableManager.GetSCPISearchResults(condition, 0, 10)).ID);
            // With the cap at one, a list starting past the first entry is empty.
            Assert.Empty(ResultTableManager.GetSCPISearchResults(condition, 1, 10));
        }

        [Fact]
        public void AResultTakenAtZeroDegreesReadsBackZero()
        {
            DITResultInfo result = new DITResultInfo { ID = Guid.NewGuid(), InstrumentID = Guid.NewGuid(), ExecuteDateTime = DateTime.Now, Temperature = 0 };
            ResultTableManager.Add(result);

            // A temperature of zero is stored and loaded back as zero.
            Assert.Equal(0, ResultTableManager.Load(result.ID).Temperature);
        }

        [Fact]
        public void AFolderCountsItsTasksAndDeletingItDeletesThem()
        {
            // The top folder has Guid.Empty as its parent; the nested folder names it as its
            // parent, giving a two-level tree.
            TGroup parent = new TGroup("plant", CreationFlag.Personal, 1, Guid.Empty);
            GroupTableManager.Add(parent);
            TGroup folder = new TGroup("line", CreationFlag.Personal, 2, parent.ID);
            GroupTableManager.Add(folder);
            DIPressureTransmitter instrument = NewTransmitter(Guid.NewGuid().ToString("N").Substring(0, 8));
            // Setting GroupID before Add places the task in the nested folder, which GetGroup and
            // the folder's task count then report.
            instrument.GroupID = folder.ID;
            InstrumentTableManager.Add(instrument);

            // The parent counts only its direct child folder (1) and the child counts its one
            // task; LoadGroups lists the children of the given parent.
            Assert.Equal(1, GroupTableManager.Load(parent.ID).ChildGroupCount);
            Assert.Equal(1, GroupTableManager.Load(folder.ID).ChildTaskCount);
            Assert.Equal(folder.ID, GroupTableManager.LoadGroups(parent.ID, 0, 10)[0].ID);
            Assert.Equal(folder.ID, InstrumentTableManager.GetGroup(instrument.ID).ID);
            // The remote search of a folder's tasks, as the SCPI command reads it from "0,1;5,<id>".
            SCPITaskSearchCondition condition = new SCPITaskSearchCondition { GroupGuid = folder.ID, GroupIdFlagEnable = true };
            // Categories is a list of ints, so the enum is cast; a condition on this folder with
            // this category matches the single transmitter.
            condition.Categorys.Add((int)InstrumentCategory.PressureTransmitter);
            Assert.Equal(1, InstrumentTableManager.GetSCPISearchCount(condition));
            Assert.Equal(instrument.ID, InstrumentTableManager.GetSCPISearchTasks(condition, 0, 10)[0].ID);

            // Deleting the top folder cascades: the nested folder and the task inside it are gone
            // too.
            GroupTableManager.Delete(parent.ID);
            Assert.False(GroupTableManager.IsGroupExist(parent.ID));
            Assert.False(GroupTableManager.IsGroupExist(folder.ID));
            Assert.False(InstrumentTableManager.IsGuidExist(instrument.ID));
        }

        [Fact]
        public void TheErrorOfATransmitterPointIsJudgedAgainstItsTolerance()
        {
            // The error calculation works on the business object, so the transfer object is
            // converted first.
            Instrument transmitter = NewTransmitter("err").ConvertToInstrument();

            // 50 kPa should give 12 mA; the tolerance is 0.5 % of the 16 mA span, ±0.08 mA.
            ErrorResult inside = TErrorCalculation.CalculateError(transmitter, new TValue(50, 2), new TValue(12.04, 3));
            // Ideal output at 50 kPa: 4 + 50/100 × 16 = 12 mA.
            Assert.Equal(12, inside.IdealValue.Value, 6);
            Assert.Equal(0.04, inside.AbsoluteError.Value, 6);
            // 12.04 − 12 = 0.04 mA, which is 0.04 / 16 × 100 = 0.25 % of span.
            Assert.Equal(0.25, inside.RealError.Value, 6);
            // The deviation is the error as a share of the tolerance: 0.04 / 0.08 = 0.5, within 1,
            // so not over.
            Assert.Equal(0.5, inside.ErrorDeviation, 6);
            Assert.False(inside.IsOver);

            ErrorResult over = TErrorCalculation.CalculateError(transmitter, new TValue(50, 2), new TValue(11.9, 3));
            Assert.Equal(-0.1, over.AbsoluteError.Value, 6);
            // −0.1 mA against ±0.08 mA gives 0.1 / 0.08 = 1.25, above 1, so the point is over.
            Assert.Equal(1.25, over.ErrorDeviation, 6);
            Assert.True(over.IsOver);

            // Over a run: the worst point of the up and down strokes decides.
            TResultProcessPointList run = new TResultProcessPointList(new List<List<TResultProcessPoint>> { new List<TResultProcessPoint> {
                // The same 50 kPa point taken once rising (12.04 mA) and once falling (11.9 mA) in
                // one cycle.
                new TResultProcessPoint(new TValue(50, 0), 0, ProcessDirection.UP, 1, 1, new TValue(50, 2), new TValue(12.04, 3)),
                new TResultProcessPoint(new TValue(50, 0), 0, ProcessDirection.DOWN, 1, 1, new TValue(50, 2), new TValue(11.9, 3)) } });
            // The maximum error is the point with the largest magnitude: −0.1 from the down stroke
            // beats 0.04 from the up stroke.
            Assert.Equal(-0.1, TErrorCalculation.CalculateMaxError(transmitter, run).AbsoluteError.Value, 6);
            // Hysteresis is down minus up at the same point: 11.9 − 12.04 = −0.14 mA.
            Assert.Equal(-0.14, TErrorCalculation.CalcMaxHysteresis(transmitter, run).AbsoluteError.Value, 6);
        }

        [Fact]
        public void AReadingToleranceIsThatPercentOfTheIdealReading()
        {
            DIPressureTransmitter t = NewTransmitter("rd");
            // The span tolerance is replaced by 1 % of reading over the same segment before
            // converting, so only the tolerance rule differs from the test above.
            t.TError = new DITError(ErrorDivideType.Value, ErrorCalType.Output, new[] {
                new DISegmentError(new SegmentError(ErrorType.RELATIVETOREADING,
                    new SegmentInfo(new TValue(0, 0), new TValue(100, 0), PressureUnit.kPa), new ReadingErrorTolerance(new TValue(1, 1)))) });
            Instrument transmitter = t.ConvertToInstrument();

            // 50 kPa should give 12 mA; ±1 %RD of it is ±0.12 mA, so 12.2 mA is over.
            ErrorResult over = TErrorCalculation.CalculateError(transmitter, new TValue(50, 2), new TValue(12.2, 3));
            // 1 % of the 12 mA ideal is 0.12 mA; 12.2 mA is 0.2 mA high, beyond that band.
            Assert.Equal(0.12, over.ToleranceUpper, 6);
            Assert.True(over.IsOver);
        }

        [Fact]
        public void TheSetPointErrorOfASwitchComesFromTheAverageOfItsActions()
        {
            DIPressureTransmitter t = NewTransmitter("sw");
            // The switch reuses the transmitter's ranges, error and test settings, so its
            // tolerance is still 0.5 % of span; on the input side that is 0.5 kPa of the 100 kPa
            // span.
            Instrument pressureSwitch = new DIPressureSwitch(Guid.NewGuid(), "PS", "1", "", "", "", "", CreationFlag.Local, InstrumentCategory.PressureSwitch,
                t.InputRange, t.OutputRange, new DISwitchXferFunction(XferFunType.Switch), t.TError, t.TestInfo, Guid.Empty, 0, t.SearchKey,
                DateTime.Now, DateTime.Now, PressureType.Gauge, 60, 1, default(SwitchSetActionType), SwitchCategory.Analog, 0, 10).ConvertToInstrument();

            // The switch acted at 60.2 and 60.4 kPa on its two rising strokes: the average is 60.3,
            // 0.3 kPa above the set point; the tolerance is 0.5 % of the 100 kPa input span.
            TResultContactPointList actions = new TResultContactPointList(new List<Dictionary<int, TResultContactPoint>>());
            // Readings are indexed by stroke and switch status; the two rising strokes acted at
            // 60.2 and 60.4 kPa.
            actions[0, SwitchStatus.APV] = new TResultContactPoint(new TValue(60, 1), 0, ProcessDirection.UP, 1, SwitchStatus.APV, new TValue(60.2, 1));
            actions[1, SwitchStatus.APV] = new TResultContactPoint(new TValue(60, 1), 1, ProcessDirection.UP, 1, SwitchStatus.APV, new TValue(60.4, 1));
            double repeatability;
            // The average of the two actions is returned, with repeatability as an out value used
            // by the last assertion.
            TValue average = actions.GetSwitchingValueAvg(SwitchStatus.APV, out repeatability);

            // 60.3 − 60 = 0.3 kPa, and 0.3 / 0.5 = 0.6 of the tolerance, so not over.
            ErrorResult deviation = TErrorCalculation.CalculateSwitchSetPointDiviationError(pressureSwitch, new TValue(60, 1), average);
            Assert.Equal(0.3, deviation.AbsoluteError.Value, 6);
            Assert.Equal(0.6, deviation.ErrorDeviation, 6);
            Assert.False(deviation.IsOver);

            // An action at 59.2 is 0.8 kPa low: 0.8 / 0.5 = 1.6, over.
            ErrorResult failing = TErrorCalculation.CalculateSwitchSetPointDiviationError(pressureSwitch, new TValue(60, 1), new TValue(59.2, 1));
            Assert.Equal(1.6, failing.ErrorDeviation, 6);
            Assert.True(failing.IsOver);
            // The spread between the two actions, as returned with the average, stays within the
            // same tolerance.
            Assert.False(TErrorCalculation.CalculateSwitchRepeatability(pressureSwitch, new TValue(60, 1), repeatability).IsOver);
        }

        [Fact]
        public void ATransferObjectReadBackFromProtobufEqualsTheOriginal()
        {
            // Deserializing as DIInstrument must give back the concrete DIPressureTransmitter.
            DIPressureTransmitter sent = NewTransmitter("pb");
            DIPressureTransmitter read = Assert.IsType<DIPressureTransmitter>(
                Serializer.Deserialize<DIInstrument>(new MemoryStream(Serialize<DIInstrument>(sent))));

            // Equal encodings prove every serialized field survived, beyond the few checked one by
            // one below.
            Assert.Equal(Serialize<DIInstrument>(sent), Serialize<DIInstrument>(read));
            Assert.Equal(sent.ID, read.ID);
            Assert.Equal(TransmitterType.Analog, read.TransmitterType);
            // The unit's numeric Id must come back unchanged after the round trip.
            Assert.Equal(1133, read.InputRange.Unit.Id);
            Assert.Equal(0.5, Assert.IsType<DISpanErrorTolerance>(read.TError.Errors[0].Tolerace).Accuracy);

            // The business object built from it gives the same transfer object back.
            Assert.Equal(Serialize<DIInstrument>(sent), Serialize<DIInstrument>(new DIPressureTransmitter((PressureTransmitter)read.ConvertToInstrument())));
        }
    }
}
