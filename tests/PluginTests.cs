using System.IO;
using BepInEx.Configuration;
using InControl;
using OffscreenArrows;
using SFQoL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Declared at global scope, and CompatReadsStickRoundsAndSpotsBots expects Compat.IsBotDevice to
/// count an instance of it as a bot and a plain InputDevice not.
/// </summary>
public class BotDevice : InputDevice { }

public class PluginTests : Host
{
    [Fact]
    public void LoadBindsEnabledDropsUnclaimedSettingsAndMakesTheArrows()
    {
        // No Bind claims ShowNames, so the written file must lose it, while Enabled is added with
        // its default of true.
        Load("[Arrows]\nShowNames = true\n");

        var cfg = File.ReadAllText(Cfg);
        Assert.Contains("[Arrows]", cfg);
        Assert.Contains("Enabled = true", cfg);
        Assert.DoesNotContain("ShowNames", cfg);
        Assert.True(Plugin.Enabled.Value);
        var go = GameObject.Find("OffscreenArrows");
        Assert.Equal(HideFlags.HideAndDontSave, go.hideFlags);
        Assert.NotNull(go.GetComponent<Arrows>());
    }

    [Fact]
    public void AFighterOutOfViewGetsAPinOnTheInsetEdgeInItsColour()
    {
        Load();
        var away = Fighter(30f, 0f, new Color(0f, 1f, 0f, 0.5f));
        var near = Fighter(1f, 1f);
        Frame();

        var pin = Pin(away);
        // The view's half width is 10 × 1920 / 1080 ≈ 17.78 world units, so x 30 is off the right
        // side, and the pin is expected 72 pixels in from the right edge at 960, level with the
        // centre and at 0 degrees.
        Assert.Equal(960f - 72f, pin.rectTransform.anchoredPosition.x, 0.01f);
        Assert.Equal(0f, pin.rectTransform.anchoredPosition.y, 0.01f);
        Assert.Equal(0f, pin.rectTransform.localRotation.eulerAngles.z, 0.01f);
        // The body colour's alpha of 0.5 is expected to become 1 on the pin.
        Assert.Equal(new Color(0f, 1f, 0f, 1f), pin.color);
        Assert.Null(Pin(near));
    }

    [Fact]
    public void PinsShowOnlyInAFightOrTheMenuUnpausedAndOffTheCardScreen()
    {
        Load("[Arrows]\nEnabled = false\n");
        var away = Fighter(30f, 0f);
        // Enabled = false from the file keeps the pin hidden, and switching it on at runtime shows
        // the pin from the next frame.
        Frame();
        Assert.Null(Pin(away));

        Plugin.Enabled.Value = true;
        Frame();
        Assert.NotNull(Pin(away));
        PauseManager.isPaused = true;
        Frame();
        Assert.Null(Pin(away));
        PauseManager.isPaused = false;
        GameManager.inFight = false;
        Frame();
        Assert.Null(Pin(away));
        // Outside a fight the pin comes back only while stillInMenu is set, and a StickRounds card
        // pick hides it again.
        GameManager.stillInMenu = true;
        Frame();
        Assert.NotNull(Pin(away));
        StickRounds.CardPick.Picking = true;
        Frame();
        Assert.Null(Pin(away));
    }

    [Fact]
    public void APinUnderTheMatchTargetBarMovesBelowIt()
    {
        var bar = Ui.Rect(new GameObject("MatchTargetBar").transform, "Bar");
        bar.gameObject.AddComponent<CanvasGroup>();
        bar.anchoredPosition = new Vector2(0f, 500f);
        bar.sizeDelta = new Vector2(800f, 80f);
        Ui.Fill(Ui.Rect(bar, "Area"), 0f);
        Load();
        var above = Fighter(0f, 30f);
        Frame();

        var rt = Pin(above).rectTransform;
        // The bar's lower edge is at 500 − 80 / 2 = 460, and the pin is expected that far up less
        // 0.8 of its own height.
        Assert.Equal(460f - rt.sizeDelta.y * 0.8f, rt.anchoredPosition.y, 0.01f);
    }

    [Fact]
    public void PaintCanPreparesThePinAndPaintsPatternedFighters()
    {
        var pattern = Sprite.Create(new Texture2D(4, 4, TextureFormat.RGBA32, false), new Rect(0, 0, 4, 4), Vector2.zero, 100f);
        Load();
        var painted = Fighter(30f, 0f, new Color(1f, 0f, 0f));
        var plain = Fighter(-30f, 0f, new Color(1f, 0f, 0f));
        PaintCan.PaintCanApi.Patterns[painted] = pattern;
        Frame();

        // The plain fighter's pin sprite must have gone through PrepareSprite, and the painted
        // fighter gets its pattern with a white tint in place of its body colour.
        Assert.Contains(Pin(plain).sprite, PaintCan.PaintCanApi.Prepared);
        Assert.Same(pattern, Pin(painted).sprite);
        Assert.Equal(Color.white, Pin(painted).color);
        Assert.Equal(new Color(1f, 0f, 0f), Pin(plain).color);
    }

    [Fact]
    public void ThePinArtIsAWhiteHeadWithADarkRim()
    {
        Load();
        var away = Fighter(30f, 0f);
        Frame();

        var sprite = Pin(away).sprite;
        // On the middle row 96, the pivot column 288 × 0.36 = 103.68 is solid white and column 38
        // is a dark opaque rim, while the corner pixel 0 is transparent.
        Assert.Equal(new Vector2(288f, 192f), sprite.rect.size);
        Assert.Equal(new Vector2(288f * 0.36f, 96f), sprite.pivot);
        var px = sprite.texture.GetPixels32();
        Assert.Equal(new Color32(255, 255, 255, 255), px[96 * 288 + 103]);
        var rim = px[96 * 288 + 38];
        Assert.True(rim.r < 40 && rim.a == 255);
        Assert.Equal(0, px[0].a);
    }

    [Fact]
    public void ThePinsFollowTheMenuCameraElseOverlayTheScreen()
    {
        var pause = new GameObject("Camera_Pause").AddComponent<Camera>();
        pause.cullingMask = 1 << Ui.MenuLayer;
        Load();
        Frame();
        var canvas = GameObject.Find("OffscreenArrowsCanvas").GetComponent<Canvas>();
        Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
        Assert.Same(pause, canvas.worldCamera);

        // A camera whose cullingMask is the menu layer bit makes the canvas render through it, and
        // once that camera is inactive the canvas is expected back in overlay mode.
        pause.gameObject.SetActive(false);
        Frame();
        Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
    }

    [Fact]
    public void OldSettingsAreReadAndWrittenUnderTheirOldName()
    {
        File.WriteAllText(Cfg, "[Arrows]\n# was renamed\nShow = false\n");
        var config = new ConfigFile(Cfg);

        // A setting that no Bind has claimed can be read as raw text by its old key, a missing key
        // gives null, and SetOld replaces the stored text.
        Assert.Equal("false", QolConfig.Old(config, "Arrows", "Show"));
        Assert.Null(QolConfig.Old(config, "Arrows", "Size"));
        QolConfig.SetOld(config, "Arrows", "Show", "true");
        Assert.Equal("true", QolConfig.Old(config, "Arrows", "Show"));
    }

    [Fact]
    public void CompatReadsStickRoundsAndSpotsBots()
    {
        // Rounds is true when either Armed or Active is set, while RoundsMatch needs Active and
        // turns false while stillInMenu is set.
        Assert.False(Compat.Rounds);
        StickRounds.RoundsMode.Armed = true;
        Assert.True(Compat.Rounds);
        Assert.False(Compat.RoundsMatch);
        StickRounds.RoundsMode.Armed = false;
        StickRounds.RoundsMode.Active = true;
        Assert.True(Compat.Rounds);
        Assert.True(Compat.RoundsMatch);
        GameManager.stillInMenu = true;
        Assert.False(Compat.RoundsMatch);

        Assert.True(Compat.IsBotDevice(new BotDevice()));
        Assert.False(Compat.IsBotDevice(new InputDevice()));
        Assert.False(Compat.IsBotDevice(null));
    }

    [Fact]
    public void TextAndBoxUseTheGamesFontAndBoxArt()
    {
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.winText = gm.gameObject.AddComponent<TextMeshProUGUI>();
        gm.winText.font = new TMP_FontAsset { name = "Win" };
        var parent = new GameObject("Menu").transform;
        // With winText set, Text borrows its font; after that font is destroyed and winText is
        // cleared, the live font asset named Anton SDF is used instead.
        Assert.Same(gm.winText.font, Ui.Text(parent, "T", "hi", 20f, Color.white, TextAlignmentOptions.Center).font);

        Object.Destroy(gm.winText.font);
        gm.winText = null;
        var anton = new TMP_FontAsset { name = "Anton SDF" };
        Assert.Same(anton, Ui.Text(parent, "T", "hi", 20f, Color.white, TextAlignmentOptions.Center).font);

        var box = Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false), new Rect(0, 0, 8, 8), Vector2.zero, 100f);
        box.name = "box";
        box.border = new Vector4(2f, 2f, 2f, 2f);
        // Box is expected to pick the live sprite named box, which has a non-zero border, and to
        // draw it sliced.
        var img = Ui.Box(parent, "B", Ui.Panel, Vector2.zero, Vector2.one, true);
        Assert.Same(box, img.sprite);
        Assert.Equal(Image.Type.Sliced, img.type);
    }

    [Fact]
    public void ColoursFallBackToTheSlotAndFormatAsHex()
    {
        var body = Fighter(0f, 0f, new Color(0f, 1f, 0f, 0f));
        // The body colour has alpha 0, so slot 0's red material is used instead. Slot 1 comes back
        // opaque although its material has alpha 0.5, and slot 2 lies past the two materials and
        // gives white.
        Assert.Equal(new Color(1f, 0f, 0f), Ui.PlayerColor(body));
        Assert.Equal(new Color(0f, 0f, 1f), Ui.SlotColor(1));
        Assert.Equal(Color.white, Ui.SlotColor(2));
        Assert.Equal("#FF7F00", Ui.Hex(new Color(1f, 0.5f, 0f)));
        Assert.Equal("<color=#0000FF>x</color>", Ui.Colored("x", new Color(0f, 0f, 1f)));
    }

    [Fact]
    public void PinsHideForTheDeadAndInactiveGoWithTheDestroyedAndShrinkWithDistance()
    {
        Load();
        var dead = Fighter(17.8f, 0f);
        var asleep = Fighter(-42.8f, 0f);
        var gone = Fighter(0f, -30f);
        var above = Fighter(0f, 30f);
        Frame();
        // The right edge is at about 17.78, so dead is 0.02 past it and asleep about 25 past the
        // left edge; the nearer pin is expected 49 high and the farther one 31.
        Assert.Equal(49f, Pin(dead).rectTransform.sizeDelta.y, 0.5f);
        Assert.Equal(31f, Pin(asleep).rectTransform.sizeDelta.y, 0.5f);
        Assert.Equal(90f, Pin(above).rectTransform.localRotation.eulerAngles.z, 0.01f);
        var goneImage = Pin(gone);

        dead.GetComponent<CharacterInformation>().isDead = true;
        asleep.gameObject.SetActive(false);
        Object.Destroy(gone.gameObject);
        Frame();
        Assert.Null(Pin(dead));
        Assert.Null(Pin(asleep));
        // The destroyed fighter's Image must compare equal to null through the engine's == and its
        // key must leave the dictionary, while the dead and inactive fighters' pins are only
        // hidden.
        Assert.True(goneImage == null);
        Assert.False(Pins().ContainsKey(gone));
    }
}
