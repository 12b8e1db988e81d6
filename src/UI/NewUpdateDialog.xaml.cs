/*
 * Shows a dialog announcing a new version, with a checkbox that turns off automatic update checks.
 * On load the checkbox is set to the inverse of the stored auto-check flag. Both buttons write the
 * checkbox back to that flag before the dialog ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	public partial class NewUpdateDialog : Window
	{
		public NewUpdateDialog() 
			: base()
		{
			this.InitializeComponent();

			this.Title = App.AppTitle;
			tboxUpdateApp.Text = String.Format(MeltazoUtil.GetResourceString("resStrNewVersionAvailable"), App.AppTitle);
		}

		void SetAutoCheckSoftwareUpdate()
		{
			// A null (indeterminate) checkbox state counts as checked, so it turns auto-check off.
			bool bNotShow = (ckboxUpdateNotShow.IsChecked != false);

			CTSWUpdateLibrary.SetAutoCheckSoftwareUpdate(!bNotShow);
		}

		private void btnUpdateClose_Click(object sender, RoutedEventArgs e)
		{
			SetAutoCheckSoftwareUpdate();

			this.Close();
		}

		private void btnUpdateRun_Click(object sender, RoutedEventArgs e)
		{
			SetAutoCheckSoftwareUpdate();

			// Setting DialogResult closes a modal dialog and makes ShowDialog return true. The
			// close button only calls Close, so ShowDialog returns false there.
			DialogResult = true;
		}

		private void NewUpdateWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ckboxUpdateNotShow.IsChecked = !CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate();
		}
	}
}
