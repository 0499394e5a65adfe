using DataFlow.Component.Interface;

namespace DataFlow.Engine
{
    /// <summary>
    /// Operation header of a running process, with the transaction and log IDs that the node sets
    /// </summary>
    public class ActionOperationLog:ActionOperation,IActionOperationLog
    {
        public string TransactionID { get; set; }
        public int OperationLogID { get; set; }
    }
}
