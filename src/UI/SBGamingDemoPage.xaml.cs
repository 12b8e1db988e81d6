/*
 * Builds a page of technology links whose layout depends on the product ID. On one product it
 * shows the upgrade layout and opens links in an in-app web page dialog. Otherwise it hides the
 * upgrade title and button and hands links to MeltazoUtil.ProcessStart. The mode is fixed once, in
 * the constructor.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;

namespace Meltazo
{
	public partial class SBGamingDemoPage : MeltazoPage
	{
		bool ShowAsUpgradePg = false;

		public SBGamingDemoPage()
		{
			this.InitializeComponent();

			// This flag is read by every click handler to choose between the in-app dialog and
			// ProcessStart.
			ShowAsUpgradePg = (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8);

			if (ShowAsUpgradePg)
			{
				tboxSBGTitle.Visibility = System.Windows.Visibility.Collapsed;
				tboxSBGDemoTitle.Text = tboxSBGDemoTitle.Text.ToUpper();
				// The link text is replaced with a resource string; the cast yields null if the
				// resource is not a string.
				txtSBGAlchemy.Text = this.FindResource("resStrLearnMore") as String;
			}
			else
			{
				gridSBGDemoTitle.Visibility = System.Windows.Visibility.Collapsed;
				btnSBGUpgrade.Visibility = System.Windows.Visibility.Collapsed;
				tboxSBGTitle.Text = tboxSBGTitle.Text.ToUpper();
			}
		}
		
		private void txtSBGEAX_MouseDown(object sender, MouseButtonEventArgs e)
		{
			string szURLAddress 
				= "http://www.audiovendor.example/soundblaster/technology/eax_advanced_hd/welcome.aspx";

			if (ShowAsUpgradePg)
			{
				WebPageDialog wpageDlg = new WebPageDialog(szURLAddress);
				wpageDlg.Show();
			}
			else
			{
				MeltazoUtil.ProcessStart(szURLAddress);
			}
		}

		private void txtSBGAlchemy_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (ShowAsUpgradePg)
			{
				string szURLAddress
					= "http://www.audiovendor.example/soundblaster/technology/alchemy/welcome.aspx";

				WebPageDialog wpageDlg = new WebPageDialog(szURLAddress);
				wpageDlg.Show();
			}
			else 
			{
				// In the non-upgrade layout this link launches a file by bare name rather than
				// opening a web page.
				string szpathFile = "ALchemy.exe";

				MeltazoUtil.ProcessStart(szpathFile);	
			}
		}

		private void txtSBGOpenAL_MouseDown(object sender, MouseButtonEventArgs e)
		{
			string szURLAddress 
				= "http://www.audiovendor.example/soundblaster/technology/openal/welcome.aspx";

			if (ShowAsUpgradePg)
			{
				WebPageDialog wpageDlg = new WebPageDialog(szURLAddress);
				wpageDlg.Show();
			}
			else
			{
				MeltazoUtil.ProcessStart(szURLAddress);
			}
		}			

	}
}
