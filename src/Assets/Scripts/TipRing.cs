/*
 * Drives a shrinking timing ring for a catch: ReadyToCatch sizes the ring and records the start
 * time, Update shrinks and recolors it each frame, and Catch stops it and shows the success or
 * failure color. Hit briefly enlarges the claw, and a coroutine restores it after 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipRing : MonoBehaviour
{
    public Image RhythmRing;
    public Image Claw;

    public Color StartColor;
    public Color EndColor;
    public Color SuccColor;
    public Color FailColor;

    public float SuccScale = 0.60586f;
    public float MinScale = 0.1f;

    public float InitScalePerSecond = 1.2f;

    private float m_InitScale;
    private float m_CatchStartTime;
    private bool m_IsStop;

    void Start()
    {
        m_IsStop = true;
        RhythmRing.gameObject.SetActive(false);
    }

    public void ReadyToCatch()
    {
        m_IsStop = false;
        RhythmRing.gameObject.SetActive(true);
        // The starting size grows with the window length; for example, 1.2 * (0.5 + 0.25) gives
        // 0.9.
        m_InitScale = InitScalePerSecond * (Stage.Singleton.CurrRhythm + Stage.Singleton.CatchAreaHalf);
        RhythmRing.rectTransform.localScale = Vector3.one * m_InitScale;
        m_CatchStartTime = Time.time;
    }

    public void Cancel()
    {
        this.gameObject.SetActive(false);
    }

    public void Hit()
    {
        Claw.rectTransform.localScale = Vector3.one * 1.1f;
        StartCoroutine(waitRestoreClaw());
    }

    IEnumerator waitRestoreClaw()
    {
        yield return new WaitForSeconds(0.1f);
        Claw.rectTransform.localScale = Vector3.one;
    }

    public void Catch(bool succ)
    {
        m_IsStop = true;
        RhythmRing.color = succ ? SuccColor : FailColor;
    }

    void Update()
    {
        if (!m_IsStop)
        {
            var time = Time.time - m_CatchStartTime;
            // percent reaches 1 when the ring reaches SuccScale, CurrRhythm + CatchAreaHalf
            // seconds after ReadyToCatch.
            var percent = time / (Stage.Singleton.CurrRhythm + Stage.Singleton.CatchAreaHalf);
            if (percent < 1)
            {
                RhythmRing.rectTransform.localScale = Vector3.one * Mathf.Lerp(m_InitScale, SuccScale, percent);
            }
            else
            {
                // Past that point the ring shrinks toward MinScale over one more window, then
                // stays there because Mathf.Lerp clamps.
                RhythmRing.rectTransform.localScale = Vector3.one * Mathf.Lerp(SuccScale, MinScale, percent - 1);
            }
            RhythmRing.color = Color.Lerp(StartColor, EndColor, percent);
        }
    }
}
