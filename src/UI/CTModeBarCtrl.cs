/*
 * Lays out mode radio buttons in one row, built on demand by index, and forwards every button's
 * click through a single event; callers select a button again by the tag object they assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Meltazo
{
	/// <summary>
	/// A row of mode radio buttons; ModeButtonClick is raised with the clicked RadioButton as sender
	/// </summary>
	public class CTModeBarCtrl : UserControl
	{
		UniformGrid ModePanel = new UniformGrid();

		public event RoutedEventHandler ModeButtonClick;

		public CTModeBarCtrl()
		{
			ModePanel.Rows = 1;
			Content = ModePanel;
		}

		public void AssignModeButton(int AIndex, string AText, object ATag)
		{
			// Grows the row up to AIndex, so assigning index 2 on an empty bar makes three
			// buttons, the first two without text or tag until they are assigned.
			while (ModePanel.Children.Count <= AIndex)
			{
				RadioButton rbtn = new RadioButton();
				rbtn.Style = MeltazoUtil.GetResourceStyle("PageRadioButtonStyle");
				rbtn.Click += new RoutedEventHandler(ModeButton_Click);
				ModePanel.Children.Add(rbtn);
			}

			RadioButton rbtnMode = (RadioButton)ModePanel.Children[AIndex];
			rbtnMode.Content = AText;
			rbtnMode.Tag = ATag;
		}

		public bool SelectModeButton(object ATag)
		{
			foreach (RadioButton rbtn in ModePanel.Children)
			{
				// Tags compare by object reference and a null ATag never matches, so ATag must be
				// the same object that was given to AssignModeButton.
				if (ATag != null && rbtn.Tag == ATag)
				{
					rbtn.IsChecked = true;
					return true;
				}
			}
			return false;
		}

		private void ModeButton_Click(object sender, RoutedEventArgs e)
		{
			if (ModeButtonClick != null)
				ModeButtonClick(sender, e);
		}
	}
}
