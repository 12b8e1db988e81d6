/*
 * Shared helpers that tie WPF controls to the program's single MeltazoControl held in the static
 * MalCtrl field. Controls are shown, ranged, enabled or checked from what MalCtrl reports for a
 * control id. Preset combo boxes are filled first and then selected by matching each item's Tag to
 * the active preset index. The rest reads string, style and number resources with empty defaults,
 * names speaker configurations and inputs, starts processes and checks for the internal-test
 * switch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Meltazo
{
	/// <summary>
	/// Helpers the pages share: the program's MeltazoControl, control set-up, preset combo boxes, strings
	/// </summary>
	public static class MeltazoUtil
	{
		/// <summary>
		/// While this is null, controls are collapsed or disabled and preset combo boxes stay
		/// empty.
		/// </summary>
		public static MeltazoControl MalCtrl;

		public static void ValidateControl(MeltazoControlID AID, UIElement AElement)
		{
			// Collapsed rather than hidden, so missing features take no layout space.
			AElement.Visibility = (MalCtrl != null && MalCtrl.HasMeltazoControlID(AID)) ? Visibility.Visible : Visibility.Collapsed;
		}

		public static void InitializeSlider(MeltazoControlID AID, CTSlider ASlider)
		{
			double fDefaultValue, fMinValue, fMaxValue, fToleranceValue;
			uint nFlags;
			if (MalCtrl != null && MalCtrl.GetParamInfoRange(AID, out fDefaultValue, out fMinValue, out fMaxValue, out fToleranceValue, out nFlags))
			{
				ASlider.Visibility = Visibility.Visible;
				ASlider.MinValue = fMinValue;
				ASlider.MaxValue = fMaxValue;
				// The parameter's tolerance becomes the step, the tick spacing and the snapping
				// grid of the slider.
				ASlider.StepSize = fToleranceValue;
				ASlider.DefaultValue = fDefaultValue;
			}
			else
				ASlider.Visibility = Visibility.Collapsed;
		}

		public static void InitializeCheckbox(MeltazoControlID AID, CheckBox ACheckBox)
		{
			ValidateControl(AID, ACheckBox);
		}

		public static void UpdateCheckboxValue(MeltazoControlID AID, CheckBox ACheckBox)
		{
			UpdateToggleButtonValue(AID, ACheckBox);
		}

		public static void UpdateToggleButtonValue(MeltazoControlID AID, ToggleButton AButton)
		{
			bool bValue = false;
			// A failed read disables the button; with MalCtrl null bValue stays false, so the
			// button is also unchecked.
			AButton.IsEnabled = (MalCtrl != null && MalCtrl.GetParamBool(AID, out bValue));
			AButton.IsChecked = bValue;
		}

		public static void AddComboBoxItem(ComboBox AComboBox, string AContent, UInt32 ATag)
		{
			ComboBoxItem item = new ComboBoxItem();
			item.Foreground = GetComboboxTextColor();
			item.Content = AContent;
			item.Tag = ATag;
			AComboBox.Items.Add(item);
		}

		/// <summary>
		/// Fill a combo box with the presets of an ...EnumPreset control; each item's Tag is the Int32 preset index
		/// </summary>
		static bool InitializePresetComboBox(ComboBox AComboBox, MeltazoControlID AID)
		{
			// Cleared first, so a failed preset query leaves the combo box empty.
			AComboBox.SelectedIndex = -1;
			AComboBox.Items.Clear();

			List<stEnumPresetData> PresetList = new List<stEnumPresetData>();
			if (MalCtrl == null || !MalCtrl.GetPresetList(AID, PresetList))
				return false;

			foreach (stEnumPresetData Preset in PresetList)
			{
				ComboBoxItem item = new ComboBoxItem();
				item.Foreground = GetStandardPresetTextColor();
				// Preset names are fixed-size UTF-8 byte arrays padded with NUL characters, which
				// TrimEnd drops.
				item.Content = System.Text.Encoding.UTF8.GetString(Preset.presetInfo.presetName).TrimEnd('\0');
				item.Tag = Preset.index;
				AComboBox.Items.Add(item);
			}
			return true;
		}

		/// <summary>
		/// Select the active preset of an ...ActivePreset control in its combo box
		/// </summary>
		static void SelectCurrentPreset(ComboBox AComboBox, MeltazoControlID AID)
		{
			uint nIndex;
			// With no match or a failed query nothing stays selected; if several items match, the
			// last one wins because the loop does not stop.
			AComboBox.SelectedIndex = -1;
			if (MalCtrl != null && MalCtrl.GetActivePreset(AID, out nIndex))
			{
				for (int i = 0; i < AComboBox.Items.Count; i++)
				{
					if ((Int32)(AComboBox.Items[i] as ComboBoxItem).Tag == nIndex)
						AComboBox.SelectedIndex = i;
				}
			}
		}

		public static bool InitializeVoiceFXPresetComboBox(ComboBox AComboBox, MeltazoControlID AID)
		{
			return InitializePresetComboBox(AComboBox, AID);
		}

		public static bool InitializeMicEQPresetComboBox(ComboBox AComboBox, MeltazoControlID AID)
		{
			return InitializePresetComboBox(AComboBox, AID);
		}

		public static bool InitializeMicReverbPresetComboBox(ComboBox AComboBox, MeltazoControlID AID)
		{
			return InitializePresetComboBox(AComboBox, AID);
		}

		public static void GetCurrentVoiceFXPreset(ComboBox AComboBox, MeltazoControlID AID)
		{
			SelectCurrentPreset(AComboBox, AID);
		}

		public static void GetCurrentMicEQPreset(ComboBox AComboBox, MeltazoControlID AID)
		{
			SelectCurrentPreset(AComboBox, AID);
		}

		public static void GetCurrentMicReverbPreset(ComboBox AComboBox, MeltazoControlID AID)
		{
			SelectCurrentPreset(AComboBox, AID);
		}

		public static string GetResourceString(string AKey)
		{
			// A missing key or a non-string resource gives "" instead of null.
			return (Application.Current.TryFindResource(AKey) as string) ?? "";
		}

		public static Style GetResourceStyle(string AKey)
		{
			// Null when the key is missing or the resource is not a Style.
			return Application.Current.TryFindResource(AKey) as Style;
		}

		public static double GetResourceDouble(string AKey)
		{
			object Value = Application.Current.TryFindResource(AKey);
			return (Value is double) ? (double)Value : 0;
		}

		/// <summary>
		/// Name of a speaker configuration (see etSpkID), "" for one it has no name for
		/// </summary>
		public static string GetSpeakerConfigStr(uint ASpeakerConfig)
		{
			// The high bit wins over the rest: 0x8000003F names headphones, while 0x3F alone
			// reaches the switch below and names 5.1 surround.
			if ((ASpeakerConfig & 0x80000000) == 0x80000000)
				return GetResourceString("resStrHeadphones");
			if (ASpeakerConfig == (uint)etSpkID.eSBXSpkID_All_Pseudo71)
				return GetResourceString("resStr71EXSurround");

			// Only the low twelve bits are compared here, so other bits are ignored.
			switch (ASpeakerConfig & 0xFFF)
			{
				case 0x3: return GetResourceString("resStrStereo");
				case 0x33: return GetResourceString("resStrQuadraphonic");
				case 0x3F: return GetResourceString("resStr51Surround");
				case 0x63F: return GetResourceString("resStr71Surround");
				default: return "";
			}
		}

		public static string GetMultiplexInputsName(uint AInput)
		{
			switch ((etMultiplexInputs)AInput)
			{
				case etMultiplexInputs.eMultiplexInputs_BackPanel_Mic1: return GetResourceString("resStrInputMic");
				case etMultiplexInputs.eMultiplexInputs_BackPanel_LineIn: return GetResourceString("resStrInputLineIn");
				case etMultiplexInputs.eMultiplexInputs_Default: return GetResourceString("resStrInputDefault");
				default: return "";
			}
		}

		public static string GetSpeakerEQPresetName(uint APresetId)
		{
			switch ((etSpeakerEq)APresetId)
			{
				case etSpeakerEq.eSpeakerEq_Default: return GetResourceString("resStrSpeakerEQDefault");
				case etSpeakerEq.eSpeakerEq_Other: return GetResourceString("resStrSpeakerEQOther");
				default: return "";
			}
		}

		public static Brush GetComboboxTextColor()
		{
			return Brushes.Black;
		}

		public static Brush GetStandardPresetTextColor()
		{
			return Brushes.DarkBlue;
		}

		public static void ProcessStart(string AFileName)
		{
			// Failures are logged, not thrown, so callers get no sign that the start failed.
			try
			{
				System.Diagnostics.Process.Start(AFileName);
			}
			catch (Exception e)
			{
				Util.PrintDebug("Error: ProcessStart " + AFileName + ": " + e.Message);
			}
		}

		/// <summary>
		/// True when the program was started with /internaltest
		/// </summary>
		public static bool IsInternalTest()
		{
			// Matches the whole argument, ignoring case; a longer argument such as /internaltest2
			// does not count.
			return Array.Exists(Environment.GetCommandLineArgs(), Arg => String.Equals(Arg, "/internaltest", StringComparison.OrdinalIgnoreCase));
		}
	}
}
