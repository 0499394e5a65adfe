/*
 * Declares the header fields that a process definition carries and that components receive;
 * ActionOperation fills them from processID, and IActionOperationLog adds the run's IDs.
 */
using Node.Lib.Node;

namespace DataFlow.Component.Interface
{
    /// <summary>
    /// Header of a process definition
    /// </summary>
    public interface IActionOperation
    {
        string OperationID { get; set; }
        string OperationName { get; set; }
        string OperationDomain { get; set; }
        OperationType OperationType { get; set; }
        string OperationVersion { get; set; }
        OperationWebMethod WebService { get; set; }
        string Description { get; set; }
    }
}
