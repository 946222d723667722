namespace CommonAbstractions
{
    /// <summary>
    /// Marker for the data of one stacked action; the executor picks the handler and the state by
    /// the context's type name.
    /// </summary>
    public interface IActionContext
    {
    }
}
