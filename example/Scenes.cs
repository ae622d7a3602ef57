// Does Unity's part for the game: the title and game scenes and their data assets, built in code.
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Builds everything the game needs in code. Register creates the data assets once and lists the
/// title builder as scene 0 and the game builder as scene 1, and Player runs a builder on each
/// load. Register must run before the first load, since the game builder reads these static assets.
/// </summary>
static class Scenes
{
    /// <summary>
    /// These assets are created once in Register and outlive scene loads, because they are plain
    /// objects, not GameObjects that Load destroys; each new Scene gets the same ones.
    /// </summary>
    public static Stage[] Stages;
    public static ItemCollection Items;
    public static CatsCollection Cats;
    public static BgCollection Bgs;
    public static AudioClip[] Sounds;

    /// <summary>
    /// Set by the builders on each load so Program can find the title button and the panel buttons;
    /// after a load destroys them, the stale references test false.
    /// </summary>
    public static Starter Title;
    public static Image RestartButton;
    public static Image AdvButton;

    public static void Register()
    {
        // Three stages of rising difficulty, each with a narrower catch area. The last argument is
        // stored as Stage.Background, and its values 0 and 1 match the two entries of
        // Bgs.Backgrounds.
        Stages = new[] { NewStage(0f, 0.1f, 2, 0), NewStage(0.5f, 0.08f, 1, 1), NewStage(1f, 0.06f, 1, 1) };

        Items = ScriptableObject.CreateInstance<ItemCollection>();
        Items.Items = new[] { NewItem("Glass", 2, 0), NewItem("Cup", 3, 1) };

        Cats = ScriptableObject.CreateInstance<CatsCollection>();
        Cats.Cats = new[] {
            new CatsCollection.CatRecord { Accessor = 0, Rhythm = 0.5f },
            new CatsCollection.CatRecord { Accessor = -1, Rhythm = 0.4f },
        };

        Bgs = ScriptableObject.CreateInstance<BgCollection>();
        Bgs.Backgrounds = new[] {
            new BgCollection.Bgs { Tex = Blank<Texture>("Kitchen"), HitChance = 0.1f, Bgm = Blank<AudioClip>("KitchenBgm"), Volume = 0.8f },
            new BgCollection.Bgs { Tex = Blank<Texture>("Garden"), HitChance = 0.2f, Bgm = Blank<AudioClip>("GardenBgm"), Volume = 0.6f },
        };

        Sounds = new[] { "Charge", "Hit", "Crash", "Succ", "Early", "Late" }.Select(Blank<AudioClip>).ToArray();

        // Clearing first keeps Register repeatable. A builder's place in the list is its scene
        // index, so Program's Player.Load(0) builds the title.
        Player.Scenes.Clear();
        Player.Scenes.Add(BuildTitle);
        Player.Scenes.Add(BuildGame);
    }

    static void BuildTitle()
    {
        Title = new GameObject("Start").AddComponent<Starter>();
    }

    static void BuildGame()
    {
        // Everything built here hangs under Canvas. Nothing is marked kept, so the next load
        // destroys it all, and a later load rebuilds it fresh.
        var canvas = new GameObject("Canvas").transform;
        var background = Add<RawImage>("Background", canvas);

        var cat = Add<Animator>("Cat", canvas, -300, 0).gameObject.AddComponent<Cat>();
        cat.WalkSpeed = 300;
        cat.HitX = 0;
        cat.WalkMaxX = 300;
        cat.WalkBorder = 50;
        cat.Accessors = new[] { Add<Animator>("Hat", cat.transform, 0, 60, false) };
        cat.ClawChargePos = Make("ClawCharge", cat.transform, 40, 30).transform;
        cat.ClawHitPos = Make("ClawHit", cat.transform, 70, 20).transform;

        // The Glass behaviour sits on the same object as this Image, so scene.MyItem and Program's
        // GetComponent<Glass> lookup reach the same glass.
        var item = Add<Image>("Glass", canvas, 60, 0);
        item.rectTransform.sizeDelta = new Vector2(80, 120);
        var glass = item.gameObject.AddComponent<Glass>();
        glass.GoodColor = new Color(1, 0.8f, 0.2f);
        glass.ShrinkScale = 0.6f;
        glass.HitPos = new Vector3(60, -200);
        glass.HitRotEular = new Vector3(0, 0, 90);
        glass.ScoreTxt = Add<Text>("ScoreTxt", item.transform);
        glass.ScoreTxt.enabled = false;
        glass.ScoreSpeed = 40;
        glass.ScoreAlphaSpeed = 0.05f;
        cat.MyItem = glass;

        var effect = Add<Animator>("Effect", canvas);

        cat.Tip = Add<TipRing>("TipRing", canvas, 0, 150);
        cat.Tip.RhythmRing = Add<Image>("RhythmRing", cat.Tip.transform);
        cat.Tip.Claw = Add<Image>("Claw", cat.Tip.transform);
        cat.Tip.StartColor = Color.white;
        cat.Tip.EndColor = new Color(1, 0.5f, 0);
        cat.Tip.SuccColor = new Color(0, 1, 0);
        cat.Tip.FailColor = new Color(1, 0, 0);

        var score = Add<Text>("Score", canvas, 0, 500);
        score.text = "0";
        var screenButton = Make("ScreenButton", canvas, 0, 0);

        // The panel and its icons start hidden. Program accepts restart and adv only while the
        // panel is shown, and Status reports the first icon that is shown.
        var panel = Add<ResultPanel>("ResultPanel", canvas, 0, 0, false);
        panel.TotalScore = Add<Text>("TotalScore", panel.transform, 0, 100);
        panel.IconSucc = Add<Image>("Succ", panel.transform, 0, 0, false);
        panel.IconLate = Add<Image>("Late", panel.transform, 0, 0, false);
        panel.IconEarly = Add<Image>("Early", panel.transform, 0, 0, false);
        panel.CornerScore = Add<Text>("CornerScore", panel.transform, 300, 600);
        RestartButton = Add<Image>("Restart", panel.transform, -100, -200);
        AdvButton = Add<Image>("Adv", panel.transform, 100, -200);

        var tip = Add<FinishTip>("FinishTip", canvas, 0, 300, false);
        tip.Mark = Add<Image>("Mark", tip.transform);
        tip.IconEarly = Add<Image>("Early", tip.transform, 0, 0, false);
        tip.IconSucc = Add<Image>("Succ", tip.transform, 0, 0, false);
        tip.IconLate = Add<Image>("Late", tip.transform, 0, 0, false);
        tip.IconPerfect = Add<Image>("Perfect", tip.transform, 0, 0, false);
        tip.SuccColor = new Color(0, 1, 0);
        tip.FailColor = new Color(1, 0, 0);
        tip.HalfSuccWidth = 60;
        tip.FailWidth = 120;
        tip.PosYCurve = new AnimationCurve(new Keyframe(-180, 0), new Keyframe(0, 20), new Keyframe(180, 0));

        var bgm = new GameObject("Bgm").AddComponent<AudioSource>();

        // Scene is created last and gets its fields before any Awake runs, because Player.Load
        // calls Awake only after the builder returns.
        var scene = new GameObject("Scene").AddComponent<AudioSource>().gameObject.AddComponent<Scene>();
        scene.AllItems = Items;
        scene.AllCats = Cats;
        scene.AllBgs = Bgs;
        scene.AllStages = Stages;
        scene.Effect = effect;
        scene.Score = score;
        scene.Background = background;
        scene.MyCat = cat;
        scene.MyItem = item;
        scene.ScreenButton = screenButton;
        scene.ResPanel = panel;
        scene.FinTip = tip;
        scene.BgmPlayer = bgm;
        scene.Sounds = Sounds;
    }

    static Stage NewStage(float difficulty, float catchAreaHalf, int repeatTimes, int background)
    {
        var stage = ScriptableObject.CreateInstance<Stage>();
        // The name is built from the difficulty in the current culture, so 0.5 gives Stage_0.5
        // where the decimal sign is a period.
        stage.name = "Stage_" + difficulty;
        stage.Difficulty = difficulty;
        stage.MaxHits = 3;
        stage.CatchAreaHalf = catchAreaHalf;
        stage.RepeatTimes = repeatTimes;
        stage.ScoreIncreaseGap = 0.5f;
        stage.SuccScoreBonus = 1;
        stage.Background = background;
        // Each chance array has one entry per record in Cats and Items, two of each.
        stage.CatsChance = new[] { 1f, 1f };
        stage.ItemChance = new[] { 2f, 1f };
        stage.SwitchWalkChance = 0.1f;
        stage.SitChance = 0.3f;
        stage.FakeChance = 0.2f;
        stage.InterruptChance = 0.2f;
        stage.CancelChance = 0.1f;
        return stage;
    }

    static ItemCollection.Item NewItem(string name, int hp, int scoreDelta)
    {
        return new ItemCollection.Item {
            Texture = Blank<Sprite>(name),
            HP = hp,
            ScoreDelta = scoreDelta,
            LateSprite = Blank<Sprite>(name + "Late"),
            SuccSprite = Blank<Sprite>(name + "Succ"),
            EarlySprite = Blank<Sprite>(name + "Early"),
            TextPivotY = 0.6f,
        };
    }

    static T Blank<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }

    /// <summary>
    /// Parenting comes before the position, so the position is local. The Hat at (0, 60) under the
    /// Cat at (-300, 0) sits at (-300, 60) by the stub's position sum.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Behaviours added to inactive objects still join Player's list, but it skips them until they
    /// and all their parents are active.
    /// </summary>
    static T Add<T>(string name, Transform parent, float x = 0, float y = 0, bool active = true) where T : Component, new()
    {
        return Make(name, parent, x, y, active).AddComponent<T>();
    }
}
