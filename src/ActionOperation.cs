/*
 * Parses a process definition's XML and copies the children of the first processID element, found
 * at any depth, into the header properties. GetText returns null when either that element or the
 * child is missing.
 */
using System;
using System.Xml;

using DataFlow.Component.Interface;
using Node.Lib.Node;

namespace DataFlow.Engine
{
    /// <summary>
    /// Header of a process definition, read from its processID element
    /// </summary>
    public class ActionOperation:IActionOperation
    {
        public ActionOperation()
        {
        }

        /// <summary>
        /// Read the header from the processID element of a process definition
        /// </summary>
        public ActionOperation(string processConfig)
        {
            XmlDocument xProcess = new XmlDocument();
            xProcess.LoadXml(processConfig);
            XmlNode header = xProcess.SelectSingleNode("//processID");
            this.OperationID = this.GetText(header, "OperationID");
            this.OperationName = this.GetText(header, "OperationName");
            this.OperationDomain = this.GetText(header, "OperationDomain");
            // A missing OperationType falls back to None, but present text must match a member
            // name exactly, with case counted. Lowercase system or an empty element throws
            // ArgumentException, while System gives OperationType.System.
            this.OperationType = Enum.Parse<OperationType>(this.GetText(header, "OperationType") ?? "None");
            this.OperationVersion = this.GetText(header, "OperationVersion");
            // The same rule holds here: an absent element gives None, and SendStatusAndWait gives
            // that member.
            this.WebService = Enum.Parse<OperationWebMethod>(this.GetText(header, "WebService") ?? "None");
            this.Description = this.GetText(header, "Description");
        }

        public string OperationID { get; set; }
        public string OperationName { get; set; }
        public string OperationDomain { get; set; }
        public OperationType OperationType { get; set; }
        public string OperationVersion { get; set; }
        public OperationWebMethod WebService { get; set; }
        public string Description { get; set; }

        private string GetText(XmlNode header, string name)
        {
            // InnerText gathers the text of every descendant of the child, not only its first text
            // node.
            return header?.SelectSingleNode(name)?.InnerText;
        }
    }
}
