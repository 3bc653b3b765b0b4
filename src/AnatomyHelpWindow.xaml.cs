using System.Windows;

namespace PASSOS
{
    // Interaction logic for AnatomyHelpWindow.xaml: a plain text on the anatomic inputs,
    // opened by the "?" button of the main window.
    public partial class AnatomyHelpWindow : Window
    {
        public AnatomyHelpWindow()
        {
            InitializeComponent();
        }
    }
}
