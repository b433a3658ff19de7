/*
 * Runs one level scene, with a singleton that other scripts check (for example for isEnding). Each
 * physics step it copies the level number from GameManager, spawns that level's prefab if absent,
 * and while unpaused tilts gravity by the accelerometer, counts time, fades the hint path and
 * autosaves the block's position. Once isEnding is set it stops the timer, stores a best time and
 * fades to black. UI buttons drive pausing and a hint flow in which a one-second countdown (ADCD)
 * opens either a full map image or the level's "Key" path sprite. Saved data goes through
 * GameManager's string key store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    public int Value { get; set; }
    public static LevelManager Instance { get; private set; }
    public GameObject player;

    [Header("重力")]
    [Tooltip("-无穷到+无穷")]
    public float g;

    [Header("摩擦力")]
    [Tooltip("0到+无穷")]
    public float friction;

    float time;
    public Text currentT;
    public Text bestT;

    public int level;
    public GameObject[] levels;

    public bool isPaused;

    public Vector2 oriPosition;

    public GameObject buttons;
    //提醒用按钮相关
    public float ADCD; //广告提示CD条件，为1时才能使用

    public bool ADMapViewed;//当前已经看过整个提示图片了
    public bool ADPathExisted;//路径存在，当前正在播放中

    public int second;
    public int min;
    public int hour;

    public float loadX;
    public float loadY;
    private float alpha = 1;

    public float alphaCover;

    public Sprite[] maps;
    public GameObject showMap;

    SpriteRenderer path;
    GameObject levelPrefab;
    public bool isEnding;
    public GameObject backCover;
    Animator endPoint;

    float autoCount;//自动保存计时器
    public float autoCountMax;//自动保存计时器最大值
    public bool isSaving;

    float record;

    public string currentTime;

    public GameObject HintBoard;

    public bool isPath; //用于判断是不是选择了“轨迹显示”
    
    //穿山甲声音管理
    public GameObject CSJCtrl;
    public GameObject seeWithoutAD;
    public GameObject seeWithAD;
    public GameObject cancelButton;

    public bool ADCDCount; //用于判断是不是要启动广告提示CD计数条件

    public GameObject hintButton;

    void Awake()
    {
        // Unlike GameManager, this singleton does not survive scene loads.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // On a first play the black cover starts opaque; otherwise it starts clear so Endlevel can
        // fade it in from zero.
        if(GameManager.Instance.isFirstTime == "True")
        {
            alphaCover = 1;
            backCover.GetComponent<Image>().color = new Color(0, 0, 0, alphaCover);
        }

        else
        {
            alphaCover = 0;
        }

        ADCD = 1;
        // The first autosave waits a full autoCountMax seconds.
        autoCount = autoCountMax;
        alpha = 1;
        time = 0;
        second = 0;
        min = 0;
        hour = 0;
        ADMapViewed = false;

        if(GameManager.Instance.isFirstTime == "True")
        {
            if(level == 1)
            {
                StartLevel();
            }
            
        }
    }

    private void FixedUpdate()
    {
        // Copied every step, so a level chosen in GameManager takes effect here without a direct
        // call.
        level = GameManager.Instance.level;
        
        if (!isPaused && !isEnding)
        {
            SetRigid();
            TimeCount();
            FadePath();
            autoSave();
        }

        else if (isEnding)
        {
            // The timer stops once isEnding is set, so the total time Endlevel stores stays the
            // same on each step.
            Endlevel();
        }

        // These two run while paused as well, so the level is spawned and the hint button is
        // updated even before play resumes.
        PathButtonCtrl();
        SetLevel();
    }

    private void Update()
    {
        ShowHintCount();
    }

    void SetLevel()
    {
        // level 0 spawns nothing; otherwise levels[level - 1] is the prefab, matched by Unity's
        // "(Clone)" suffix so it is instantiated only once.
        if(level != 0)
        {
            if (GameObject.Find(levels[level - 1].name + "(Clone)") == null)
            {
                Instantiate(levels[level - 1],transform);
                // The prefab's block position becomes the restart point before any saved position
                // moves it.
                oriPosition = GameObject.Find("主体方块").transform.position;

                string Px = GameManager.Instance.LoadData("PXLv" + level);
                string Py = GameManager.Instance.LoadData("PYLv" + level);
                if (Px == "")
                {
                    loadX = oriPosition.x;
                }
                else
                {
                    // A saved X from autosave or level end overrides the spawn point, and
                    // float.Parse reads the text written by float.ToString.
                    loadX = float.Parse(Px);
                }

                if (Py == "")
                {
                    loadY = oriPosition.y;
                }
                else
                {
                    loadY = float.Parse(Py);
                }

                GameObject.Find("主体方块").transform.position = new Vector2(loadX, loadY);

            }
        }

        
    }

    void SetRigid()
    {
        player.GetComponent<Rigidbody2D>().drag = friction;

        // Gravity follows the device tilt scaled by g, so a negative g reverses the pull.
        Physics2D.gravity = new Vector2(Input.acceleration.x * g, Input.acceleration.y * g);
    }

    void TimeCount()
    {
        time++;

        // time counts physics steps. In FixedUpdate Time.deltaTime is the fixed step, for example
        // 0.02, so 1/0.02 = 50 steps make one second and the last field runs 00–49.
        if(time >= 1/Time.deltaTime)
        {
            second++;
            time = 0;
        }

        if(second >= 60)
        {
            second = 0;
            min += 1;
        }

        if (min >= 60)
        {
            min = 0;
            hour++;
        }

        string hourText = "00";
        string minText = "00";
        string secondText = "00";
        string timeText = "00";

        if (second < 10)
        {
            secondText = "0" + second.ToString();
        }
        else
        {
            secondText = second.ToString();
        }

        if (min < 10)
        {
            minText = "0" + min.ToString();
        }
        else
        {
            minText = min.ToString();
        }

        if (hour < 10)
        {
            hourText = "0" + hour.ToString();
        }
        else
        {
            hourText = hour.ToString();
        }

        if (time < 10)
        {
            timeText = "0" + time.ToString();
        }
        else
        {
            timeText = time.ToString();
        }

        // Example: 1 minute, 5 seconds and 7 steps gives "00:01:05:07".
        currentTime = hourText + ":" + minText + ":" + secondText + ":" + timeText;
        currentT.text = currentTime;
    }

    public void PathButtonCtrl()
    {
        // The hint button hides while a path is showing and returns once FadePath clears
        // ADPathExisted.
        if (ADPathExisted)
        {
            hintButton.SetActive(false);
        }

        else
        {
            hintButton.SetActive(true);
        }

    }


    public void GameRestart()
    {
        GameObject.Find("主体方块").transform.position = oriPosition;
        buttons.SetActive(false);
        isPaused = false;

        time = 0;
        second = 0;
        min = 0;
        hour = 0;

    }

    public void GamePause()
    {
        buttons.SetActive(true);
        isPaused = true;
        
    }

    public void HintPause()
    {
        ADCDCount = false;

        // If the map was already seen in map mode it reopens with no new countdown; if a path is
        // already playing in path mode nothing happens; otherwise the hint board opens, unless the
        // map image is already on screen.
        if (ADMapViewed && !isPath)
        {
            MapShow();
        }

        else if (ADPathExisted && isPath)
        {
            
        }

        else
        {
            if(!showMap.GetComponent<Image>().isActiveAndEnabled)
            {
                HintBoard.SetActive(true);
                isPaused = true;
            }
            
        }
           
    }

    public void HintCancel()
    {
        HintBoard.SetActive(false);
        isPaused = false;
        cancelButton.SetActive(false);
        ADCDCount = false;

        // Restores full opacity so the next path shown starts opaque.
        if (isPath)
        {
            alpha = 1;
        }
    }

    public void IsPath()
    {
        isPath = true;
    }

    public void IsMap()
    {
        isPath = false;
    }

    public void GameContinue()
    {
        buttons.SetActive(false);
        isPaused = false;
    }

    public void GameSelectLv()
    {
        SceneManager.LoadScene("LevelSelection");
        isPaused = false;
    }

    public void ShowHint()  //广告提示的本质
    {
        // Closes the board and unpauses, then arms the countdown that ShowHintCount runs each
        // frame.
        HintCancel();
        ADCDCount = true;
    }

    public void ShowHintCount()
    {
        if (ADCDCount)
        {
            // ADCD starts at 1, so the hint appears about one second later. While ADCDCount stays
            // true, ShowPath or MapShow is called again every frame after that.
            ADCD -= Time.deltaTime;
            if (ADCD <= 0)
            {
                ADCD = 0;

                if (isPath)
                {
                    ShowPath();
                }
                else
                {
                    MapShow();
                }
            }
        }


        else if (!ADCDCount)
        {
            // Disarming resets the countdown to a full second for the next request.
            ADCD = 1;
        }
    }

    public void MapShow()
    {
        isPaused = true;
        showMap.GetComponent<Image>().enabled = true;
        // maps is indexed by level - 1, so its sprites must follow level order.
        showMap.GetComponent<Image>().sprite = maps[GameManager.Instance.level - 1];
        if (!isPath)
        {
            cancelButton.SetActive(true);
        }

    }

    public void MapCancel()
    {
        cancelButton.SetActive(false);
        showMap.GetComponent<Image>().enabled = false;
        isPaused = false;

        // Marks the map as seen so HintPause can reopen it directly.
        ADMapViewed = true;
        ADCDCount = false;
    }

    public void ShowPath()
    {
        // Expects the level prefab to be named "level" plus its number, with a child named "Key"
        // holding the path sprite.
        levelPrefab = GameObject.Find("level" + GameManager.Instance.level + "(Clone)");
        path = levelPrefab.transform.Find("Key").GetComponent<SpriteRenderer>();
        // Enabling only while hidden keeps repeated calls from the countdown from setting the flag
        // again.
        if (!path.enabled)
        {
            path.enabled = true;
            ADPathExisted = true;
        }

    }

    void FadePath()
    {
        levelPrefab = GameObject.Find("level" + GameManager.Instance.level + "(Clone)");
        if(levelPrefab != null)
        {
            path = levelPrefab.transform.Find("Key").GetComponent<SpriteRenderer>();
            if (path.enabled)
            {
                if (alpha > 0)
                {
                    // Runs in FixedUpdate at 0.05 alpha per second, so a full path fades out in
                    // about 20 seconds. It then hides itself and clears the path and countdown
                    // flags.
                    alpha -= 0.05f * Time.deltaTime;
                }

                else if (alpha <= 0)
                {
                    alpha = 0;
                    path.enabled = false;
                    ADPathExisted = false;
                    ADCDCount = false;
                }

            }
            
            path.color = new Color(1, 1, 1, alpha);
        }
    }

    void StartLevel()
    {
        GameObject.Find("AutoSave").GetComponent<ShowPoems>().showLine = true;
    }

    void Endlevel()
    {
        levelPrefab = GameObject.Find("level" + level + "(Clone)");
        if (levelPrefab != null)
        {
            endPoint = levelPrefab.transform.Find("终点").GetComponent<Animator>();
            endPoint.enabled = true;

            // Records{level} keeps the best total as a step count, and RecordsText{level} keeps
            // the matching display text.
            string savedRecord = GameManager.Instance.LoadData("Records" + level);

            if (savedRecord == "")
            {
                record = 0;
            }

            else
            {
                record = float.Parse(savedRecord);
            }
            
            // The record is the run's whole time in physics steps, so a lower count is faster.
            float total = ((hour * 60 + min) * 60 + second) / Time.deltaTime + time;
            // A missing record reads as 0 and counts as "no record", so any time beats it. Example
            // at 0.02 s steps: 0:01:05 plus 12 steps gives 65/0.02 + 12 = 3262.
            if (record == 0 || total < record)
            {
                GameManager.Instance.SaveData("Records" + level, total.ToString());
                GameManager.Instance.SaveData("RecordsText" + level, currentTime);
                bestT.text = currentTime;
                GameManager.Instance.records[level - 1] = currentTime;
            }


            if (endPoint.enabled)
            {
                // Adds about one alpha per second, so the fade to black takes about a second of
                // steps.
                alphaCover += 1f * Time.deltaTime;
                backCover.GetComponent<Image>().color = new Color(0, 0, 0, alphaCover);

                if (alphaCover >= 1)
                {
                    // Saving the spawn point as the level's position makes the next visit start
                    // from the beginning instead of the last autosave.
                    GameManager.Instance.SaveData("PXLv" + level, oriPosition.x.ToString());
                    GameManager.Instance.SaveData("PYLv" + level, oriPosition.y.ToString());

                    // Only finishing the highest unlocked level flags a new unlock, while a level is
                    // left to unlock.
                    if (GameManager.Instance.level == GameManager.Instance.levelUnlock && GameManager.Instance.levelUnlock < 12)
                    {
                        GameManager.Instance.isUnlocking = true;
                    }

                    // The same flag that StartLevel sets on the ShowPoems component of the
                    // "AutoSave" object.
                    GameObject.Find("AutoSave").GetComponent<ShowPoems>().showLine = true;
                }
            }

        }

    }

    void autoSave()
    {
        if (GameObject.Find("主体方块") != null)
        {
            autoCount -= Time.deltaTime;
            // Each autoCountMax seconds of unpaused play, the block's current position is written
            // to the level's PXLv and PYLv keys that SetLevel reads back.
            if (autoCount <= 0)
            {
                GameManager.Instance.SaveData("PXLv" + level, GameObject.Find("主体方块").transform.position.x.ToString());
                GameManager.Instance.SaveData("PYLv" + level, GameObject.Find("主体方块").transform.position.y.ToString());

                autoCount = autoCountMax;
                isSaving = true;
            }
        }

    }
}
