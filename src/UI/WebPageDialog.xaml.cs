/*
 * Opens a window titled with the app name and navigates its browser to the address.
 */
using System;
using System.Windows;

namespace Meltazo
{
	public partial class WebPageDialog : Window
	{
		public WebPageDialog(string AURLAddress)
			: base()
		{
			InitializeComponent();

			this.Title = App.AppTitle;
			webPage.Navigate(new Uri(AURLAddress));
		}
	}
}
