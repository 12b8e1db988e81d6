using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// Slider set up from a control's range: 0 to 100 until told otherwise, moving in steps of StepSize
	/// </summary>
	public class CTSlider : Slider
	{
		public CTSlider()
		{
			Minimum = 0;
			Maximum = 100;
			StepSize = 1;
			IsSnapToTickEnabled = true;
		}

		public double MinValue
		{
			get { return Minimum; }
			set { Minimum = value; }
		}

		public double MaxValue
		{
			get { return Maximum; }
			set { Maximum = value; }
		}

		public double StepSize
		{
			get { return SmallChange; }
			set
			{
				SmallChange = value;
				LargeChange = value;
				TickFrequency = value;
			}
		}

		public double DefaultValue { get; set; }
	}
}
