/*
 * Shows the result of a round and updates the static Stage counters. ShowStageResult picks the
 * icon and sound from the stage state, adjusts the score and counters, then sets the stage to
 * Stopped. The remaining methods serve UI buttons: press feedback, reloading the scene, and a path
 * that restores the previous score before reloading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultPanel : MonoBehaviour {
    public Text TotalScore;
    
    public Image IconSucc;
    public Image IconLate;
    public Image IconEarly;

    public Text CornerScore;

    void Start() {
        CornerScore.gameObject.SetActive(false);
    }

    public void PressDown(Image img) {
        // Darkens a pressed button by 0.2 per colour channel; ReleaseUp resets it to white.
        img.color -= new Color(0.2f, 0.2f, 0.2f, 0);
    }

    public void ReleaseUp(Image img) {
        img.color = Color.white;
    }
    
    public void Restart()
    {
        // Reloads by build index; Scene.Awake then reuses or reselects the stage.
        SceneManager.LoadScene(1);
    }
    
    public void ViewAdv() {
        Debug.Log("Showing Adv.");
    
        // Restores the score from before the last failure and flags a success, so the next round
        // keeps the score and starts with a shrunken item.
        Stage.TotalScore = Stage.PrevTotalScore;
        Stage.IsLastSucc = true;
        Restart();
    }
    
    public void ShowStageResult()
    {
        IconEarly.sprite = Scene.Singleton.CurrentItem.EarlySprite;
        IconLate.sprite = Scene.Singleton.CurrentItem.LateSprite;
        IconSucc.sprite = Scene.Singleton.CurrentItem.SuccSprite;
        
        TotalScore.text = Stage.TotalScore.ToString();
        
        switch (Stage.Singleton.Success) {
            case Stage.StageState.Succ:
                IconSucc.gameObject.SetActive(true);
                Scene.Singleton.PlaySound("Succ");
                // The bonus persists in ScoreDelta until a failure, so every later score tick
                // grows, e.g. 1 plus a bonus of 2 gives 3 per tick.
                Stage.ScoreDelta += Stage.Singleton.SuccScoreBonus;
                Stage.TotalPlays++;
                Stage.TotalSucc++;
                Stage.ThisRoundPlays++;
                break;
            case Stage.StageState.Ready:
            case Stage.StageState.Early:
                // Ready covers a tap before the item broke; CurrTiming then still holds the
                // negative value seeded by Cat, so it is reported as Early.
                if(Stage.Singleton.CurrTiming < 0) {
                    Scene.Singleton.PlaySound("Early");
                    IconEarly.gameObject.SetActive(true);
                }
                else
                {
                    Scene.Singleton.PlaySound("Late");
                    IconLate.gameObject.SetActive(true);
                }
                // Any failure saves the score for ViewAdv, then zeroes the score and the round
                // count and resets the tick size to 1.
                Stage.ScoreDelta = 1;
                Stage.PrevTotalScore = Stage.TotalScore;
                Stage.TotalScore = 0;
                Stage.ThisRoundPlays = 0;
                Stage.TotalPlays++;
                break;
                
            case Stage.StageState.Late:
            case Stage.StageState.Idle:
                Scene.Singleton.PlaySound("Late");
                IconLate.gameObject.SetActive(true);
                Stage.ScoreDelta = 1;
                Stage.PrevTotalScore = Stage.TotalScore;
                Stage.TotalScore = 0;
                Stage.ThisRoundPlays = 0;
                Stage.TotalPlays++;
                break;
            
        }
        
        // Stopped halts Stage timing, freezes the cat and routes the next tap in Scene.Hit to the
        // panel or a restart.
        Stage.Singleton.Success = Stage.StageState.Stopped;
    }
}
