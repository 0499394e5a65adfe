using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using DataFlow.Component.Interface;

namespace DataFlow.Engine
{
    /// <summary>
    /// One invoke of a process definition: the component class it runs and its input parameters
    /// </summary>
    public class ActionComponent
    {
        public string ComponentName { get; set; }
        public string AliasName { get; set; }
        public string ComponentLib { get; set; }
        public string ComponentClass { get; set; }
        public bool RunAsThread { get; set; }
        public List<IActionParameter> InputParameters { get; } = new List<IActionParameter>();

        /// <summary>
        /// Load ComponentLib from the application's folder, create ComponentClass and run it
        /// </summary>
        public object Run(IActionOperationLog operationLog)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, this.ComponentLib));
            IActionComponent component = (IActionComponent)Activator.CreateInstance(assembly.GetType(this.ComponentClass, true));
            return component.Run(operationLog, this.InputParameters);
        }
    }
}
