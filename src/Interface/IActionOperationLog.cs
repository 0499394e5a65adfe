namespace DataFlow.Component.Interface
{
    /// <summary>
    /// Operation header of a running process, with the IDs that the node gives it
    /// </summary>
    public interface IActionOperationLog : IActionOperation
    {
        string TransactionID { get; set; }
        int OperationLogID { get; set; }
    }
}
