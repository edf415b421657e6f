using System.Windows;
using System.Windows.Controls;

namespace AlveRen.WPF
{
    /// <summary>
    /// Logica de interacción para SelleTraLogo.xaml
    /// </summary>
    public partial class SelleTraLogo : UserControl
    {
        /// <summary>
        /// All visual content is defined in the XAML.
        /// </summary>
        public SelleTraLogo()
        {
            InitializeComponent();
        }
    }
}
