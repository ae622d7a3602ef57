/*
 * Acts as the breakable item the cat strikes and also shows the floating score popup. HP comes
 * either from a hash of the object name or from the item data; each StartHit call lowers it, and
 * at zero the item is posed as broken and the catch window opens. FixedUpdate polls
 * Stage.TotalScore and shows the increment. A never-ending coroutine raises and fades that text,
 * and after ChangeOnce it turns the text into "Lv up!" and restores the item's full scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

class Glass : MonoBehaviour {
    public ItemCollection.Item ItemData;

    public Color GoodColor;
    public float ShrinkScale;

    public Vector3 HitPos;
    public Vector3 HitRotEular;
    
    public int HP;
    public bool AutoHP;
    
    public Text ScoreTxt;
    public float ScoreSpeed;
    public float ScoreAlphaSpeed;
    
    int m_TotalScore;
    Vector3 m_OriginScoreTxtPos;
    int m_OriginSibling;
    bool m_NextChange;
    
    float m_EnableTextTime;
    
    void Start()
    {
        // The remainder is made non-negative and offset, so MaxHits 3 yields an HP of 1, 2 or 3.
        if(AutoHP)
            HP = Mathf.Abs(GetComponent<Image>().name.GetHashCode() % Stage.Singleton.MaxHits) + 1;
        else
            HP = ItemData.HP;
            
        var rt = (RectTransform) transform;
        m_OriginScoreTxtPos = ScoreTxt.rectTransform.position;
        // The popup is placed at the TextPivotY fraction of the item's height above its position,
        // and that local position is stored for each reset.
        m_OriginScoreTxtPos.y = rt.position.y + rt.sizeDelta.y * ItemData.TextPivotY;
        ScoreTxt.rectTransform.position = m_OriginScoreTxtPos;
        m_OriginScoreTxtPos = ScoreTxt.rectTransform.localPosition;
        
        StartCoroutine(scoreUpdate());
        
        // Saved so that RestoreSibling can undo the cat moving the item to sibling index 1.
        m_OriginSibling = transform.GetSiblingIndex();
    }
    
    public void RestoreSibling() {
        transform.SetSiblingIndex(m_OriginSibling);
    }
    
    // call by cat
    public void StartHit() {
        HP--;

        if(HP == 0) {
            // Jumps the item to its broken pose.
            transform.localPosition = HitPos;
            transform.rotation = Quaternion.Euler(HitRotEular);
            
            // Sets the stage to Early and centres the timing window one rhythm from now.
            Scene.Singleton.StartCatch();
            Scene.Singleton.PlaySound("Crash");
            Scene.Singleton.Effect.SetBool("IsBroken", true);
        }
        else {
            Scene.Singleton.PlaySound("Hit");
        }
    }
    
    public void ChangeOnce() {
        // The flag is consumed by scoreUpdate at the next score popup and cleared when that popup
        // fades out.
        m_NextChange = true;
        
        // minimize it
        transform.localScale = Vector3.one * ShrinkScale;
    }
    
    void FixedUpdate() {
        // The popup shows the per-tick increment, not the running total.
        if(m_TotalScore != Stage.TotalScore) {
            m_TotalScore = Stage.TotalScore;
            
            ScoreTxt.text = "+" + (Stage.ScoreDelta + Stage.Singleton.ItemExtraScore);
            ScoreTxt.enabled = true;

            m_EnableTextTime = Time.time;
        }
    }
    
    IEnumerator scoreUpdate()
    {
        while(true) {
            if (ScoreTxt.enabled) {
                // on change
                if (m_NextChange) {
                    // The shrunken item snaps back to full size 0.15 s after the popup appears.
                    if (Time.time - m_EnableTextTime > 0.15f)
                         transform.localScale = Vector3.one;

                    // Only RGB is compared because alpha is being faded; once GoodColor is applied
                    // it is not set again until the reset.
                    if (ScoreTxt.color.r != GoodColor.r ||
                        ScoreTxt.color.g != GoodColor.g ||
                        ScoreTxt.color.b != GoodColor.b) {
                        ScoreTxt.color = GoodColor;
                        ScoreTxt.text = "Lv up!";
                    }
                }
                else if (ScoreTxt.color.r == GoodColor.r)
                    if (ScoreTxt.color.g == GoodColor.g)
                        if (ScoreTxt.color.b == GoodColor.b)
                            ScoreTxt.color = Color.white;


                // After 0.5 s, alpha drops by ScoreAlphaSpeed each frame, e.g. 0.05 empties it in
                // 20 frames.
                if (Time.time - m_EnableTextTime > 0.5f)
                    ScoreTxt.color -= new Color(0, 0, 0, ScoreAlphaSpeed);

                var rt = ScoreTxt.rectTransform;
                rt.localPosition += Vector3.up * Time.deltaTime * ScoreSpeed;

                // reset it
                if (ScoreTxt.color.a <= 0f) {
                    m_NextChange = false;
                    ScoreTxt.rectTransform.localPosition = m_OriginScoreTxtPos;
                    ScoreTxt.enabled = false;
                    ScoreTxt.color = Color.white;
                }
            }
            
            yield return null;
        }
    }
}
