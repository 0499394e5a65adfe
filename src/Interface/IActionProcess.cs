/*
 * Engine contract that the node drives: the tests set NodeURI and call Initialize before Execute,
 * and CreateActionParameter's values become reachable as global marks.
 */
namespace DataFlow.Component.Interface
{
    /// <summary>
    /// A process engine that the node drives
    /// </summary>
    public interface IActionProcess
    {
        string NodeURI { get; set; }
        IActionOperationLog ActionOperationLog { get; }
        void Initialize();
        IActionOperation CreateActionOperation();
        IActionOperation GetActionOperation(string processConfig);
        object Execute(string processConfig);
        IActionParameter CreateActionParameter(string name, object value);
    }
}
