/*
 * Runs the cat's behaviour as a fixed-step state machine. The cat patrols between its starting x
 * and WalkMaxX and sometimes sits. It latches a random wish to strike, and on reaching HitX it
 * charges, then alternates between charge and hit every m_CurrRhythm seconds until a cancel roll
 * sends it walking left. Real hits call the item's StartHit; when the item breaks, that call
 * starts the catch window through Scene and Stage. The cat freezes once Stage.Singleton.Success
 * reaches Stopped, Idle or Late, or once the item's HP hits zero. It shares Stage.Singleton,
 * Scene.Singleton.Effect and the item with the other scripts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

class Cat : MonoBehaviour {
    /// <summary>
    /// The int values Sit=0, Walk=1, Charge=2, Hit=3, FakeHit=4 and Stop=5 are pushed as the
    /// "State" integer to the cat, accessory and effect animators.
    /// </summary>
    public enum CatState : int {
        Sit,
        Walk,
        Charge,
        Hit,
        FakeHit,
        Stop,
    }
    
    public float WalkSpeed;
    
    /// <summary>
    /// X position where a cat that wants to hit stops and starts charging.
    /// </summary>
    public float HitX;
    /// <summary>
    /// Right edge of the patrol; the left edge is the start x recorded in Start.
    /// </summary>
    public float WalkMaxX;
    public Glass MyItem;
    
    public Animator[] Accessors;
    public Transform ClawChargePos;
    public Transform ClawHitPos;
    
    /// <summary>
    /// Margin inside both patrol edges; the walk direction is re-rolled only when the cat is
    /// farther than this from both edges.
    /// </summary>
    public float WalkBorder;
    /// <summary>
    /// Compared with Stage.Dice(2) on every walking fixed step; Scene.Awake overwrites it with the
    /// background's value.
    /// </summary>
    public float HitChance;

    public TipRing Tip;
    
    float m_CurrTime;
    float m_TotalTime;
    bool m_IsWalking;
    
    Animator m_Mec;
    Animator m_CurrAcc;
    CatState m_State;
    /// <summary>
    /// Last state sent to the animators; it starts at 0 (Sit), so the first updateMec call in Start
    /// pushes Walk.
    /// </summary>
    int m_MecState;
    /// <summary>
    /// Holds +1, -1 or 0; it scales the walk movement and is copied into the x scale to face the
    /// sprite.
    /// </summary>
    int m_VelocityX;
    float m_StartX;
    RectTransform m_RT;
    /// <summary>
    /// After the first hit in a charge cycle, chargeState uses CancelChance instead of FakeChance.
    /// </summary>
    bool m_IsStartHit;
    /// <summary>
    /// Latch set by the random hit roll and cleared on cancel; while set, the cat charges on
    /// reaching HitX.
    /// </summary>
    bool m_IsWantHit;
    float m_CurrRhythm;
    
	void Start()
	{
        m_RT = (RectTransform) transform;
        m_Mec = GetComponent<Animator>();
        m_State = CatState.Walk;
        updateMec();
        m_VelocityX = 1;
        m_StartX = m_RT.localPosition.x;
        m_IsStartHit = false;
        
        // Weighted pick of a cat variant; with CatsChance {1, 3}, the second variant comes up
        // about three times in four.
        var index = Scene.RandomElementIndex(Stage.Singleton.CatsChance);
        var data = Scene.Singleton.AllCats.Cats[index];
        
        // A negative Accessor means the variant has no accessory animator, so m_CurrAcc stays null
        // and every accessory call is skipped.
        if(data.Accessor >= 0) {
            m_CurrAcc = Accessors[data.Accessor];
            m_CurrAcc.gameObject.SetActive(true);
        }

        m_CurrRhythm = data.Rhythm;
        Stage.Singleton.CurrRhythm = m_CurrRhythm;
        // Seeds the timing before the catch window, e.g. rhythm 0.5 and half 0.1 give -0.6.
        // Stage.FixedUpdate only overwrites it after StartCatch, and ResultPanel reads a negative
        // value as Early.
        Stage.Singleton.CurrTiming = -m_CurrRhythm-Stage.Singleton.CatchAreaHalf;
        
        // After a successful round the item starts shrunken and shows "Lv up!" with its next score
        // popup.
        if(Stage.IsLastSucc) MyItem.ChangeOnce();
	}
    
    void Update() {
        if(m_State == CatState.Walk) {
            // Per-frame movement happens only in Walk; bounds and the HitX check run in
            // FixedUpdate.
            m_RT.localPosition += Vector3.right * m_VelocityX * WalkSpeed * Time.deltaTime;
        }
    }
    
    /// <summary>
    /// One rhythm after the item breaks, sets the cat, accessory and effect animators straight to 0
    /// (Sit) without going through updateMec, so m_MecState keeps its earlier value.
    /// </summary>
    IEnumerator WaitEndSit() {
        yield return new WaitForSeconds(m_CurrRhythm);
        
        m_Mec.SetInteger("State", 0);
        if(m_CurrAcc) m_CurrAcc.SetInteger("State", 0);
        Scene.Singleton.Effect.SetInteger("State", 0);
    }
    
    void FixedUpdate()
    {
        // Late, Idle or Stopped means the catch window has passed or the result is showing; the
        // cat is frozen by setting Stop without calling updateMec.
        if(Stage.Singleton.Success == Stage.StageState.Stopped ||
            Stage.Singleton.Success == Stage.StageState.Idle ||
            Stage.Singleton.Success == Stage.StageState.Late)
        {
            // The item is hidden only at Stopped or Idle, so it stays visible during Late.
            if(Stage.Singleton.Success == Stage.StageState.Stopped || Stage.Singleton.Success == Stage.StageState.Idle)
                MyItem.gameObject.SetActive(false);

            if(m_State != CatState.Stop) {
                m_State = CatState.Stop;
            }

            return;
        }
        else {
            // HP reaches zero inside the StartHit call from chargeState. The Stop guard makes the
            // sit coroutine and Tip.ReadyToCatch run once.
            if(MyItem.HP == 0) {
                if(m_State != CatState.Stop) {
                    m_State = CatState.Stop;
                    StartCoroutine(WaitEndSit());

                    if(Tip) Tip.ReadyToCatch();
                }
                return;
            }
        }
        
        // The timers advance only while the cat is active; m_CurrTime drives both the re-roll gap
        // and the rhythm ticks.
        m_TotalTime += Time.fixedDeltaTime;
        m_CurrTime += Time.fixedDeltaTime;

        // Stop has no case, so a stopped cat does nothing further.
        switch(m_State) {
            case CatState.Sit:
                checkSwitchWalk();
                break;
            case CatState.Walk:
                walkState();
                break;
            case CatState.Charge:
                chargeState();
                break;
            case CatState.Hit:
            case CatState.FakeHit:
                hitState();
                break;
        }
    }
    
    /// <summary>
    /// Every ReRandomGap seconds there is a SwitchWalkChance roll. If it passes, a second roll
    /// above SitChance chooses Walk, so SitChance 0.3 gives walking about 70% of the time.
    /// </summary>
    void checkSwitchWalk() {
        if(m_CurrTime > Stage.Singleton.ReRandomGap) {
            m_CurrTime = 0;
            
            if(Stage.Dice(1) < Stage.Singleton.SwitchWalkChance) {
                m_IsWalking = Stage.Dice(1) > Stage.Singleton.SitChance;
                m_State = m_IsWalking ? CatState.Walk : CatState.Sit;

                if(m_IsWalking) {
                    // The direction is re-rolled only strictly between start+WalkBorder and
                    // WalkMaxX-WalkBorder; near an edge the cat keeps its current velocity.
                    if(m_RT.localPosition.x > m_StartX + WalkBorder) {
                        if(m_RT.localPosition.x < WalkMaxX - WalkBorder)
                        {
                            m_VelocityX = (Stage.Dice(1) > 0.5f ? 1 : -1);

                            // flip
                            transform.localScale = new Vector3(m_VelocityX, 1, 1);
                        }
                    }
                }
                
                updateMec();
            }
        }
    }
    
    // the only way change state
    void updateMec() {
        // Animators are written only on a real state change, and the accessory is kept in step
        // with the cat.
        if((int) m_State != m_MecState) {
            m_MecState = (int) m_State;
            m_Mec.SetInteger("State", m_MecState);
            
            if(m_CurrAcc) m_CurrAcc.SetInteger("State", m_MecState);
        }
    }
    
    void walkState()
    {
        checkSwitchWalk();
        
        // The else-if chain takes one branch per step, so on the step the latch sets, no bound or
        // HitX check runs. Dice(2) averages two uniforms, so HitChance 0.1 passes with probability
        // 2·0.1² = 0.02 per step.
        if(Stage.Dice(2) < HitChance && !m_IsWantHit) {
            m_IsWantHit = true;
        }
        else if(m_RT.localPosition.x > WalkMaxX) {
            // The position is clamped back to the edge and the cat turns left; the left edge below
            // mirrors this.
            m_RT.localPosition = new Vector3(WalkMaxX, m_RT.localPosition.y, 0);
            m_VelocityX = -1;
            
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if(m_RT.localPosition.x < m_StartX) {
            m_RT.localPosition = new Vector3(m_StartX, m_RT.localPosition.y);
            m_VelocityX = 1;
            
            transform.localScale = new Vector3(1, 1, 1);
        }
        
        else if(m_IsWantHit) {
        
            // The tolerance is two fixed steps of travel, e.g. WalkSpeed 100 and fixedDeltaTime
            // 0.02 accept anything within 4 units of HitX.
            if(Mathf.Abs(m_RT.localPosition.x - HitX) < WalkSpeed * Time.fixedDeltaTime * 2) {
                // The cat always faces right to strike, whichever way it arrived.
                transform.localScale = new Vector3(1, 1, 1);
                
                m_TotalTime = 0;
                m_CurrTime = 0;
                m_VelocityX = 0;
                m_State = CatState.Charge;
                
                Scene.Singleton.PlaySound("Charge");
                
                // Ready marks the charge as begun; Scene.Hit treats a tap now like Early, and
                // score keeps ticking because Stage does not exclude Ready.
                Stage.Singleton.Success = Stage.StageState.Ready;
                Scene.Singleton.Effect.SetInteger("State", (int) m_State);
                Scene.Singleton.Effect.transform.position = ClawChargePos.position;
                
                // move item to before cat, prevent be cover
                MyItem.transform.SetSiblingIndex(1);
                
                // This sends Charge to the animators after the fields above are set.
                updateMec();

                if(Tip) Tip.gameObject.SetActive(true);
            }
            
        }
    }
    
    /// <summary>
    /// After one rhythm in Charge, rolls a cancel, using FakeChance before any hit and CancelChance
    /// afterwards, or else strikes.
    /// </summary>
    void chargeState()
    {
        if(m_CurrTime > m_CurrRhythm) {
            m_CurrTime = 0;

            float chance = (m_IsStartHit) ? Stage.Singleton.CancelChance : Stage.Singleton.FakeChance;
            
            bool fakeChange = Stage.Dice(1) < chance;
            
            if(fakeChange) {
                m_IsStartHit = false;
                m_IsWantHit = false;
                m_State = CatState.Walk;
                // A cancelled cat walks off to the left with its hit latch cleared, so it must
                // roll again before charging.
                m_VelocityX = -1;
                
                transform.localScale = new Vector3(-1, 1, 1);

                // restore item to item display layer
                MyItem.RestoreSibling();
                
                Scene.Singleton.Effect.SetInteger("State", (int) m_State);

                if(Tip) Tip.Cancel();
            }
            else {
                // fake hitting is to produce not-confirmed that when a cat hit a glass, there will be a sound
                bool isFakeHitting = Stage.Dice(1) < Stage.Singleton.InterruptChance;
                
                // FakeHit plays the hit animation and tip but never calls StartHit, so HP is
                // unchanged.
                if(isFakeHitting) m_State = CatState.FakeHit;
                else {
                    m_State = CatState.Hit;
                    // Glass.StartHit lowers HP; at zero it starts the catch window, and the next
                    // FixedUpdate sees HP == 0 and stops the cat.
                    MyItem.SendMessage("StartHit");
                    Scene.Singleton.Effect.transform.position = ClawHitPos.position;
                }

                Scene.Singleton.Effect.SetInteger("State", (int) m_State);

                m_IsStartHit = true;

                if(Tip) Tip.Hit();
            }

            updateMec();
        }
    }
    
    /// <summary>
    /// After one rhythm in Hit or FakeHit the cat returns to Charge, so charge and hit alternate
    /// with a period of two rhythms until a cancel or a break.
    /// </summary>
    void hitState()
    {
        if(m_CurrTime > m_CurrRhythm) {
            m_CurrTime = 0;
            
            m_State = CatState.Charge;
            Scene.Singleton.PlaySound("Charge");
            
            Scene.Singleton.Effect.SetInteger("State", (int) m_State);
            Scene.Singleton.Effect.transform.position = ClawChargePos.position;
            
            updateMec();

            if(Tip) Tip.Hit();
        }
    }
}
