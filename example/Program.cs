/*
 * Sets up an ActionProcess with a node URI, then gives its operation log a new GUID as transaction
 * ID and the process ID as log ID, executes the file's text and prints the returned parameter as
 * name = value.
 */
using System;
using System.IO;

using DataFlow.Component.Interface;
using DataFlow.Engine;

namespace Example
{
    /// <summary>
    /// The node's part: runs the process definition file named on the command line
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ActionProcess process = new ActionProcess();
            process.NodeURI = "http://localhost/example-node";
            process.Initialize();
            process.ActionOperationLog.TransactionID = Guid.NewGuid().ToString();
            process.ActionOperationLog.OperationLogID = Environment.ProcessId;
            // The cast throws if Execute returns a non-null value that is not an IActionParameter.
            IActionParameter result = (IActionParameter)process.Execute(File.ReadAllText(args[0]));
            Console.WriteLine(result.ParameterName + " = " + result.ParameterValue);
        }
    }
}
