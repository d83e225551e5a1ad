/*
 * Checks downloadable packs through the ad bridge: a pack counts as present when its file lies in
 * the data folder's DLC directory, a bought pack without that file cannot be opened until a
 * restart finds it, and download failures, progress, cancelling and stalling each end in a given
 * state and message.
 */
namespace GameTests;

using System.IO;
using UnityEngine;
using Xunit;

public class DlcTests : GameRun
{
	[Fact]
	public void PackCodesAreRegisteredAndCheckedAgainstThisMachinesFiles()
	{
		Directory.CreateDirectory(Path.Combine(dataFolder, "DLC"));
		// The file Asia.unity3d.pk2 makes Asia Ready; Europe, designed but with no file, stays
		// Undefined, and Main is not a pack at all.
		File.WriteAllText(Path.Combine(dataFolder, "DLC", "Asia.unity3d.pk2"), "pack");
		Boot();
		Assert.Equal(DlcState.Ready, AdSystemBridge.instance.CheckDlc("Asia"));
		Assert.Equal(DlcState.Undefined, AdSystemBridge.instance.CheckDlc("Europe"));
		Assert.Equal(DlcState.NoSuchDlcDesigned, AdSystemBridge.instance.CheckDlc("Main"));
		Assert.Null(AdSystemBridge.instance.GetDlc("Nowhere"));
	}

	[Fact]
	public void ABoughtPackWithoutItsContentAsksForAConnectionAndOpensOnceTheContentIsHere()
	{
		Boot();
		CreateProfile("Anna");
		// The next purchase of packamerica succeeds, so the first AmericaBtn click buys the pack;
		// the second visit then opens it and finds its content missing.
		Store.AppStore.PayNextPurchase("packamerica");
		Do("click btn_play", "click AmericaBtn", "click btn_mainmenu", "click btn_play", "click AmericaBtn");
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("No connection. Please try again later.", Shown("InfoPopUp/Message"));
		Assert.NotEqual(1, Map.CurrentPack);

		Directory.CreateDirectory(Path.Combine(dataFolder, "DLC"));
		File.WriteAllText(Path.Combine(dataFolder, "DLC", "America.unity3d.pk2"), "pack");
		// With the file now present, the restart must let the same click open America as pack 1,
		// at its first location.
		Restart();
		Do("click btn_play", "click AmericaBtn");
		Assert.Equal(HF_UIScreenState.WorldMapPopUp, Screen);
		Assert.Equal(1, Map.CurrentPack);
		Assert.Same(Map.packs[1].locations[0], HF_UILocation.Instance);
	}

	[Fact]
	public void ADownloadFailsWithItsMessage()
	{
		Boot();
		CreateProfile("Anna");
		DlcStateContainer europe = AdSystemBridge.instance.UpdateDlc("Europe");
		Assert.Equal(DlcState.DownloadError, europe.state);
		Assert.Equal(adsystem.EDLCError.DLC_ERROR_NO_CONNECTION, europe.error);
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("No connection: the pack could not be downloaded.", Shown("InfoPopUp/Message"));
	}

	[Fact]
	public void TheDownloadPopUpShowsProgressAndCancels()
	{
		Boot();
		CreateProfile("Anna");
		AdSystemBridge bridge = AdSystemBridge.instance;
		DlcStateContainer europe = bridge.GetDlc("Europe");
		bridge.OnDlcFileUpdateStart(europe.ID, 37L * 1048576);
		// 1 of 2 parts of 37 MiB is 18.5 MiB, shown as 18/37 and as a bar clipped at half width.
		bridge.OnDlcFileUpdateProgress(europe.ID, 1, 2);
		HF_UIDownloadDlcPopUp.Show(europe);
		Engine.Run(Program.Settle);
		Assert.Equal("18/37 Mb", Shown("DownloadDLCPopUp/Counter"));
		Assert.Equal(0.5f, HF_UIController.Instance.transform.Find("DownloadDLCPopUp/ProgressBar").GetComponent<tk2dClippedSprite>().clipTopRight.x, 3);

		Do("click btn_stop");
		Assert.Equal(DlcState.NotExist, europe.state);
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
	}

	[Fact]
	public void AStalledDownloadTimesOut()
	{
		Boot();
		CreateProfile("Anna");
		AdSystemBridge bridge = AdSystemBridge.instance;
		DlcStateContainer europe = bridge.GetDlc("Europe");
		bridge.OnDlcFileUpdateStart(europe.ID, 1048576);
		// Ten seconds pass before the first progress, then fifteen more after it, and the download
		// must still be loading.
		Engine.Run(10f);
		bridge.OnDlcFileUpdateProgress(europe.ID, 1, 4);
		Engine.Run(15f);
		Assert.Equal(DlcState.Loading, europe.state);

		// Six more seconds make 21 s since the last progress, which must end the download with a
		// timeout, so the timer counts from the last progress and runs out between 15 and 21
		// seconds.
		Engine.Run(6f);
		Assert.NotEqual(DlcState.Loading, europe.state);
		Assert.Equal(adsystem.EDLCError.DLC_ERROR_DOWNLOAD_TIMEOUT, europe.error);
		Engine.Run(Program.Settle);
		Assert.Equal("The download timed out.", Shown("InfoPopUp/Message"));
	}
}
