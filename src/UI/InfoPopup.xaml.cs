/*
 * Dialog window that shows a caller-supplied title and message and closes when its button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	public partial class InfoPopup : Window
	{
		public InfoPopup(string szInfoTitle, string szInfoText) 
			: base()
		{
			// Must run first, because the named text blocks below are created from the XAML only
			// here.
			InitializeComponent();

			// Owning the dialog to the main window keeps it above that window in WPF.
			Owner = Application.Current.MainWindow;

			txtInfoTitle.Text = szInfoTitle;

			txtInfoMessage.Text = szInfoText;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
