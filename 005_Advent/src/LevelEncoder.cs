/*
 * Runs an in-editor level authoring screen. It lists the .txt level files under pathToLevels,
 * parses one into fileLevelData, and shows one set at a time as prefab instances under bounds,
 * with the set's difficulty frequencies on three sliders. The Next and Back methods wrap around
 * the file and set indices. Every switch goes through ClearLevel, which destroys the placed
 * objects and resets the set name and frequencies. Saving copies the scene back into fileLevelData
 * by set name, then SaveDataToFile rewrites the whole file as Set, -Freq and -LONS lines and
 * refreshes the file list.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEncoder : MonoBehaviour
{
    public TMP_InputField fileNameText;
    public TMP_InputField setNameText;
    /// <summary>
    /// Project-relative folder read and written through System.IO; every *.txt file in it is
    /// treated as a level file.
    /// </summary>
    public string pathToLevels = "Assets/Ski Game/Resources/SkiGameLevels";
    /// <summary>
    /// Parent for placed objects; their local positions are the notation coordinates, with y
    /// negated.
    /// </summary>
    public Transform bounds;
    public GameObject confirmNewFileScreen;
    public TextMeshProUGUI newFileName;
    public string fileName;
    public string setName;
    //DifficultyFrequencies
    public Slider easyFrequencySlider;
    public Slider mediumFrequencySlider;
    public Slider hardFrequencySlider;

    /// <summary>
    /// Working frequencies for the shown set, 0..1 as stored in LevelSet; ClearLevel resets them to
    /// 1.
    /// </summary>
    private float setFrequencyEasy;
    private float setFrequencyMedium;
    private float setFrequencyHard;

    [SerializeField]
    private LevelDataManager.LevelData fileLevelData;

    string[] textFiles;
    /// <summary>
    /// Stays -1 until a file is shown, so the first NextFile lands on index 0.
    /// </summary>
    int fileIndex = -1;
    int setIndex;

    [Header("GameObjects")]
    public GameObject tree;
    public GameObject rock;
    public GameObject snowman;
    public GameObject santahat;
    public GameObject present;
    public GameObject snowflake;
    public GameObject heart;

    void Start()
    {
        confirmNewFileScreen.SetActive(false);
        fileName = fileNameText.text;
        setName = setNameText.text;
        LoadTextFiles();
    }

    public void LoadTextFiles()
    {
        // Also rerun after saves. An empty folder only logs a message, and NextFile and BackFile
        // then return without showing anything.
        textFiles = Directory.GetFiles(pathToLevels, "*.txt");
        if(textFiles.Length == 0)
        {
            Debug.Log("No Files");
        }
    }

    void ShowFile()
    {
        fileName = Path.GetFileNameWithoutExtension(textFiles[fileIndex]);
        Debug.Log(fileName);
        fileNameText.text = fileName;
        // Replaces the in-memory data with the file's contents; unsaved edits to the previous file
        // are lost.
        fileLevelData = LevelDataManager.ParseFile(File.ReadAllText(textFiles[fileIndex]));
        setIndex = 0;
        ShowSet();
    }

    public void NextFile()
    {
        ClearLevel();
        if (textFiles.Length == 0) return;
        fileIndex = (fileIndex + 1) % textFiles.Length;
        ShowFile();
    }

    public void BackFile()
    {
        ClearLevel();
        if (textFiles.Length == 0) return;
        // Adding Length keeps the value non-negative before %, so index 0 steps back to the last
        // file.
        fileIndex = (fileIndex - 1 + textFiles.Length) % textFiles.Length;
        ShowFile();
    }

    public void ShowSet()
    {
        // Cleared first so objects from the previous set never mix with this one; this also blanks
        // setName until the set's own name is read below.
        ClearLevel();
        // A file with no sets leaves the view blank with setName empty, so SaveCurrentSetToData
        // does nothing until a name is entered.
        if (fileLevelData.sets.Count == 0) return;
        //PlaceObject Difficulty Frequencies
        setFrequencyEasy = fileLevelData.sets[setIndex].frequencyEasy;
        setFrequencyMedium = fileLevelData.sets[setIndex].frequencyMedium;
        setFrequencyHard = fileLevelData.sets[setIndex].frequencyHard;

        //Display Difficulty Frequencies
        SetSliderFrequencies();

        setName = fileLevelData.sets[setIndex].name;
        setNameText.text = setName;
        Debug.Log(setName);
        PlaceLevelSetData(fileLevelData.sets[setIndex]);
    }

    public void NextSet()
    {
        if (fileLevelData.sets.Count == 0) return;
        setIndex = (setIndex + 1) % fileLevelData.sets.Count;
        ShowSet();
    }

    public void BackSet()
    {
        if (fileLevelData.sets.Count == 0) return;
        setIndex = (setIndex - 1 + fileLevelData.sets.Count) % fileLevelData.sets.Count;
        ShowSet();
    }

    /// <summary>
    /// Saves only when a set name is present. It reads the LevelEncoderObject on each immediate
    /// child of this transform, then replaces the first set with the same name or appends a new
    /// set.
    /// </summary>
    public void SaveCurrentSetToData()
    {
        if(setName == "")
        {
            return;
        }
        Debug.Log("Trying to save set to data");

        LevelDataManager.LevelSet newSet = new LevelDataManager.LevelSet();
        newSet.name = setName;
        newSet.frequencyEasy = setFrequencyEasy;
        newSet.frequencyMedium = setFrequencyMedium;
        newSet.frequencyHard = setFrequencyHard;

        for (int i = 0; i < transform.childCount; i++)
        {
            LevelEncoderObject component = transform.GetChild(i).GetComponent<LevelEncoderObject>();
            if (component == null) continue;
            newSet.levelObjectNotations.Add(component.GetLONData());
        }

        for (int i = 0; i < fileLevelData.sets.Count; i++)
        {
            if (fileLevelData.sets[i].name == newSet.name)
            {
                // The set is replaced wholesale, so a set renamed in the field is saved as a new
                // set and the old one remains.
                fileLevelData.sets[i] = newSet;
                return;
            }
        }

        fileLevelData.sets.Add(newSet);
    }

    public void DeleteCurrentSetFromData()
    {
        if (setName == "")
        {
            return;
        }
        for (int i = 0; i < fileLevelData.sets.Count; i++)
        {
            if (fileLevelData.sets[i].name == setName)
            {
                fileLevelData.sets.RemoveAt(i);
            }
        }
        // With no sets left, NextSet returns at once and the view stays empty.
        ClearLevel();
        NextSet();
    }

    /// <summary>
    /// Needs a file name. The shown set is merged into the data first, so edits on screen are
    /// included.
    /// </summary>
    public void SaveDataToFile()
    {
        if (fileName == "")
        {
            return;
        }
        SaveCurrentSetToData();

        Debug.Log("Trying to save data to file");
        // Write each object's data into our file
        string pathToNewFile = Path.Combine(pathToLevels, fileName + ".txt");
        // If the path doesn't exist, exits function
        if (!Directory.Exists(pathToLevels)) return;
        // File.CreateText overwrites any existing file of that name with the full set list.
        using (StreamWriter streamWriter = File.CreateText(pathToNewFile))
        {
            foreach (LevelDataManager.LevelSet set in fileLevelData.sets)
            {
                streamWriter.WriteLine("Set: " + set.name);
                // Frequencies are written as whole percentages: Mathf.Lerp clamps to 0..1 and the
                // cast truncates, so 0.755 becomes 75 and 1.2 becomes 100.
                streamWriter.WriteLine(String.Format("-Freq: {0},{1},{2}", (int)Mathf.Lerp(0f, 100f, set.frequencyEasy), (int)Mathf.Lerp(0f, 100f, set.frequencyMedium), (int)Mathf.Lerp(0f, 100f, set.frequencyHard)));

                streamWriter.WriteLine("-LONS: ");

                foreach (LevelDataManager.LevelObjectNotation lons in set.levelObjectNotations)
                {
                    // One line per object in the form [key|x,y|easy,medium,hard], with coordinates
                    // in default float formatting and frequencies as percentages.
                    streamWriter.WriteLine(String.Format("[{0}|{1},{2}|{3},{4},{5}]", lons.objectKey, lons.position.x, lons.position.y,
                    (int)Mathf.Lerp(0f, 100f, lons.frequencyEasy), (int)Mathf.Lerp(0f, 100f, lons.frequencyMedium), (int)Mathf.Lerp(0f, 100f, lons.frequencyHard)));
                }

                streamWriter.WriteLine("");
            }
        }
        // Refreshes the list so a newly named file can be browsed; fileIndex is not moved.
        LoadTextFiles();
    }

    public void CreateBlankFile()
    {
        confirmNewFileScreen.SetActive(false);
        // Discards the loaded data in memory before writing, so the new file starts with no sets.
        fileLevelData = new LevelDataManager.LevelData();
        ClearLevel();

        Debug.Log("Trying to save data to file");
        // Write each object's data into our file
        string pathToNewFile = Path.Combine(pathToLevels, fileName + ".txt");
        // If the path doesn't exist, exits function
        if (!Directory.Exists(pathToLevels)) return;
        using (StreamWriter streamWriter = File.CreateText(pathToNewFile))
        {
            // Placeholder content only; sets are written later by SaveDataToFile.
            streamWriter.WriteLine("File Created, no sets added");
        }
        LoadTextFiles();
    }

    public void SetFileName(string newName)
    {
        fileName = newName;
    }

    public void SetSetName(string newName)
    {
        setName = newName;
    }

    public void OpenConfirmFile()
    {
        if (fileName == "" || fileName == null)
        {
            return;
        }
        confirmNewFileScreen.SetActive(true);
        newFileName.text = fileName;
    }

    public void CloseConfirmFile()
    {
        confirmNewFileScreen.SetActive(false);
    }

    public void ClearLevel()
    {
        // Finds encoder objects anywhere under this object, not only direct children, and destroys
        // them; Destroy takes effect at the end of the frame.
        LevelEncoderObject[] lonObjects = this.GetComponentsInChildren<LevelEncoderObject>();
        for (int xx = 0; xx < lonObjects.Length; xx++) GameObject.Destroy(lonObjects[xx].gameObject);

        setName = "";
        setNameText.text = setName;
        setFrequencyEasy = 1f;
        setFrequencyMedium = 1f;
        setFrequencyHard = 1f;
    }

    public void PlaceLevelSetData(LevelDataManager.LevelSet setData)
    {
        foreach (LevelDataManager.LevelObjectNotation lons in setData.levelObjectNotations)
        {
            GameObject spawnObject;
            // Keys match case-insensitively. Keys without a prefab here, such as SNOWMAN1 or
            // FG_TREES, are shown with the snowflake prefab.
            switch (lons.objectKey.ToUpperInvariant())
            {
                case "TREE":
                    spawnObject = tree;
                    break;
                case "ROCK":
                    spawnObject = rock;
                    break;
                case "SNOWMAN":
                    spawnObject = snowman;
                    break;
                case "SANTAHAT":
                    spawnObject = santahat;
                    break;
                case "SNOWFLAKE":
                    spawnObject = snowflake;
                    break;
                case "HEART":
                    spawnObject = heart;
                    break;
                case "PRESENT":
                    spawnObject = present;
                    break;
                default:
                    Debug.Log("No obstacle found");
                    //the default object:
                    spawnObject = snowflake;
                    break;
            }

            GameObject obstacle = Instantiate(spawnObject);
            obstacle.transform.rotation = Quaternion.Euler(0, 0, 0);
            obstacle.transform.parent = bounds;
            // Notation y grows downward, so it is negated for the scene; GetLONData negates it
            // back when saving.
            obstacle.transform.localPosition = new Vector2(lons.position.x, lons.position.y *-1);

            // Each prefab must carry a LevelEncoderObject; its frequencies are restored so a later
            // save keeps them.
            LevelEncoderObject encoderObject = obstacle.GetComponent<LevelEncoderObject>();
            encoderObject.parent = false;
            encoderObject.easyFreq = lons.frequencyEasy;
            encoderObject.mediumFreq = lons.frequencyMedium;
            encoderObject.hardFreq = lons.frequencyHard;
        }
    }

    /// <summary>
    /// Pushes the working frequencies into the sliders when a set is shown.
    /// </summary>
    public void SetSliderFrequencies()
    {
        easyFrequencySlider.value = setFrequencyEasy;
        mediumFrequencySlider.value = setFrequencyMedium;
        hardFrequencySlider.value = setFrequencyHard;
    }
    /// <summary>
    /// Slider callbacks copy values back into the working frequencies that SaveCurrentSetToData
    /// stores.
    /// </summary>
    public void SetEasyFrequency()
    {
        setFrequencyEasy = easyFrequencySlider.value;
    }

    public void SetMediumFrequency()
    {
        setFrequencyMedium = mediumFrequencySlider.value;
    }

    public void SetHardFrequency()
    {
        setFrequencyHard = hardFrequencySlider.value;
    }
}
