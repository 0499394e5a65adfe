using System.Collections.Generic;

namespace DataFlow.Component.Interface
{
    /// <summary>
    /// A component class that a partnerLink names
    /// </summary>
    public interface IActionComponent
    {
        object Run(IActionOperationLog operationLog, List<IActionParameter> inputParameters);
    }
}
