/*
 * Shows a level's poem as text that fades in and out, one entry of poemLoaded at a time. Start
 * fills a fixed table of poem lines. Each frame while showLine is set, LoadCurrentPoem picks the
 * table range for LevelManager's level and appends one more line, and Update fades the current
 * entry at half an alpha per second. On a first run there is one entry holding the level 1
 * opening; otherwise LoadTime puts LevelManager's current time first and the poem second. When the
 * last entry fades out, a first run saves FirstTime as False and clears LevelManager's cover,
 * while later runs load the LevelSelection scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShowPoems : MonoBehaviour
{
    /// <summary>
    /// Fixed table of 50 lines; LoadCurrentPoem maps each level to an inclusive range within it.
    /// </summary>
    public string[] poems;
    /// <summary>
    /// Each entry is built up by appending one poem line per frame, each with a trailing newline.
    /// </summary>
    public string[] poemLoaded;
    /// <summary>
    /// shownEntry indexes poemLoaded; openingLine and poemLine count the lines already appended on
    /// the first-run and later-run paths.
    /// </summary>
    int shownEntry, openingLine, poemLine;
    public bool showLine;

    int firstLine, lastLine;
    float alpha;
    string fade;
    /// <summary>
    /// Makes LoadTime run once, since it replaces poemLoaded and would discard lines already
    /// appended.
    /// </summary>
    bool timeIsLoaded;

    void Start()
    {
        LoadPoemsAll();
        shownEntry = 0;
        alpha = 0;
        // isFirstTime is held as the string True or False, not as a bool.
        if (GameManager.Instance.isFirstTime == "True")
        {
            showLine = true;
        }
        else
        {
            showLine = false;
        }
        fade = "FadeIn";
        // A value of -1 for openingLine and poemLine means that LoadCurrentPoem has not yet set up
        // the poem buffer.
        openingLine = -1;
        poemLine = -1;
    }

    void LoadPoemsAll()
    {
        poems = new string[50];
        poems[0] = "打碎和捣烂的区别在于";
        poems[1] = "星光是划过了天际";
        poems[2] = "还是直接淌进了银河里";
        poems[3] = "我瞧见一朵云，像一匹马";
        poems[4] = "我瞧见一朵云，特别像你";
        poems[5] = "后来，天开始下雨";
        poems[6] = "你骑着那匹马走啦";
        poems[7] = "再不曾回来过";
        poems[8] = "她将";
        poems[9] = "在一片茫茫的雪地里";
        poems[10] = "画自己的脚印";
        poems[11] = "为此";
        poems[12] = "她特意把自己";
        poems[13] = "装扮成了春天的样子";
        poems[14] = "这个地方从来没有夜晚";
        poems[15] = "一个孤独的人给自己留下一盏灯";
        poems[16] = "另一个孤独的人害怕躲在黑暗里";
        poems[17] = "然后整座城市就失眠了";
        poems[18] = "一条铁轨铺在城墙上";
        poems[19] = "火车要进城";
        poems[20] = "爬上去";
        poems[21] = "哐当 哐当";
        poems[22] = "再也没有回来过";
        poems[23] = "如同峡谷";
        poems[24] = "把山峰抛给朝阳";
        poems[25] = "把河水留给砂土";
        poems[26] = "如同海洋";
        poems[27] = "把浪花拍在礁石";
        poems[28] = "把冰雪藏在极地";
        poems[29] = "如同荒漠";
        poems[30] = "把苍凉挂上胡杨";
        poems[31] = "把繁华埋进土里";
        poems[32] = "如同你";
        poems[33] = "如同无数人的追逐，";
        poems[34] = "仰望";
        poems[35] = "他生于海洋的某次吞吐";
        poems[36] = "从一堆平凡的泡沫中";
        poems[37] = "漂流到另一束";
        poems[38] = "被遗忘的浪花里";
        poems[39] = "多年以后";
        poems[40] = "他终于寻得了一块石礁";
        poems[41] = "把自己扔上去的时候";
        poems[42] = "太阳刚刚掉进了海里";
        poems[43] = "在云朵上飞";
        poems[44] = "往星星上飞";
        poems[45] = "不幸掉回到水面的";
        poems[46] = "继续扑腾着翅膀";
        poems[47] = "在银河里飞";
        poems[48] = "往天堂上飞";
        poems[49] = "每一条鱼都在逃亡";
    }
    void Update()
    {
        if (showLine)
        {
            // LoadTime must run before LoadCurrentPoem, which writes into poemLoaded[1].
            if (GameManager.Instance.isFirstTime == "False" && !timeIsLoaded)
            {
                LoadTime();
                timeIsLoaded = true;
            }
            LoadCurrentPoem();
            if (fade == "FadeIn")
            {
                // At 0.5 per second, fading in takes two seconds and fading out another two, so
                // each entry is visible for about four seconds.
                alpha += 0.5f * Time.deltaTime;
            }
            else if (fade == "FadeOut")
            {
                alpha -= 0.5f * Time.deltaTime;
            }
            if (alpha >= 1)
            {
                alpha = 1;
                fade = "FadeOut";
            }

            else if (alpha <= 0)
            {
                // Fully faded out: advance to the next entry, or finish when none remain.
                alpha = 0;
                shownEntry += 1;
                // With a single entry on the first run, finishing happens after one fade cycle.
                if (poemLoaded.Length != 0 && shownEntry >= poemLoaded.Length)
                {
                    if (GameManager.Instance.isFirstTime == "True")
                    {
                        shownEntry = 0;
                        alpha = 0;
                        showLine = false;
                        fade = "FadeIn";
                        openingLine = 0;
                        GameManager.Instance.isFirstTime = "False";
                        GameManager.Instance.SaveData("FirstTime", "False");

                        // Sets the cover alpha to 0 and applies it to the cover's Image at once.
                        LevelManager.Instance.alphaCover = 0f;
                        LevelManager.Instance.backCover.GetComponent<Image>().color = new Color(0, 0, 0, LevelManager.Instance.alphaCover);
                    }
                    else
                    {
                        shownEntry = 0;
                        showLine = false;
                        SceneManager.LoadScene("LevelSelection");
                    }
                }
                else
                {
                    fade = "FadeIn";
                }

            }
            // Also runs on the frame that finishes, when alpha is 0, so the text is drawn
            // invisible.
            gameObject.GetComponent<Text>().text = poemLoaded[shownEntry];

            gameObject.GetComponent<Text>().color = new Color(1, 1, 1, alpha);
        }
    }

    /// <summary>
    /// Called every frame while showing. The first call only prepares state, and each later call
    /// appends the next line of the range until all are added, so a range of n lines is complete
    /// after n + 1 calls.
    /// </summary>
    void LoadCurrentPoem()
    {
        // firstLine and lastLine are inclusive indices into poems. For case 4, lines 14 to 17 are
        // used. Level 1 uses a different range on the first run.
        switch (LevelManager.Instance.level)
        {
            case 1:
                if (GameManager.Instance.isFirstTime == "True")
                {
                    firstLine = 0; lastLine = 2;
                }
                else
                {
                    firstLine = 3; lastLine = 7;
                }
                break;
            case 2:
                firstLine = 8; lastLine = 10;
                break;
            case 3:
                firstLine = 11; lastLine = 13;
                break;
            case 4:
                firstLine = 14; lastLine = 17;
                break;
            case 5:
                firstLine = 18; lastLine = 22;
                break;
            case 6:
                firstLine = 23; lastLine = 25;
                break;
            case 7:
                firstLine = 26; lastLine = 28;
                break;
            case 8:
                firstLine = 29; lastLine = 31;
                break;
            case 9:
                firstLine = 32; lastLine = 34;
                break;
            case 10:
                firstLine = 35; lastLine = 38;
                break;
            case 11:
                firstLine = 39; lastLine = 42;
                break;
            case 12:
                firstLine = 43; lastLine = 46;
                break;
            case 13:
                firstLine = 47; lastLine = 49;
                break;
        }

        // The range above comes from LevelManager's level, while this first-run check reads
        // GameManager's level.
        if (GameManager.Instance.isFirstTime == "True" && GameManager.Instance.level == 1)
        {
            if (openingLine == -1)
            {
                // A single entry; concatenating onto its initial null yields just the appended
                // text.
                poemLoaded = new string[1];
                openingLine = 0;

            }
            else if (openingLine <= lastLine - firstLine)
            {
                poemLoaded[0] = poemLoaded[0] + poems[firstLine + openingLine] + "\n";
                openingLine += 1;
            }
        }
        else if (GameManager.Instance.isFirstTime == "False")
        {
            if (poemLine == -1)
            {
                poemLine = 0;

            }
            else if (poemLine <= lastLine - firstLine)
            {

                // Relies on LoadTime having already made poemLoaded two entries long.
                poemLoaded[1] = poemLoaded[1] + poems[firstLine + poemLine] + "\n";
                Debug.Log(poems[firstLine + poemLine]);
                poemLine += 1;
            }
        }
    }
    /// <summary>
    /// Replaces poemLoaded with two entries: LevelManager's time string first, then a null slot
    /// that LoadCurrentPoem fills with the poem.
    /// </summary>
    void LoadTime()
    {
        poemLoaded = new string[2];
        poemLoaded[0] = LevelManager.Instance.currentTime;

    }
}
