/*
 * Records the steps of a process as rows of the monitor table that the settings name. StartProcess
 * inserts a Running row under a new GUID and remembers that GUID by alias, StopProcess looks the
 * GUID up to set the row Stopped, and ClearProcess deletes a node's rows. Each statement goes
 * through the adapter with its values bound to $1, $2 and so on, and each call opens its own
 * connection.
 */
using System;
using System.Collections.Generic;

using DataFlow.Engine.Properties;
using Node.Lib.Data;

namespace DataFlow.Engine
{
    /// <summary>
    /// Writes a row of the process monitor table for each step of a process
    /// </summary>
    public class ActionMonitor
    {
        private Settings settings = Settings.Default;
        private DBAdapter dbAdapter = new DBAdapter(Settings.Default.PM_DATASOURCE);
        private string operationID;
        private string transactionID;
        private string nodeURI;
        /// <summary>
        /// Maps each alias to the GUID of its latest row; starting the same alias twice overwrites
        /// the entry, so a later stop updates only the newest row.
        /// </summary>
        private Dictionary<string, string> processIDs = new Dictionary<string, string>();

        /// <summary>
        /// Leaves the operation, transaction and node null, and the insert writes these as NULL.
        /// </summary>
        public ActionMonitor()
        {
        }

        public ActionMonitor(string operationID, string transactionID, string nodeURI)
        {
            this.operationID = operationID;
            this.transactionID = transactionID;
            this.nodeURI = nodeURI;
        }

        /// <summary>
        /// Delete the monitor rows of a node
        /// </summary>
        public void ClearProcess(string nodeURI)
        {
            this.dbAdapter.ExecuteNonQuery("delete from " + settings.PM_TABLE + " where " + settings.PM_NODE_URI + " = $1", nodeURI);
        }

        /// <summary>
        /// Insert a Running row for a step
        /// </summary>
        public void StartProcess(string aliasName)
        {
            string processID = Guid.NewGuid().ToString();
            this.processIDs[aliasName] = processID;
            this.dbAdapter.ExecuteNonQuery("insert into " + settings.PM_TABLE + " (" + settings.PM_ID + ", " + settings.PM_TRANS_ID + ", "
                + settings.PM_OPER_ID + ", " + settings.PM_NAME + ", " + settings.PM_STATUS + ", " + settings.PM_UPDATE_TIME + ", "
                + settings.PM_UPDATE_BY + ", " + settings.PM_NODE_URI + ") values ($1, $2, $3, $4, $5, $6, $7, $8)",
                processID, this.transactionID, this.operationID, aliasName, "Running", DateTime.Now, "Node", this.nodeURI);
        }

        /// <summary>
        /// Mark the step's row Stopped
        /// </summary>
        public void StopProcess(string aliasName)
        {
            // Throws KeyNotFoundException if this instance never started the alias.
            this.dbAdapter.ExecuteNonQuery("update " + settings.PM_TABLE + " set " + settings.PM_STATUS + " = $1, " + settings.PM_UPDATE_TIME
                + " = $2 where " + settings.PM_ID + " = $3", "Stopped", DateTime.Now, this.processIDs[aliasName]);
        }
    }
}
