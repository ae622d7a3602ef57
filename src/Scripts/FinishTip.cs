/*
 * On Start, reads the stage's current timing offset once and places a result marker and one rating
 * icon along a horizontal bar. Offsets outside the catch area land beyond the success band, on the
 * early or late side. Offsets inside it spread linearly across the band. The marker's height comes
 * from PosYCurve at its x, and the icon copies the marker's position.
 */
using UnityEngine;
using UnityEngine.UI;

class FinishTip : MonoBehaviour {
    public Image Mark;

    public Image IconEarly;
    public Image IconSucc;
    public Image IconLate;
    public Image IconPerfect;
    
    public Color SuccColor;
    public Color FailColor;
    
    public float HalfSuccWidth;
    public float FailWidth;

    public AnimationCurve PosYCurve;

    void Start() {
        var timing = Stage.Singleton.CurrTiming;

        float posX;
        Image icon;

        if(Mathf.Abs(timing) > Stage.Singleton.CatchAreaHalf) {
            // Lerp clamps its fraction, so a miss one rhythm or more past the catch edge stops at
            // HalfSuccWidth + FailWidth.
            posX = Mathf.Lerp(HalfSuccWidth, HalfSuccWidth + FailWidth, (Mathf.Abs(timing) - Stage.Singleton.CatchAreaHalf) / Stage.Singleton.CurrRhythm);
            posX *= Mathf.Sign(timing);

            Mark.color = FailColor;

            // A negative timing keeps posX negative after the sign flip, so it shows the early
            // icon.
            if(posX < 0)
                icon = IconEarly;
            else
                icon = IconLate;
        }
        else {
            // Maps timings from -CatchAreaHalf to CatchAreaHalf onto 0 to 1; for example, a timing
            // of 0 gives 0.5, the band's centre.
            posX = Mathf.Lerp(-HalfSuccWidth, HalfSuccWidth, (timing + Stage.Singleton.CatchAreaHalf) * 0.5f / Stage.Singleton.CatchAreaHalf);

            Mark.color = SuccColor;

            // A hit within one fixed timestep of exact timing counts as perfect.
            if(Mathf.Abs(timing) <= Time.fixedDeltaTime)
                icon = IconPerfect;
            else
                icon = IconSucc;
        }

        icon.gameObject.SetActive(true);

        Mark.rectTransform.localPosition = new Vector3(posX, PosYCurve.Evaluate(posX), 0);
        icon.rectTransform.localPosition = Mark.rectTransform.localPosition;
    }
}
