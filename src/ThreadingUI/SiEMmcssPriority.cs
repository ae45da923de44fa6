namespace FenraNo.ThreadingUI
{
    /// <summary>
    /// Priority of a thread registered with the multimedia class scheduler; the values are those of the
    /// native AVRT_PRIORITY, which LanreLixMmcss hands to AvSetMmThreadPriority.
    /// </summary>
    public enum SiEMmcssPriority
    {
        VeryLow = -2,
        Low = -1,
        Normal = 0,
        High = 1,
        Critical = 2
    }
}
