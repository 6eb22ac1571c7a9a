using System.Windows.Controls;
using TELRIRIX.Services.BackEnd_Services;

namespace TELRIRIX.Components
{
    /// <summary>
    /// Interaction logic for InformationUserControl.xaml: the PSU's fixed information.
    /// </summary>
    public partial class InformationUserControl : UserControl
    {
        public InformationUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The information shown; the control binds to it.
        /// </summary>
        public PsuStaticParameters BasicParameters
        {
            set { this.DataContext = value; }
        }
    }
}
