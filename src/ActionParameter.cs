using DataFlow.Component.Interface;

namespace DataFlow.Engine
{
    /// <summary>
    /// A named value handed to a component, or returned by one
    /// </summary>
    public class ActionParameter:IActionParameter
    {
        public ActionParameter()
        {
        }

        public ActionParameter(string name,object value)
        {
            this.ParameterName = name;
            this.ParameterValue = value;
        }

        public string ParameterName { get; set; }
        public object ParameterValue { get; set; }
        public string ParameterType { get; set; }
    }
}
