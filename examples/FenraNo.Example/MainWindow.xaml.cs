using System.Windows;

namespace FenraNo.Example
{
    /// <summary>
    /// The example's one window.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
