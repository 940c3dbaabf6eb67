/*
 * Eases a material's emission brightness a quarter of the way toward a target intensity every
 * frame. The blink coroutine flips that target between 0 and 1.5 every 0.08 s, and StopBlink sets
 * it back to the steady 1.5. The emission color captured at Start is the base that gets scaled.
 */
using System.Collections;
using UnityEngine;

public class ForkliftLightBlinker : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private float currentIntencity = 0;

    [Header("Settings")]
    [SerializeField] private float intencity = 0.0f;
    [SerializeField] private MeshRenderer meshRenderer;
    private float defaultIntencity = 1.5f;

    private Color initColor;

    private Coroutine blinkRoutine;

    void Start()
    {
        initColor = meshRenderer.material.GetColor("_EmissionColor");
        intencity = defaultIntencity;
        currentIntencity = defaultIntencity;
    }

    void Update()
    {
        // The easing depends on frame rate: starting from 0 toward 1.5 gives 0.375, then about
        // 0.656 on the next frame.
        currentIntencity = Mathf.Lerp(currentIntencity, intencity, 0.25f);
        meshRenderer.material.SetColor("_EmissionColor", currentIntencity * initColor);
    }

    public void StartBlink()
    {
        blinkRoutine = StartCoroutine(BlinkRoutine());
    }

    private IEnumerator BlinkRoutine()
    {
        float interval = 0.08f;

        while (true)
        {
            intencity = intencity == 0.0f ? defaultIntencity : 0.0f;
            yield return new WaitForSeconds(interval);
        }
    }

    public void StopBlink()
    {
        StopCoroutine(blinkRoutine);
        intencity = defaultIntencity;
    }
}
