/*
 * Code-behind only loads the XAML; it sets no DataContext of its own.
 */
using System.Windows.Controls;
using Coletor_Galdelia.ViewModels;

namespace Coletor_Galdelia.Views
{
    public partial class ConfiguracoesView : UserControl
    {
        public ConfiguracoesView()
        {
            InitializeComponent();
        }
    }
}
