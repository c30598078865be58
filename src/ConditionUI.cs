/*
 * Drives one condition's feedback panel: per-trial LED images and score sliders, the panel's
 * background highlight and a timer slider. InitializeFeedbacks must run first, because it fills
 * the LED and slider arrays that every other method indexes. Public trial arguments are 1-based
 * and are shifted to array indices inside. The LED blink runs as a single coroutine stored in a
 * field, which the validate and off calls stop. Score changes animate each slider through a short
 * interpolation coroutine and pick the fill colour from fall state and normative values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionUI : MonoBehaviour
{
    public Image BackgroundImage;
    public GameObject[] TrialFeedbacks;

    Slider[] ChartTrialFeedbackSlider;
    Image[] LEDTrialFeedbackImage;

    bool isLEDOn = false;
    public Slider TimerFeedbackSlider;
    IEnumerator BlinkingLEDCoroutine;

    /// <summary>
    /// Only the three fixed feedback slots are visited, and the first TrialNumber of them are
    /// shown; e.g. TrialNumber 2 shows slots 0 and 1 and hides slot 2. In each slot, child 0 holds
    /// the LED image and child 1 the chart slider.
    /// </summary>
    public void InitializeFeedbacks() {
        LEDTrialFeedbackImage = new Image[Variables.Instance.TrialNumber];
        ChartTrialFeedbackSlider = new Slider[Variables.Instance.TrialNumber];

        for (int i = 0; i < 3; i++) {
            TrialFeedbacks[i].SetActive(i < Variables.Instance.TrialNumber);
            if (i < Variables.Instance.TrialNumber) {
                LEDTrialFeedbackImage[i] = TrialFeedbacks[i].transform.GetChild(0).GetComponent<Image>();
                ChartTrialFeedbackSlider[i] = TrialFeedbacks[i].transform.GetChild(1).GetComponent<Slider>();
            }
        }
        Canvas.ForceUpdateCanvases();
    }

    public void HighlightPanel() {
        BackgroundImage.color = CustomColor.instance.BlueHighlightedUI;
    }

    public void LowLightPanel() {
        Color color = CustomColor.instance.WhiteBackgroundUI;
        // The dimmed panel uses the white background colour at 40% opacity.
        color.a = 0.4f;
        BackgroundImage.color = color;
    }

    /// <summary>
    /// Stopping and clearing the stored coroutine first keeps the blink from recolouring this LED
    /// on a later frame.
    /// </summary>
    public void SetLEDValidated(int trialNumber) {
        if (BlinkingLEDCoroutine != null) {
            StopCoroutine(BlinkingLEDCoroutine);
        }
        BlinkingLEDCoroutine = null;
        LEDTrialFeedbackImage[trialNumber - 1].color = CustomColor.instance.BlueSolvira;
    }

    public void SetLEDOff(int trialNumber) {
        if (BlinkingLEDCoroutine != null) {
            StopCoroutine(BlinkingLEDCoroutine);
        }
        BlinkingLEDCoroutine = null;
        LEDTrialFeedbackImage[trialNumber - 1].color = CustomColor.instance.LightGreySolvira;
    }

    /// <summary>
    /// A new blink starts only when none is stored, so a call for another trial is ignored while
    /// one is blinking.
    /// </summary>
    public void BlinkLED(int trialNumber) {
        if (BlinkingLEDCoroutine == null) {
            StartCoroutine(BlinkingLEDCoroutine = BlinkLEDCoroutine(trialNumber - 1 ));
        }
    }

    /// <summary>
    /// Toggles orange and grey about once per second of frame time. The isLEDOn state is a field,
    /// so the phase carries over between blinks.
    /// </summary>
    IEnumerator BlinkLEDCoroutine(int trialNumber) {
        float frequency = 1f;
        while (true) {
            isLEDOn = !isLEDOn;
            LEDTrialFeedbackImage[trialNumber].color = isLEDOn ? CustomColor.instance.OrangeSolvira : CustomColor.instance.LightGreySolvira;
            for (float elapsedTime = 0f; elapsedTime < frequency; elapsedTime += Time.deltaTime) {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// A fall paints the fill red and drops the bar to zero; otherwise the bar is blue and moves to
    /// the stored equilibrium, looked up with a 0-based trial index.
    /// </summary>
    public void SetFall(int condition, int trial, bool isFall) {
        ChartTrialFeedbackSlider[trial - 1].fillRect.GetComponent<Image>().color = isFall ? CustomColor.instance.RedSolvira : CustomColor.instance.BlueSolvira;
        if (isFall)
            StartCoroutine(LerpChartToScore(trial, 0));
        else
            StartCoroutine(LerpChartToScore(trial, DataOutputManager.instance.GetEquilibrium(condition, trial-1)));
    }

    /// <summary>
    /// Colour precedence is red if fallen, else orange below the normative score scaled by 100,
    /// else blue; e.g. a normative 0.7 gives a threshold of 70, so 65 is orange.
    /// </summary>
    public void SetScore(int condition, int trial, float score) {
        StartCoroutine(LerpChartToScore(trial, score));
        ChartTrialFeedbackSlider[trial - 1].fillRect.GetComponent<Image>().color = DataOutputManager.instance.HasFallen(condition, trial) ? CustomColor.instance.RedSolvira : score < Constant.GetNormativeValues().GetConditionScore(condition) * 100 ? CustomColor.instance.OrangeSolvira : CustomColor.instance.BlueSolvira;
    }

    /// <summary>
    /// Eases over 0.3 s of frame time, then sets the exact target, since the last step never
    /// reaches a full lerp.
    /// </summary>
    IEnumerator LerpChartToScore(int trialNumber, float score) {
        float startValue = ChartTrialFeedbackSlider[trialNumber - 1].value;
        for (float elapsedTime = 0f, duration = 0.3f; elapsedTime < duration; elapsedTime += Time.deltaTime) {
            ChartTrialFeedbackSlider[trialNumber - 1].value = Mathf.Lerp(startValue, score, elapsedTime / duration);
            yield return new WaitForEndOfFrame();
        }
        ChartTrialFeedbackSlider[trialNumber - 1].value = score;
    }

    public void SetTimerFeedbackSlider(float newValue) {
        TimerFeedbackSlider.value = newValue;
    }

    public void ResetTimerFeedBackSlider() {
        SetTimerFeedbackSlider(0f);
    }
}
