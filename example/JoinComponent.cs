using System.Collections.Generic;

using DataFlow.Component.Interface;
using DataFlow.Engine;

namespace Example
{
    /// <summary>
    /// Joins its input values with spaces; a value that a mark resolved to a parameter gives that
    /// parameter's value
    /// </summary>
    public class JoinComponent:IActionComponent
    {
        public object Run(IActionOperationLog operationLog, List<IActionParameter> inputParameters)
        {
            List<string> values = new List<string>();
            foreach (IActionParameter para in inputParameters)
            {
                object value = para.ParameterValue;
                if (value is IActionParameter)
                    value = ((IActionParameter)value).ParameterValue;
                values.Add(value + "");
            }
            return new ActionParameter("text", string.Join(" ", values));
        }
    }
}
