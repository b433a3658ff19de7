/*
 * Keeps one object alive across scene loads that holds the chosen level, the highest unlocked
 * level and the per-level best-time texts, and reads and writes a JSON file of string keys and
 * string values under persistentDataPath. Start must run IniData before any LoadData or SaveData,
 * because both read the whole file with File.ReadAllText, which throws if the file is missing.
 * Each save reads, changes one key and rewrites the entire file. Other scripts reach it through
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;//用于序列化与反序列化
using System.IO;


public class GameManager : MonoBehaviour
{
    public int Value { get; set; }
    public static GameManager Instance { get; private set; }

    public int level;
    
    public int levelUnlock;
    public string[] records;
    public bool isUnlocking;

    public string isFirstTime = "True";
    public string jsonPath;

    void Awake()
    {
        
        // The first instance becomes the singleton and outlives scene changes, and any later copy,
        // such as one in a reloaded scene, destroys itself.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        IniData();  //仅开始玩游戏时创建一个文件（这里指的是json文件），用于记录单局信息必备。

        //以下用于从json文件中恢复信息
        isFirstTime = LoadData("FirstTime");
        // A missing FirstTime key reads back as an empty string, handled below.
        LoadRecords();

        //因为直到玩了第一局才会有关是不是第一次玩这款游戏的数据。
        //所以如果没有，那么系统会认为这是第一次玩这款游戏。
        if (isFirstTime == "")
        {
            isFirstTime = "True";
        }
    }

    // Update is called once per frame
    void Update()
    {
        ClampLevel();
    }

    /// <summary>
    /// Runs every frame, so level and levelUnlock outside 1–12 are pulled back before other scripts
    /// use them, for example to index records or maps with level - 1.
    /// </summary>
    public void ClampLevel()
    {
        if(level < 1)
        {
            level = 1;
        }
        else if (level > 12)
        {
            level = 12;
        }

        if(levelUnlock < 1)
        {
            levelUnlock = 1;
        }
        else if (levelUnlock > 12)
        {
            levelUnlock = 12;
        }
    }

    void LoadRecords() //用于从json文件中恢复各局游记录
    {
        // records has the length set on the object, and its slots map to keys RecordsText1,
        // RecordsText2 and so on.
        for(int i = 0; i < records.Length; i++)
        {
            records[i] = LoadData("RecordsText" + (i + 1));
            if (records[i] == "")
            {
                // Placeholder in the same four-field hh:mm:ss:step shape as the time text written
                // when a level ends.
                records[i] = "??:??:??:??";
            }
            

            // LevelUnlock is stored as text, so int.Parse turns it back into a number, and an
            // absent key leaves the current value.
            string unlockLevel = LoadData("LevelUnlock");
            if (unlockLevel != "")
            {
                levelUnlock = int.Parse(unlockLevel);
            }
        }
    }
    /// <summary>
    /// 通过传入tag来索取value的方法
    /// </summary>
    /// <param name="tag">传入的参数</param>
    /// <returns></returns> 返回一个在tag相对应的value,当然没读到数据的话会返回""（空字符串）
    public string LoadData(string tag)
    {
        // An empty string is the "not found" result, and callers test for it instead of null.
        string value = "";
        SaveDataClass savedData = JsonConvert.DeserializeObject<SaveDataClass>
        (File.ReadAllText(Application.persistentDataPath + "/saveData.json"));//使用反序列化读取Json文件中的内容，强制转换为SaveDataClass
        if (savedData.savedData.ContainsKey(tag))
        {
            value = savedData.savedData[tag];
        }
        return value;
    }

    /// <summary>
    /// 保存数据到json文件中
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="content"></param>
    public void SaveData(string tag, string content)
    {
        string filePath = Application.persistentDataPath + "/saveData.json";
        SaveDataClass savedData = JsonConvert.DeserializeObject<SaveDataClass>
        (File.ReadAllText(filePath));//使用反序列化读取Json文件中的内容，强制转换为SaveDataClass
        // The indexer adds the key or overwrites an existing value, so repeated saves to one tag
        // keep only the last content.
        savedData.savedData[tag] = content;
        File.WriteAllText(filePath, JsonConvert.SerializeObject(savedData));//使用序列化，保存数据到json文件，将内容转换为Json格式
    }


    /// <summary>
    /// 存储数据的类的初始化方法，idata即initiative data，初始数据。
    /// </summary>
    public void IniData()
    {
        string filePath = Application.persistentDataPath + "/saveData.json";
        // Runs only when no save file exists, writing an empty dictionary so later reads find
        // valid JSON.
        if (!File.Exists(filePath))
        {
            SaveDataClass savedData = new SaveDataClass();
            File.WriteAllText(filePath, JsonConvert.SerializeObject(savedData));
        }
    }

    /// <summary>
    /// 定义存储数据Class，存储数据. 使用一个字典类型Dictionary<string,string>
    /// </summary>
    public class SaveDataClass
    {
        public Dictionary<string, string> savedData = new Dictionary<string, string>();
    }
}
