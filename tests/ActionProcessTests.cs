/*
 * Runs ActionProcess end to end against the node database: each test builds a definition with
 * Definition, Link and Invoke, starts an engine with Start and executes it. It then checks the
 * result, the static Join queue or table rows read through Rows. Tests share that database and
 * queue, so rows are told apart by this instance's node URI or log ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

using DataFlow.Component.Interface;
using Node.Lib.Data;
using Node.Lib.Node;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataFlow.Engine.Tests
{
    public class ActionProcessTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test case, so each test gets its own node URI and
        /// log ID.
        /// </summary>
        private string nodeURI = "test-" + Guid.NewGuid();
        private int operationLogID = Random.Shared.Next();

        [Fact]
        public void GetActionOperationReadsEachHeaderField()
        {
            IActionOperation operation = new ActionProcess().GetActionOperation("<process><header><processID><OperationID>OP1</OperationID>"
                + "<OperationName>Name</OperationName><OperationDomain>Domain</OperationDomain><OperationType>System</OperationType>"
                + "<OperationVersion>2.1</OperationVersion><WebService>SendStatusWithOutWait</WebService><Description>Text</Description></processID></header></process>");
            Assert.Equal(new object[] { "OP1", "Name", "Domain", OperationType.System, "2.1", OperationWebMethod.SendStatusWithOutWait, "Text" },
                new object[] { operation.OperationID, operation.OperationName, operation.OperationDomain, operation.OperationType,
                    operation.OperationVersion, operation.WebService, operation.Description });
        }

        [Fact]
        public void ExecuteRunsSequentialStepsInOrderAndResolvesMarks()
        {
            ActionProcess process = this.Start(this.nodeURI);
            IActionParameter name = process.CreateActionParameter("name", "world");
            // Pass returns the values it was handed, and Execute hands back the last step's
            // result, so this array shows how each mark resolved.
            object[] values = (object[])process.Execute(Definition("None", "None", "",
                Invoke("Join", "first", "false", "hello"),
                Invoke("Pass", "last", "false", "{first::text}", "{global::name}", "{global::name}+{first::text}", "plain")));
            IActionParameter first = (IActionParameter)values[0];
            Assert.Equal(new object[] { "text", "hello" }, new object[] { first.ParameterName, first.ParameterValue });
            // {first::text} became the parameter that step first returned, and {global::name}
            // became the very object CreateActionParameter made. Mixed text became the string
            // world+hello, and plain text passes unchanged.
            Assert.Same(name, values[1]);
            Assert.Equal(new object[] { "world+hello", "plain" }, values.Skip(2));
        }

        [Fact]
        public void VariableWithTextOverwritesGlobalAndBlankOneKeepsIt()
        {
            ActionProcess process = this.Start(this.nodeURI);
            process.CreateActionParameter("a", "global a");
            process.CreateActionParameter("b", "global b");
            // Variable a's text replaces the global's value, but b holds only a space, so the
            // global value stays.
            object[] values = (object[])process.Execute(Definition("None", "None",
                "<variable name='a'>variable a</variable><variable name='b'> </variable>",
                Invoke("Pass", "last", "false", "{global::a}", "{global::b}")));
            Assert.Equal(new object[] { "variable a", "global b" }, values.Select(value => ((IActionParameter)value).ParameterValue));
        }

        [Fact]
        public void ThreadedStepsRunInOrderOnOneThreadAfterSequentialOnes()
        {
            // Runs is static and shared by every test, so it is emptied first.
            Join.Runs.Clear();
            object result = this.Start(this.nodeURI).Execute(Definition("None", "None", "",
                Invoke("Join", "first", "false", "one"),
                Invoke("Join", "thread1", "true", "{first::text}", "two"),
                Invoke("Join", "thread2", "true", "{thread1::text}", "three"),
                Invoke("Join", "last", "false", "four")));
            Assert.Equal("four", ((IActionParameter)result).ParameterValue);
            // Even with type None, threaded steps lead to one completion row; it is polled because
            // it is written once the threads finish.
            DataRow completion = Assert.Single(this.WaitFor(() => this.Rows("NODE_OPERATION_LOG_STATUS", "OPERATION_LOG_ID", this.operationLogID)));
            // The colon keeps a thread ID such as 1 from matching the prefix of 12 when runs are
            // compared with StartsWith.
            string main = Environment.CurrentManagedThreadId + ":";
            string[] runs = Join.Runs.ToArray();
            // The main thread ran one and four before any threaded step, so threaded steps wait
            // for the sequential ones.
            Assert.Equal(new[] { main + "one", main + "four" }, runs.Take(2));
            // thread1 saw first's text and thread2 saw thread1's, so the threaded steps ran in
            // order.
            Assert.Equal(new[] { "one two", "one two three" }, runs.Skip(2).Select(run => run.Substring(run.IndexOf(':') + 1)));
            string thread = runs[2].Substring(0, runs[2].IndexOf(':') + 1);
            // Both threaded steps ran on one thread other than the test's own.
            Assert.True(thread != main && runs[3].StartsWith(thread));
            DataRow last = this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI).Single(row => row["PROCESS_NAME"].Equals("thread2"));
            Assert.True((DateTime)completion["CREATED_DTTM"] >= (DateTime)last["UPDATED_DTTM"]);
        }

        [Fact]
        public void FailedThreadedStepEndsItsThreadWithoutCompletionRecordAndLeavesHostRunning()
        {
            // t1 throws on its thread and t2 never runs; despite System with SendStatusAndWait, no
            // completion row is written.
            this.Start(this.nodeURI).Execute(Definition("System", "SendStatusAndWait", "", Invoke("Fail", "t1", "true"), Invoke("Join", "t2", "true", "x")));
            this.WaitFor(() => this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI).Where(row => row["PROCESS_STATUS"].Equals("Stopped")).ToList());
            // Gives t2 and a completion row time to appear before the test asserts that they did
            // not.
            Thread.Sleep(500);
            Assert.Equal("t1:Stopped", string.Join(",", this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI).Select(row => row["PROCESS_NAME"] + ":" + row["PROCESS_STATUS"])));
            Assert.Empty(this.Rows("NODE_OPERATION_LOG_STATUS", "OPERATION_LOG_ID", this.operationLogID));
        }

        [Fact]
        public void MonitorClearsOnlyThisNodeAndStopsEveryStepEvenAFailedOne()
        {
            string otherNode = "test-" + Guid.NewGuid();
            this.Start(otherNode).Execute(Definition("None", "None", "", Invoke("Join", "a", "false", "x")));
            this.Start(this.nodeURI).Execute(Definition("None", "None", "", Invoke("Join", "a", "false", "x")));
            ActionProcess process = this.Start(this.nodeURI);
            // Starting this node again removed its own rows but left the other node's single row.
            Assert.Empty(this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI));
            Assert.Single(this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", otherNode));

            Assert.Throws<InvalidOperationException>(() => process.Execute(Definition("None", "None", "",
                Invoke("Join", "a", "false", "x"), Invoke("Fail", "b", "false"))));
            // b's row is Stopped too, although its component threw; sorting keeps the check
            // independent of the table's row order.
            Assert.Equal(new[] { "a:Stopped", "b:Stopped" }, this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI)
                .Select(row => row["PROCESS_NAME"] + ":" + row["PROCESS_STATUS"]).OrderBy(text => text));
        }

        [Theory]
        [InlineData("System", "SendStatusAndWait", true)]
        [InlineData("System", "SendStatusWithOutWait", true)]
        [InlineData("System", "None", false)]
        [InlineData("None", "SendStatusAndWait", false)]
        public void CompletionRecordIsWrittenForSystemOperationsThatSendStatus(string type, string webService, bool written)
        {
            // Read before the run, this number plus one should be the new status row's ID, so 41
            // gives 42.
            int lastUsed = (int)this.Rows("SYS_SEQUENCE_NO", "TABLE_NAME", "NODE_OPERATION_LOG_STATUS").Single()["LAST_USED_NUMBER"];
            this.Start(this.nodeURI).Execute(Definition(type, webService, "", Invoke("Join", "a", "false", "x")));
            List<DataRow> rows = this.Rows("NODE_OPERATION_LOG_STATUS", "OPERATION_LOG_ID", this.operationLogID);
            // No row flattens to an empty list, which matches the two cases where nothing is
            // written.
            Assert.Equal(written ? new object[] { lastUsed + 1, "Completed" } : new object[0],
                rows.SelectMany(row => new[] { row["OPERATION_LOG_STATUS_ID"], row["STATUS_CD"] }));
        }

        [Fact]
        public void InvokeWithoutPartnerLinkIsLeftOut()
        {
            // No partnerLink named Nowhere exists in Definition, so step b is dropped: the result
            // comes from a, and only a gets a monitor row.
            object result = this.Start(this.nodeURI).Execute(Definition("None", "None", "",
                Invoke("Join", "a", "false", "x"), Invoke("Nowhere", "b", "false", "y")));
            Assert.Equal("x", ((IActionParameter)result).ParameterValue);
            Assert.Equal("a", this.Rows("NODE_PROCESS_MONITOR", "NODE_ADDRESS", this.nodeURI).Single()["PROCESS_NAME"]);
        }

        [Fact]
        public void RunAsThreadThatIsNeitherTrueNorFalseThrows()
        {
            // Anything but true or false in runAsThread, here yes, makes Execute throw
            // FormatException.
            Assert.Throws<FormatException>(() => this.Start(this.nodeURI).Execute(Definition("None", "None", "", Invoke("Join", "a", "yes", "x"))));
        }

        [Theory]
        [InlineData("NoLibrary", typeof(FileNotFoundException))]
        [InlineData("NoClass", typeof(TypeLoadException))]
        public void MissingLibraryOrClassMakesExecuteThrow(string partnerLink, Type exception)
        {
            // Assembly.LoadFrom throws FileNotFoundException for Missing.dll, and GetType with
            // throwOnError true throws TypeLoadException for a class the test assembly lacks.
            Assert.Throws(exception, () => this.Start(this.nodeURI).Execute(Definition("None", "None", "", Invoke(partnerLink, "a", "false"))));
        }

        [Fact]
        public void MergedByteArrayIsReadAsUtf8AndMissingGlobalAsNothing()
        {
            ActionProcess process = this.Start(this.nodeURI);
            process.CreateActionParameter("bytes", Encoding.UTF8.GetBytes("grüße"));
            process.CreateActionParameter("name", "world");
            // The ten-second limit makes a hang fail the test instead of blocking it.
            Task<object> run = Task.Run(() => process.Execute(Definition("None", "None", "", Invoke("Pass", "a", "false", "{global::bytes} {global::missing}{global::name}"))));
            Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
            // The byte-array global is read as UTF-8, giving grüße, then the literal space,
            // nothing for the missing global, then world.
            Assert.Equal("grüße world", ((object[])run.Result)[0]);
        }

        private ActionProcess Start(string nodeURI)
        {
            ActionProcess process = new ActionProcess();
            process.NodeURI = nodeURI;
            // NodeURI is set before Initialize, and the IDs are set on the log after it; the
            // completion checks find rows by this log ID.
            process.Initialize();
            process.ActionOperationLog.TransactionID = "T1";
            process.ActionOperationLog.OperationLogID = this.operationLogID;
            return process;
        }

        private List<DataRow> Rows(string tableName, string column, object value)
        {
            DataTable table = new DataTable();
            new DBAdapter("node").GetDataTable(tableName, "select * from " + tableName, table);
            // Loads the whole table and filters in memory; boxed Equals needs matching types, so
            // an int value never equals a long one.
            return table.Rows.Cast<DataRow>().Where(row => row[column].Equals(value)).ToList();
        }

        private List<DataRow> WaitFor(Func<List<DataRow>> read)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<DataRow> rows;
            // Polls every 50 ms for up to ten seconds and returns the last read, possibly empty,
            // for the caller to assert on.
            while ((rows = read()).Count == 0 && watch.Elapsed.TotalSeconds < 10)
                Thread.Sleep(50);
            return rows;
        }

        private static string Definition(string type, string webService, string variables, params string[] invokes)
        {
            // Every definition carries the same five partner links, two of them to a missing
            // library and a missing class, and the variables go in as raw XML.
            return "<process><processID><OperationID>OP1</OperationID><OperationName>Test</OperationName><OperationType>" + type
                + "</OperationType><WebService>" + webService + "</WebService></processID><variables>" + variables + "</variables><partnerLinks>"
                + Link("Join", "DataFlow.Engine.Tests.dll", "DataFlow.Engine.Tests.Join") + Link("Pass", "DataFlow.Engine.Tests.dll", "DataFlow.Engine.Tests.Pass")
                + Link("Fail", "DataFlow.Engine.Tests.dll", "DataFlow.Engine.Tests.Fail") + Link("NoLibrary", "Missing.dll", "Missing.Component")
                + Link("NoClass", "DataFlow.Engine.Tests.dll", "DataFlow.Engine.Tests.Missing") + "</partnerLinks><sequence>" + string.Concat(invokes) + "</sequence></process>";
        }

        private static string Link(string name, string library, string className)
        {
            return "<partnerLink name='" + name + "'><extension><component library='" + library + "' class='" + className + "'/></extension></partnerLink>";
        }

        private static string Invoke(string partnerLink, string aliasName, string runAsThread, params string[] values)
        {
            // Each value becomes a parameter named p of type System.String, and the runAsThread
            // text goes in unchanged, so invalid values reach the engine.
            return "<invoke partnerLink='" + partnerLink + "'><extension><component aliasName='" + aliasName + "' runAsThread='" + runAsThread
                + "'/><inputParameters>" + string.Concat(values.Select(value => "<parameter name='p' value='" + value + "' type='System.String'/>"))
                + "</inputParameters></extension></invoke>";
        }
    }
}
