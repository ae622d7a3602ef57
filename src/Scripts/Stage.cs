/*
 * Holds per-stage tuning as an asset, plus static counters that persist across scene reloads.
 * Scene works on a copy, calls Start once per round and StartCatch when the item breaks. Scene
 * calls FixedUpdate every step to sort tap timing into Early, Succ, Late or Idle and to add score
 * at fixed intervals.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Stage_", menuName = "Talnetia/Stage", order = 0)]
class Stage : ScriptableObject {
    public enum StageState : byte {
        None,
        Ready,
        Early,
        Succ,
        Late,
        Idle,
        Stopped,
    }

    /// <summary>
    /// Plays or successes needed to reach full difficulty and full luck weighting in stage
    /// selection.
    /// </summary>
    public const int FullDifficultStages = 50;
    
    public static int TotalScore;
    public static int PrevTotalScore;
    public static int TotalPlays;
    public static int TotalSucc;
    public static int ThisRoundPlays;
    
    /// <summary>
    /// Points per score tick; the success bonus raises it and a failure resets it to 1.
    /// </summary>
    public static int ScoreDelta = 1;
    
    public static bool IsLastSucc;

    public static Stage Singleton;
    
    [Header("---Difficult---")]
    public float Difficulty;
    public int MaxHits;    
    public float CatchAreaHalf;
    public int RepeatTimes = 1;
    public float ScoreIncreaseGap;
    public int SuccScoreBonus;
    
    public int Background;

    public float[] CatsChance;
    public float[] ItemChance;
    
    [Header("------Cat------")]
    public float ReRandomGap = 1f;
    public float SwitchWalkChance;
    public float SitChance;
    public float FakeChance;
    public float InterruptChance;
    public float CancelChance;
    
    public StageState Success;
    public int ItemExtraScore;
    
    public int CurrentRepeat;
	public float CurrRhythm;
	public float CurrTiming;
    
	float m_Time;
	
    float m_ScoreTime;
    float m_BonusTime;
    
    AudioSource m_AS;
    
    public void Start() {
        // The negative sentinel keeps FixedUpdate from classifying timing before StartCatch.
        m_Time = -9999f;
        Success = StageState.None;
        CurrentRepeat++;
    }
    
    public void StartCatch() {
        // Centres the catch window one rhythm after the break.
        m_Time = Time.fixedTime + CurrRhythm;
        Success = StageState.Early;
    }

    public void FixedUpdate() {
        if (m_Time > 0 && Success != StageState.Stopped) {
            // With rhythm 0.5 and half 0.1 and a break at 10 s, the centre is 10.5; steps at
            // 10.45, 10.7 and 11.6 read Succ, Late and Idle. The state is reclassified every step
            // until Stopped.
            CurrTiming = Time.fixedTime - m_Time;
            if (CurrTiming < -CatchAreaHalf)
                Success = StageState.Early;
            else if (CurrTiming > CurrRhythm * 2)
                Success = StageState.Idle;
            else if (CurrTiming > CatchAreaHalf)
                Success = StageState.Late;
            else
                Success = StageState.Succ;
        }

        // If early discard, then there's no step delta.
        if (Success != StageState.Stopped && Success != StageState.Early && Success != StageState.Late &&
            Success != StageState.Succ)
            if (m_ScoreTime > ScoreIncreaseGap) {
                m_ScoreTime = 0;
                // Score ticks only in None, Ready or Idle, once per ScoreIncreaseGap seconds.
                TotalScore += ScoreDelta + ItemExtraScore;
            }

        m_ScoreTime += Time.fixedDeltaTime;
	}
	
	// dice take [0,1], more from 1 means more lucky
	public static float Dice(int times = 1) {
	    // Averages several uniform draws in [0,1]; more draws pull the result toward 0.5.
	    float rand = 0;
        for(int i = 0; i < times; ++ i)
	        rand += UnityEngine.Random.Range(0, 1f);
	    rand /= times;
	    
	    return rand;
	}
}
