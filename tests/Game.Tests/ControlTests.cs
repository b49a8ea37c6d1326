/*
 * Checks the data-bound UI controls against Main.Data. It covers fill easing and clamping, two-way
 * input binding, animated integer labels, list item selection, filtering and cloning, stick input,
 * music, the scaler and the post effect. Each control is built with Host.Make and its settings,
 * then frames are stepped with Engine.Frame or Engine.Run. Changes made with Data.Set show up
 * either at once or only after a frame, and the asserts pin which. Keys ending in _enabled,
 * _visible and _color steer the matching control.
 */
using System.Collections.Generic;
using System.Globalization;
using DalriVex.FlatArmy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ControlTests
    {
        [Fact]
        public void FillEasesAndClamps()
        {
            Main main = Host.StartMain();
            main.Data.Set("fill", 0.2f);
            // The first frame takes the model value, 0.2, directly with no easing.
            var fill = Host.Make<ImageFillControl>(new[] { typeof(Image) }, ("dataName", "fill"), ("easing", 0.5f));
            Image image = fill.GetComponent<Image>();
            Engine.Frame(0.1f);
            Assert.Equal(0.2f, image.fillAmount, 5);

            // A value of 5 is clamped to 1. After one frame with easing 0.5 the fill lies strictly
            // between, and after 10 s it reaches 1.
            main.Data.Set("fill", 5f);
            Engine.Frame(0.1f);
            Assert.InRange(image.fillAmount, 0.21f, 0.99f);
            Engine.Run(10f, 0.1f);
            Assert.Equal(1f, image.fillAmount, 3);

            // With easing 0, a set applies at once without a frame, and −1 is clamped to 0.
            fill.easing = 0;
            main.Data.Set("fill", -1f);
            Assert.Equal(0f, image.fillAmount);
        }

        [Fact]
        public void InputFieldMirrorsTheModelAndItsEnabledFlag()
        {
            Main main = Host.StartMain();
            var control = Host.Make<InputFieldControl>(("dataName", "nick"));
            InputField field = control.GetComponent<InputField>();
            // Text already in the field when the first frame runs is copied into the model. After
            // that, changes on either side show on the other at once.
            field.text = "first";
            Engine.Frame(0.1f);
            Assert.Equal("first", main.Data.GetString("nick"));

            field.text = "typed";
            Assert.Equal("typed", main.Data.GetString("nick"));
            main.Data.Set("nick", "from model");
            Assert.Equal("from model", field.text);

            // False on the nick_enabled key turns off both the field's interactable flag and the
            // control itself.
            main.Data.Set("nick_enabled", false);
            Assert.False(field.interactable);
            Assert.False(control.enabled);
        }

        [Fact]
        public void IntLabelJumpsThenCounts()
        {
            // The invariant culture makes the thousand separator a comma regardless of the
            // machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Main main = Host.StartMain();
            main.Data.Set("gold", 1234567);
            var label = Host.Make<IntLabelControl>(new[] { typeof(Text) }, ("dataName", "gold"), ("thousandSeparator", true), ("easingSpeed", 1f));
            Text text = label.GetComponent<Text>();
            Engine.Frame(0.1f);
            Assert.Equal("1,234,567", text.text);

            // A new value leaves the text unchanged until a frame runs. At speed 1, one 0.1 s
            // frame moves it 10 of the 100, to 1,234,577, and 3 s reach the target.
            main.Data.Set("gold", 1234667);
            Assert.Equal("1,234,567", text.text);
            Engine.Frame(0.1f);
            Assert.Equal("1,234,577", text.text);
            Engine.Run(3f, 0.1f);
            Assert.Equal("1,234,667", text.text);

            // The gold_visible and gold_color keys switch the text off and recolor it without
            // waiting for a frame.
            main.Data.Set("gold_visible", false);
            Assert.False(text.enabled);
            main.Data.Set("gold_color", Color.red);
            Assert.Equal(Color.red, text.color);
        }

        [Fact]
        public void ListItemSelectsByReferenceFiltersAndClones()
        {
            Main main = Host.StartMain();
            L.Load("English", Host.Xml(OptionsTests.Locales));
            var parent = new GameObject("list");
            var mark = new GameObject("mark");
            var item = Host.Make<ListItem>(new[] { typeof(Button) }, ("selectionImage", mark));
            item.Icon = new GameObject("icon").AddComponent<Image>();
            item.Icon.transform.SetParent(item.transform);
            item.Text = item.gameObject.AddComponent<Text>();
            item.transform.SetParent(parent.transform);
            item.SelectionDataName = "selected";
            item.Object = new List<int> { 1 };
            Engine.Frame(0.1f);

            // An equal list held in a different object does not count as selected, because
            // selection compares by reference.
            main.Data.Set("selected", new List<int> { 1 });
            Assert.False(mark.activeSelf);
            // The click stores the item's own object under "selected", and the selection mark then
            // turns on.
            item.AddSetObjectAction();
            item.GetComponent<Button>().onClick.Invoke();
            Assert.Same(item.Object, main.Data.Get("selected"));
            Assert.True(mark.activeSelf);

            // The filter key starts out showing the item, and setting it to false hides the item's
            // GameObject.
            item.AddFilterBinding("show_items");
            Assert.True(item.gameObject.activeSelf);
            main.Data.Set("show_items", false);
            Assert.False(item.gameObject.activeSelf);

            var sprite = new Sprite();
            // The clone goes under the same parent, is named after the key and gets its own icon
            // with the given sprite. Its text is the localized key, "English text". It is active
            // even though the original is hidden.
            ListItem clone = item.Clone("only_english", sprite);
            Assert.Same(parent.transform, clone.transform.parent);
            Assert.Equal("only_english", clone.name);
            Assert.Same(sprite, clone.Icon.sprite);
            Assert.NotSame(item.Icon, clone.Icon);
            Assert.Equal("English text", clone.Text.text);
            Assert.True(clone.gameObject.activeSelf);
        }

        [Fact]
        public void SticksFeedTheInputControl()
        {
            Main main = Host.StartMain();
            InGameInputControl input = InGameInputControl.Instance;
            // Move axes pass through unchanged (0.5, 0). The shoot axis 0.3 comes out normalized
            // to (0, 1).
            Input.SetAxis("Horizontal", 0.5f);
            Input.SetAxis("ShootVertical", 0.3f);
            Engine.Frame(0.1f);
            Assert.Equal(new Vector2(0.5f, 0), input.Vectors[StickerType.Moving]);
            Assert.True(input.States[StickerType.Moving]);
            Assert.Equal(new Vector2(0, 1), input.Vectors[StickerType.Shooting]);

            // Hiding the move stick zeroes its vector and state at once, and the state stays false
            // on later frames while the axis is still set.
            main.Data.Set(StickerButtonControl.GetVisibleDataname(StickerType.Moving), false);
            Assert.Equal(Vector2.zero, input.Vectors[StickerType.Moving]);
            Assert.False(input.States[StickerType.Moving]);
            Engine.Frame(0.1f);
            Assert.False(input.States[StickerType.Moving]);

            // Only the second release raises OnEndAction, with the normalized direction up. The
            // release at length 0.4 raises nothing.
            var released = new List<Vector2>();
            input.OnEndAction += (stick, dir) => released.Add(dir);
            input.SetStick(StickerType.Shooting, new Vector2(0.4f, 0), false);
            input.SetStick(StickerType.Shooting, new Vector2(0.4f, 0), true);
            input.SetStick(StickerType.Shooting, new Vector2(0.4f, 0), false);
            input.SetStick(StickerType.Shooting, new Vector2(0, 0.6f), true);
            input.SetStick(StickerType.Shooting, new Vector2(0, 0.6f), false);
            Assert.Equal(new[] { Vector2.up }, released);
            // Input axes are shared, so they are reset for the tests that follow.
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("ShootVertical", 0);
        }

        [Fact]
        public void MusicFollowsTheOption()
        {
            Host.StartMain();
            // With a clip the music plays after a frame and stops a frame after the option is
            // switched off.
            var music = Host.Make<MusicControl>(("audioClip", new AudioClip()));
            Engine.Frame(0.1f);
            AudioSource source = music.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);

            Options.SoundMusic = false;
            Engine.Frame(0.1f);
            Assert.False(source.isPlaying);

            // Without a clip the control disables itself as soon as it is made.
            var silent = Host.Make<MusicControl>();
            Assert.False(silent.enabled);
        }

        [Fact]
        public void ScalerAndPostEffect()
        {
            Host.StartMain();
            var scaler = Host.Make<ObjectScaler>(("period", 2f));
            Engine.Frame(0.1f);
            // Expected scale follows a triangle wave over the period. For example, at t = 0.5, x =
            // |0.25 − 0.5| × 2 = 0.5, which gives a scale of lerp(0.01, 1, 0.5) = 0.505.
            float x = Mathf.Abs(Time.time % 2f / 2f - 0.5f) * 2;
            Assert.Equal(Mathf.Lerp(0.01f, 1f, x), scaler.transform.localScale.x, 4);

            var effect = Host.Make<SelectedColorPostEffect>(new[] { typeof(Camera) }, ("shader", new Shader()));
            // Progress set to 3 is held at 1 after two frames.
            SelectedColorPostEffect.Progress = 3;
            Engine.Frame(0.1f);
            Engine.Frame(0.1f);
            Assert.True(effect.enabled);
            Assert.Equal(1f, SelectedColorPostEffect.Progress);

            // Without a shader the effect disables itself and sets the static Disabled flag, which
            // stays set for the rest of the process.
            var unsupported = Host.Make<SelectedColorPostEffect>(new[] { typeof(Camera) });
            Engine.Frame(0.1f);
            Assert.False(unsupported.enabled);
            Assert.True(SelectedColorPostEffect.Disabled);
        }
    }
}
