/*
 * Looks up the device's product by the prefix of its hardware id in a fixed table and answers
 * feature questions from the matching entry. Each query looks the static HardwareID up again, so
 * results follow it when it changes; an id with no match, or null, gets the unknown entry with
 * every feature false.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Meltazo
{
	/// <summary>
	/// The product of the device, from its hardware id, and what the product supports
	/// </summary>
	public static class ProductInfo
	{
		class ProductEntry
		{
			public string HardwareID;
			public MeltazoProductID ProductID;
			public string DeviceImage;
			public bool HeadsetProduct, DualEndpoint, SpeakerCalibrator, OptionalSpeakers, SpeakerSize, SpkHpToggleOnMainWindow;
		}

		static readonly ProductEntry[] ProductTable =
		{
			// The stand-in device (stubs/)
			new ProductEntry { HardwareID = @"USB\VID_FFFF&PID_0001", ProductID = MeltazoProductID.Standard, DeviceImage = "DevicePlaceholder.png",
				HeadsetProduct = false, DualEndpoint = true, SpeakerCalibrator = true, OptionalSpeakers = false, SpeakerSize = false, SpkHpToggleOnMainWindow = false }
		};

		/// <summary>
		/// Has no hardware id and leaves every feature flag false.
		/// </summary>
		static readonly ProductEntry UnknownProduct = new ProductEntry { ProductID = MeltazoProductID.Unknown, DeviceImage = "DevicePlaceholder.png" };

		// Set by the main window from the audio library before the pages are made
		public static string HardwareID = "";

		static ProductEntry FindProduct(string AHardwareID)
		{
			// Case-insensitive prefix match, so an id with more text after the table's value still
			// matches; the first matching entry wins.
			ProductEntry Entry = Array.Find(ProductTable, Product => AHardwareID != null && AHardwareID.StartsWith(Product.HardwareID, StringComparison.OrdinalIgnoreCase));
			return Entry ?? UnknownProduct;
		}

		public static MeltazoProductID GetMeltazoProductID()
		{
			return FindProduct(HardwareID).ProductID;
		}

		public static bool IsHeadsetProduct()
		{
			return FindProduct(HardwareID).HeadsetProduct;
		}

		public static bool SupportDualEndpoint()
		{
			return FindProduct(HardwareID).DualEndpoint;
		}

		public static bool LaunchSpeakerCalibrator()
		{
			return FindProduct(HardwareID).SpeakerCalibrator;
		}

		public static bool AlwaysShowOptionalSpeakers()
		{
			return FindProduct(HardwareID).OptionalSpeakers;
		}

		public static bool AlwaysShowSpeakerSize()
		{
			return FindProduct(HardwareID).SpeakerSize;
		}

		public static bool ShowSpeakerHeadphoneToggleOnMainWindow()
		{
			return FindProduct(HardwareID).SpkHpToggleOnMainWindow;
		}

		public static ImageSource GetDeviceImageSource(string AHardwareID)
		{
			// Uses its own hardware id argument rather than the static HardwareID, and builds the
			// image from an application resource.
			return new BitmapImage(new Uri("pack://application:,,,/Meltazo;component/UI/Images/" + FindProduct(AHardwareID).DeviceImage));
		}
	}
}
