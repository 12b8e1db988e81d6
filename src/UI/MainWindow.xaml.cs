/*
 * Builds the main window: it creates the sound device and the objects that drive it, puts one page
 * in each tab and records every page in Pages. Device value changes are passed to each page on the
 * window's dispatcher, and closing the window calls UnloadPage on each page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using CTSoundCore;

namespace Meltazo
{
	public partial class MainWindow : Window
	{
		CTSoundDevice Device;
		MeltazoControl MalCtrl;
		CTAudioLibrary AudioLibrary;
		MeltazoHWProfile HWProfileMgr;
		SpeakerHeadphonePage SpeakerHpPage;
		List<MeltazoPage> Pages = new List<MeltazoPage>();

		public MainWindow()
		{
			InitializeComponent();

			this.Title = App.AppTitle;

			Device = new CTSoundDevice();
			MalCtrl = new MeltazoControl(Device);
			AudioLibrary = new CTAudioLibrary();
			HWProfileMgr = new MeltazoHWProfile(Device);
			// This is set before any page is built, so a page constructor can already reach the
			// control through MeltazoUtil.
			MeltazoUtil.MalCtrl = MalCtrl;
			ProductInfo.HardwareID = AudioLibrary.HardwareID;

			// The speaker page is kept in a field because endpoint changes go to this page alone.
			SpeakerHpPage = new SpeakerHeadphonePage(MalCtrl, AudioLibrary, new SpeakerTestingFunction(OnSpeakerTestingStateChanged));
			ShowPage(tabProduct, new ProductPage(AudioLibrary));
			ShowPage(tabSpeakers, SpeakerHpPage);
			ShowPage(tabKaraoke, new KaraokePage(MalCtrl, AudioLibrary, HWProfileMgr));
			ShowPage(tabGaming, new SBGamingDemoPage());

			// These handlers are subscribed after every page is in Pages, so no notification finds
			// the list only partly filled.
			MalCtrl.MeltazoControlValueChanged += new MeltazoControlValueChangedNotify(OnMeltazoControlValueChanged);
			AudioLibrary.ActivePlaybackEndpointChanged += new ActivePlaybackEndpointChangedNotify(OnActivePlaybackEndpointChanged);
		}

		void ShowPage(TabItem ATab, MeltazoPage APage)
		{
			ATab.Content = APage;
			Pages.Add(APage);
		}

		void OnMeltazoControlValueChanged(MeltazoControlID AID)
		{
			MeltazoGroupID GroupID = MeltazoControl.GetGroupID(AID);
			// The group is worked out before queuing, and BeginInvoke runs the page updates on the
			// window's dispatcher thread, whatever thread raised the event.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				foreach (MeltazoPage Page in Pages)
					Page.UpdateFeature(GroupID, AID, true);
			}));
		}

		void OnActivePlaybackEndpointChanged()
		{
			this.Dispatcher.BeginInvoke(SpeakerHpPage.HandleActivePlaybackEndpointChanged);
		}

		// Keeps the user on the speaker page while a speaker test plays
		void OnSpeakerTestingStateChanged(bool ASpeakerTestStart)
		{
			foreach (TabItem Tab in tabPages.Items)
			{
				// A true argument disables every tab except the speakers tab, and the input button
				// too; false enables them again.
				if (Tab != tabSpeakers)
					Tab.IsEnabled = !ASpeakerTestStart;
			}
			btnSelectInput.IsEnabled = !ASpeakerTestStart;
		}

		private void btnSelectInput_Click(object sender, RoutedEventArgs e)
		{
			RetaskDialog RetaskDlg = new RetaskDialog();
			RetaskDlg.Owner = this;

			uint nInputID;
			if (RetaskDlg.ShowGetRetaskID(MalCtrl, out nInputID))
				MalCtrl.SetParamInt(MeltazoControlID.MixerMultiplexInput, nInputID);
		}

		private void MainWnd_Loaded(object sender, RoutedEventArgs e)
		{
			CheckSoftwareUpdate();
		}

		void CheckSoftwareUpdate()
		{
			if (!CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate())
				return;

			// A missing SWUpdateFeed setting becomes "", which makes the feed path the application
			// folder itself.
			string szFeedFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SWUpdateFeed"] ?? "");
			string szDownloadURL;
			if (CTSWUpdateLibrary.CheckForNewVersion(szFeedFile, GetType().Assembly.GetName().Version, out szDownloadURL))
			{
				NewUpdateDialog UpdateDlg = new NewUpdateDialog();
				UpdateDlg.Owner = this;
				// ShowDialog returns a nullable bool, so only true opens the download link; null
				// and false do nothing.
				if (UpdateDlg.ShowDialog() == true)
					MeltazoUtil.ProcessStart(szDownloadURL);
			}
		}

		private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			foreach (MeltazoPage Page in Pages)
				Page.UnloadPage();
		}
	}
}
