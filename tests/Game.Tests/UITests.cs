/*
 * Tests the UI layer: creating panels from resources, main-panel registration, going back and
 * refreshing, the two-bar animated slider, and screen markers that follow a point or a transform.
 * CountingPanel counts refresh calls so the tests can see which panels get refreshed. NewSlider
 * builds a complete slider by hand, starting full, and each slider test then feeds it values and
 * advances time to sample the animation. The marker tests add a camera and compare positions in
 * screen pixels.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CountingPanel : MainUIPanel
    {
        /// <summary>
        /// Public so tests can read how often the UI manager refreshed this panel.
        /// </summary>
        public int Refreshes;
        public override void PanelRefresh() => Refreshes++;
    }

    public class UITests : EngineTest
    {
        [Fact]
        public void PanelsComeFromTheUIPanelsResourcesByTypeAndAreReusedUntilDestroyed()
        {
            var prefab = Engine.Prefab("GameUI");
            prefab.AddComponent<GameUI>();
            // The non-panel prefab sits next to the real one, so the lookup has to choose by
            // component type.
            Engine.AddResource("UI Panels", Engine.Prefab("NotAPanel"));
            Engine.AddResource("UI Panels", prefab);
            var ui = new GameObject("UIManager").AddComponent<UIManager>();

            // No resource carries a CountingPanel, so nothing is created and null is returned.
            Assert.Null(ui.GetOrCreatePanel<CountingPanel>());
            // The argument true makes the new copy the current main panel.
            var panel = ui.GetOrCreatePanel<GameUI>(true);
            Assert.NotSame(prefab.GetComponent<GameUI>(), panel);
            Assert.Same(panel, ui.CurrentMainPanel);
            Engine.Step(Frame);
            Assert.Same(panel, ui.GetOrCreatePanel<GameUI>());

            // Closing with false only hides the panel, so it is still registered and can be
            // reopened.
            panel.ClosePanel(false);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Null(ui.CurrentMainPanel);
            Assert.Same(panel, ui.GetOrCreatePanel<GameUI>());
            Assert.True(panel.gameObject.activeSelf);

            // Closing without an argument destroys the panel, and after the frame it can no longer
            // be found.
            panel.ClosePanel();
            Engine.Step(Frame);
            Assert.True(panel == null);
            Assert.Null(ui.GetPanel<GameUI>());
        }

        [Fact]
        public void RootPanelsRegisterThemselvesBackReturnsToThePreviousAndRefreshesReachActivePanels()
        {
            var ui = new GameObject("UIManager").AddComponent<UIManager>();
            var first = new GameObject("First").AddComponent<CountingPanel>();
            var second = new GameObject("Second").AddComponent<CountingPanel>();
            // A GameUI placed under another panel does not register as a panel of its own.
            var child = GameScene.Child(second.gameObject, "Child").AddComponent<GameUI>();
            Engine.Step(Frame);
            Assert.Same(second, ui.CurrentMainPanel);
            Assert.Null(ui.GetPanel<GameUI>());
            // The first panel was refreshed twice during the frame in which both panels
            // registered.
            Assert.Equal(2, first.Refreshes);

            second.BackToPreviousPanel();
            Assert.Same(first, ui.CurrentMainPanel);
            Assert.False(second.gameObject.activeSelf);
            Engine.Step(Frame);
            // Going back hid the second panel at once and destroyed it at the end of the frame.
            Assert.True(second == null);

            first.ClosePanel(false);
            int refreshes = first.Refreshes;
            new GameObject("Third").AddComponent<CountingPanel>();
            Engine.Step(Frame);
            // A hidden panel gets no refreshes when a new panel registers.
            Assert.Equal(refreshes, first.Refreshes);
        }

        private static AnimatedSlider NewSlider()
        {
            var go = new GameObject("Slider");
            var visual = GameScene.Child(go, "Visual");
            var slider = go.AddComponent<AnimatedSlider>();
            slider.BaseSlider = GameScene.Child(visual, "Base").AddComponent<Slider>();
            slider.BaseSliderSprite = slider.BaseSlider.gameObject.AddComponent<Image>();
            slider.SecondarySlider = GameScene.Child(visual, "Secondary").AddComponent<Slider>();
            slider.SecondarySliderSprite = slider.SecondarySlider.gameObject.AddComponent<Image>();
            slider.TextValueTMPLabel = GameScene.Child(visual, "Label").AddComponent<TextMeshProUGUI>();
            slider.LowAmountWarningObject = GameScene.Child(go, "Warning");
            slider.LowAmountWarningAmount = 0.3f;
            slider.ShowValueInTextAsPercentage = true;
            // A red-to-green gradient, so the bar's colour reflects its value.
            slider.SliderColorGradient.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) }, new GradientAlphaKey[0]);
            // The slider starts full, with both bars at 1.
            slider.SetValueWithoutAnimation(1f);
            return slider;
        }

        [Fact]
        public void ALossDropsTheBaseAndSlidesTheSecondaryAfterAFlashAndAGainFillsTheBaseUpToTheSecondary()
        {
            var slider = NewSlider();
            slider.FlashBarOnLoss = true;
            // On a loss the base bar drops at once while the secondary bar stays behind to show
            // the amount lost.
            slider.SliderValueUpdate(0.5f);
            Assert.Equal(0.5f, slider.BaseSlider.value);
            Engine.Step(Frame);
            Engine.Step(Frame);
            // The flash starts within two frames.
            Assert.Equal(slider.FlashColor, slider.SecondarySliderSprite.color);
            Engine.Run(slider.FlashTime + 0.25f);
            Assert.Equal(slider.SecondaryBarLossColor, slider.SecondarySliderSprite.color);
            // Soon after the flash the secondary bar is in its loss colour and still sliding,
            // between 0.8 and 0.95.
            Assert.InRange(slider.SecondarySlider.value, 0.8f, 0.95f);
            Engine.Run(1f);
            Assert.Equal(0.5f, slider.SecondarySlider.value);
            Assert.Equal("50 %", slider.TextValueTMPLabel.text);

            // On a gain the secondary bar jumps to the new value and the base bar fills up to it.
            slider.SliderValueUpdate(0.8f);
            Assert.Equal(0.8f, slider.SecondarySlider.value);
            Engine.Run(0.5f);
            // After 0.5 s the base is between 0.6 and 0.7 and reaches 0.8 by 1.1 s.
            Assert.InRange(slider.BaseSlider.value, 0.6f, 0.7f);
            Engine.Run(0.6f);
            Assert.Equal(0.8f, slider.BaseSlider.value);

            // With no loss time the bar snaps, and so does the label.
            slider.TimeToAnimateLossFor = 0f;
            slider.SliderValueUpdate(0.3f);
            Engine.Run(slider.FlashTime + 0.1f);
            Assert.Equal("30 %", slider.TextValueTMPLabel.text);
        }

        [Fact]
        public void ALossDuringALossRestartsTowardTheNewValue()
        {
            var slider = NewSlider();
            slider.SliderValueUpdate(0.5f);
            Engine.Run(0.5f);
            // Two quick losses during an animation still leave the bar sliding past 0.9 s and
            // landing on the last value by 1.1 s.
            slider.SliderValueUpdate(0.2f);
            slider.SliderValueUpdate(0.1f);
            Engine.Run(0.9f);
            Assert.True(slider.SecondarySlider.value > 0.1f);
            Engine.Run(0.2f);
            Assert.Equal(0.1f, slider.SecondarySlider.value);
            Assert.Equal(0.1f, slider.BaseSlider.value);
        }

        [Fact]
        public void WithoutAnimationBothBarsSetAtOnceTheWarningFollowsAndAHiddenSliderDropsUpdates()
        {
            var slider = NewSlider();
            slider.AnimateValueLoss = false;
            slider.SliderValueUpdate(0.456f);
            Assert.Equal(0.456f, slider.BaseSlider.value);
            // Without animation the secondary bar is set to 0.
            Assert.Equal(0f, slider.SecondarySlider.value);
            // 0.456 shown as a percentage rounds to "46 %".
            Assert.Equal("46 %", slider.TextValueTMPLabel.text);
            Assert.False(slider.LowAmountWarningObject.activeSelf);
            slider.SliderValueUpdate(0.2f);
            Assert.True(slider.LowAmountWarningObject.activeSelf);
            // 0.2 is below the warning amount of 0.3, and the gradient at 0.2 is 0.8 red and 0.2
            // green.
            Assert.Equal(new Color(0.8f, 0.2f, 0f), slider.BaseSliderSprite.color);

            slider.SetVisualState(false);
            Assert.False(slider.BaseSlider.gameObject.activeInHierarchy);
            slider.gameObject.SetActive(false);
            slider.SliderValueUpdate(0.9f);
            // Updates sent while the slider is inactive are dropped, so the base keeps 0.2.
            Assert.Equal(0.2f, slider.BaseSlider.value);
        }

        [Fact]
        public void AMarkerSitsAtTheProjectedPointOnScreenAndIsPinnedToTheInsetEdgeOffScreenOrBehind()
        {
            new GameObject("Camera").AddComponent<Camera>();
            var marker = new GameObject("Marker").AddComponent<FollowPositionUI>();
            marker._directionArrow = GameScene.Child(marker.gameObject, "Arrow").AddComponent<Image>();

            marker.SetPosition(new Vector3(0, 0, 10));
            Engine.Step(Frame);
            // A point straight ahead lands in the centre of a 1920 × 1080 screen and needs no
            // arrow.
            Assert.Equal(new Vector3(960, 540, 0), marker.transform.position);
            Assert.False(marker._directionArrow.gameObject.activeSelf);

            marker.SetPosition(new Vector3(100, 0, 10));
            Engine.Step(Frame);
            // Off screen the marker is pinned inside the edge: 816 is 85% of the half-width of
            // 960, so the inset is 144 px.
            Assert.Equal(new Vector3(960 + 816, 540, 0), marker.transform.position);
            Assert.True(marker._directionArrow.gameObject.activeSelf);

            marker.SetPosition(new Vector3(-5, 5, -5));
            Engine.Step(Frame);
            // A point behind the camera is pinned diagonally, 459 = 85% of the half-height of 540
            // along both axes, with the arrow turned 135°.
            Assert.Equal(new Vector3(960 - 459, 540 + 459, 0), marker.transform.position);
            Assert.True(marker._directionArrow.transform.localRotation == Quaternion.Euler(0, 0, 135));
        }

        [Fact]
        public void AMarkerThatLosesItsTargetKeepsTheLastPointOrHides()
        {
            new GameObject("Camera").AddComponent<Camera>();
            var marker = new GameObject("Marker").AddComponent<FollowTransformUI>();
            var target = new GameObject("Target").transform;
            target.position = new Vector3(1, 0, 10);
            marker.SetTarget(target);
            Engine.Step(Frame);
            var last = marker.transform.position;
            Object.Destroy(target.gameObject);
            Engine.Step(Frame);
            Engine.Step(Frame);
            // After the target is destroyed the marker stays where it last was.
            Assert.Equal(last, marker.transform.position);

            marker.disableGameObjectWhenTargetLost = true;
            Engine.Step(Frame);
            // Once set, the flag hides the marker on the next frame.
            Assert.False(marker.gameObject.activeSelf);
        }
    }
}
