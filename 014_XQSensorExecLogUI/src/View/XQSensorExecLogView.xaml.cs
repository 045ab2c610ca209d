using System.Windows.Controls;

namespace XQSensorExecLogUI.View
{
    /// <summary>
    /// Shows XQSensorExecLogViewModel: the filters, the log rows and the commands.
    /// </summary>
    public partial class XQSensorExecLogView : UserControl
    {
        public XQSensorExecLogView()
        {
            InitializeComponent();
        }
    }
}
