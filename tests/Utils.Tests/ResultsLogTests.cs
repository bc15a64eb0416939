using System.Linq;
using Utils.ResultsLog;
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
            Assert.True(first.WaitingAction);
            second.LogActionAndResult("other", "done");
            first.LogResult("passed {0}", "ok");
            first.LogActionAndResult("last", "done");

            Assert.Throws<System.Exception>(() => first.LogResult("no action"));
            first.Merge(second.Records);

            var records = first.Records;
            Assert.Equal(new[] { "other", "step 1", "last" }, records.Select(r => r.Action));
            Assert.Equal("passed ok", records[1].Result);
            Assert.True(records.Zip(records.Skip(1), (a, b) => a.ResultTimeStamp < b.ResultTimeStamp).All(x => x));
        }
    }
}
