/*
 * Runs a data flow process described by an XML configuration. Execute reads the operation header
 * into the shared operation log, creates a monitor for the operation and transaction, and then
 * loads the XML. ExecuteProcess turns the variable elements into global parameters, and turns each
 * invoke element that has a matching partnerLink into a component with input parameters.
 * RunProcess runs the non-threaded components in document order on the caller's thread and stores
 * each result under its alias, so that later parameters can refer to it with "{alias::...}" marks.
 * Threaded components go to one background thread, which runs them in order; a completion status
 * row is written either by that thread or, when there are no threaded components, by RunProcess
 * for System status operations.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using System.Text;

using DataFlow.Component.Interface;
using Node.Lib.Node;
using Node.Lib.Data;

namespace DataFlow.Engine
{
    public class ActionProcess:IActionProcess
    {
        /// <summary>
        /// Must be set before Initialize or Execute, which both pass it to a new ActionMonitor.
        /// </summary>
        private string nodeURI;
        /// <summary>
        /// Replaced by both Initialize and Execute; the instance created in Execute is the one
        /// RunProcess and the background thread report to.
        /// </summary>
        private ActionMonitor monitor;

        //DataFlow Operation
        private ActionOperation operation;
        /// <summary>
        /// Created once per instance; GetOperationLog fills it, every component's Run receives this
        /// same object, and UpdateCompleteLog reads its OperationLogID.
        /// </summary>
        private ActionOperationLog operationLog;
        private XmlDocument xProcess;
        /// <summary>
        /// Results of sequential components keyed by alias. It is never cleared, and Hashtable.Add
        /// throws ArgumentException on a duplicate key, so aliases must be unique across sequential
        /// components and across repeated Execute calls on one instance.
        /// </summary>
        private Hashtable htProcessResult;

        /// <summary>
        /// Global parameters, filled by CreateActionParameter and by variable elements, and read by
        /// "{global::name}" marks through GetActionParameter.
        /// </summary>
        private List<IActionParameter> gParameters;

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public ActionProcess()
        {
            this.operationLog = new ActionOperationLog();
            this.xProcess = new XmlDocument();
            this.htProcessResult = new Hashtable();
            this.gParameters = new List<IActionParameter>();
        }
        #endregion

        #region Implementation of IActionProcess

        /// <summary>
        /// Get or set the NodeURI
        /// </summary>
        public string NodeURI
        {
            get
            {
                return nodeURI;
            }
            set
            {
                nodeURI = value;
            }
        }

        /// <summary>
        /// Get operation log generated while process is executed
        /// </summary>
        public IActionOperationLog ActionOperationLog
        {
            get 
            {
                return operationLog;
            }
        }

        /// <summary>
        /// Initialize action monitor, create necessary database records
        /// </summary>
        public void Initialize()
        {
            this.monitor = new ActionMonitor();
            // Clears the monitor records for this node URI, so NodeURI must already be set.
            this.monitor.ClearProcess(this.nodeURI);
        }

        /// <summary>
        /// Create new ActionOperation instance
        /// </summary>
        /// <returns>IActionOperation </returns>
        public IActionOperation CreateActionOperation()
        {
            return new ActionOperation();
        }

        /// <summary>
        /// Get ActionOperation by process configuration in XML format
        /// <processID>
        /// string OperationID
        /// string OperationName
        /// string WebService (enumeration: OperationWebMethod)
        /// Description
        /// </processID>
        /// </summary>
        /// <param name="processConfig"></param>
        /// <returns>IActionOperation</returns>
        public IActionOperation GetActionOperation(string processConfig)
        {
            return new ActionOperation(processConfig);
        }

        /// <summary>
        /// Execute the process based on process configuration in XML format
        /// </summary>
        /// <param name="processConfig">processConfig in string format</param>
        /// <returns>object</returns>
        public object Execute(string processConfig)
        {
            // The operation must be parsed first, because GetOperationLog copies its fields and
            // the monitor needs its OperationID. TransactionID is read from the log as it stands,
            // since GetOperationLog does not set it.
            this.operation = new ActionOperation(processConfig);
            this.GetOperationLog();
            this.monitor = new ActionMonitor(operation.OperationID,operationLog.TransactionID,nodeURI);
            // The same string is parsed again as an XmlDocument so that ExecuteProcess can query
            // it with XPath.
            this.xProcess.LoadXml(processConfig);
            return this.ExecuteProcess();
        }

        /// <summary>
        /// Create new ActionParameter instance
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="value">Parameter value</param>
        /// <returns></returns>
        public IActionParameter CreateActionParameter(string name,object value)
        {
            ActionParameter para = new ActionParameter(name,value);
            // Each parameter created here becomes global as well. Duplicate names are allowed, and
            // GetActionParameter returns the first one that matches.
            this.gParameters.Add(para);
            return para;
        }
        #endregion

        #region private methods
        private void GetOperationLog()
        {
            operationLog.OperationID = operation.OperationID;
            operationLog.OperationName = operation.OperationName;
            operationLog.OperationDomain = operation.OperationDomain;
            operationLog.OperationType = operation.OperationType;
            operationLog.OperationVersion = operation.OperationVersion;
            operationLog.WebService = operation.WebService;
            operationLog.Description = operation.Description;
        }

        private object ExecuteProcess()
        {
            List<ActionComponent> comps = new List<ActionComponent>();
            // A variable whose text is blank is skipped and leaves any existing value alone.
            // Otherwise it overwrites the global parameter with the same name, compared
            // case-insensitively and trimmed, or adds a new one.
            XmlNodeList variables = this.xProcess.SelectNodes(".//variables/variable");
            foreach (XmlNode variable in variables)
            {
                string aliasName = variable.Attributes["name"].Value;
                string value = variable.InnerText;
                if (value.Trim() != string.Empty)
                {
                    IActionParameter apara = this.GetActionParameter(gParameters, aliasName);
                    if (apara != null)
                        apara.ParameterValue = value;
                    else
                        this.CreateActionParameter(aliasName, value);
                }
            }

            // Invoke elements are taken from anywhere in the document in document order, which is
            // the run order of the sequential components. An invoke whose partnerLink has no
            // matching element is dropped without error.
            XmlNodeList invokes = this.xProcess.SelectNodes(".//invoke");
            foreach (XmlNode invoke in invokes)
            {
                ActionComponent comp = this.GetActionComponent(invoke);
                if (comp != null)
                    comps.Add(comp);
            }
            return this.RunProcess(comps);
        }

        private ActionComponent GetActionComponent(XmlNode node)
        {
            string partnerLinkName = node.Attributes["partnerLink"].Value;
            // Searches the whole owner document for a partnerLink element whose name attribute
            // equals the invoke's partnerLink value.
            XmlNode partnerLinkNode = node.OwnerDocument.SelectSingleNode(".//partnerLink[@name='" + partnerLinkName + "']");
            if (partnerLinkNode == null) return null;
            ActionComponent comp = new ActionComponent();
            comp.ComponentName = partnerLinkName;
            // The alias and threading flag come from the invoke's own extension/component, while
            // the library and class come from the partnerLink's. bool.Parse accepts "true" or
            // "false" in any case and throws FormatException on anything else.
            comp.AliasName = node.SelectSingleNode("./extension/component").Attributes["aliasName"].Value;
            comp.RunAsThread = bool.Parse(node.SelectSingleNode("./extension/component").Attributes["runAsThread"].Value);
            comp.ComponentLib = partnerLinkNode.SelectSingleNode("./extension/component").Attributes["library"].Value;
            comp.ComponentClass = partnerLinkNode.SelectSingleNode("./extension/component").Attributes["class"].Value;

            XmlNode inputParams = node.SelectSingleNode("./extension/inputParameters");
            if (inputParams != null)
            {
                XmlNodeList paramNodes = inputParams.SelectNodes("./parameter");
                foreach (XmlNode paraNode in paramNodes)
                {
                    // Values are kept as raw text here; marks in them are resolved only just
                    // before the component runs.
                    ActionParameter para = new ActionParameter();
                    para.ParameterName = paraNode.Attributes["name"].Value;
                    para.ParameterValue = paraNode.Attributes["value"].Value;
                    para.ParameterType = paraNode.Attributes["type"].Value;
                    comp.InputParameters.Add(para);
                }
            }
            return comp;
        }

        private object RunProcess(List<ActionComponent> comps)
        {
            // Ends up holding the last sequential component's result. Threaded results are never
            // returned, so when every component is threaded the method returns null.
            object result = null;
            //List of concurrent components
            List<ActionComponent> runAsThreadComps = new List<ActionComponent>();
            foreach (ActionComponent comp in comps)
            {
                //if component is not running as thread, execute it directly
                //otherwise, Add it into concurrent list
                if (!comp.RunAsThread)
                {
                    #region RunAsSequence
                    //GetActionParameters
                    this.GetRealActionParameters(comp);
                    // StopProcess runs on both paths so the monitor entry is always closed. After
                    // a rethrow no later component starts, including the threaded ones, and the
                    // failed alias is not recorded.
                    try
                    {
                        //run component and write monitor log
                        this.monitor.StartProcess(comp.AliasName);
                        result = comp.Run(this.operationLog);
                        this.monitor.StopProcess(comp.AliasName);
                    }
                    catch (Exception ex)
                    {
                        this.monitor.StopProcess(comp.AliasName);
                        throw ex;
                    }
                    // Recorded only after a successful run, so that later components, threaded
                    // ones included, can resolve "{alias::...}" marks to this result.
                    this.htProcessResult.Add(comp.AliasName, result);
                    #endregion
                }
                else //Add to list
                    runAsThreadComps.Add(comp);
            }
            if (runAsThreadComps.Count > 0)
            {
                //If the process contains concurrent component, create a new thread to execute.
                System.Threading.Thread th = new System.Threading.Thread(RunProcessThread);
                // The thread is not joined, so Execute returns before the threaded components
                // finish. The thread works on the same monitor, operation log and result table
                // fields.
                th.Start(runAsThreadComps);
            }
            else
            {
                // Without threaded components the completion row is written here. Otherwise the
                // thread writes it after its last component succeeds.
                if (this.operation.OperationType == OperationType.System 
                    && (this.operation.WebService == OperationWebMethod.SendStatusAndWait 
                      || this.operation.WebService == OperationWebMethod.SendStatusWithOutWait))
                {
                    this.UpdateCompleteLog();
                }
            }
            return result;
        }

        private void RunProcessThread(object obj)
        {
            // Results local to the thread, so that a threaded component can refer to an earlier
            // threaded one. Sequential results in htProcessResult are still checked first.
            Hashtable ht = new Hashtable();
            List<ActionComponent> comps = (List<ActionComponent>)obj;
            foreach(ActionComponent comp in comps)
            {
                //GetActionParameters
                this.GetRealActionParameters(comp, ht);
                try
                {
                    //run component and write monitor log
                    this.monitor.StartProcess(comp.AliasName);
                    // A duplicate alias makes Add throw after Run has finished; the catch below
                    // then ends the thread.
                    ht.Add(comp.AliasName, comp.Run(this.operationLog));
                    this.monitor.StopProcess(comp.AliasName);

                }
                catch (Exception)
                {
                    this.monitor.StopProcess(comp.AliasName);
                    // A failing threaded component ends the thread here, so no completion record
                    // is written. Nothing is rethrown, as that would end the host process.
                    return;
                }
            }
            this.UpdateCompleteLog();
        }

        private void GetRealActionParameters(ActionComponent comp, Hashtable ht)
        {
            //Transfer parameter value from processResults by ComponentName and MethodName
            foreach (IActionParameter para in comp.InputParameters)
            {
                // A null value becomes an empty string through the concatenation.
                string text = (para.ParameterValue + "").Trim();
                // Strips the outer braces and checks whether another brace remains. "{A::x}"
                // becomes "A::x", which has no brace, so it resolves to the referenced object
                // itself. "Hi {A::x} {B::y}" still contains "{", so it is merged into text. Plain
                // text without "::" comes back unchanged, but "abc::def" without braces is still
                // looked up as alias abc.
                if (text.TrimStart("{".ToCharArray()).TrimEnd("}".ToCharArray()).IndexOf("{") != -1)
                {
                    para.ParameterValue = this.GetMergedContent(text, ht);
                }
                else
                {
                    para.ParameterValue = this.GetMarkValue(text, ht);
                }
            }
        }

        private string GetMergedContent(string content,Hashtable ht)
        {
            // Repeats until no complete "{...}" pair remains. Replace substitutes every occurrence
            // of the mark at once. For example, "Hi {global::user}!" with global user "Ann"
            // becomes "Hi Ann!".
            string mark = this.GetMarks(content);
            while (mark.Trim() != string.Empty)
            {
                object obj = this.GetMarkValue(mark, ht);
                if (obj != null)
                {
                    // The resolved object is cast to IActionParameter, so a referenced result must
                    // be one. A null comes from a global mark that names no parameter, and in that
                    // case the mark is removed.
                    object paraVal = ((IActionParameter)obj).ParameterValue;
                    // Byte array values are decoded as UTF-8 text.
                    if (paraVal is byte[])
                        content = content.Replace(mark, new UTF8Encoding().GetString((byte[])paraVal));
                    else
                        content = content.Replace(mark, paraVal + "");
                }
                else
                    content = content.Replace(mark, "");
                mark = this.GetMarks(content);
            }
            return content;
            
        }

        private string GetMarks(string content)
        {
            // Pairs the first "{" with the first "}". For "a{x}b", begin is 1 and end is 3, giving
            // "{x}".
            int begin = content.IndexOf("{");
            int end = content.IndexOf("}");
            if (begin == -1 || end == -1) return "";
            return content.Substring(begin, end - begin + 1);
        }
        /// <summary>
        /// Check if value is {0::para1} or {0::System.Object[]} format.
        /// It means the parameter value indicated other method end result.
        /// </summary>
        /// <param name="markedVal">markedVal</param>
        /// <param name="ht">ht</param>
        /// <returns>object</returns>
        private object GetMarkValue(string markedVal, Hashtable ht)
        {
            markedVal = markedVal.TrimStart("{".ToCharArray()).TrimEnd("}".ToCharArray());
            // With RemoveEmptyEntries, "A::" yields a single entry and is returned unchanged as
            // "A::", while "A::x" yields "A" and "x".
            string[] values = markedVal.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);

            if (values.Length != 2) return markedVal;
            // The "global" prefix is matched case-insensitively and returns the parameter or null.
            if (values[0].ToLower().Trim() == "global")
            {
                return this.GetActionParameter(gParameters, values[1]);
            }
            // Only the alias before "::" is used; the part after it is ignored, so the whole
            // result object comes back. The alias lookup is case-sensitive, and sequential results
            // take precedence over thread-local ones.
            if (this.htProcessResult[values[0]] != null) return this.htProcessResult[values[0]];
            if (ht == null) return markedVal;
            if (ht[values[0]] == null) return markedVal;
            return ht[values[0]];
        }

        /// <summary>
        /// Check if value is in {0::para1},{0::System.Object[][]} format.
        /// It means the parameter value indicated other method end result.
        /// </summary>
        /// <param name="comp"></param>
        private void GetRealActionParameters(ActionComponent comp)
        {
            // With no thread table, only global parameters and sequential results can be resolved.
            GetRealActionParameters(comp, null);
        }

        private IActionParameter GetActionParameter(List<IActionParameter> parameters, string pName)
        {
            // Names are compared trimmed and lower-cased, and the first match wins.
            pName = pName.ToLower().Trim();
            foreach (IActionParameter para in parameters)
            {
                if (para.ParameterName.ToLower().Trim() == pName)
                    return para;
            }
            return null;
        }

        private void UpdateCompleteLog()
        {
            // Takes the next status ID by reading the last used number from SYS_SEQUENCE_NO,
            // adding one and writing it back, and then inserts a "Completed" status row with that
            // ID. The sequence row must exist, since Rows[0] is read without a check.
            DBAdapter dbAdapter = new DBAdapter("node");
            string query = "select LAST_USED_NUMBER from SYS_SEQUENCE_NO where TABLE_NAME='NODE_OPERATION_LOG_STATUS' and COLUMN_NAME='OPERATION_LOG_STATUS_ID'";
            DataTable dt = new DataTable();
            dbAdapter.GetDataTable("SYS_SEQUENCE_NO", query, dt);
            int operlogSeq = int.Parse(dt.Rows[0]["LAST_USED_NUMBER"] + "");
            operlogSeq++;
            query = "update SYS_SEQUENCE_NO set LAST_USED_NUMBER = " + operlogSeq + " where TABLE_NAME='NODE_OPERATION_LOG_STATUS' and COLUMN_NAME='OPERATION_LOG_STATUS_ID'";
            dbAdapter.ExecuteNonQuery(query);

            // The always-false condition returns no rows, only the table's schema, so that NewRow
            // has the right columns for the insert.
            query = "select * from NODE_OPERATION_LOG_STATUS where 1<>1";
            DataSet dsLogStatus = new DataSet();
            dbAdapter.GetDataSet("NODE_OPERATION_LOG_STATUS", query, dsLogStatus);
            DataRow row = dsLogStatus.Tables[0].NewRow();
            row["OPERATION_LOG_STATUS_ID"] = operlogSeq;
            // OperationLogID is taken from the shared log; nothing in this class assigns it.
            row["OPERATION_LOG_ID"] = operationLog.OperationLogID;
            row["STATUS_CD"] = "Completed";
            row["MESSAGE"] = operation.OperationName + " Process is completed";
            row["CREATED_DTTM"] = DateTime.Now;
            row["CREATED_BY"] = "Node";

            dsLogStatus.Tables[0].Rows.Add(row);
            dbAdapter.UpdateDataSet("NODE_OPERATION_LOG_STATUS", dsLogStatus);
        }
        #endregion

    }
}
