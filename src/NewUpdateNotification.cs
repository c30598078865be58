/*
 * Pulses the RectTransform's scale every frame between 0.5 and 1. The sine wave is remapped to
 * 0..1 and repeats about every 1.26 s.
 */
using UnityEngine;

public class NewUpdateNotification : MonoBehaviour
{
    private RectTransform rect;
    private float newScale;
    private void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (rect != null)
        {
            newScale = Mathf.Lerp(0.5f, 1f, (Mathf.Sin(Time.time * 5f) + 1f) / 2f);
            rect.localScale = new Vector2(newScale, newScale);
        }
    }
}
