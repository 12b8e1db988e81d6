/*
 * Creates and shows the main window when the application raises its startup event.
 */
using System.Windows;

namespace Meltazo
{
	public partial class App : Application
	{
		public const string AppTitle = "Meltazo";

		private void App_Startup(object sender, StartupEventArgs e)
		{
			MainWindow = new MainWindow();
			MainWindow.Show();
		}
	}
}
