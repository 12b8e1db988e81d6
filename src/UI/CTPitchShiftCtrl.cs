/*
 * Shows an integer slider with a signed value label and reports only user-made changes; values set
 * through CurrentValue update the label without raising the event.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// Pitch shift in semitones; PitchShiftValueChanged is raised when the user changes it
	/// </summary>
	public class CTPitchShiftCtrl : UserControl
	{
		Slider sldrPitch = new Slider();
		TextBlock txtPitch = new TextBlock();
		/// <summary>
		/// True while CurrentValue writes the slider, so the slider's ValueChanged handler skips
		/// the notification.
		/// </summary>
		bool bUpdateUI = false;

		public event PitchShiftValueChangedNotify PitchShiftValueChanged;

		public CTPitchShiftCtrl()
		{
			sldrPitch.SmallChange = 1;
			sldrPitch.LargeChange = 1;
			// Snapping to ticks one apart keeps user-chosen values whole.
			sldrPitch.IsSnapToTickEnabled = true;
			sldrPitch.TickFrequency = 1;
			sldrPitch.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight;
			sldrPitch.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrPitch_ValueChanged);

			txtPitch.Width = 40;
			txtPitch.VerticalAlignment = VerticalAlignment.Center;
			DockPanel.SetDock(txtPitch, Dock.Right);

			DockPanel dpnl = new DockPanel();
			dpnl.Children.Add(txtPitch);
			dpnl.Children.Add(sldrPitch);
			Content = dpnl;
			ShowValue();
		}

		public int MinValue
		{
			get { return (int)sldrPitch.Minimum; }
			set { sldrPitch.Minimum = value; }
		}

		public int MaxValue
		{
			get { return (int)sldrPitch.Maximum; }
			set { sldrPitch.Maximum = value; }
		}

		public int CurrentValue
		{
			get { return (int)sldrPitch.Value; }
			set
			{
				bUpdateUI = true;
				sldrPitch.Value = value;
				bUpdateUI = false;
				// Refreshes the label even when the value did not change and ValueChanged
				// therefore did not fire.
				ShowValue();
			}
		}

		void ShowValue()
		{
			// Positive values get a plus sign: 2 shows "+2", -3 shows "-3" and 0 shows "0".
			txtPitch.Text = (CurrentValue > 0 ? "+" : "") + CurrentValue.ToString();
		}

		private void sldrPitch_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ShowValue();
			if (!bUpdateUI && PitchShiftValueChanged != null)
				PitchShiftValueChanged(CurrentValue);
		}
	}
}
