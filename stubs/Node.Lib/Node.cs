// Stand-in for the node's own library: the operation enums that ActionProcess reads.
namespace Node.Lib.Node
{
    /// <summary>
    /// Kind of operation; System operations may send a completion status
    /// </summary>
    public enum OperationType
    {
        None,
        System
    }

    /// <summary>
    /// How an operation reports its status
    /// </summary>
    public enum OperationWebMethod
    {
        None,
        SendStatusAndWait,
        SendStatusWithOutWait
    }
}
