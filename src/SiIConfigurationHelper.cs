namespace FenraNo
{
    /// <summary>
    /// Scope of an application setting.
    /// </summary>
    public enum SiEConfigScope
    {
        /// <summary>
        /// System wide configuration.
        /// </summary>
        System,

        /// <summary>
        /// Configuration of the individual user.
        /// </summary>
        User
    }

    /// <summary>
    /// Categories of configurable areas
    /// </summary>
    public enum SiEConfigSection
    {
        /// <summary>
        /// RememberedAnswers
        /// </summary>
        RememberedAnswers,

        /// <summary>
        /// MainWindow
        /// </summary>
        MainWindow,

        /// <summary>
        /// LiveView
        /// </summary>
        LiveView,

        /// <summary>
        /// ToolAid
        /// </summary>
        ToolAid,

        /// <summary>
        /// Usability
        /// </summary>
        Usability,

        /// <summary>
        /// ConnectPortal
        /// </summary>
        ConnectPortal,

        /// <summary>
        /// SmileDesignView
        /// </summary>
        SmileDesignView,

        /// <summary>
        /// Debug
        /// </summary>
        Debug,

        /// <summary>
        /// Grid Settings
        /// </summary>
        GridSettings,

        /// <summary>
        /// SidePanels
        /// </summary>
        SidePanels,

        /// <summary>
        /// Help
        /// </summary>
        Help,

        /// <summary>
        /// ModelAnalysisView
        /// </summary>
        ModelAnalysisView,

        /// <summary>
        /// HelpBar states
        /// </summary>
        HelpBar,

        /// <summary>
        /// PatientData
        /// </summary>
        PatientData
    }

    /// <summary>
    /// Reads and writes typed settings keyed by scope, section and key. Reads return the given
    /// default when nothing is stored; useCache defaults to true.
    /// </summary>
    public interface SiIConfigurationHelper
    {
        bool GetConfigBool(SiEConfigScope scope, SiEConfigSection section, string key, bool defaultValue, bool useCache = true);
        void SetConfigBool(SiEConfigScope scope, SiEConfigSection section, string key, bool value);

        int GetConfigInt(SiEConfigScope scope, SiEConfigSection section, string key, int defaultValue, bool useCache = true);
        void SetConfigInt(SiEConfigScope scope, SiEConfigSection section, string key, int value);

        string GetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string defaultValue, bool useCache = true);
        void SetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string value);
    }
}
