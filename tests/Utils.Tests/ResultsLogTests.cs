using System;
using System.Linq;
using System.Threading;
using Utils.ResultsLog;
using UtilsInterfaces;
using Xunit;

namespace Utils.Tests
{
    public class ResultsLogTests
    {
        [Fact]
        public void ActionThenResultMakeOneRecordAndMergeSortsByResultTime()
        {
            var first = new RecordsLogger();
            var second = new RecordsLogger();
            first.LogAction("step {0}", 1);
            // LogAction leaves the record open until LogResult closes it.
            Assert.True(first.WaitingAction);
            second.LogActionAndResult("other", "done");
            first.LogResult("passed {0}", "ok");
            first.LogActionAndResult("last", "done");

            // A result with no waiting action throws.
            Assert.Throws<System.Exception>(() => first.LogResult("no action"));
            first.Merge(second.Records);

            var records = first.Records;
            // "other" got its result before "step 1" did, so after the merge records are ordered
            // by result time, not action time.
            Assert.Equal(new[] { "other", "step 1", "last" }, records.Select(r => r.Action));
            Assert.Equal("passed ok", records[1].Result);
            Assert.True(records.Zip(records.Skip(1), (a, b) => a.ResultTimeStamp < b.ResultTimeStamp).All(x => x));

            // A merge of later records while an action waits leaves the result to that action.
            first.LogAction("pending");
            // The second time lies an hour ahead, so this record stays after the pending one once
            // that gets its result.
            first.Merge(new ILoggerRecord[] { new LoggerRecord(DateTime.Now, DateTime.Now.AddHours(1), "later", "kept") });
            first.LogResult("done");
            Assert.Equal(new[] { "done", "kept" }, first.Records.Skip(3).Select(r => r.Result));

            // Assigning Records replaces the whole list rather than merging into it.
            first.Records = second.Records;
            Assert.Equal("other", Assert.Single(first.Records).Action);
        }

        [Fact]
        public void RecordsAreMergedWhileAnotherThreadLogs()
        {
            var log = new RecordsLogger();
            // The 20000 earlier records make each merge a large sort, so the other thread's merges
            // overlap the calls below.
            log.Merge(Enumerable.Range(1, 20000).Select(i => (ILoggerRecord)new LoggerRecord(DateTime.Now, DateTime.Now.AddMinutes(-i), "old", "x")).ToArray());
            // Record.Exception captures a failure on the other thread, which would otherwise not
            // fail the test.
            Exception failure = null;
            var merging = new Thread(() => failure = Record.Exception(() =>
            {
                for (int i = 0; i < 200; i++) log.Merge(new ILoggerRecord[] { new LoggerRecord(DateTime.Now, DateTime.Now, "merged", "x") });
            }));
            merging.Start();
            for (int i = 0; i < 200; i++) log.LogActionAndResult("own", "x");
            merging.Join();
            Assert.Null(failure);
            // 20000 + 200 merged + 200 own = 20400: no record lost or doubled by the concurrent
            // calls.
            Assert.Equal(20400, log.Records.Length);
        }
    }
}
