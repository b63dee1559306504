/*
 * Panel that pushes game values into its widgets: the state's enum name as text, a progress value
 * to the animated slider, and the clock fill as elapsed over total time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GameUI : MainUIPanel
{
    public AnimatedSlider ProgressSlider;
    public Image ClockImage;
    public TextMeshProUGUI GameStateText;
    public void SetGameState(GameState newState)
    {
        GameStateText.text = newState.ToString();
    }

    public void UpdateTotalGenocideState(float lerpValue)
    {
        ProgressSlider.SliderValueUpdate(lerpValue);
    }

    public void UpdateRoundClock(float timeDone, float totalTime)
    {
        // Example: 30 of 120 seconds fills a quarter; Unity clamps fillAmount to 0–1.
        ClockImage.fillAmount = timeDone / totalTime;
    }
}
