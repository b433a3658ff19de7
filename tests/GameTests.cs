/*
 * The tests drive the game end to end through Game.Start and Game.Command and check scenes,
 * labels, images, saves and the ball, finding them by name. Engine, Input, SceneManager, the data
 * paths and the console writer are all static, so the assembly attribute below runs the tests one
 * at a time. Play resets the engine and walks from Loading into Main; after that a test sends
 * commands and frames and reads results through Get, Ball and Saved.
 */
using System;
using System.IO;
using System.Linq;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, then the rules that the jobs rest on. Each test starts the
/// game as the example does, with its own save folder, and drives it with the example's commands.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// This marks the first-launch poem as already seen, so play begins at once; tests add further
    /// pairs after a comma.
    /// </summary>
    const string Played = "\"FirstTime\":\"False\"";
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own random folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// Debug.Log writes to the console, and a script's exception is logged rather than thrown, so
    /// this log is where such a failure shows.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        Directory.CreateDirectory(dir);
        // Both data paths point at the folder, so any file the game or the screenshot writes lands
        // here.
        Application.persistentDataPath = dir;
        Application.dataPath = dir;
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    // A new start with this save (null: keep the file), through Loading into Main.
    void Play(string save)
    {
        // For example, Played plus ,"PXLv1":"2" writes
        // {"savedData":{"FirstTime":"False","PXLv1":"2"}}.
        if (save != null)
        {
            File.WriteAllText(dir + "/saveData.json", "{\"savedData\":{" + save + "}}");
        }
        // Reset destroys the kept GameManager too, so the new one reads the file afresh.
        Engine.Reset();
        Game.Start();
        // Five frames take the load to its 0.9 hold, the key frame finishes it and switches to
        // Main at that frame's end, and one more frame runs Start on Main's scripts.
        Run("run 5", "key", "run 1");
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Game.Command(command);
        }
    }

    static void RunUntil(Func<bool> done)
    {
        // The cap is 2000 frames, 40 seconds of game time, so a condition that never holds ends
        // the loop and leaves the test's assertion to fail.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            Engine.Frame();
        }
    }

    static void FinishLevel()
    {
        // The collision goes both ways, and the level runs its ending until LevelSelection loads.
        Run("collide 终点 主体方块");
        RunUntil(() => SceneManager.loadedScene == "LevelSelection");
    }

    static string Saved(string tag)
    {
        return GameManager.Instance.LoadData(tag);
    }

    static T Get<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    static Vector3 Ball()
    {
        return GameObject.Find("主体方块").transform.position;
    }

    [Fact]
    public void LoadingShowsProgressThenOpensMainOnAKey()
    {
        Engine.Reset();
        Game.Start();
        Run("run 2");
        Assert.Equal("25 %", Get<Text>("Progress").text);
        Assert.Equal(0.25f, Object.FindObjectOfType<Slider>().value);
        Run("run 3");
        Assert.Equal("点击任意位置继续", Get<Text>("Progress").text);
        // Ten frames without input leave the load held at 0.9.
        Run("run 10");
        Assert.Equal("Loading", SceneManager.loadedScene);
        // Update runs before the loading step, and a finished load switches scenes at the frame's
        // end, so one key frame reaches Main.
        Run("key");
        Assert.Equal("Main", SceneManager.loadedScene);
    }

    [Fact]
    public void GameManagerIsKeptAndRestoresItsSave()
    {
        Play(null);
        // Nothing wrote the file beforehand, so the game creates the save when it starts.
        Assert.True(File.Exists(dir + "/saveData.json"));
        GameManager first = GameManager.Instance;
        first.SaveData("RecordsText3", "00:00:10:00");
        first.SaveData("LevelUnlock", "4");
        // Out to LevelSelection and back through Loading, which builds a second GameManager in the
        // new Main.
        Run("press Pause", "press SelectLevel", "run 1", "press Start", "run 5", "key", "run 1");
        Assert.Equal("Main", SceneManager.loadedScene);
        Assert.Same(first, GameManager.Instance);
        Assert.Single(Object.FindObjectsOfType<GameManager>());

        Play(null);
        Assert.NotSame(first, GameManager.Instance);
        // RecordsText3 fills index 2, and a level with no record reads as the placeholder.
        Assert.Equal("00:00:10:00", GameManager.Instance.records[2]);
        Assert.Equal("??:??:??:??", GameManager.Instance.records[0]);
        Assert.Equal(4, GameManager.Instance.levelUnlock);
        // A level above 12 is brought back to 12 within one frame.
        GameManager.Instance.level = 20;
        Run("run 1");
        Assert.Equal(12, GameManager.Instance.level);
    }

    [Fact]
    public void FirstLaunchShowsTheOpeningPoemBehindACover()
    {
        Play(null);
        Assert.Equal(1, Get<Image>("BackCover").color.a);
        // 100 frames are two seconds.
        Run("run 100");
        Assert.StartsWith("打碎和捣烂的区别在于\n", Get<Text>("AutoSave").text);
        Assert.True(Get<Text>("AutoSave").color.a > 0.9f);
        Run("run 110");
        Assert.Equal("False", Saved("FirstTime"));
        Assert.Equal(0, Get<Image>("BackCover").color.a);
    }

    [Fact]
    public void PlayingRestoresTheBallRollsItTimesAndAutosaves()
    {
        Play(Played + ",\"PXLv1\":\"2\",\"PYLv1\":\"3\"");
        Assert.Equal(2, Ball().x);
        Assert.Equal(3, Ball().y);
        // 255 frames are 5.1 seconds, enough for the autosave to store a position past the
        // starting 2.
        Run("tilt 0.5 -1", "run 255");
        Assert.Equal(5, Physics2D.gravity.x);
        Assert.Equal(-10, Physics2D.gravity.y);
        Assert.Equal(1, Get<Rigidbody2D>("主体方块").drag);
        Assert.True(Ball().x > 2 && Ball().y < 3);
        Assert.True(float.Parse(Saved("PXLv1")) > 2);
        // Play's last frame, plus 255 and 2744, makes 3000 frames at 50 a second: exactly one
        // minute on the clock.
        Run("run 2744");
        Assert.Equal("00:01:00:00", Get<Text>("CurrentTime").text);
        // The level is copied from its prefab once, not once per frame.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "level1(Clone)");
    }

    [Fact]
    public void PauseMenuHoldsContinuesRestartsAndSelectsALevel()
    {
        Play(Played);
        // While paused, 50 frames leave the clock at the one frame it counted before the pause.
        Run("press Pause", "run 50");
        Assert.True(GameObject.Find("Menu") != null);
        Assert.Equal("00:00:00:01", Get<Text>("CurrentTime").text);
        Run("press Continue", "run 50");
        Assert.Null(GameObject.Find("Menu"));
        // Fifty frames after Continue add exactly one second.
        Assert.Equal("00:00:01:01", Get<Text>("CurrentTime").text);
        // Restart acts at once, outside a frame, putting the ball back at x 0 after ten frames of
        // tilt; the next frame shows the clock starting over.
        Run("tilt 1 1", "run 10", "press Pause", "press Restart");
        Assert.Equal(0, Ball().x);
        Run("run 1");
        Assert.Equal("00:00:00:01", Get<Text>("CurrentTime").text);
        // The scene switches at the end of that one frame.
        Run("press Pause", "press SelectLevel", "run 1");
        Assert.Equal("LevelSelection", SceneManager.loadedScene);
    }

    [Fact]
    public void HintsShowThePathOrTheMapAfterACountdown()
    {
        Play(Played);
        Run("press Hint");
        Assert.True(GameObject.Find("HintBoard") != null);
        // The countdown ends between frame 48 and frame 52, about one second; then the level's key
        // shows and the Hint button is hidden.
        Run("press Path", "press Watch", "run 48");
        SpriteRenderer key = GameObject.Find("level1(Clone)").transform.Find("Key").GetComponent<SpriteRenderer>();
        Assert.False(key.enabled);
        Run("run 4");
        Assert.True(key.enabled);
        Assert.Null(GameObject.Find("Hint"));
        // About twenty more seconds fade the key out and bring the Hint button back.
        Run("run 1010");
        Assert.Equal(0, key.color.a);
        Assert.True(GameObject.Find("Hint") != null);

        Play(Played);
        Run("press Hint", "press Map", "press Watch", "run 55");
        Assert.Equal("map1", Get<Image>("MapView").sprite.name);
        Assert.True(Get<Image>("MapView").enabled);
        Run("press MapCancel");
        Assert.False(Get<Image>("MapView").enabled);
        // Once the map has been watched, Hint shows the map again at once, skipping the board.
        Run("press Hint");
        Assert.True(Get<Image>("MapView").enabled);
        Assert.Null(GameObject.Find("HintBoard"));
        Assert.True(GameObject.Find("MapCancel") != null);
    }

    [Fact]
    public void TouchingTheEndSavesTheTimeThenShowsItAndThePoem()
    {
        Play(Played + ",\"PXLv1\":\"2\"");
        // After ten frames of play, the ending starts; 55 frames later the time is saved and shown
        // as the best.
        Run("run 10", "collide 终点 主体方块", "run 55");
        string time = Get<Text>("CurrentTime").text;
        Assert.Equal(time, Saved("RecordsText1"));
        Assert.Equal(time, Get<Text>("BestTime").text);
        Assert.True(Get<Image>("BackCover").color.a >= 1);
        // The saved position is reset to 0 for the next visit.
        Assert.Equal("0", Saved("PXLv1"));
        // Level 1 is the highest unlocked level, so finishing it begins an unlock.
        Assert.True(GameManager.Instance.isUnlocking);
        Run("run 100");
        Assert.Equal(time, Get<Text>("AutoSave").text);
        Run("run 200");
        Assert.StartsWith("我瞧见一朵云，像一匹马\n", Get<Text>("AutoSave").text);
        RunUntil(() => SceneManager.loadedScene == "LevelSelection");
        Assert.Equal("LevelSelection", SceneManager.loadedScene);
        // Script exceptions are logged, not thrown, so the log is searched for one.
        Assert.DoesNotContain("Exception", log.ToString());

        // A slower run keeps the best time.
        Run("press Start", "run 5", "key", "run 100");
        FinishLevel();
        // The second run took at least a hundred more frames, so the first time stays the record.
        Assert.Equal(time, Saved("RecordsText1"));
    }

    [Fact]
    public void LevelSelectionSwipesTapsAndLocks()
    {
        Play(Played);
        // One frame loads LevelSelection, and the next runs Start on its scripts.
        Run("press Pause", "press SelectLevel", "run 2");
        Assert.Equal("第1关", Get<Text>("LevelName").text);
        Assert.Equal("pic1", Get<Image>("Slot2").sprite.name);
        // Level 1 has no earlier level, so the slot before the middle is hidden and the left arrow
        // is dimmed to 0.3.
        Assert.False(Get<Image>("Slot1").enabled);
        Assert.Equal(0.3f, Get<Text>("LastLevel").color.a);
        // A rightward swipe asks for an earlier level, which level 1 lacks, so the level stays
        // put.
        Run("down 400 500", "up 800 500");
        Assert.Equal(1, GameManager.Instance.level);
        // A leftward swipe of 400 moves on to level 2.
        Run("down 800 500", "up 400 500", "run 1");
        Assert.Equal(2, GameManager.Instance.level);
        Assert.Equal("第2关", Get<Text>("LevelName").text);
        Assert.Equal(new[] { "pic1", "pic2", "pic3", "pic4" }, new[] { 1, 2, 3, 4 }.Select(i => Get<Image>("Slot" + i).sprite.name));
        // Only level 1 is unlocked, so levels 2 to 4 are grey and locked, and Start's Image is
        // off, which makes Command ignore the press below.
        Assert.Equal(new[] { null, null, "GrayScale", "GrayScale", "GrayScale" }, new[] { 0, 1, 2, 3, 4 }.Select(i => Get<Image>("Slot" + i).material?.name));
        Assert.Equal(new[] { false, true, true }, new[] { 0, 1, 2 }.Select(i => Get<Image>("Lock" + i).enabled));
        Assert.False(Get<Image>("Start").enabled);
        Run("press Start", "run 1");
        Assert.Equal("LevelSelection", SceneManager.loadedScene);
        // A tap about 54 units from the right arrow at (980, 150) moves on to level 3.
        Run("down 960 100", "run 1");
        Assert.Equal(3, GameManager.Instance.level);
        GameManager.Instance.level = 1;
        // Back on an unlocked level, Start works again after a frame and leads to Loading.
        Run("run 1", "press Start", "run 1");
        Assert.Equal("Loading", SceneManager.loadedScene);
    }

    [Fact]
    public void FinishingTheHighestUnlockedLevelUnlocksTheNext()
    {
        Play(Played);
        FinishLevel();
        Run("run 1");
        // The next level's picture fades in on UnlockChange.
        Assert.Equal("pic2", Get<Image>("UnlockChange").sprite.name);
        Assert.InRange(Get<Image>("UnlockChange").color.a, 0.01f, 0.5f);
        Run("run 30");
        // Thirty frames later the unlock is saved and the picture has faded out.
        Assert.Equal("2", Saved("LevelUnlock"));
        Assert.Equal(0, Get<Image>("UnlockChange").color.a);

        // The last level has no next one: finishing it unlocks nothing, and swipes still work.
        GameManager.Instance.levelUnlock = 12;
        GameManager.Instance.level = 12;
        Run("run 1", "press Start", "run 5", "key", "run 1");
        FinishLevel();
        // A rightward swipe still moves to level 11, and the saved unlock stays at 2.
        Run("down 400 500", "up 800 500", "run 1");
        Assert.Equal(11, GameManager.Instance.level);
        Assert.Equal("2", Saved("LevelUnlock"));
    }

    [Fact]
    public void RecordShowsTheLevelsTimeOrAPlaceholder()
    {
        // With an unlock of 3, the selection can move to level 2, which has no record.
        Play(Played + ",\"RecordsText1\":\"00:01:02:03\",\"LevelUnlock\":\"3\"");
        Run("press Pause", "press SelectLevel", "run 2");
        Assert.Equal("00:01:02:03", Get<Text>("Record").text);
        Run("down 800 500", "up 400 500", "run 1");
        Assert.Equal("??:??:??:??", Get<Text>("Record").text);
    }

    [Fact]
    public void MusicPlaysARandomClipWhenOneEnds()
    {
        Play(Played);
        AudioSource music = Get<AudioSource>("Music");
        Assert.True(music.isPlaying);
        // 260 frames are 5.2 seconds, longer than the longest clip of 5 seconds, so the source
        // still playing means another clip was started.
        Run("run 260");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void TiltHintFadesOnceBothAxesHaveMoved()
    {
        Play(Played);
        // Tilting only along x leaves the hint at full alpha.
        Run("tilt 0.5 0", "run 10");
        Assert.Equal(1, Get<Text>("TiltHint").color.a);
        Run("tilt 0 -1", "run 150");
        // 150 frames, three seconds after the y axis moves, the hint is about half faded.
        Assert.InRange(Get<Text>("TiltHint").color.a, 0.4f, 0.6f);
        Run("run 160");
        // After 160 more frames, the hint can no longer be found by name.
        Assert.Null(GameObject.Find("TiltHint"));
    }

    [Fact]
    public void ScreenshotIsSavedAsAPng()
    {
        // No game is started; the blur script only captures an 8 by 4 rect of the blank, black
        // screen.
        Texture2D shot = new GameObject("Camera").AddComponent<CommandBufferBlur>().CaptureScreenshot2(new Rect(0, 0, 8, 4));
        Assert.Equal(8, shot.width);
        Assert.Equal(4, shot.height);
        // The file opens with the PNG signature: 0x89 followed by the letters PNG.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(dir + "/Screenshot.png").Take(4));
    }

    /// <summary>
    /// An empty listener whose only use is an identity the test can check.
    /// </summary>
    class Listener : IDislikeInteractionListener
    {
    }

    [Fact]
    public void AdDislikeHandsItsCallsToTheJavaObject()
    {
        AndroidJavaObject java = new AndroidJavaObject("ad");
        AdDislike dislike = new AdDislike(java);
        Listener listener = new Listener();
        dislike.ShowDislikeDialog();
        dislike.SetDislikeInteractionCallback(listener);
        // The Java object records calls in order, and the listener reaches it wrapped in a
        // DislikeInteractionCallback.
        Assert.Equal(new[] { "showDislikeDialog", "setDislikeInteractionCallback" }, java.calls.Select(c => c.Key));
        Assert.Same(listener, ((DislikeInteractionCallback)java.calls[1].Value[0]).listener);
    }

    [Fact]
    public void SaveReadsEmptyForANewTagAndBoundsAStoredUnlock()
    {
        Play(Played + ",\"LevelUnlock\":\"20\"");
        // A tag never saved reads as an empty string, and a stored unlock of 20 is held to the 12
        // levels.
        Assert.Equal("", Saved("never saved"));
        Assert.Equal(12, GameManager.Instance.levelUnlock);
    }

    [Fact]
    public void LevelSelectionIgnoresShortDragsAndTapsAwayFromTheArrows()
    {
        Play(Played + ",\"LevelUnlock\":\"12\"");
        GameManager.Instance.level = 12;
        Run("press Pause", "press SelectLevel", "run 2");
        // At level 12 the right arrow is dimmed and Lock2 is off.
        Assert.Equal(0.3f, Get<Text>("NextLevel").color.a);
        Assert.False(Get<Image>("Lock2").enabled);
        // A 50-unit drag is under touchDistance, and (540, 100) is 440 units across from either
        // arrow, so neither input changes the level.
        Run("down 800 500", "up 750 500", "run 1", "down 540 100", "run 1");
        Assert.Equal(12, GameManager.Instance.level);
        // A swipe to 11, then a tap about 54 units from the left arrow at (100, 150), reaches
        // level 10, which is unlocked, so Start is on and the right arrow is at full alpha.
        Run("down 400 500", "up 800 500", "down 120 100", "run 1");
        Assert.Equal(10, GameManager.Instance.level);
        Assert.True(Get<Image>("Start").enabled);
        Assert.Equal(1, Get<Text>("NextLevel").color.a);
    }

    [Fact]
    public void HintBoardStaysShutWhileTheMapOrThePathIsShown()
    {
        Play(Played);
        // Pressing Hint while the map is shown, then running a frame, leaves the board shut and
        // the map up.
        Run("press Hint", "press Map", "press Watch", "run 55", "press Hint", "run 1");
        Assert.Null(GameObject.Find("HintBoard"));
        Assert.True(Get<Image>("MapView").enabled);

        Play(Played);
        Run("press Hint", "press Path", "press Watch", "run 55");
        // This is called directly because the Hint button is hidden while the path shows, so a
        // press would never reach it.
        LevelManager.Instance.HintPause();
        Assert.Null(GameObject.Find("HintBoard"));
    }

    [Fact]
    public void LevelEndNeedsTheBallAndUnlocksOnlyFromTheHighestLevel()
    {
        Play(Played + ",\"LevelUnlock\":\"3\"");
        // The end touched by another object, here the Hint button, does not start the ending.
        Run("collide 终点 Hint", "run 60");
        Assert.False(LevelManager.Instance.isEnding);
        Assert.Equal(0, Get<Image>("BackCover").color.a);
        // With levels up to 3 unlocked, finishing level 1 starts no unlock, and the saved value
        // stays 3.
        FinishLevel();
        Assert.False(GameManager.Instance.isUnlocking);
        Run("run 30");
        Assert.Equal("3", Saved("LevelUnlock"));
    }
}
