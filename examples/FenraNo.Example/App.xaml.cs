using System;
using System.Windows;

namespace FenraNo.Example
{
    /// <summary>
    /// The example application.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Before InitializeComponent loads App.xaml, whose resources ask for the chosen scheme.
            BriraRoColorSchemeSelector.SelectColorScheme(Environment.GetCommandLineArgs(), BriraRoColorSchemeSelector.EColorSchemes.Default);
        }
    }
}
