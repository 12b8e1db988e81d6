/*
 * Shows a modal dialog for one microphone's EQ switch and preset, reading them through MeltazoUtil
 * and writing user changes back to MeltazoControl. ShowDialogWith picks the control ids for the
 * microphone and fills the controls, then subscribes to the caller's value-changed delegate only
 * while the dialog is open, so outside changes show live.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// A microphone's EQ: on/off and preset, kept current through the page's value-changed notification
	/// </summary>
	public partial class MicEQDialog : Window
	{
		MeltazoControl MalCtrl;
		MeltazoControlID EnableID, EnumPresetID, ActivePresetID;
		bool bUpdateUI = false;

		public MicEQDialog()
			: base()
		{
			InitializeComponent();

			this.Title = App.AppTitle;
		}

		public bool? ShowDialogWith(MeltazoControl ACtrl, MicrophoneID AMicID, ref MeltazoControlValueChangedNotify AValueChanged)
		{
			MalCtrl = ACtrl;
			// Any microphone other than Mic1 gets the Mic2 ids.
			EnableID = (AMicID == MicrophoneID.Mic1) ? MeltazoControlID.MicEQEnable : MeltazoControlID.Mic2EQEnable;
			EnumPresetID = (AMicID == MicrophoneID.Mic1) ? MeltazoControlID.MicEQEnumPreset : MeltazoControlID.Mic2EQEnumPreset;
			ActivePresetID = (AMicID == MicrophoneID.Mic1) ? MeltazoControlID.MicEQActivePreset : MeltazoControlID.Mic2EQActivePreset;

			// Set while filling so the combo box's SelectionChanged does not write the preset
			// back.
			bUpdateUI = true;
			MeltazoUtil.InitializeMicEQPresetComboBox(cboxMicEQ, EnumPresetID);
			UpdateMicEQ(EnableID);
			UpdateMicEQ(ActivePresetID);
			bUpdateUI = false;

			MeltazoControlValueChangedNotify OnValueChanged = new MeltazoControlValueChangedNotify(UpdateMicEQ);
			AValueChanged += OnValueChanged;
			bool? bResult = ShowDialog();
			AValueChanged -= OnValueChanged;
			return bResult;
		}

		void UpdateMicEQ(MeltazoControlID AID)
		{
			// Saved and restored so a call made during filling leaves the flag set.
			bool lastUpdate = bUpdateUI;
			bUpdateUI = true;
			if (AID == EnableID)
				MeltazoUtil.UpdateCheckboxValue(AID, ckboxMicEQ);
			else if (AID == ActivePresetID)
				MeltazoUtil.GetCurrentMicEQPreset(cboxMicEQ, AID);
			bUpdateUI = lastUpdate;
		}

		private void ckboxMicEQ_Click(object sender, RoutedEventArgs e)
		{
			// Click fires for user clicks, not when UpdateCheckboxValue sets IsChecked, so no flag
			// check is needed here.
			MalCtrl.SetParamBool(EnableID, ckboxMicEQ.IsChecked == true);
		}

		private void cboxMicEQ_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI || cboxMicEQ.SelectedItem == null) return;

			MalCtrl.SetActivePreset(ActivePresetID, (uint)(int)(cboxMicEQ.SelectedItem as ComboBoxItem).Tag);
		}
	}
}
