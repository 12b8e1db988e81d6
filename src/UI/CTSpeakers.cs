/*
 * Draws the speakers of a configuration in a three-by-three grid and runs a white-noise test that
 * walks the configured speakers in a fixed order. The SpeakerConfig bits decide which speakers
 * show and get tested, while the physical, full-range and pseudo-7.1 settings change only how they
 * look. A running test starts noise on one speaker through the native call, then a quarter-second
 * timer queries the device and moves on when that speaker is done or the query fails. Status
 * changes go out through SpeakerTestStatusChanged, and SpeakerEndpointID must name the endpoint
 * before a test starts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Meltazo
{
	public delegate void SpeakerTestStatusChangedNotify(SpeakerTestStatusID AID);

	/// <summary>
	/// The speakers of a configuration and the speaker test: white noise on one speaker after another
	/// </summary>
	public class CTSpeakers : UserControl
	{
		// Speakers in the order they are tested, and their column and row in the drawing
		static readonly etSpkID[] SpeakerOrder =
		{
			etSpkID.eSBXSpkID_FrontLeft, etSpkID.eSBXSpkID_Center, etSpkID.eSBXSpkID_FrontRight, etSpkID.eSBXSpkID_SideRight,
			etSpkID.eSBXSpkID_RearRight, etSpkID.eSBXSpkID_RearLeft, etSpkID.eSBXSpkID_SideLeft, etSpkID.eSBXSpkID_SubWoofer
		};
		static readonly string[] SpeakerLabels = { "FL", "C", "FR", "SR", "RR", "RL", "SL", "SW" };
		/// <summary>
		/// Column and row for each entry of SpeakerOrder; the centre cell stays empty.
		/// </summary>
		static readonly int[,] SpeakerCells = { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 2, 1 }, { 2, 2 }, { 0, 2 }, { 0, 1 }, { 1, 2 } };
		const ushort TestSecondsPerSpeaker = 2;

		Border[] SpeakerBorders = new Border[SpeakerOrder.Length];
		uint nSpeakerConfig = 0;
		/// <summary>
		/// With the high bit set every speaker counts as physical, so nothing is faded until
		/// UpdatePhysicalSpeakers gives a real mask.
		/// </summary>
		uint nPhysicalSpeakers = 0x80000000;	// not known yet
		uint nFullRangeSpeakers = 0;
		bool bPseudo71 = false;
		List<uint> TestSpeakers = new List<uint>();
		/// <summary>
		/// -1 means no test is running; otherwise it is the index into TestSpeakers of the speaker
		/// playing noise.
		/// </summary>
		int nTestIndex = -1;
		DispatcherTimer TestTimer = new DispatcherTimer();

		public string SpeakerEndpointID = "";

		public event SpeakerTestStatusChangedNotify SpeakerTestStatusChanged;

		public CTSpeakers()
		{
			Grid gridSpeakers = new Grid();
			for (int i = 0; i < 3; i++)
			{
				gridSpeakers.ColumnDefinitions.Add(new ColumnDefinition());
				gridSpeakers.RowDefinitions.Add(new RowDefinition());
			}
			for (int i = 0; i < SpeakerOrder.Length; i++)
			{
				SpeakerBorders[i] = new Border();
				SpeakerBorders[i].Margin = new Thickness(4);
				SpeakerBorders[i].BorderBrush = Brushes.Gray;
				SpeakerBorders[i].BorderThickness = new Thickness(1);
				SpeakerBorders[i].Child = new TextBlock { Text = SpeakerLabels[i], HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
				Grid.SetColumn(SpeakerBorders[i], SpeakerCells[i, 0]);
				Grid.SetRow(SpeakerBorders[i], SpeakerCells[i, 1]);
				gridSpeakers.Children.Add(SpeakerBorders[i]);
			}
			Content = gridSpeakers;

			TestTimer.Interval = TimeSpan.FromMilliseconds(250);
			TestTimer.Tick += new EventHandler(TestTimer_Tick);
			UpdateSpeakers();
		}

		public uint SpeakerConfig
		{
			get { return nSpeakerConfig; }
			set
			{
				// Stopped first so a test of the old configuration does not keep running.
				StopSpeakersTest();
				nSpeakerConfig = value;
				UpdateSpeakers();
				// Enable is reported when any of the low twelve bits is set, Disable when none is.
				NotifyStatus(((nSpeakerConfig & 0xFFF) != 0) ? SpeakerTestStatusID.SpeakerTestEnable : SpeakerTestStatusID.SpeakerTestDisable);
			}
		}

		public bool Pseudo71
		{
			get { return bPseudo71; }
			set
			{
				bPseudo71 = value;
				UpdateSpeakers();
			}
		}

		public void UpdatePhysicalSpeakers(uint APhysicalSpeakers)
		{
			nPhysicalSpeakers = APhysicalSpeakers;
			UpdateSpeakers();
		}

		public void UpdateSpeakerSize(uint AFullRangeSpeakers)
		{
			nFullRangeSpeakers = AFullRangeSpeakers;
			UpdateSpeakers();
		}

		// Shows the speakers of the configuration: full-range ones larger, missing or virtual ones faded,
		// the one under test highlighted
		void UpdateSpeakers()
		{
			for (int i = 0; i < SpeakerOrder.Length; i++)
			{
				uint nSpeaker = (uint)SpeakerOrder[i];
				bool bPhysical = ((nPhysicalSpeakers & 0x80000000) != 0) || ((nPhysicalSpeakers & nSpeaker) != 0);
				// With Pseudo71 the side speakers are faded like missing ones.
				bool bVirtual = bPseudo71 && (nSpeaker & (uint)etSpkID.eSBXSpkID_SideLeft_SideRight) != 0;
				double fSize = ((nFullRangeSpeakers & nSpeaker) != 0) ? 44 : 34;

				// Hidden rather than Collapsed keeps the grid cell, so the remaining speakers stay
				// in place.
				SpeakerBorders[i].Visibility = ((nSpeakerConfig & 0xFFF & nSpeaker) != 0) ? Visibility.Visible : Visibility.Hidden;
				SpeakerBorders[i].Width = SpeakerBorders[i].Height = fSize;
				SpeakerBorders[i].Opacity = (bPhysical && !bVirtual) ? 1.0 : 0.4;
				// The && keeps TestSpeakers from being indexed with -1 when no test runs.
				SpeakerBorders[i].Background = (SpeakerTesting() && TestSpeakers[nTestIndex] == nSpeaker) ? Brushes.Orange : Brushes.LightGray;
			}
		}

		void NotifyStatus(SpeakerTestStatusID AID)
		{
			if (SpeakerTestStatusChanged != null)
				SpeakerTestStatusChanged(AID);
		}

		public bool SpeakerTesting()
		{
			return nTestIndex >= 0;
		}

		public void StartSpeakersTest()
		{
			if (SpeakerTesting())
				return;

			TestSpeakers.Clear();
			foreach (etSpkID Speaker in SpeakerOrder)
			{
				if ((nSpeakerConfig & 0xFFF & (uint)Speaker) != 0)
					TestSpeakers.Add((uint)Speaker);
			}
			if (TestSpeakers.Count == 0)
				return;

			NotifyStatus(SpeakerTestStatusID.SpeakerTestReady);
			// If no speaker can start, nTestIndex has run past the list, and EndSpeakersTest puts
			// it back to -1 and reports the end.
			if (TestNextSpeaker())
			{
				NotifyStatus(SpeakerTestStatusID.SpeakerTestStarted);
				TestTimer.Start();
			}
			else
				EndSpeakersTest();
		}

		public void StopSpeakersTest()
		{
			if (!SpeakerTesting())
				return;

			// Sends the stop to the device before the local test state is cleared.
			stSpeakerWhiteNoiseTestControls Controls = new stSpeakerWhiteNoiseTestControls();
			Controls.bControl = MeltazoLegacy.CTSPEAKERTEST_Stop;
			MeltazoLegacy.CSCTSpeakerWhiteNoiseTest(SpeakerEndpointID, ref Controls);
			EndSpeakersTest();
		}

		// Starts the white noise on the next speaker; false when none is left
		bool TestNextSpeaker()
		{
			// Skips speakers whose start call fails; the device plays each started one for
			// TestSecondsPerSpeaker seconds.
			while (++nTestIndex < TestSpeakers.Count)
			{
				stSpeakerWhiteNoiseTestControls Controls = new stSpeakerWhiteNoiseTestControls();
				Controls.bControl = MeltazoLegacy.CTSPEAKERTEST_Start;
				Controls.dwChannelMask = TestSpeakers[nTestIndex];
				Controls.usDurationInSeconds = TestSecondsPerSpeaker;
				if (MeltazoLegacy.CSCTSpeakerWhiteNoiseTest(SpeakerEndpointID, ref Controls) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
				{
					UpdateSpeakers();
					return true;
				}
				Util.PrintDebug("CTSpeakers: speaker test can not start on " + SpeakerEndpointID);
			}
			return false;
		}

		void EndSpeakersTest()
		{
			TestTimer.Stop();
			nTestIndex = -1;
			UpdateSpeakers();
			NotifyStatus(SpeakerTestStatusID.SpeakerTestEnded);
		}

		private void TestTimer_Tick(object sender, EventArgs e)
		{
			stSpeakerWhiteNoiseTestControls Controls = new stSpeakerWhiteNoiseTestControls();
			Controls.bControl = MeltazoLegacy.CTSPEAKERTEST_Query;
			// A zero channel mask from the query means the current speaker has finished its noise;
			// a failed query also moves on.
			if (MeltazoLegacy.CSCTSpeakerWhiteNoiseTest(SpeakerEndpointID, ref Controls) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success
				|| Controls.dwChannelMask == 0)
			{
				if (!TestNextSpeaker())
					EndSpeakersTest();
			}
		}
	}
}
