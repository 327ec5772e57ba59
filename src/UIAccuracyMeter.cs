/*
 * Shows an accuracy value from 0 to 1 on a Scrollbar using a squared scale, which stretches the
 * high range where the pass thresholds lie. Init lays out five coloured bars between the squared
 * thresholds, and UpdateValue moves the handle and the percentage text. Awake sets default
 * thresholds, and callers can call Init again with their own.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class UIAccuracyMeter : MonoBehaviour {
  Scrollbar scrollbar;
  [SerializeField]
  TMPro.TextMeshProUGUI text;
  [SerializeField]
  RectTransform accuracyBarContainer;
  [SerializeField]
  Image[] accuracyBars = new Image[5];
  float[] accuracyThresholds = new float[5];

  public GameObject indicator;

  float exponent = 2f;

  private void Awake() {
    Init(.85f, .95f);
  }

  public void Init(float requiredAccuracy, float jackpotAccuracy) {
    if (scrollbar == null)
      scrollbar = GetComponent<Scrollbar>();

    float totalWidth = accuracyBarContainer.rect.width;
    float currentPos = 0;

    // Slots 1 and 2 repeat the required threshold, so those bars get zero width plus 0.5. For
    // example, with thresholds 0.85 and 0.9, bar 0 spans 0.7225 of the width, bar 3 spans 0.0875
    // and bar 4 spans 0.19.
    accuracyThresholds[0] = requiredAccuracy;
    accuracyThresholds[1] = requiredAccuracy;
    accuracyThresholds[2] = requiredAccuracy;
    accuracyThresholds[3] = jackpotAccuracy;
    accuracyThresholds[4] = 1;

    for (int i = 0; i< 5; i++) {
      float lowerValue = 0;
      if (i > 0)
        lowerValue = Mathf.Pow(accuracyThresholds[i - 1], exponent);
      float upperValue = Mathf.Pow(accuracyThresholds[i], exponent);
      float segmentWidth = (upperValue - lowerValue) * totalWidth;
      accuracyBars[i].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, segmentWidth + .5f);
      accuracyBars[i].rectTransform.localPosition = new Vector3(currentPos, 0, 0);

      currentPos += segmentWidth;
    }
    UpdateValue(0);
  }

  private void OnEnable() {
    
  }

  /// <summary>
  /// Clamps the value to 0 to 1 and cancels any running tween. The tween runs in unsquared space,
  /// so the text shows the linear percentage while the handle sits at its square.
  /// </summary>
  public void UpdateValue(float value, bool instant = false) {
    if (scrollbar == null)
      scrollbar = GetComponent<Scrollbar>();
    value = Mathf.Clamp(value, 0, 1);
    float testValue = Mathf.Pow(value, exponent);

    LeanTween.cancel(scrollbar.gameObject);
    if (!instant) {
      // scrollbar.value is already squared, so the tween starts from its root to match
      // the unsquared target value.
      LeanTween.value(scrollbar.gameObject, Mathf.Pow(scrollbar.value, 1f / exponent), value, 1f)
        .setEase(LeanTweenType.easeOutQuad)
        .setOnUpdate((float val) => {
          scrollbar.value = Mathf.Pow(val, exponent);
          text.text = string.Format("{0:0}%", val * 100);
        });
    } else {
      scrollbar.value = testValue;
      text.text = string.Format("{0:0}%", value * 100);
    }
  }

  public void PulseIndicator() {
    LeanTween.scale(indicator, new Vector3(1.2f, 1.2f, 1), .15f)
      .setLoopPingPong(1);
  }

  public Vector3 GetIndicatorPosition() {
    return text.transform.position;
  }
}
