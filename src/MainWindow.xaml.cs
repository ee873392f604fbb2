/*
 * Window whose bindings resolve against a new MainViewModel, created after InitializeComponent
 * loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelnoVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel.MainViewModel();
        }
    }
}
