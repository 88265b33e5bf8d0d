/*
 * Tests the options and controls screens by setting a widget's value directly, calling its handler
 * through the scene's click command, and then checking engine settings, manager state and the
 * printed screen. Click turns a widget into an index among live components of its exact type, so
 * the command reaches that same instance. Widget picks the first matching component under the main
 * menu. Screen clears the collected output before printing, so its result shows only the current
 * screen. The last test changes options and key bindings, exits, and opens a second GameScene on
 * the same data path to check they were loaded.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options and controls screens of the main menu, driven through their handlers.
public class OptionsTests
{
    // The handler of this very widget script, as its Button, Toggle or Slider would call it.
    static void Click(GameScene game, Component c, string handler)
    {
        // Comparing exact types leaves out subclasses. The index in the resulting list is passed
        // as the command's last argument, and it identifies this widget only if the command counts
        // the same components in the same order. A component missing from the list would give -1.
        var same = Object.FindObjectsOfType(typeof(Component)).Where(x => x.GetType() == c.GetType()).ToList();
        game.Run("click " + c.GetType().Name + "." + handler + " " + same.IndexOf(c));
    }

    static T Widget<T>(System.Func<T, bool> which = null) where T : Component
    {
        // First throws if nothing matches. A null predicate takes the first component of the type.
        // By default GetComponentsInChildren searches only active objects.
        return MainMenuUI.instance.GetComponentsInChildren<T>().First(which ?? (x => true));
    }

    static string Screen(GameScene game)
    {
        // Clearing the writer's StringBuilder keeps earlier output from satisfying a later
        // Contains or shifting IndexOf positions.
        game.output.GetStringBuilder().Clear();
        game.Run("screen");
        return game.output.ToString();
    }

    [Fact]
    public void GraphicsSlidersAndTogglesReachQualitySettingsAndBloom()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickOptions");
            var shadows = Widget<GUIShadowQualitySlider>();
            // Shadow slider value 2 is expected to give Medium resolution and a shadow distance of
            // 40.
            shadows.slider.value = 2;
            Click(game, shadows, "OnValueChanged");
            Assert.Equal(ShadowResolution.Medium, QualitySettings.shadowResolution);
            Assert.Equal(40f, QualitySettings.shadowDistance);

            var antiAliasing = Widget<GUIAntiAliasingSlider>();
            antiAliasing.slider.value = 4;
            Click(game, antiAliasing, "OnValueChanged");
            Assert.Equal(4, QualitySettings.antiAliasing);

            var vSync = Widget<GUIGraphicsOptionToggle>(t => t.optionType == GraphicsOptionType.vSync);
            // The toggle's isOn is set first because the handler reads it, and turning it on must
            // also show toggleImage.
            vSync.toggle.isOn = true;
            Click(game, vSync, "OnValueChanged");
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.True(vSync.toggleImage.activeSelf);

            var bloom = Widget<GUIGraphicsOptionToggle>(t => t.optionType == GraphicsOptionType.Bloom);
            // Bloom is on before the change, so the later assertion proves the toggle switched it
            // off.
            Assert.True(OptionsManager.instance.postProcessProfile.bloom.enabled);
            bloom.toggle.isOn = false;
            Click(game, bloom, "OnValueChanged");
            Assert.False(OptionsManager.instance.postProcessProfile.bloom.enabled);
        }
    }

    [Fact]
    public void ResolutionListOffersTheScreenModesAndSetsTheChosenOne()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickOptions", "click GUIResolutionOptionsPanel.OnClick");
            string shown = Screen(game);
            // The default current resolution is 1920 x 1080. The list must show 2560 x 1440 before
            // 1280 x 720, so larger modes come first.
            Assert.Contains("[currentResolutionText] 1920 x 1080", shown);
            Assert.True(shown.IndexOf("[textDisplay] 2560 x 1440") < shown.IndexOf("[textDisplay] 1280 x 720"));

            // Single also requires exactly one listed mode that is 1280 wide.
            var small = Object.FindObjectsOfType<GUIResolutionElement>().Single(e => e.resolution.width == 1280);
            Click(game, small, "OnClick");
            Assert.Equal(1280, UnityEngine.Screen.width);
            Assert.Equal(720, UnityEngine.Screen.height);
            shown = Screen(game);
            Assert.Contains("[currentResolutionText] 1280 x 720", shown);
            // Choosing a mode must close the list, so no element lines remain in the printed
            // screen.
            Assert.DoesNotContain("[textDisplay]", shown);

            // The right mouse button closes an open list.
            game.Run("click GUIResolutionOptionsPanel.OnClick", "press Mouse1");
            Assert.Empty(Object.FindObjectsOfType<GUIResolutionElement>());
        }
    }

    [Fact]
    public void FullScreenToggleSwitchesTheWindowMode()
    {
        using (var game = new GameScene())
        {
            // A single click must leave the window not full screen and hide the toggle's image.
            game.Run("click MainMenuScreenBase.ClickOptions", "click GUIFullScreenToggle.OnClick");
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.False(MainMenuUI.instance.screenOptions.fullScreenToggle.toggleImage.activeSelf);
        }
    }

    [Fact]
    public void VolumeSlidersSetTheEffectsAndMusicVolumes()
    {
        using (var game = new GameScene())
        {
            // The menu's own track plays at the music volume.
            game.Run("click MainMenuScreenBase.ClickOptions");
            var effects = Widget<GUISoundVolumeSlider>(s => s.volumeType == SoundVolumeType.Effects);
            effects.slider.value = 0.5f;
            Click(game, effects, "OnValueChanged");
            var music = Widget<GUISoundVolumeSlider>(s => s.volumeType == SoundVolumeType.Music);
            music.slider.value = 0.2f;
            Click(game, music, "OnValueChanged");
            // The test waits 200 frames before reading the playing track's volume. The music
            // volume is expected to equal baseVolume times 0.2, compared to 4 decimal places.
            game.Run("frames 200");

            Assert.Equal(0.5f, SoundManager.instance.volumeData.effects);
            Assert.Equal(MusicSoundManager.baseVolume * 0.2f, MusicSoundManager.instance.currentTrack.audioSource.volume, 4);
            game.Run("click MainMenuUI.ClickBack");
            // The last MasterAudio play after Back must use 0.5, the effects volume set above.
            Assert.Equal(0.5f, MasterAudio.played.Last().volume);
        }
    }

    [Fact]
    public void GameplaySlidersSetTheActionCameraAimAndThePanSpeed()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickOptions");
            var aim = Widget<GUIGameplayOptionSlider>(s => s.optionType == GameplayOptionSliderType.AimSpeed);
            aim.slider.value = 2f;
            Click(game, aim, "OnValueChanged");
            var pan = Widget<GUIGameplayOptionSlider>(s => s.optionType == GameplayOptionSliderType.CameraPanSpeed);
            pan.slider.value = 5f;
            Click(game, pan, "OnValueChanged");

            // Pan slider value 5 is expected to give a stored pan speed of 3, and the tactical
            // camera's speedModifier must match it.
            Assert.Equal(3f, OptionsManager.instance.gameplayOptions.cameraPanSpeed);
            Assert.Equal(3f, CameraTacticalTarget.instance.speedModifier);
            // The action camera takes the aim speed (action mode, as Tab gives in a game).
            ControlManager.instance.controlMode = ControlMode.ActionMode;
            game.Run("frames 1");
            Assert.Equal(2f, CameraControl.instance.orbitCamAction.xSpeed);
        }
    }

    [Fact]
    public void EdgeScrollToggleTurnsEdgeScrollingOn()
    {
        using (var game = new GameScene())
        {
            // One click must turn edge scrolling on and show the toggle's image.
            game.Run("click MainMenuScreenBase.ClickOptions", "click GUIEdgeScrollToggle.OnClick");
            Assert.True(OptionsManager.instance.gameplayOptions.edgeScrolling);
            Assert.True(Widget<GUIEdgeScrollToggle>().toggle.activeSelf);
        }
    }

    [Fact]
    public void InvertAimToggleInvertsTheActionCameraAxis()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickOptions");
            // XAxis picks the horizontal toggle. Only that toggle's image may be shown, and only
            // the camera's X axis inverted.
            var invertX = Widget<GUIInvertAimToggle>(t => t.XAxis);
            Click(game, invertX, "OnClick");
            Assert.True(invertX.toggle.activeSelf);
            Assert.False(Widget<GUIInvertAimToggle>(t => !t.XAxis).toggle.activeSelf);
            ControlManager.instance.controlMode = ControlMode.ActionMode;
            game.Run("frames 1");
            Assert.True(CameraControl.instance.orbitCamAction.invertAxisX);
            Assert.False(CameraControl.instance.orbitCamAction.invertAxisY);
        }
    }

    [Fact]
    public void DisableResidentsToggleSetsTheOption()
    {
        using (var game = new GameScene())
        {
            // One click must set disableResidents and show the toggle's image.
            game.Run("click MainMenuScreenBase.ClickOptions", "click GUIDisableResidentsToggle.OnClick");
            Assert.True(OptionsManager.instance.gameplayOptions.disableResidents);
            Assert.True(Widget<GUIDisableResidentsToggle>().toggle.activeSelf);
        }
    }

    [Fact]
    public void LanguageListSelectsTheClickedLanguage()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickOptions");
            string shown = Screen(game);
            Assert.Contains("[languageName] English", shown);
            Assert.Contains("[languageName] Deutsch", shown);

            var elements = Object.FindObjectsOfType<GUILanguageElement>();
            // The Single on the remaining elements also requires exactly two language elements,
            // English and Deutsch.
            var second = elements.Single(e => e.languageData.languageID == "de");
            Click(game, second, "OnClick");
            Assert.Equal("de", LanguageManager.instance.activeLanguage.languageID);
            Assert.True(second.selectedIndicator.activeSelf);
            Assert.False(elements.Single(e => e != second).selectedIndicator.activeSelf);
        }
    }

    [Fact]
    public void ABoundKeyIsAnsweredAndUnboundFromTheOtherFunction()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickControls");
            var left = Widget<GUIKeyBindElement>(e => e.inputFunction == InputFunction.Left);
            Click(game, left, "OnClick");
            // Removing "\r" keeps the check independent of newline style. The open prompt names
            // Left and shows its current key, A.
            Assert.Contains("[inputFunctionName] INPUT_FUNCTION_NAME_LEFT\n[inputKeyText] A", Screen(game).Replace("\r", ""));

            // W is Up's key. Pressing it for Left must close the prompt, leave Up unbound with a
            // message naming it, and show "---" on Up's row. Holding W then drives Left.
            game.Run("press W");
            Assert.False(MainMenuUI.instance.screenControls.changeKeyPanel.gameObject.activeSelf);
            Assert.Equal(KeyCode.None, InputManager.instance.GetKeyCode(InputFunction.Up));
            string shown = Screen(game);
            Assert.Contains("[textDisplay] INPUT_UNBINDED: INPUT_FUNCTION_NAME_UP", shown);
            Assert.Contains("[inputKeyText] ---", shown);
            Assert.Equal("W", left.inputKeyText.text);
            game.Run("down W", "frames 1");
            Assert.True(InputManager.KeyHold(InputFunction.Left));
        }
    }

    [Fact]
    public void KeyConflictsFollowTheFunctionGroups()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickControls");
            // Opens the prompt for one function and presses a key into it.
            void Bind(InputFunction function, string key)
            {
                Click(game, Widget<GUIKeyBindElement>(e => e.inputFunction == function), "OnClick");
                game.Run("press " + key);
            }
            InputManager input = InputManager.instance;

            // Digits are refused outside group 2: the prompt stays open and the key unchanged.
            Bind(InputFunction.Left, "Alpha5");
            Assert.True(MainMenuUI.instance.screenControls.changeKeyPanel.gameObject.activeSelf);
            Assert.Equal(KeyCode.A, input.GetKeyCode(InputFunction.Left));
            // Ability keys take digits but no key with a longer name.
            Bind(InputFunction.CastAbility, "F1");
            Assert.Equal(KeyCode.Alpha1, input.GetKeyCode(InputFunction.CastAbility));
            game.Run("press Alpha5");
            Assert.Equal(KeyCode.Alpha5, input.GetKeyCode(InputFunction.CastAbility));

            // A tactical and an action function may share a key; two in one group may not.
            Bind(InputFunction.RotateBuilding, "X");
            Assert.Equal(KeyCode.X, input.GetKeyCode(InputFunction.Dash));
            Bind(InputFunction.AttackGround, "X");
            Assert.Equal(KeyCode.None, input.GetKeyCode(InputFunction.Dash));
            Assert.Equal(KeyCode.X, input.GetKeyCode(InputFunction.RotateBuilding));
            // A function of group 0 takes its key from every group.
            Bind(InputFunction.TogglePause, "X");
            Assert.Equal(KeyCode.None, input.GetKeyCode(InputFunction.RotateBuilding));
            Assert.Equal(KeyCode.None, input.GetKeyCode(InputFunction.AttackGround));
            Assert.Contains("INPUT_UNBINDED: INPUT_FUNCTION_NAME_ROTATE_BUILDING, INPUT_FUNCTION_NAME_ATTACK_GROUND", Screen(game));
        }
    }

    [Fact]
    public void DefaultRestoresTheBindingsOnlyWhenConfirmed()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickControls");
            // Dash is rebound to C first. Cancelling the default prompt must keep C, and
            // confirming must restore X and refresh the row's text.
            Click(game, Widget<GUIKeyBindElement>(e => e.inputFunction == InputFunction.Dash), "OnClick");
            game.Run("press C", "click MainMenuScreenControls.ClickDefault");
            Assert.Contains("[messageText] CONFIRM_DEFAULT_CONTROLS", Screen(game));
            game.Run("click GUIConfirmationBox.ClickCancel");
            Assert.Equal(KeyCode.C, InputManager.instance.GetKeyCode(InputFunction.Dash));

            game.Run("click MainMenuScreenControls.ClickDefault", "click GUIConfirmationBox.ClickConfirm");
            Assert.False(GUIConfirmationBox.isOpen);
            Assert.Equal(KeyCode.X, InputManager.instance.GetKeyCode(InputFunction.Dash));
            Assert.Equal("X", Widget<GUIKeyBindElement>(e => e.inputFunction == InputFunction.Dash).inputKeyText.text);
        }
    }

    [Fact]
    public void OptionsAndBindingsAreKeptAfterQuittingAndStartingAgain()
    {
        string dataPath;
        using (var game = new GameScene())
        {
            dataPath = game.dataPath;
            game.Run("click MainMenuScreenBase.ClickOptions");
            var shadows = Widget<GUIShadowQualitySlider>();
            shadows.slider.value = 4;
            Click(game, shadows, "OnValueChanged");
            var bloom = Widget<GUIGraphicsOptionToggle>(t => t.optionType == GraphicsOptionType.Bloom);
            bloom.toggle.isOn = false;
            Click(game, bloom, "OnValueChanged");
            game.Run("click GUIResolutionOptionsPanel.OnClick");
            Click(game, Object.FindObjectsOfType<GUIResolutionElement>().Single(e => e.resolution.width == 1600), "OnClick");
            game.Run("click GUIFullScreenToggle.OnClick");
            var music = Widget<GUISoundVolumeSlider>(s => s.volumeType == SoundVolumeType.Music);
            music.slider.value = 0.3f;
            Click(game, music, "OnValueChanged");
            var aim = Widget<GUIGameplayOptionSlider>(s => s.optionType == GameplayOptionSliderType.AimSpeed);
            aim.slider.value = 1.5f;
            Click(game, aim, "OnValueChanged");
            game.Run("click GUIEdgeScrollToggle.OnClick", "click GUIInvertAimToggle.OnClick", "click GUIDisableResidentsToggle.OnClick");
            Click(game, Object.FindObjectsOfType<GUILanguageElement>().Single(e => e.languageData.languageID == "de"), "OnClick");
            game.Run("click MainMenuUI.ClickBack");
            // Going back from the options screen is expected to print "Data saved".
            Assert.Contains("Data saved", game.output.ToString());

            game.Run("click MainMenuScreenBase.ClickControls");
            Click(game, Widget<GUIKeyBindElement>(e => e.inputFunction == InputFunction.Block), "OnClick");
            // The Block binding is changed on the controls screen, and the test then exits, so the
            // second scene loads both the options and the bindings.
            game.Run("press V", "click MainMenuUI.ClickBack", "click MainMenuScreenBase.ClickExitGame");
        }
        using (var game = new GameScene(dataPath))
        {
            // These checks run before any click, so the values must be applied as the scene
            // starts. Shadow slider value 4 is expected to give 4 shadow cascades.
            Assert.Equal(4, QualitySettings.shadowCascades);
            Assert.False(OptionsManager.instance.postProcessProfile.bloom.enabled);
            Assert.Equal(1600, UnityEngine.Screen.width);
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Equal(0.3f, SoundManager.instance.volumeData.music);
            GameplayOptionsData gameplay = OptionsManager.instance.gameplayOptions;
            Assert.Equal(1.5f, gameplay.aimSpeed);
            Assert.True(gameplay.edgeScrolling && gameplay.invertAimX && gameplay.disableResidents);
            Assert.Equal("de", LanguageManager.instance.activeLanguage.languageID);
            Assert.Equal(KeyCode.V, InputManager.instance.GetKeyCode(InputFunction.Block));

            // Reopening options checks that the widgets also show the loaded values, not just the
            // settings behind them.
            game.Run("click MainMenuScreenBase.ClickOptions");
            Assert.Contains("[currentResolutionText] 1600 x 900", Screen(game));
            Assert.Equal(4, Widget<GUIShadowQualitySlider>().slider.value);
            Assert.False(Widget<GUIGraphicsOptionToggle>(t => t.optionType == GraphicsOptionType.Bloom).toggle.isOn);
        }
    }
}
