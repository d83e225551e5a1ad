/*
 * Checks the text record a profile writes and how saving and loading treat bad or unusual input.
 * Progress, balance and offer triggers must survive a round trip. Short records, records failing
 * the check character and records of another edition must be refused. A damaged file must be
 * reported at the next start. Fractions must not depend on the system culture. A custom save
 * folder must be kept, and pack records must not contain the separator. The constructor boots the
 * game, and xUnit builds a new instance for every test, so each test starts from a fresh boot.
 */
namespace GameTests;

using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveFormatTests : GameRun
{
	public SaveFormatTests()
	{
		Boot();
	}

	/// <summary>
	/// ScriptableObject types must be made with CreateInstance rather than new.
	/// </summary>
	static HF_Profile NewProfile()
	{
		return ScriptableObject.CreateInstance<HF_Profile>();
	}

	[Fact]
	public void ARecordReadsBackWithItsProgressAndEveryOfferTrigger()
	{
		HF_Profile profile = NewProfile();
		profile.Balance = 1234;
		profile.UnlockLocation(1, 2);
		profile.SetScore(1, 2, 3, 4500);
		profile.SetStarTarget(1, 2, 3, true);
		profile.offerTriggers["BUY_ASIA_2"] = true;
		profile.offerTriggers["BUY_EUROPE_1"] = false;

		HF_Profile read = NewProfile();
		// The second argument is the file the record is said to come from; a valid record must
		// read back with NoError and every value set above.
		Assert.Equal(ProfileDataReadResult.NoError, read.FromString(profile.ToString(), Path.Combine(dataFolder, "p.hf")));
		Assert.Equal(1234, read.Balance);
		Assert.True(read.IsLocationUnlocked(1, 2));
		Assert.Equal(4500, read.GetScore(1, 2, 3));
		Assert.True(read.GetStarTarget(1, 2, 3));
		Assert.True(read.offerTriggers["BUY_ASIA_2"]);
		Assert.False(read.offerTriggers["BUY_EUROPE_1"]);
		Assert.Equal(profile.offerTriggers.Count, read.offerTriggers.Count);
	}

	[Fact]
	public void AShortRecordIsRefusedAndItsFileRecreated()
	{
		string file = Path.Combine(dataFolder, "p.hf");
		File.WriteAllText(file, "old contents");
		HF_SaveController.thereIsCorruptedFile = false;

		// The flag is cleared just before, so seeing it set proves this four-character record set
		// it, and the named file must have been emptied to zero length.
		Assert.Equal(ProfileDataReadResult.ProfileFileIsTooShort, NewProfile().FromString("0110", file));
		Assert.True(HF_SaveController.thereIsCorruptedFile);
		Assert.Equal(0, new FileInfo(file).Length);
	}

	[Fact]
	public void AWrongCheckCharacterIsRefused()
	{
		string record = NewProfile().ToString();
		// XOR with 1 flips the lowest bit of the last character only, so exactly one character
		// differs from a valid record.
		string changed = record.Substring(0, record.Length - 1) + (char)(record[record.Length - 1] ^ 1);
		Assert.Equal(ProfileDataReadResult.ProfileFileCorrupted, NewProfile().FromString(changed, Path.Combine(dataFolder, "p.hf")));
	}

	[Fact]
	public void AnotherEditionsSaveIsRefusedForAnExistingProfile()
	{
		HF_Profile profile = NewProfile();
		profile.edition = (int)HF_Constants.Edition.PC_Standard;
		string record = profile.ToString();

		HF_Profile existing = NewProfile();
		existing.Exists = true;
		// The same record is refused by a profile that already Exists but accepted by a fresh one,
		// so the edition check only applies to existing profiles.
		Assert.Equal(ProfileDataReadResult.ProfileFileCorrupted, existing.FromString(record, Path.Combine(dataFolder, "p.hf")));
		Assert.Equal(ProfileDataReadResult.NoError, NewProfile().FromString(record, Path.Combine(dataFolder, "q.hf")));
	}

	[Fact]
	public void ADamagedProfileFileIsReportedAtTheNextStart()
	{
		CreateProfile("Anna");
		WaitForSaves();
		string file = HF_SaveController.Instance.GetProfilePath(0);
		char[] text = File.ReadAllText(file).ToCharArray();
		// One bit of the middle character is flipped in the saved file, so the next start must
		// find it damaged and reset the profile.
		text[text.Length / 2] ^= (char)1;
		File.WriteAllText(file, new string(text));

		Restart();
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("The profile file was damaged and has been reset.", Shown("InfoPopUp/Message"));
		Assert.False(HF_ProfileController.Instance.ProfileExists(0));
	}

	[Fact]
	public void AFractionReadsBackWhateverTheSystemsDecimalSeparator()
	{
		CreateProfile("Anna");
		WaitForSaves();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// Saving under de-DE, whose decimal separator is a comma, and then reading under en-US
			// must still give 12.5, so the float is written independently of the culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			HF_ProfileController.Instance.CurrentProfile.SetAchievementProgress(HF_AchievementsController.AchievementIDs.FiftyPassengers, 12.5f);
			HF_SaveController.Instance.Save();
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			HF_SaveDataContainer read = HF_SaveDataContainer.LoadAndDecrypt(HF_SaveController.Instance.GetProfilePath(0));
			Assert.Equal(12.5f, read.FloatDataEntries["AchievementFiftyPassengersProgress"]);
		}
		finally
		{
			// The culture is restored so later tests on this thread do not inherit de-DE.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ACustomSaveFolderIsKeptWhenTheOptionsAreRead()
	{
		string custom = Path.Combine(dataFolder, "Custom") + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(custom);
		HF_SaveController.Instance.path = custom;
		// Reading an option after changing the path makes the options container load, and that
		// load must not replace the custom folder, since Save must then write files into it.
		HF_SaveWrapper.Instance.GetInt("AmericaBtn", 0, HF_SaveController.ContainerType.Options, 0);
		HF_SaveController.Instance.Save();
		Assert.NotEmpty(Directory.GetFiles(custom));
	}

	[Fact]
	public void PackRecordsHoldNoRecordSeparator()
	{
		var pack = new HF_PackSaveData { Unlocked = true, Purchased = true };
		// Setting location 6, level 14 and an upgrade level of 3 gives the record multi-digit
		// numbers and far entries to encode.
		pack.LocationSaveDatas[6].LevelSaveDatas[14].Score = 98765;
		pack.LocationSaveDatas[3].SetUpgradeLevel(HF_UpgradeGroup.InteriorPremium, 3);
		string text = pack.ToString();
		// The test treats the character 'r' as the record separator, so no pack record may contain
		// it.
		Assert.DoesNotContain('r', text);

		var read = new HF_PackSaveData();
		read.FromString(text);
		Assert.True(read.Unlocked && read.Purchased && !read.Finished);
		Assert.Equal(98765, read.LocationSaveDatas[6].LevelSaveDatas[14].Score);
		Assert.Equal(3, read.LocationSaveDatas[3].GetUpgradeLevel(HF_UpgradeGroup.InteriorPremium));
	}
}
