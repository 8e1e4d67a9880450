/*
 * Drives the main menu through start-up, screen navigation, language, settings, the shop and the
 * rating popup. Each test loads MainMenu and runs the engine for three seconds before acting.
 * Buttons are reached by type and method name through Call, which runs one frame so the handler's
 * effects show in the screen and the save data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : Game
{
    static void StartMainMenu() => Load("MainMenu", 3f);

    static BaseScreen Screen => ScreenManager.Instance.CurrentScreen;

    /// <summary>
    /// Returns the first TextMeshPro text whose object has this name, or null when none does.
    /// </summary>
    static string Text(Component root, string child)
    {
        foreach (var text in root.GetComponentsInChildren<TextMeshProUGUI>())
            if (text.name == child) return text.text;
        return null;
    }

    [Fact]
    public void StartShowsMainScreenUpperBarAndTutorialPrompt()
    {
        StartMainMenu();
        Assert.IsType<MainScreen>(Screen);
        var bar = ScreenManager.Instance.GetDecorationOfType<UpperBarDecoration>();
        // A fresh save is expected to show 10 energy and 3 medikits, to offer the tutorial, and to
        // be written to disk on start.
        Assert.Equal("10", Text(bar, "currentEnergyText"));
        Assert.Equal("<size=80%>x</size>3", Text(bar, "medikitText"));
        Assert.NotNull(Newest<GoTutorialPopUp>());
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(SaveFolder, "savedata.dat")));
    }

    [Fact]
    public void StartOpensTheMenuAndPopupAFightAskedForOnce()
    {
        // The tutorial flag is saved before the scene loads, so start-up reads it and skips the
        // tutorial prompt.
        OWDataStorage.Instance.Load();
        Saved.isTutorialDone = true;
        OWDataStorage.Instance.Save();
        GameManager.Instance.initialMenu = typeof(ShopScreen);
        GameManager.Instance.initialPopup = typeof(RateMePopup);
        StartMainMenu();
        Assert.IsType<ShopScreen>(Screen);
        Assert.NotNull(Newest<RateMePopup>());
        Assert.Null(Newest<GoTutorialPopUp>());
        // Both requests are cleared once used, so a later main menu load does not open them again.
        Assert.Null(GameManager.Instance.initialMenu);
        Assert.Null(GameManager.Instance.initialPopup);
    }

    [Fact]
    public void ScreensGoAndComeBack()
    {
        StartMainMenu();
        ScreenManager.Instance.ShowScreen<SettingsScreen>();
        EngineHost.Advance(1f);
        Assert.IsType<SettingsScreen>(Screen);
        Call("SettingsScreen", "OnBackButtonClicked");
        EngineHost.Advance(1f);
        Assert.IsType<MainScreen>(Screen);
        // Going back must return to the same main screen, not create a second one.
        Assert.Single(Object.FindObjectsOfType<MainScreen>());
    }

    [Fact]
    public void LanguagePopupSwitchesLocalizedTexts()
    {
        StartMainMenu();
        Assert.Equal("Main menu", Text(Screen, "title"));
        Call("UpperBarDecoration", "OnLanguageButtonClicked");
        Call("LanguageSelectionPopup", "OnLanguageButtonClicked", "es");
        Assert.Equal("Menú principal", Text(Screen, "title"));
        OWDataStorage.Instance.Load();
        Assert.Equal("es", Saved.currentLanguage);
    }

    [Fact]
    public void SettingsApplyAndSaveSoundAndMusic()
    {
        StartMainMenu();
        ScreenManager.Instance.ShowScreenInstantly<SettingsScreen>();
        EngineHost.Frame();
        Call("SettingsScreen", "OnSoundToggleValueChanged", "false");
        Call("SettingsScreen", "OnMusicToggleValueChanged", "false");
        GameManager.Instance.AudioMixer.GetFloat("SoundVolume", out var sound);
        // Turning sound off is expected to set the mixer to -80.
        Assert.Equal(-80f, sound);
        OWDataStorage.Instance.Load();
        Assert.False(Saved.isSoundOn);
        Assert.False(Saved.isMusicOn);
    }

    [Fact]
    public void ShopTradesMoneyAndVideosForResources()
    {
        StartMainMenu();
        Call("ScreenManager", "ShowScreen", "7");
        EngineHost.Advance(1f);
        Call("ShopScreen", "OnMedikitButtonClicked");
        // With no money the small pack fails and offers a video; the video gives 100 and a second
        // try turns that into one medikit, leaving 0.
        Call("MedikitShopPopup", "MedikitSmallButtonAction");
        Assert.Equal(3, Saved.currentMedikits);
        var offer = Newest<NotEnoughOfResourcePopup>();
        Assert.Equal("Not enough money", Text(offer, "headerText"));
        Call("NotEnoughOfResourcePopup", "OnWatchVideoButtonClicked");
        Assert.Equal(100, Saved.currentMoney);
        Call("MedikitShopPopup", "MedikitSmallButtonAction");
        Assert.Equal(4, Saved.currentMedikits);
        Assert.Equal(0, Saved.currentMoney);

        Saved.currentEnergy = 3;
        Call("ShopScreen", "OnEnergyButtonClicked");
        // A finished video adds 2 energy (3 to 5); a skipped one adds nothing and shows a caption
        // saying so.
        Call("EnergyShopPopup", "OnVideoButtonClicked");
        Assert.Equal(5, Saved.currentEnergy);
        Advertisement.NextResult = ShowResult.Skipped;
        try
        {
            Call("EnergyShopPopup", "OnVideoButtonClicked");
            Assert.Equal(5, Saved.currentEnergy);
            Assert.Equal("No reward: the video was skipped.", Text(Newest<RewardReceivedPopup>(), "caption"));
        }
        finally { Advertisement.NextResult = ShowResult.Finished; }
    }

    [Fact]
    public void RatingMarksRatedAndOpensStoreFromFourStars()
    {
        StartMainMenu();
        var urls = new List<string>();
        // Opened URLs are caught through the log, by messages that contain "OpenURL".
        Application.logMessageReceived += (text, trace, type) => { if (text.Contains("OpenURL")) urls.Add(text); };
        // Three stars only marks the game rated; four stars also opens one store URL.
        PopupManager.Instance.ShowPopup<RateMePopup>().SetActiveStarCount(3);
        EngineHost.Press(Newest<RateMePopup>().transform.Find("acceptButton").gameObject);
        Assert.True(Saved.isGameRated);
        Assert.Empty(urls);
        PopupManager.Instance.ShowPopup<RateMePopup>().SetActiveStarCount(4);
        EngineHost.Press(Newest<RateMePopup>().transform.Find("acceptButton").gameObject);
        Assert.Single(urls);
    }
}
