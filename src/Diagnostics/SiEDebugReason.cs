namespace FenraNo.Diagnostics
{
    /// <summary>
    /// Reason of a debug output, ordered by severity. A level of zero or below disables
    /// (<see cref="None"/>); <see cref="Ignore"/> means "not set, use the global level".
    /// </summary>
    public enum SiEDebugReason
    {
        Ignore = -1,
        None = 0,
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
