namespace FenraNo.Diagnostics
{
    /// <summary>
    /// Log level of <see cref="LanreLixLogger"/>; maps one to one to NLog's levels.
    /// </summary>
    public enum SiELogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Off
    }
}
