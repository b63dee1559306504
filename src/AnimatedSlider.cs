/*
 * Drives a two-layer UI bar in which a base slider and a secondary slider show how much a value
 * changed. SliderValueUpdate sorts each new value into a loss, a gain or neither. On a loss the
 * base bar snaps down and the secondary bar lerps down behind it. On a gain the secondary bar
 * snaps up and the base bar lerps up to meet it. Both lerps run as coroutines sharing
 * currentlyAnimating, interruptCalled, timeSpent, previousValue and targetValue, and a change that
 * arrives mid-lerp ends the running lerp before the next one starts. SetValueWithoutAnimation
 * snaps both bars, the text and the warning, stopping coroutines and particles.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class AnimatedSlider : MonoBehaviour
{
    public Color SecondaryBarGainColor = Color.green;
    public Color SecondaryBarLossColor = Color.red;
    [Header("Base slider stuff")]
    public Slider BaseSlider;
    public Image BaseSliderSprite;
    public ParticleSystem BaseSliderChangeParticle;
    public Gradient SliderColorGradient;
    [Header("Secondary slider stuff")]
    [Tooltip("Used for animating the difference between values. This slowly lerps to the new value when animating the loss.")]
    public Slider SecondarySlider;
    public Image SecondarySliderSprite;
    public ParticleSystem SecondarySliderChangeParticle;
    public bool LerpTheColorGradientInBaseSlider;
    /// <summary>
    /// Threshold for the warning object, compared with strict less-than, so a value equal to it
    /// hides the warning.
    /// </summary>
    public float LowAmountWarningAmount;
    public ParticleSystem LossParticleSystem;
    public ParticleSystem GainParticleSystem;
    public GameObject LowAmountWarningObject;
    public bool FlashBarOnLoss;
    [Header("Text stuff")]
    public Text TextValueLabel;
    public TextMeshProUGUI TextValueTMPLabel;
    public bool ShowValueInTextAsPercentage;
    [Header("Animation related stuff")]
    public bool AnimateValueGain = true;
    public bool AnimateValueLoss = true;
    public float TimeToAnimateLossFor = 1f;
    public float TimeToAnimateGainFor = 1f;
    public float LossRequiredForAnimationToPlay = 0.15f;
    public Color FlashColor = Color.white;
    /// <summary>
    /// Seconds the secondary bar holds FlashColor on a loss; zero or less skips the wait but still
    /// costs one frame.
    /// </summary>
    public float FlashTime = 0.5f;
    /// <summary>
    /// True from the first step of either lerp coroutine until its last step, including while a
    /// loss flash is waiting.
    /// </summary>
    private bool currentlyAnimating;

    /// <summary>
    /// Lerp endpoints read by the coroutines; previousValue is sampled from BaseSlider.value on
    /// each update, so a gain interrupted mid-way restarts from where the base bar currently
    /// stands.
    /// </summary>
    private float previousValue = 1f;
    private float targetValue = 1f;
    private bool interruptCalled;
    /// <summary>
    /// Elapsed lerp time, reset to zero before each new lerp and advanced each frame by the running
    /// loop.
    /// </summary>
    private float timeSpent;
    internal void SetVisualState(bool active)
    {
        // Only the first child is toggled, so this component stays active and SliderValueUpdate
        // keeps working while the bar is hidden.
        var child = transform.GetChild(0);
        if(child != null)
            child.gameObject.SetActive(active);
    }

    internal void SliderValueUpdate(float newSliderValue)
    {
        
        // Unity cannot start coroutines on an inactive object, so the update is dropped and the
        // bar keeps its old value.
        if (!gameObject.activeInHierarchy)
            return;
        
        if (BaseSlider != null)
        {
            previousValue = BaseSlider.value;
        }

        // Without per-frame gradient lerping the colour jumps straight to the new value's colour;
        // otherwise the coroutines set it each frame.
        if (BaseSliderSprite != null && !LerpTheColorGradientInBaseSlider)
            BaseSliderSprite.color = SliderColorGradient.Evaluate(newSliderValue);

        if (LowAmountWarningObject != null)
        {
            if (newSliderValue < LowAmountWarningAmount)
                LowAmountWarningObject.SetActive(true);
            else
                LowAmountWarningObject.SetActive(false);
        }

        // An exactly equal value does nothing, not even a text refresh.
        if (previousValue != newSliderValue)
        {
            if (newSliderValue < previousValue && AnimateValueLoss)
            {
                if (BaseSlider != null)
                {
                    BaseSlider.value = newSliderValue;
                }

                if (SecondarySliderSprite != null)
                    SecondarySliderSprite.color = SecondaryBarLossColor;

                // Restarting from zero makes the new lerp begin at t = 0 between the fresh
                // previousValue and targetValue.
                timeSpent = 0f;
                targetValue = newSliderValue;
                // If nothing is running the lerp starts now; if one is running and no interrupt is
                // pending, a waiter ends it and then starts this one; if an interrupt is already
                // pending, everything is stopped and restarted directly.
                if (!currentlyAnimating)
                    StartCoroutine(LerpSlidersToNewNegativeValue());
                else
                {
                    if (!interruptCalled)
                    {
                        StartCoroutine(StartNewNumeratorAfterInterrupt(() =>
                        {
                            StartCoroutine(LerpSlidersToNewNegativeValue());
                        }));
                    }
                    else
                    {
                        StopAllCoroutines();
                        // A gain lerp stopped here leaves its particle playing.
                        if (BaseSliderChangeParticle != null)
                            BaseSliderChangeParticle.Stop();
                        StartCoroutine(LerpSlidersToNewNegativeValue());
                    }
                }
            }
            else if (newSliderValue > previousValue && AnimateValueGain)
            {
                // The secondary bar jumps ahead to show the target while the base bar catches up.
                if (SecondarySlider != null)
                {
                    SecondarySlider.value = newSliderValue;
                }

                timeSpent = 0f;
                targetValue = newSliderValue;
                if (!currentlyAnimating)
                    StartCoroutine(LerpSlidersToNewPositiveValue());
                else
                {
                    if (!interruptCalled)
                    {
                        StartCoroutine(StartNewNumeratorAfterInterrupt(() =>
                        {
                            StartCoroutine(LerpSlidersToNewPositiveValue());
                        }));
                    }
                    else
                    {
                        StopAllCoroutines();
                        // A loss lerp stopped here leaves its particle playing.
                        if (SecondarySliderChangeParticle != null)
                            SecondarySliderChangeParticle.Stop();
                        StartCoroutine(LerpSlidersToNewPositiveValue());
                    }
                }
            }
            else 
            {
                // Reached when the matching animation flag is off, e.g. a loss with
                // AnimateValueLoss false. currentlyAnimating stays true after StopAllCoroutines,
                // so SetValueWithoutAnimation still clears the flags and stops the particles.
                StopAllCoroutines();
                if (SecondarySlider != null)
                {
                    SecondarySlider.value = 0f;
                }
                SetValueWithoutAnimation(newSliderValue);
            }
        }
    }

    internal void SetValueWithoutAnimation(float newSliderValue)
    {
        if (BaseSlider != null)
        {
            previousValue = BaseSlider.value;
            BaseSlider.value = newSliderValue;
        }
        
        if (BaseSliderSprite != null)
            BaseSliderSprite.color = SliderColorGradient.Evaluate(newSliderValue);
        if (SecondarySlider != null)
        {
            // Emptying the secondary bar hides the trailing difference once the value is snapped.
            SecondarySlider.value = 0f;
        }

        SetTextValue(newSliderValue);
        // Only needed while a lerp is marked as running; resets both flags so the next
        // SliderValueUpdate starts a fresh coroutine.
        if (currentlyAnimating)
        {
            StopAllCoroutines();
            currentlyAnimating = false;
            interruptCalled = false;
            if (SecondarySliderChangeParticle != null)
                SecondarySliderChangeParticle.Stop();

            if (BaseSliderChangeParticle != null)
                BaseSliderChangeParticle.Stop();

            if (GainParticleSystem != null)
                GainParticleSystem.Stop();

            if (LossParticleSystem != null)
                LossParticleSystem.Stop();
        }

        if (LowAmountWarningObject != null)
        {
            if (newSliderValue < LowAmountWarningAmount)
                LowAmountWarningObject.SetActive(true);
            else
                LowAmountWarningObject.SetActive(false);
        }
    }
    /// <summary>
    /// Starting it sets interruptCalled synchronously, so the running lerp loop exits on its next
    /// frame. Its closing steps then clear both flags, WaitUntil passes, and the queued lerp
    /// starts.
    /// </summary>
    private IEnumerator StartNewNumeratorAfterInterrupt(System.Action actionToCall)
    {
        interruptCalled = true;
        yield return new WaitUntil(() =>
        {
            return !currentlyAnimating && !interruptCalled;
        });
        actionToCall?.Invoke();
    }

    private IEnumerator LerpSlidersToNewNegativeValue()
    {
        currentlyAnimating = true;
        interruptCalled = false;
        if (FlashBarOnLoss)
        {
            // One frame passes before the flash colour is applied.
            yield return null;

            if (SecondarySliderSprite != null)
            {
                SecondarySliderSprite.color = FlashColor;
            }

            if (FlashTime > 0f)
                yield return new WaitForSeconds(FlashTime);



            if (SecondarySliderSprite != null)
            {
                SecondarySliderSprite.color = SecondaryBarLossColor;
            }
        }
        if (SecondarySliderChangeParticle != null)
            SecondarySliderChangeParticle.Play();

        if (LossParticleSystem != null)
            LossParticleSystem.Play();

        // Example: previous 0.8, target 0.5, duration 1s; after 0.25s t = 0.25 and the bar shows
        // 0.725. Mathf.Lerp clamps t, so an overshooting last frame lands on 0.5. A duration of
        // zero or less skips the loop and the closing steps set the target at once.
        while (timeSpent < TimeToAnimateLossFor && !interruptCalled)
        {
            timeSpent += Time.deltaTime;
            var lerpValue = timeSpent / TimeToAnimateLossFor;
            var lerpedValue = Mathf.Lerp(previousValue, targetValue, lerpValue);
            if (BaseSliderSprite != null)
            {
                if (LerpTheColorGradientInBaseSlider)
                    BaseSliderSprite.color = SliderColorGradient.Evaluate(lerpedValue);
            }

            if (SecondarySlider != null)
            {
                SecondarySlider.value = lerpedValue;
            }

            SetTextValue(lerpedValue);
            yield return null;
        }

        // Final values are skipped when interrupted because the following lerp takes over from the
        // current state.
        if (SecondarySlider != null && !interruptCalled)
        {
            SecondarySlider.value = targetValue;
        }

        if (!interruptCalled)
            SetTextValue(targetValue);

        if (BaseSliderSprite != null && LerpTheColorGradientInBaseSlider && !interruptCalled)
        {
            BaseSliderSprite.color = SliderColorGradient.Evaluate(targetValue);
        }

        if (SecondarySliderChangeParticle != null)
            SecondarySliderChangeParticle.Stop();
        currentlyAnimating = false;
        interruptCalled = false;
    }

    private IEnumerator LerpSlidersToNewPositiveValue()
    {
        currentlyAnimating = true;
        interruptCalled = false;

        if (BaseSliderChangeParticle != null)
            BaseSliderChangeParticle.Play();

        if (GainParticleSystem != null)
            GainParticleSystem.Play();
        // Same timing as the loss loop, but here the base bar moves while the secondary bar
        // already sits at the target.
        while (timeSpent < TimeToAnimateGainFor && !interruptCalled)
        {
            timeSpent += Time.deltaTime;
            var lerpValue = timeSpent / TimeToAnimateGainFor;
            var lerpedValue = Mathf.Lerp(previousValue, targetValue, lerpValue);
            if (BaseSliderSprite != null)
            {
                if (LerpTheColorGradientInBaseSlider)
                    BaseSliderSprite.color = SliderColorGradient.Evaluate(lerpedValue);
            }

            if (BaseSlider != null)
            {
                BaseSlider.value = lerpedValue;
            }

            SetTextValue(lerpedValue);
            yield return null;
        }

        if (BaseSlider != null && !interruptCalled)
        {
            BaseSlider.value = targetValue;
        }

        if (SecondarySlider != null && !interruptCalled)
        {
            SecondarySlider.value = targetValue;
        }

        if (!interruptCalled)
            SetTextValue(targetValue);

        if (BaseSliderSprite && LerpTheColorGradientInBaseSlider && !interruptCalled)
        {
            BaseSliderSprite.color = SliderColorGradient.Evaluate(targetValue);
        }

        if (BaseSliderChangeParticle != null)
            BaseSliderChangeParticle.Stop();
        currentlyAnimating = false;
        interruptCalled = false;
    }

    /// <summary>
    /// Both labels are cleared first, so with ShowValueInTextAsPercentage off they end up empty.
    /// Example: 0.456 gives 45.6, rounded to "46 %".
    /// </summary>
    private void SetTextValue(float value)
    {
        if (TextValueLabel != null)
        {
            TextValueLabel.text = "";
            if (ShowValueInTextAsPercentage)
            {
                TextValueLabel.text = Mathf.RoundToInt(value * 100f).ToString() + " %";
            }
        }

        if (TextValueTMPLabel != null)
        {
            TextValueTMPLabel.text = "";
            if (ShowValueInTextAsPercentage)
            {
                TextValueTMPLabel.text = Mathf.RoundToInt(value * 100f).ToString() + " %";
            }
        }
    }
}
