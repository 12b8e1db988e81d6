/*
 * Modal dialog that lets the user pick a multiplex input from radio buttons built from the
 * control's input list. It remembers which input was current when the list was built.
 * ShowGetRetaskID reports a change only when the confirmed choice differs from that input.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
	public partial class RetaskDialog : Window
	{
		/// <summary>
		/// This is set only when a listed item matches the current input; otherwise it keeps its
		/// previous value, initially 0.
		/// </summary>
		uint AInitialInputID = 0;	

		public RetaskDialog() 
			: base()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Returns false on a null control or a cancelled dialog. If no radio button is checked,
		/// AInputID stays 0. For example, if the initial input is 5 and the user picks 5, the
		/// method returns false.
		/// </summary>
		public bool ShowGetRetaskID(MeltazoControl MalCtrl, out uint AInputID)
		{
			AInputID = 0;

			if (MalCtrl != null)
			{
				UpdateMultiplexInputs(MalCtrl);

				if (this.ShowDialog() == true)
				{
					for (int i=0; i < spnlRetaskCtrl.Children.Count; i++)
					{
						// Every child is a RadioButton, because UpdateMultiplexInputs adds nothing
						// else to this panel.
						if ((spnlRetaskCtrl.Children[i] as RadioButton).IsChecked == true)
						{
							// Tag holds a boxed uint set in AddRadioButton, so the unboxing cast
							// matches.
							AInputID = (uint)(spnlRetaskCtrl.Children[i] as RadioButton).Tag;

							break;
						}
					}

					return (AInitialInputID != AInputID);  // Check to see if new selection is different

				}
				else
					return false;
			}
			else
				return false;    
		}

		void UpdateMultiplexInputs(MeltazoControl MalCtrl)
		{
			spnlRetaskCtrl.Children.Clear();
			
			// First, enumerate MultiplexInputs and update radio buttons 
			//
			List<CTSoundCore._stEnumMultiplexInputItemsData> AMultiplexInputsList 
				= new List<CTSoundCore._stEnumMultiplexInputItemsData>();

			if (MalCtrl.GetMultiplexInputsList(MeltazoControlID.MixerEnumMultiplexInputs, AMultiplexInputsList))
			{
				uint nCurrentInput;

				if (MalCtrl.GetParamInt(MeltazoControlID.MixerMultiplexInput, out nCurrentInput))
				{
					for (int i=0; i < AMultiplexInputsList.Count; i++)
					{
						string szInputName 
							= MeltazoUtil.GetMultiplexInputsName(AMultiplexInputsList[i].dwItem);
						
						// Items whose input has an empty display name get no button.
						if (szInputName != "")
						{
							RadioButton rbtn = AddRadioButton(spnlRetaskCtrl, AMultiplexInputsList[i].dwItem, szInputName);

							if (AMultiplexInputsList[i].dwItem == nCurrentInput)
							{
								AInitialInputID = nCurrentInput;

								rbtn.IsChecked = true;
							}

						}
					}
				}
			}
			else  // For internal test only...
			{
				// With no enumerated list, test mode lists every enum value from the back-panel
				// mic input through the default input inclusive, with none pre-checked.
				if (MeltazoUtil.IsInternalTest())
				{
					for (etMultiplexInputs AInput = etMultiplexInputs.eMultiplexInputs_BackPanel_Mic1; AInput <= etMultiplexInputs.eMultiplexInputs_Default; AInput++)
					AddRadioButton(spnlRetaskCtrl, (uint)AInput, MeltazoUtil.GetMultiplexInputsName((uint)AInput));
				}
			}
		}	

		RadioButton AddRadioButton(Panel AParentPanel, uint AMultiplexInputID, string AContent)
		{
			RadioButton rbtn = new RadioButton();

			rbtn.Style = MeltazoUtil.GetResourceStyle("PageRadioButtonStyle");
			rbtn.Height = 30;
			rbtn.Content = AContent;
			rbtn.Tag = AMultiplexInputID;
			AParentPanel.Children.Add(rbtn);

			return rbtn;
		}

		private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only single clicks start a drag, so a double click on the grid does not begin a drag
			// move.
			if (e.ClickCount <= 1)
				DragWindow(sender, e);
		}

		private void DragWindow(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void btnRetaskOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

	}
}
