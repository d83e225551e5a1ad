/*
 * Checks volumes and sound lookup: slider values reaching the audio sources and the profile and
 * coming back after a restart, sound ids resolved through a table, and phrases played at the sound
 * volume, each waiting for the one before to fade out.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class SoundTests : GameRun
{
	[Fact]
	public void SlidersSetTheVolumesAndClosingTheSettingsKeepsThem()
	{
		Boot();
		CreateProfile("Anna");
		Do("click btn_settings", "type Window/Music 0.3", "type Window/Sound 0.6", "click btn_easy");
		AudioSource music = GameObject.Find("AudioController/Music").GetComponent<AudioSource>();
		// Music is the slider value times TotalMusicVolumeMultiplier, while the profile keeps
		// sounds on a 0 to 100 scale, so the 0.6 slider is stored as 60.
		Assert.Equal(0.3f * HF_Constants.TotalMusicVolumeMultiplier, music.volume, 3);
		Assert.Equal(60f, HF_ProfileController.Instance.CurrentProfile.SoundsVolume, 3);
		WaitForSaves();
		Do("click SettingsPopUp/Window/btn_back");

		Restart();
		// After the restart the profile holds 30 for music and the slider reads 0.6 again, so the
		// stored percentage is turned back into a slider value.
		Assert.Equal(30f, HF_ProfileController.Instance.CurrentProfile.MusicVolume, 3);
		Assert.Equal(0.6f, HF_UIController.Instance.Sound.Value, 3);
		Assert.True(HF_ProfileController.Instance.CurrentProfile.easyMode);
	}

	[Fact]
	public void SoundIdsAreResolvedThroughTheSoundsTable()
	{
		Boot();
		AudioSource source = HF_AudioController.Play("window_close");
		Assert.NotNull(source);
		Assert.Equal("window_close", source.clip.name);
		Assert.True(source.isPlaying);
		// An id missing from the table must give null rather than an exception.
		Assert.Null(HF_AudioController.Play("no_such_sound"));
	}

	[Fact]
	public void APhrasePlaysAtTheSoundVolume()
	{
		Boot();
		CreateProfile("Anna");
		HF_UIController.Instance.Sound.Value = 0.5f;
		HF_AudioController.Instance.PlayPhrase(new AudioClip { name = "phrase" });
		AudioSource phrase = System.Array.Find(GameObject.Find("AudioController/Sounds").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "phrase");
		Assert.Equal(0.5f, phrase.volume, 3);

		// The next phrase waits for this one to fade out, then plays at the sound volume too.
		HF_AudioController.Instance.PlayPhrase(new AudioClip { name = "next" });
		Engine.Run(0.5f);
		Assert.Equal("next", phrase.clip.name);
		Assert.Equal(0.5f, phrase.volume, 3);
	}
}
