/*
 * Dialog for choosing an export format, owned by the application's main window. IsAvi reports the
 * state of the AVI check box.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace JALTEVIK.Controls.MessageBox
{
	/// <summary>
	/// Interaction logic for ExportFormatWindow.xaml
	/// </summary>
	public partial class ExportFormatWindow: DXDialog
	{
		public bool IsAvi
		{
			get { return ceExportAvi.IsChecked.Value; }
		}

		public ExportFormatWindow()
		{
			InitializeComponent();
			Owner = Application.Current.MainWindow;
		}
	}
}
