/*
 * Each time it is enabled, the bubble hides itself, waits, fades and scales in with DOTween,
 * pulses, stays visible, fades out and then deactivates itself, so the next enable replays the
 * whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpeechBubble : MonoBehaviour
{
   
    public float FadeInTime = 0.5f;
    public float DisplayTime = 10f;
    public float FadeOutTime = 0.5f;
    /// <summary>
    /// The scale set in the editor, captured once, is the resting size that every tween returns to.
    /// </summary>
    Vector3 SpeechBubbleSize;

    public CanvasGroup canvas;

     void Awake()
    {
        SpeechBubbleSize = gameObject.transform.localScale;
    }


    void OnEnable()
    {
        // Without a CanvasGroup, nothing is animated and the bubble keeps whatever state it
        // already has.
        if (canvas != null)
        {
            canvas.alpha = 0f;
            
            StartCoroutine(DisplaySpeechBubble());
        }
    }


    IEnumerator DisplaySpeechBubble()
    {
        // This 5-second delay is fixed and does not depend on FadeInTime.
        yield return new WaitForSeconds(5);
        canvas.DOFade(1f, FadeInTime);
        gameObject.transform.DOScale(SpeechBubbleSize, FadeInTime);
        yield return new WaitForSeconds(FadeInTime);
        StartCoroutine(PlayPumpAnimation());
        yield return new WaitForSeconds(DisplayTime);
        if (canvas != null)
            canvas.DOFade(0.0f, FadeOutTime);

        yield return new WaitForSeconds(FadeOutTime);
        // Deactivating stops this object's coroutines, and the next OnEnable starts again from
        // alpha 0.
        gameObject.SetActive(false);

    }

    IEnumerator PlayPumpAnimation()
    {
        // The three pulses fall off to 10%, then 5%, then 2.5% above rest, and each wait is
        // slightly longer than its tween, so tweens don't overlap.
        transform.DOScale(new Vector3(SpeechBubbleSize.x * 1.1f, SpeechBubbleSize.y * 1.1f, SpeechBubbleSize.z * 1.1f), 0.2f);
        yield return new WaitForSeconds(0.22f);
        transform.DOScale(SpeechBubbleSize, 0.2f);
        yield return new WaitForSeconds(0.21f);
        transform.DOScale(new Vector3(SpeechBubbleSize.x * 1.05f, SpeechBubbleSize.y * 1.05f, SpeechBubbleSize.z * 1.05f), 0.15f);
        yield return new WaitForSeconds(0.165f);
        transform.DOScale(SpeechBubbleSize, 0.15f);
        yield return new WaitForSeconds(0.16f);
        transform.DOScale(new Vector3(SpeechBubbleSize.x * 1.025f, SpeechBubbleSize.y * 1.025f, SpeechBubbleSize.z * 1.025f), 0.1f);
        yield return new WaitForSeconds(0.11f);
        transform.DOScale(SpeechBubbleSize, 0.1f);
    }





}
