using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void ChoosingALanguageChangesTheTexts()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            // The Language enum is one ahead of knownLanguages: knownLanguages[0] is (Language)1.
            Assert.Equal(Localization.knownLanguages[i], GlobalConsts.GetEnglishLanguageName((Language)(i + 1)));
        }

        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("Loading...", Localization.Get("Loading"));

        // The language is read when a LanguageManager starts. After changing it, the loop is reset
        // and a new manager runs a frame before texts are checked.
        GlobalPrefs.Language = Language.Polish;
        PlayerLoop.Reset();
        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("Ładowanie...", Localization.Get("Loading"));
        // The default human player name follows the chosen language.
        Assert.Equal("Gracz", GlobalPrefs.GetHumanPlayerPreferredData().PlayerName);
        Assert.False(GlobalPrefs.IsAsianLanguageExeptKoreanSet());

        GlobalPrefs.Language = Language.Japanese;
        PlayerLoop.Reset();
        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("読み込み中...", Localization.Get("Loading"));
        Assert.True(GlobalPrefs.IsAsianLanguageExeptKoreanSet());

        // Localization.language is static and outlives the reset. It is set back so later tests
        // that read texts see English.
        Localization.language = "English";
    }

    [Fact]
    public void AnAvatarGivenItsColourInTheInspectorShowsThatPlayersFace()
    {
        PlayerLoop.Reset();
        GameObject avatar = new GameObject("Avatar");
        avatar.AddComponent<RectTransform>();
        // The colour is put straight into the serialized field, as the inspector would. The face
        // child only appears after a frame.
        avatar.AddComponent<PlayerAvatar>().Set("playerColor", PlayerColor.Red);
        PlayerLoop.Frame();
        Assert.NotNull(avatar.transform.Find("PlayerFace2(Clone)"));
    }

    [Fact]
    public void ThePlayerSettingsWindowOffersTheFreeColoursAndKeepsThePlayersOwn()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        GameScreen.StartToMainMenu();
        PlayerColorSelectionPanel panel = UnityEngine.Object.FindObjectOfType<PlayerColorSelectionPanel>();
        PlayerSettingsWindow window = new GameObject("Player Settings Window").AddComponent<PlayerSettingsWindow>();
        window.Set("playerColorSelectionPanel", panel).Set("playerTypeLabel", new GameObject("Label").AddComponent<Text>());
        PlayerColor confirmed = PlayerColor.NoColor;
        window.OnPlayerSettingsConfirmed += (sender, color, type) => confirmed = color;
        // One flag per colour. The second colour is taken, so its button must be inactive, while
        // Red stays the player's own and is confirmed unchanged.
        window.Setup(PlayerType.Human, PlayerColor.Red, new List<bool> { true, false, true, true, true });
        Assert.False(panel.GetComponentsInChildren<PlayerColorButton>()[1].Interactable);
        window.OnConfirmButtonClicked();
        Assert.Equal(PlayerColor.Red, confirmed);
    }

    [Fact]
    public void RemovingThePickedLastElementOfAPickerPicksTheOneBeforeIt()
    {
        PlayerLoop.Reset();
        // rects[0] is the container; the three elements follow it, so picker index i holds rects[i
        // + 1].
        List<RectTransform> rects = new List<RectTransform>();
        foreach (string name in new[] { "Container", "Element 1", "Element 2", "Element 3" })
        {
            GameObject rect = new GameObject(name);
            rect.AddComponent<RectTransform>();
            rects.Add(rect.GetComponent<RectTransform>());
        }
        HorizontalPicker picker = new GameObject("Picker").AddComponent<HorizontalPicker>().Set("elementsContainer", rects[0]);
        rects.GetRange(1, 3).ForEach(element => picker.AddElement(element));
        // Index 2 is the last element. Removing it must move the pick to index 1, which is
        // rects[2].
        picker.SwitchPickerToElement(2, false);
        picker.RemoveElement(2);
        Assert.Same(rects[2], picker.CurrentElement);
    }
}
