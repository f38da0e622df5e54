/*
 * Covers the services around the game: the rate-us dialog, SecurePlayerPrefs, local notifications,
 * the share sheet, generic popups and audio. Each is driven by commands or direct calls and judged
 * by printed lines, PlayerPrefs and shown objects. The SecurePlayerPrefs and share tests run
 * without Boot.
 */
using System.Globalization;
using LocalNotifications;
using Secure;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : GameTest
{
    [Fact]
    public void RateUsRemembersARatingOrADeclineButNotARemindAndAsksAtTheSecondClear()
    {
        Boot();

        // Remind closes the dialog without setting isRated, so RateUs.ShowRateUs can show it
        // again.
        Assert.Contains("[Dialog] Like this game?", Run("UIManager.OnMainMenuRateUsClicked", "AndroidRateUsPopUp.Answer REMIND"));
        Assert.Equal(0, PlayerPrefs.GetInt("isRated"));
        Assert.Contains("[Dialog] Like this game?", Run("RateUs.ShowRateUs"));
        // Declined counts as an answer: isRated becomes 1, and later requests only print that a
        // rating exists.
        Run("AndroidRateUsPopUp.Answer DECLINED");
        Assert.Equal(1, PlayerPrefs.GetInt("isRated"));
        Assert.Contains("You already have rated.", Run("RateUs.ShowRateUs"));

        PlayerPrefs.DeleteKey("isRated");
        // Rated opens the store page for the game's own Android ID and also sets isRated.
        Assert.Contains("[URL] market://details?id=" + Scenes.OwnAndroidID, Run("UIManager.OnMainMenuRateUsClicked", "AndroidRateUsPopUp.Answer RATED"));
        Assert.Equal(1, PlayerPrefs.GetInt("isRated"));

        PlayerPrefs.DeleteKey("isRated");
        // With isRated cleared, the first level clear shows no dialog and the second one does.
        Assert.DoesNotContain("[Dialog]", Run("UIManager.ShowGameClear"));
        Assert.Contains("[Dialog] Like this game?", Run("UIManager.ShowGameClear"));
    }

    [Fact]
    public void SecurePrefsRoundTripEncryptedOrPlainAndAnswerDefaultsForMissingKeys()
    {
        SecurePlayerPrefs.SetInt("int", 42);
        SecurePlayerPrefs.SetString("string", "hello");
        SecurePlayerPrefs.SetBool("bool", true);
        // The float is written under German culture, which uses a comma as the decimal separator,
        // and read under the invariant culture. 1.5 must still come back as 1.5, so the stored
        // text cannot depend on the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        SecurePlayerPrefs.SetFloat("float", 1.5f);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        Assert.Equal(42, SecurePlayerPrefs.GetInt("int"));
        Assert.Equal(1.5f, SecurePlayerPrefs.GetFloat("float"));
        Assert.Equal("hello", SecurePlayerPrefs.GetString("string"));
        Assert.True(SecurePlayerPrefs.GetBool("bool"));
        // The raw strings in PlayerPrefs do not contain the plain values, so encryption is on by
        // default.
        Assert.DoesNotContain("42", PlayerPrefs.GetString("int"));
        Assert.DoesNotContain("hello", PlayerPrefs.GetString("string"));

        // Passing false stores the value plainly: PlayerPrefs.GetInt reads it directly, and the
        // matching Get overloads take false to read it back.
        SecurePlayerPrefs.SetInt("plainInt", 7, false);
        SecurePlayerPrefs.SetFloat("plainFloat", 2.5f, false);
        SecurePlayerPrefs.SetString("plainString", "text", false);
        Assert.Equal(7, PlayerPrefs.GetInt("plainInt"));
        Assert.Equal(7, SecurePlayerPrefs.GetInt("plainInt", 0, false));
        Assert.Equal(2.5f, SecurePlayerPrefs.GetFloat("plainFloat", false));
        Assert.Equal("text", SecurePlayerPrefs.GetString("plainString", "", false));

        // Missing keys return int.MinValue, float.MinValue, an empty string and false, unless a
        // default is passed.
        Assert.Equal(int.MinValue, SecurePlayerPrefs.GetInt("missing"));
        Assert.Equal(float.MinValue, SecurePlayerPrefs.GetFloat("missing"));
        Assert.Equal(string.Empty, SecurePlayerPrefs.GetString("missing"));
        Assert.False(SecurePlayerPrefs.GetBool("missing"));
        Assert.Equal(5, SecurePlayerPrefs.GetInt("missing", 5));
        Assert.Equal(0.5f, SecurePlayerPrefs.GetFloat("missing", 0.5f));
        Assert.Equal("none", SecurePlayerPrefs.GetString("missing", "none"));
        Assert.True(SecurePlayerPrefs.GetBool("missing", true, true));
    }

    [Fact]
    public void LeavingTheAppSchedulesEveryNotificationAndReturningCancelsThem()
    {
        Boot();

        // Pause prints one line per notification, and two are registered at boot. The first has a
        // 512x256 picture but no icon; the second has an icon, a sound and vibration.
        string[] scheduled = Run("pause").Trim().Split('\n');
        Assert.Equal(2, scheduled.Length);
        Assert.Contains("Your car is waiting!", scheduled[0]);
        Assert.Contains("picture 512x256", scheduled[0]);
        Assert.DoesNotContain("icon", scheduled[0]);
        Assert.Contains("icon ic_reward, sound reward, vibrates", scheduled[1]);
        Assert.Contains("[Notification] All cancelled", Run("resume"));

        // A notification added later is also scheduled on the next pause. With the private icon
        // field set to null by reflection, no scheduled line mentions a picture.
        LocalNotificationManager.SharedInstance.AddLocalNotificationToScheduler(new LocalNotificationModel { title = "Race again", message = "New track", timeDelayInSeconds = 60 });
        SetField(LocalNotificationManager.SharedInstance, "icon", null);
        string printed = Run("pause");
        Assert.Contains("Race again", printed);
        Assert.DoesNotContain("picture", printed);
    }

    [Fact]
    public void TheShareSheetOpensWithAndWithoutAnImage()
    {
        // Each argument is quoted in the command so its spaces stay inside it. The title and text
        // print joined by a colon.
        Assert.Contains("[Share] Street Racer: Beat my time!", Run("SocialSharingManager.ShowNativeShareDialog \"Street Racer\" \"Beat my time!\""));

        Take();
        // A texture passed to the share adds its width by height to the printed line.
        SocialSharingManager.ShowNativeShareDialog("Street Racer", "My car", new Texture2D(64, 32));
        Assert.Contains("64x32", Take());
    }

    [Fact]
    public void APopupShowsOnlyTheButtonsItIsGivenAndEachCallsItsAction()
    {
        Boot();
        GameObject pressed = null;

        // Given one label and action, the popup shows only the left button. Host.RunUntilIdle lets
        // the popup finish building before it is inspected.
        PopupView one = GenericPopup.SharedInstance.Create("Out of cash", "Watch a video?", "OK", go => pressed = go);
        Host.RunUntilIdle();
        Assert.True(Shown("leftButton") && !Shown("middleButton") && !Shown("rightButton"));
        Assert.Contains("[Text] Heading = Out of cash", Take());
        GameObject.Find("leftButton").GetComponent<Button>().onClick.Invoke();
        Assert.Same(one.gameObject, pressed);
        // Destroy takes effect once Host runs, after which Unity's overloaded == reports the view
        // as null.
        one.Destroy();
        Host.RunUntilIdle();
        Assert.True(one == null);

        // With three labels the buttons are filled left, middle and right in order, and null
        // actions are accepted.
        PopupView three = GenericPopup.SharedInstance.Create("Pick", "A car", "1", null, "2", null, "3", go => pressed = go);
        Host.RunUntilIdle();
        Assert.True(Shown("middleButton") && Shown("rightButton"));
        GameObject.Find("rightButton").GetComponent<Button>().onClick.Invoke();
        Assert.Same(three.gameObject, pressed);
        // Hide takes the popup out of view at once, without a RunUntilIdle.
        three.Hide();
        Assert.False(Shown("Popup"));
    }

    [Fact]
    public void SoundsPlayOnceAndMusicLoopsPausesAndStops()
    {
        Boot();

        // Each call prints one line in call order. Pause and stop act on the music started last,
        // here gamePlayMusic.
        string printed = Run("AudioManager.PlayButtonClickedSound", "AudioManager.PlayLevelButtonSound", "AudioManager.PlayGameOverSound",
            "AudioManager.PlayGameCompleteSound", "AudioManager.PlayMenuBGSound", "AudioManager.PlayGamePlayBGSound", "AudioManager.PauseBGMusic", "AudioManager.StopBGMusic");

        Assert.Equal("[Sound] button\n[Sound] levelButton\n[Sound] gameOver\n[Sound] gameComplete\n[Music] menuMusic playing in a loop\n"
            + "[Music] gamePlayMusic playing in a loop\n[Music] gamePlayMusic paused\n[Music] gamePlayMusic stopped\n", printed.Replace("\r", ""));
    }
}
