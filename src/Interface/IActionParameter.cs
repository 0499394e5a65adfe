namespace DataFlow.Component.Interface
{
    /// <summary>
    /// A named value handed to a component, or returned by one
    /// </summary>
    public interface IActionParameter
    {
        string ParameterName { get; set; }
        object ParameterValue { get; set; }
        string ParameterType { get; set; }
    }
}
