using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using DataFlow.Component.Interface;

namespace DataFlow.Engine.Tests
{
    /// <summary>
    /// Joins its input values, taking a parameter's value out of it, and records the thread and text
    /// </summary>
    public class Join:IActionComponent
    {
        public static ConcurrentQueue<string> Runs = new ConcurrentQueue<string>();

        public object Run(IActionOperationLog operationLog, List<IActionParameter> inputParameters)
        {
            string text = string.Join(" ", inputParameters.Select(para => para.ParameterValue is IActionParameter
                ? ((IActionParameter)para.ParameterValue).ParameterValue : para.ParameterValue));
            Runs.Enqueue(Environment.CurrentManagedThreadId + ":" + text);
            return new ActionParameter("text", text);
        }
    }

    /// <summary>
    /// Returns the input values as they were handed
    /// </summary>
    public class Pass:IActionComponent
    {
        public object Run(IActionOperationLog operationLog, List<IActionParameter> inputParameters)
        {
            return inputParameters.Select(para => para.ParameterValue).ToArray();
        }
    }

    /// <summary>
    /// Always throws
    /// </summary>
    public class Fail:IActionComponent
    {
        public object Run(IActionOperationLog operationLog, List<IActionParameter> inputParameters)
        {
            throw new InvalidOperationException("failed");
        }
    }
}
