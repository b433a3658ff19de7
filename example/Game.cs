// The example program: it plays the Unity engine's part for the game. It builds the three scenes
// in code, registers them with the stand-in's SceneManager, loads "Loading" and runs typed
// commands, one a line, until the input ends. Art is blank: named sprites, material and clips.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// All state here is static and outlives scene loads, so entries in the buttons map from an earlier
/// scene stay there until a new button of the same name replaces them.
/// </summary>
public static class Game
{
    // The UI buttons of the loaded scene by name, each with the handler that the scene wires to it.
    static Dictionary<string, KeyValuePair<GameObject, Action>> buttons = new Dictionary<string, KeyValuePair<GameObject, Action>>();

    /// <summary>
    /// Start runs the first frame, and then each input line goes to Command; ReadLine returns null
    /// only at the end of input, which ends the loop.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Start()
    {
        // Each builder runs once per load, at the end of the frame that performs it, so a scene's
        // objects are made afresh every time it is entered; the keys must match the names given to
        // LoadScene.
        SceneManager.scenes["Loading"] = Loading;
        SceneManager.scenes["Main"] = MainScene;
        SceneManager.scenes["LevelSelection"] = LevelSelection;
        // LoadScene only records the name, and the Frame below loads it at its end, so after Start
        // the Loading objects exist but none of their scripts has run Start; that waits for the
        // next frame.
        SceneManager.LoadScene("Loading");
        Engine.Frame();
    }

    /// <summary>
    /// tilt X Y, down X Y, up X Y, key, press NAME, collide A B, run N, show. A press, release or
    /// key lands in a frame of its own.
    /// </summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries lets words be split by several spaces; an empty or all-space line
        // yields no words and falls to the empty case.
        string[] word = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (word.Length > 0 ? word[0] : "")
        {
            case "tilt":
                // Tilt only sets the reading and runs no frame; it holds for every later frame
                // until the next tilt, e.g. tilt 0.5 -1 followed by run 255.
                Input.acceleration = new Vector2(Number(word[1]), Number(word[2]));
                break;
            case "down":
            case "up":
                // For example, down 400 500 puts the pointer at (400, 500) with only the down flag
                // set, and the frame that follows is the only one to see it, because Frame clears
                // both flags at its end.
                Input.mousePosition = new Vector2(Number(word[1]), Number(word[2]));
                Input.mouseButtonDown = word[0] == "down";
                Input.mouseButtonUp = word[0] == "up";
                Engine.Frame();
                break;
            case "key":
                // This flag is also cleared at the frame's end, and it counts for anyKeyDown, as a
                // mouse press does.
                Input.keyDown = true;
                Engine.Frame();
                break;
            case "press":
                KeyValuePair<GameObject, Action> button;
                // A press calls the handler at once, outside any frame, and only when the name is
                // registered, its object exists and is active in the hierarchy and its Image is
                // enabled; buttons under an inactive Menu or HintBoard, or with a disabled Image,
                // are ignored without a message.
                if (buttons.TryGetValue(word[1], out button) && button.Key != null && button.Key.activeInHierarchy && button.Key.GetComponent<Image>().enabled)
                {
                    button.Value();
                }
                break;
            case "collide":
                // Both names are looked up with GameObject.Find, and each object's scripts get the
                // other as the collision partner.
                Engine.Collide(GameObject.Find(word[1]), GameObject.Find(word[2]));
                break;
            case "run":
                // Runs N frames in a row; a count of zero or less runs none.
                for (int i = int.Parse(word[1]); i > 0; i--)
                {
                    Engine.Frame();
                }
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static float Number(string text)
    {
        // The invariant culture keeps the dot as the decimal point whatever the machine's locale,
        // so 0.5 always reads as one half.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints one line per item: every Text and Slider, only the enabled Images and
    /// SpriteRenderers, the ball with the current gravity when it exists, and each AudioSource
    /// whose clip is still playing.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.loadedScene);
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            // A null text prints as empty, line breaks print as " / ", and alpha has two decimals,
            // so 0.3 prints as 0.30.
            Console.WriteLine("text " + text.gameObject.name + ": " + (text.text ?? "").Replace("\n", " / ") + " (alpha " + text.color.a.ToString("0.00") + ")");
        }
        foreach (Slider slider in Object.FindObjectsOfType<Slider>())
        {
            Console.WriteLine("slider " + slider.gameObject.name + ": " + slider.value);
        }
        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            if (image.enabled)
            {
                Console.WriteLine("image " + image.gameObject.name + ": sprite " + Name(image.sprite) + ", material " + Name(image.material) + " (alpha " + image.color.a.ToString("0.00") + ")");
            }
        }
        foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (sprite.enabled)
            {
                Console.WriteLine("sprite " + sprite.gameObject.name + ": " + Name(sprite.sprite) + " (alpha " + sprite.color.a.ToString("0.00") + ")");
            }
        }
        // Find returns null when no object has this name, as in Loading and LevelSelection, so the
        // ball line shows only in Main.
        GameObject ball = GameObject.Find("主体方块");
        if (ball != null)
        {
            Console.WriteLine("ball at " + ball.transform.position.x.ToString("0.00") + ", " + ball.transform.position.y.ToString("0.00") + "; gravity " + Physics2D.gravity.x + ", " + Physics2D.gravity.y);
        }
        foreach (AudioSource music in Object.FindObjectsOfType<AudioSource>())
        {
            if (music.isPlaying)
            {
                Console.WriteLine("music " + music.clip.name);
            }
        }
    }

    static string Name(Object asset)
    {
        // Yields none for a missing sprite or material instead of failing on null.
        return asset == null ? "none" : asset.name;
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject made = new GameObject(name);
        // Only a non-null parent is set; with null the object is left without a parent.
        if (parent != null)
        {
            made.transform.SetParent(parent);
        }
        return made;
    }

    static T Add<T>(string name) where T : Component, new()
    {
        // Returns the component, not the object; callers reach the object through gameObject.
        return Make(name, null).AddComponent<T>();
    }

    static Text Label(string name, string text, float alpha)
    {
        Text label = Add<Text>(name);
        label.text = text;
        // The text is white at the given alpha, so a label made at alpha 0, such as AutoSave, is
        // invisible until a script raises it.
        label.color = new Color(1, 1, 1, alpha);
        return label;
    }

    static Image Picture(string name, bool shown)
    {
        Image picture = Add<Image>(name);
        // Only the Image's enabled flag changes, so a hidden picture can still be found by name,
        // while Show leaves it out.
        picture.enabled = shown;
        return picture;
    }

    static GameObject Button(string name, Transform parent, Action handler)
    {
        GameObject button = Make(name, parent);
        // The Image gives Command's press check something to test, and registering by name
        // replaces any earlier entry, so after a reload the map points at the new scene's buttons.
        button.AddComponent<Image>();
        buttons[name] = new KeyValuePair<GameObject, Action>(button, handler);
        return button;
    }

    static Sprite[] Sprites(string prefix)
    {
        Sprite[] sprites = new Sprite[12];
        for (int i = 0; i < 12; i++)
        {
            // Index i holds the prefix plus i + 1, so Sprites("map")[0] is map1, the picture for
            // level 1, and index 11 is map12.
            sprites[i] = new Sprite { name = prefix + (i + 1) };
        }
        return sprites;
    }

    static void Music()
    {
        // The three clips last 3, 4 and 5 seconds, that is 150, 200 and 250 frames at 50 frames a
        // second, and a clip counts as playing for its length after Play.
        Add<AudioSource>("Music").gameObject.AddComponent<AudioList>().audioList = new[]
        {
            new AudioClip { name = "music1", length = 3 },
            new AudioClip { name = "music2", length = 4 },
            new AudioClip { name = "music3", length = 5 }
        };
    }

    static void Loading()
    {
        // The label starts empty; the tests see it show a percentage and then a prompt while the
        // load holds at 0.9 waiting for a key.
        Label("Progress", "", 1).gameObject.AddComponent<LoadAsyncScene>();
        Add<Slider>("Slider");
    }

    static void MainScene()
    {
        // Every entry into Main builds another GameManager, yet the tests find only one after a
        // reload: the first, still holding its loaded save.
        GameManager manager = Add<GameManager>("GameManager");
        manager.records = new string[12];
        manager.level = 1;
        manager.levelUnlock = 1;

        // Show, the collide command and the tests all look the ball up by this name; each frame's
        // physics step moves it, with gravity as the only force.
        GameObject ball = Make("主体方块", null);
        ball.AddComponent<Rigidbody2D>();
        LevelManager level = Add<LevelManager>("LevelManager");
        level.player = ball;
        // The tests tilt 0.5 -1 and then find gravity (5, -10) and a drag of 1: the tilt reading
        // times g, with friction as the drag.
        level.g = 10;
        level.friction = 1;
        level.level = 1;
        level.autoCountMax = 5;
        level.currentT = Label("CurrentTime", "00:00:00:00", 1);
        level.bestT = Label("BestTime", "", 1);
        level.levels = new GameObject[12];
        Sprite[] keys = Sprites("key");
        for (int i = 0; i < 12; i++)
        {
            // Each level is a prefab, outside the scene until it is copied, which is why the tests
            // find level1(Clone); its Key child is hidden until a path hint shows it, and its 终点
            // child carries the EnterTrigger that the ball's collision reaches.
            level.levels[i] = Engine.Prefab("level" + (i + 1));
            SpriteRenderer key = Make("Key", level.levels[i].transform).AddComponent<SpriteRenderer>();
            key.sprite = keys[i];
            key.enabled = false;
            GameObject end = Make("终点", level.levels[i].transform);
            end.AddComponent<Animator>().enabled = false;
            end.AddComponent<EnterTrigger>();
        }
        level.maps = Sprites("map");
        level.showMap = Picture("MapView", false).gameObject;
        level.backCover = Add<Image>("BackCover").gameObject;
        // The cover starts as fully transparent black; the first-launch poem and the level end
        // raise it to full alpha.
        level.backCover.GetComponent<Image>().color = new Color(0, 0, 0, 0);

        Button("Pause", null, level.GamePause);
        // Continue, Restart and SelectLevel sit under Menu, which starts inactive, so their
        // presses are ignored until the pause shows it.
        level.buttons = Make("Menu", null);
        Button("Continue", level.buttons.transform, level.GameContinue);
        Button("Restart", level.buttons.transform, level.GameRestart);
        Button("SelectLevel", level.buttons.transform, level.GameSelectLv);
        level.buttons.SetActive(false);

        // The board's four buttons work only while HintBoard is active, and MapCancel stays hidden
        // until a map hint is on screen.
        level.hintButton = Button("Hint", null, level.HintPause);
        level.HintBoard = Make("HintBoard", null);
        Button("Path", level.HintBoard.transform, level.IsPath);
        Button("Map", level.HintBoard.transform, level.IsMap);
        Button("Watch", level.HintBoard.transform, level.ShowHint);
        Button("Cancel", level.HintBoard.transform, level.HintCancel);
        level.HintBoard.SetActive(false);
        level.cancelButton = Button("MapCancel", null, level.MapCancel);
        level.cancelButton.SetActive(false);

        Label("AutoSave", "", 0).gameObject.AddComponent<ShowPoems>();
        Label("TiltHint", "tilt the phone to roll the ball", 1).gameObject.AddComponent<autoFade>();
        // Main and LevelSelection each build their own Music object.
        Music();
    }

    static void LevelSelection()
    {
        Label("Record", "", 1).gameObject.AddComponent<ShowRecord>();
        SelectLvManager select = Add<SelectLvManager>("SelectLvManager");
        // Five slots show a window of levels; with level 1 chosen, the tests see pic1 in the
        // middle slot, Slot2, and Slot1 hidden.
        select.levelPics = Sprites("pic");
        select.levelSlots = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            select.levelSlots[i] = Add<Image>("Slot" + i).gameObject;
        }
        select.levelName = new string[12];
        for (int i = 0; i < 12; i++)
        {
            // Index 0 gets 第1关, and so on up to 第12关 for index 11.
            select.levelName[i] = "第" + (i + 1) + "关";
        }
        select.levelNameLabel = Label("LevelName", "", 1).gameObject;
        // In the tests, a drag of 400 across the screen changes the level and one of 50 does not.
        select.touchDistance = 100;
        select.startBt = Button("Start", null, select.enterLevel);
        // The tests find locked levels by this material's name on their slots.
        select.grayScale = new Material { name = "GrayScale" };
        select.lockSlot = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            select.lockSlot[i] = Picture("Lock" + i, false).gameObject;
        }
        select.lockSprite = new Sprite { name = "lock" };
        select.unlockChange = Add<Image>("UnlockChange").gameObject;
        select.unlockChange.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        select.lastLevel = Label("LastLevel", "<", 1).gameObject;
        // A tap at (960, 100) or (120, 100) is about 54 units from one of these arrows, while
        // (540, 100) is 440 units across from both.
        select.lastLevel.transform.position = new Vector2(100, 150);
        select.nextLevel = Label("NextLevel", ">", 1).gameObject;
        select.nextLevel.transform.position = new Vector2(980, 150);
        Music();
    }
}
