/*
 * Shows the product image for the audio library's hardware ID. ResetPage either rebuilds the page
 * at once or defers the work to the next Loaded event through the bFirstLaunch flag.
 */
using System.Windows.Controls;
using System.Windows;

namespace Meltazo
{
	public partial class ProductPage : MeltazoPage
	{
		CTAudioLibrary AudioLibrary;
		/// <summary>
		/// When true, the next Loaded event builds the page and then clears the flag. This keeps a
		/// deferred reset from being lost.
		/// </summary>
		bool bFirstLaunch = true;

		public ProductPage(CTAudioLibrary AudioLib) : 
			base()
		{
			this.InitializeComponent();
			
			AudioLibrary = AudioLib;
		}

		/// <summary>
		/// With true, the image is refreshed now. With false, the refresh waits until the page is
		/// loaded again.
		/// </summary>
		public override void ResetPage(bool AUpdateNow)
		{
			if (AUpdateNow)
			{
				bFirstLaunch = false;
				InitializePage();
			}
			else
				bFirstLaunch = true;
		}

		void InitializePage()
		{
			InitializeControls();
		}

		void InitializeControls()
		{
			InitializeProductImage(AudioLibrary.HardwareID);
		}

		private void ProductPg_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Special case to simulate an Audio Device change when this page is 1st launch
			//
			if (bFirstLaunch)
			{
				bFirstLaunch = false;
				InitializePage();
			}
		}

		void InitializeProductImage(string AHardwareID)
		{
			imgProductDevice.Source = ProductInfo.GetDeviceImageSource(AHardwareID);
		}
	}
}
