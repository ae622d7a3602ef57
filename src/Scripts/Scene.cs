/*
 * Controls one play scene and exposes itself as a static singleton. Awake either reuses the
 * current stage for another repeat or picks a copy of one by difficulty and luck. It then applies
 * the background, music and a weighted random item. FixedUpdate steps the stage, shows the result
 * automatically on Idle and refreshes the score text. Hit is the screen-tap handler, and
 * StartCatch and PlaySound are called by the item and the cat.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Linq;

class Scene : MonoBehaviour {
    public static AudioSource TheBgmPlayer;

    public ItemCollection AllItems;
    public CatsCollection AllCats;
    public BgCollection AllBgs;
    public Stage[] AllStages;
    
    public Animator Effect;
    public Text Score;
    public RawImage Background;
    public Cat MyCat;
    public Image MyItem;
    public GameObject ScreenButton;
    public ResultPanel ResPanel;
    public FinishTip FinTip;
    
    public AudioSource BgmPlayer;

    Stage m_Stage;
    public ItemCollection.Item CurrentItem;
    public AudioClip[] Sounds;
    AudioSource m_AS;

    int m_Score;
    bool m_IsCatched;

    public static Scene Singleton {
        get; private set;
    }
    
	void Awake()
	{
		Singleton = this;
        if(Screen.fullScreen)
            Screen.SetResolution(Screen.width, Screen.height, true);
        
        // A stage repeats while CurrentRepeat < RepeatTimes; Stage.Start increments it below.
        if(Stage.Singleton && Stage.Singleton.CurrentRepeat < Stage.Singleton.RepeatTimes)
            m_Stage = Stage.Singleton;
        else {
            // The target difficulty is round plays out of 50, e.g. 10 plays give 0.2; stages are
            // ordered by how close they are.
            var diff = Stage.ThisRoundPlays / (float) Stage.FullDifficultStages;
            var stage = AllStages.OrderBy(t => Mathf.Abs(t.Difficulty - diff));
            var lucky = Stage.TotalPlays == 0 ? 0 : (float) Stage.TotalSucc / Stage.TotalPlays;
            // The success rate is scaled by TotalSucc/50 and decides how many of the closest
            // stages are eligible, e.g. 10 plays, 5 successes and 20 stages give 0.5·0.1·20 = 1,
            // so only the closest one.
            lucky = Mathf.Lerp(0, lucky, Stage.TotalSucc / (float) Stage.FullDifficultStages);
            var max = (int) Mathf.Clamp(AllStages.Length * lucky, 0, AllStages.Length);
            m_Stage = stage.ElementAt(Random.Range(0, max));
            // Works on a copy, so runtime fields such as Success and CurrentRepeat are not written
            // to the asset.
            m_Stage = Instantiate<Stage>(m_Stage);
            Stage.Singleton = m_Stage;
        }
        m_Stage.Start();
        
        m_AS = GetComponent<AudioSource>();
        
        var bg = AllBgs.Backgrounds[Stage.Singleton.Background];
        Background.texture = bg.Tex;
        
        MyCat.HitChance = bg.HitChance;
        
        // The first scene's music player survives reloads; the clip is restarted only when the
        // background asks for different music.
        if (!TheBgmPlayer)
        {
            TheBgmPlayer = BgmPlayer;
            DontDestroyOnLoad(TheBgmPlayer.gameObject);
        }

        if (TheBgmPlayer.clip != bg.Bgm) {
            TheBgmPlayer.clip = bg.Bgm;
            TheBgmPlayer.volume = bg.Volume;
            TheBgmPlayer.Play();
        }

        
        var index = Scene.RandomElementIndex(Stage.Singleton.ItemChance);
        CurrentItem = AllItems.Items[index];
        Stage.Singleton.ItemExtraScore = CurrentItem.ScoreDelta;
        
        MyItem.sprite = CurrentItem.Texture;
        
        // Set here in Awake so that the item's Start reads this item's HP and text pivot.
        MyItem.GetComponent<Glass>().ItemData = CurrentItem;
        
        MyItem.gameObject.SetActive(true);
        if(MyCat.Tip)
            MyCat.Tip.gameObject.SetActive(false);
    }
    
    public void PlaySound(string key, float vScale = 1f) {
        // Looks up the clip by name; an unknown key gives a null clip.
        var clip = Sounds.FirstOrDefault(t => t.name == key);
        m_AS.PlayOneShot(clip, vScale);
    }

    public void StartCatch() {
        m_Stage.StartCatch();
    }
    
    void FixedUpdate() {
        m_Stage.FixedUpdate();
        
        // m_IsCatched keeps an Idle timeout from showing the result more than once.
        if(m_Stage.Success == Stage.StageState.Idle && !m_IsCatched) {
            ShowRes();
        }
        
        if(m_Score != Stage.TotalScore) {
            m_Score = Stage.TotalScore;
            Score.text = m_Score.ToString();
        }
    }
    
    /// <summary>
    /// Taps during Ready, Early, Late or Succ report the result. After Stopped or Idle, a failed
    /// round first opens the panel and a second tap restarts, while a successful round restarts at
    /// once.
    /// </summary>
    public void Hit() {
        if(m_Stage.Success == Stage.StageState.Ready || m_Stage.Success == Stage.StageState.Early) {
            ShowRes();
        }
        else if(m_Stage.Success == Stage.StageState.Late) {
            ShowRes();
        }
        else if(m_Stage.Success == Stage.StageState.Stopped || m_Stage.Success == Stage.StageState.Idle) {
            if(!Stage.IsLastSucc) {
                if(ResPanel.gameObject.activeSelf) {
                    ResPanel.Restart();
                }
                else {
                    ScreenButton.gameObject.SetActive(false);
                    ResPanel.gameObject.SetActive(true);
                }
            }
            else {
                ResPanel.Restart();
            }
        }
        else if(m_Stage.Success == Stage.StageState.Succ) {
            ShowRes();
        }
    }
    
    void ShowRes() {
        m_IsCatched = true;

        // Records success or failure for the next round and tells the tip which one happened.
        if(m_Stage.Success != Stage.StageState.Succ) {
            Stage.IsLastSucc = false;
            if(MyCat.Tip) MyCat.Tip.Catch(false);
        }
        else {
            Stage.IsLastSucc = true;
            if(MyCat.Tip) MyCat.Tip.Catch(true);
        }

        ResPanel.ShowStageResult();
        if (FinTip) FinTip.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Weighted random pick. With {1, 3}, sum 4 and dice 2.5, the loop goes 2.5-1 = 1.5, then 1.5-3
    /// = -1.5, so it returns 1. The final return covers a dice roll equal to the sum.
    /// </summary>
    public static int RandomElementIndex(float[] array) {
        var sum = array.Sum();
        var dice = Random.Range(0, sum);
        for(int i = 0; i < array.Length; ++ i) {
            dice -= array[i];
            
            if(dice < 0) {
                return i;
            }
        }
        return array.Length-1;
    }
}
