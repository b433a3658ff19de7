/*
 * Runs the level-selection screen. Each frame it draws a five-slot carousel of level pictures
 * centred on GameManager.Instance.level, lets swipes or taps near the side arrows step that level,
 * and grays out and padlocks levels above GameManager.Instance.levelUnlock. While an unlock is in
 * progress, input is skipped and the next level's picture fades in instead. When that fade
 * finishes, the raised unlock count is saved through GameManager.SaveData. The level and unlock
 * values live on GameManager, and this class reads and writes them there, keeping only its own
 * copy of the unlocking flag.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class SelectLvManager : MonoBehaviour
{
    public static SelectLvManager Instance { get; private set; }
    public int Value { get; set; }
    /// <summary>
    /// Indexed by level minus one, so entry 0 is level 1's picture; LevelChange reads up to index
    /// level + 1 and UnlockingNext reads index levelUnlock.
    /// </summary>
    public Sprite[] levelPics;
    /// <summary>
    /// Five carousel slots, left to right showing levels level - 2 through level + 2, so slot 2 is
    /// the selected level.
    /// </summary>
    public GameObject[] levelSlots;
    public string[] levelName;
    public GameObject levelNameLabel;
    /// <summary>
    /// Minimum horizontal distance between press and release, in the same pixel units as
    /// Input.mousePosition, for a swipe to count.
    /// </summary>
    public float touchDistance;
    /// <summary>
    /// Sentinel held by mouseDownX and mouseUpX while no press or release has been recorded.
    /// </summary>
    float mouseXDefault = -100;


    public GameObject startBt;

    public Material grayScale;
    /// <summary>
    /// Three padlock images; matching the indices used in LevelChange and LevelUnlock, lockSlot[k]
    /// goes with levelSlots[k + 1], so levelSlots[0] and levelSlots[4] are only ever grayed.
    /// </summary>
    public GameObject[] lockSlot;
    public Sprite lockSprite;

    /// <summary>
    /// Local copy of GameManager's flag; while it is true, Update plays the unlock fade instead of
    /// reading level-switch input.
    /// </summary>
    public bool isUnlocking;
    public GameObject unlockChange;
    /// <summary>
    /// Opacity of the unlock overlay, raised by UnlockingNext from 0 to 1 and set back to 0 when
    /// the unlock completes.
    /// </summary>
    float alpha;

    /// <summary>
    /// Side arrows; only their transform x is read, as the centre of a 200 px tap zone in
    /// LevelSwitch.
    /// </summary>
    public GameObject lastLevel;
    public GameObject nextLevel;
    float mouseDownX = 0, mouseUpX = 0;

    /// <summary>
    /// Keeps one instance: the first to wake becomes Instance and any later copy destroys its whole
    /// GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Read once here; within this class only UnlockingNext changes it afterwards.
        isUnlocking = GameManager.Instance.isUnlocking;
        mouseDownX = mouseXDefault;
        mouseUpX = mouseXDefault;
    }

    void Update()
    {
        // LevelChange runs before LevelSwitch, so pictures follow an input change on the next
        // frame, while LevelUnlock below already applies the new level's gray and padlock state in
        // this frame.
        LevelChange();
        if (!isUnlocking)
        {
            LevelSwitch();
        }
        else
        {
            UnlockingNext();
        }
        // Must follow LevelChange: both set lockSlot visibility, and the later call decides what
        // is shown.
        LevelUnlock();
        ShowRecords();
    }

    /// <summary>
    /// Fills the carousel so that slot k shows levelPics[level - 3 + k]. Slots with no level are
    /// hidden near the ends; for example, level 2 hides slot 0 and puts pictures 0 to 3 in slots 1
    /// to 4. Only levels 1, 2, 11 and 12 are special-cased, so level 10 takes the default branch
    /// and reads levelPics[11].
    /// </summary>
    void LevelChange()
    {
        int level = GameManager.Instance.level;
        // levelName and levelPics are indexed from level - 1, so level must stay within 1..12;
        // LevelSwitch keeps it there.
        levelNameLabel.GetComponent<Text>().text = levelName[level - 1];
        switch (level)
        {
            // Level 1 has nothing to its left, so slots 0 and 1 are hidden along with slot 1's
            // padlock, lockSlot[0].
            case 1:
                levelSlots[0].GetComponent<Image>().enabled = false;
                levelSlots[1].GetComponent<Image>().enabled = false;
                levelSlots[2].GetComponent<Image>().enabled = true;
                levelSlots[3].GetComponent<Image>().enabled = true;
                levelSlots[4].GetComponent<Image>().enabled = true;
                lockSlot[0].GetComponent<Image>().enabled = false;
                levelSlots[2].GetComponent<Image>().sprite = levelPics[level - 1];
                levelSlots[3].GetComponent<Image>().sprite = levelPics[level];
                levelSlots[4].GetComponent<Image>().sprite = levelPics[level + 1];
                break;
            case 2:
                levelSlots[0].GetComponent<Image>().enabled = false;
                levelSlots[1].GetComponent<Image>().enabled = true;
                levelSlots[2].GetComponent<Image>().enabled = true;
                levelSlots[3].GetComponent<Image>().enabled = true;
                levelSlots[4].GetComponent<Image>().enabled = true;
                levelSlots[1].GetComponent<Image>().sprite = levelPics[level - 2];
                levelSlots[2].GetComponent<Image>().sprite = levelPics[level - 1];
                levelSlots[3].GetComponent<Image>().sprite = levelPics[level];
                levelSlots[4].GetComponent<Image>().sprite = levelPics[level + 1];
                break;
            // Level 11 has only one level after it, so slot 4 is hidden; no padlock belongs to
            // that slot.
            case 11:
                levelSlots[0].GetComponent<Image>().enabled = true;
                levelSlots[1].GetComponent<Image>().enabled = true;
                levelSlots[2].GetComponent<Image>().enabled = true;
                levelSlots[3].GetComponent<Image>().enabled = true;
                levelSlots[4].GetComponent<Image>().enabled = false;
                levelSlots[0].GetComponent<Image>().sprite = levelPics[level - 3];
                levelSlots[1].GetComponent<Image>().sprite = levelPics[level - 2];
                levelSlots[2].GetComponent<Image>().sprite = levelPics[level - 1];
                levelSlots[3].GetComponent<Image>().sprite = levelPics[level];
                break;
            // Level 12 hides slots 3 and 4 and slot 3's padlock, lockSlot[2].
            case 12:
                levelSlots[0].GetComponent<Image>().enabled = true;
                levelSlots[1].GetComponent<Image>().enabled = true;
                levelSlots[2].GetComponent<Image>().enabled = true;
                levelSlots[3].GetComponent<Image>().enabled = false;
                levelSlots[4].GetComponent<Image>().enabled = false;
                levelSlots[0].GetComponent<Image>().sprite = levelPics[level - 3];
                levelSlots[1].GetComponent<Image>().sprite = levelPics[level - 2];
                levelSlots[2].GetComponent<Image>().sprite = levelPics[level - 1];
                lockSlot[2].GetComponent<Image>().enabled = false;
                break;
            default:
                levelSlots[0].GetComponent<Image>().enabled = true;
                levelSlots[1].GetComponent<Image>().enabled = true;
                levelSlots[2].GetComponent<Image>().enabled = true;
                levelSlots[3].GetComponent<Image>().enabled = true;
                levelSlots[4].GetComponent<Image>().enabled = true;
                levelSlots[0].GetComponent<Image>().sprite = levelPics[level - 3];
                levelSlots[1].GetComponent<Image>().sprite = levelPics[level - 2];
                levelSlots[2].GetComponent<Image>().sprite = levelPics[level - 1];
                levelSlots[3].GetComponent<Image>().sprite = levelPics[level];
                levelSlots[4].GetComponent<Image>().sprite = levelPics[level + 1];
                break;
        }
        // The arrow labels are dimmed to 30% opacity at either end. Both labels are looked up by
        // name each frame, so objects named LastLevel and NextLevel with Text components must
        // exist in the scene.
        if (level == 1)
        {
            GameObject.Find("LastLevel").GetComponent<Text>().color = new Color(1, 1, 1, 0.3f);
        }
        else if (level == 12)
        {
            GameObject.Find("NextLevel").GetComponent<Text>().color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            GameObject.Find("LastLevel").GetComponent<Text>().color = new Color(1, 1, 1, 1);
            GameObject.Find("NextLevel").GetComponent<Text>().color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Reads level-changing input. Above y = 300 screen pixels, a press followed by a release forms
    /// a swipe; below it, a single press near an arrow steps the level. Each call changes level by
    /// at most one, and ClampLevel runs afterwards on either path.
    /// </summary>
    void LevelSwitch()
    {

        if (Input.mousePosition.y >= 300)
        {
            // mouseXDefault (-100) means "not yet recorded". A press or release landing exactly
            // on x = -100 would look unrecorded.
            if (Input.GetMouseButtonDown(0) && mouseDownX == mouseXDefault)
            {
                mouseDownX = Input.mousePosition.x;
            }
            // A release is only recorded once a press is recorded, so a press stays pending until
            // a release also lands in this upper area.
            if (Input.GetMouseButtonUp(0) && mouseUpX == mouseXDefault && mouseDownX != mouseXDefault)
            {
                mouseUpX = Input.mousePosition.x;
            }

            if (mouseDownX != mouseXDefault && mouseUpX != mouseXDefault)
            {
                // Dragging right gives a negative difference and goes back a level; dragging left
                // goes forward. Example with touchDistance 100: press at 500 and release at 320
                // give 180 ≥ 100, so level rises by one, while press at 500 and release at 450
                // give 50 and change nothing.
                if (mouseDownX - mouseUpX <= -touchDistance)
                {
                    GameManager.Instance.level -= 1;
                }
                else if (mouseDownX - mouseUpX >= touchDistance)
                {
                    GameManager.Instance.level += 1;
                }
                // Both positions are cleared whether or not the swipe was long enough, so the next
                // gesture starts fresh.
                mouseDownX = mouseXDefault;
                mouseUpX = mouseXDefault;
            }
        }
        else
        {
            //点击侧边按钮切换
            if (Input.GetMouseButtonDown(0) && Mathf.Abs(Input.mousePosition.x - nextLevel.transform.position.x) <= 200)
            {
                // The next arrow is tested first, so a press within 200 px horizontally of both
                // arrows moves forward; only x is compared, so any press height below 300
                // qualifies.
                GameManager.Instance.level += 1;
            }
            else if (Input.GetMouseButtonDown(0) && Mathf.Abs(Input.mousePosition.x - lastLevel.transform.position.x) <= 200)
            {
                GameManager.Instance.level -= 1;
            }
        }
        GameManager.Instance.ClampLevel();
    }

    /// <summary>
    /// Grays and padlocks the slots whose levels are above levelUnlock, and hides the start
    /// button's image when the selected level is itself locked. With unlockInterval = level -
    /// levelUnlock, slot k is locked when k &gt; 2 - unlockInterval. For example, level 7 with
    /// levelUnlock 6 gives 1, so slots 2 to 4 are gray and lockSlot 1 and 2 show.
    /// </summary>
    void LevelUnlock()
    {
        int level = GameManager.Instance.level;
        int unlockLv = GameManager.Instance.levelUnlock;
        // Only the Image's enabled flag is changed here.
        if (level > unlockLv)
        {
            startBt.GetComponent<Image>().enabled = false;
        }
        else
        {
            startBt.GetComponent<Image>().enabled = true;
        }
        int unlockInterval = level - unlockLv;

        // At -2 or below, every slot's level is at or below levelUnlock; a null material returns
        // the Image to its default rendering.
        if (unlockInterval <= -2)
        {
            levelSlots[0].GetComponent<Image>().material = null;
            levelSlots[1].GetComponent<Image>().material = null;
            levelSlots[2].GetComponent<Image>().material = null;
            levelSlots[3].GetComponent<Image>().material = null;
            levelSlots[4].GetComponent<Image>().material = null;
            lockSlot[0].GetComponent<Image>().enabled = false;
            lockSlot[1].GetComponent<Image>().enabled = false;
            lockSlot[2].GetComponent<Image>().enabled = false;

        }
        else if (unlockInterval == -1)
        {

            levelSlots[0].GetComponent<Image>().material = null;
            levelSlots[1].GetComponent<Image>().material = null;
            levelSlots[2].GetComponent<Image>().material = null;
            levelSlots[3].GetComponent<Image>().material = null;
            levelSlots[4].GetComponent<Image>().material = grayScale;
            lockSlot[0].GetComponent<Image>().enabled = false;
            lockSlot[1].GetComponent<Image>().enabled = false;
            lockSlot[2].GetComponent<Image>().enabled = false;
        }
        else if (unlockInterval == 0)
        {
            levelSlots[0].GetComponent<Image>().material = null;
            levelSlots[1].GetComponent<Image>().material = null;
            levelSlots[2].GetComponent<Image>().material = null;
            levelSlots[3].GetComponent<Image>().material = grayScale;
            levelSlots[4].GetComponent<Image>().material = grayScale;
            lockSlot[0].GetComponent<Image>().enabled = false;
            lockSlot[1].GetComponent<Image>().enabled = false;
            lockSlot[2].GetComponent<Image>().enabled = true;
            lockSlot[2].GetComponent<Image>().sprite = lockSprite;
        }
        else if (unlockInterval == 1)
        {
            levelSlots[0].GetComponent<Image>().material = null;
            levelSlots[1].GetComponent<Image>().material = null;

            levelSlots[2].GetComponent<Image>().material = grayScale;
            levelSlots[3].GetComponent<Image>().material = grayScale;
            levelSlots[4].GetComponent<Image>().material = grayScale;
            lockSlot[0].GetComponent<Image>().enabled = false;
            lockSlot[1].GetComponent<Image>().enabled = true;
            lockSlot[1].GetComponent<Image>().sprite = lockSprite;
            lockSlot[2].GetComponent<Image>().enabled = true;
            lockSlot[2].GetComponent<Image>().sprite = lockSprite;
        }

        else if (unlockInterval == 2)
        {
            levelSlots[0].GetComponent<Image>().material = null;
            levelSlots[1].GetComponent<Image>().material = grayScale;
            levelSlots[2].GetComponent<Image>().material = grayScale;
            levelSlots[3].GetComponent<Image>().material = grayScale;
            levelSlots[4].GetComponent<Image>().material = grayScale;
            lockSlot[0].GetComponent<Image>().enabled = true;
            lockSlot[1].GetComponent<Image>().enabled = true;
            lockSlot[2].GetComponent<Image>().enabled = true;
            lockSlot[0].GetComponent<Image>().sprite = lockSprite;
            lockSlot[1].GetComponent<Image>().sprite = lockSprite;
            lockSlot[2].GetComponent<Image>().sprite = lockSprite;
        }
        else if (unlockInterval > 2)
        {
            // Above 2, even the leftmost slot is locked, so all five are gray and all three
            // padlocks show.
            levelSlots[0].GetComponent<Image>().material = grayScale;
            levelSlots[1].GetComponent<Image>().material = grayScale;
            levelSlots[2].GetComponent<Image>().material = grayScale;
            levelSlots[3].GetComponent<Image>().material = grayScale;
            levelSlots[4].GetComponent<Image>().material = grayScale;
            lockSlot[0].GetComponent<Image>().enabled = true;
            lockSlot[1].GetComponent<Image>().enabled = true;
            lockSlot[2].GetComponent<Image>().enabled = true;
            lockSlot[0].GetComponent<Image>().sprite = lockSprite;
            lockSlot[1].GetComponent<Image>().sprite = lockSprite;
            lockSlot[2].GetComponent<Image>().sprite = lockSprite;
        }
        // At level 12, slot 3 is hidden by LevelChange, so its padlock is hidden again after the
        // branches above may have enabled it.
        if (level == 12)
        {
            lockSlot[2].GetComponent<Image>().enabled = false;
        }

    }
    void ShowRecords()
    {
    }

    /// <summary>
    /// Loads the scene named Loading; the selected level stays in GameManager.Instance.level.
    /// </summary>
    public void enterLevel()
    {
        SceneManager.LoadScene("Loading");
    }
    /// <summary>
    /// Fades levelPics[levelUnlock], the picture of the first locked level, over unlockChange at 2
    /// alpha per second, which takes about half a second. On completion it raises levelUnlock,
    /// saves it, hides the overlay and clears both unlocking flags, so Update returns to
    /// LevelSwitch on the next frame.
    /// </summary>
    void UnlockingNext()
    {
        alpha += 2 * Time.deltaTime;
        unlockChange.GetComponent<Image>().sprite = levelPics[GameManager.Instance.levelUnlock];
        unlockChange.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
        if (alpha >= 1)
        {
            alpha = 0;
            GameManager.Instance.levelUnlock += 1;
            // Saved after the increment, so the stored string is the new count.
            GameManager.Instance.SaveData("LevelUnlock", GameManager.Instance.levelUnlock.ToString());
            unlockChange.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
            GameManager.Instance.isUnlocking = false;
            isUnlocking = false;
        }

    }
}
