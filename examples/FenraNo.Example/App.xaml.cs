using System.Windows;

namespace FenraNo.Example
{
    /// <summary>
    /// The example application.
    /// </summary>
    public partial class App : Application
    {
    }
}
