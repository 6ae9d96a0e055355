using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	//Essential variables as public static to be accessable from any where
    public static GameManager Instance;

    /// <summary>
    /// Store the data of a box type from box prefabs
    /// </summary>
    public BoxType[] BoxTypes;
    /// <summary>
    /// List do Boxes transforms for fast access
    /// </summary>
    public List<Transform> BoxesList;
    /// <summary>
    /// Box types that will be used by the saving and loading system
    /// </summary>
    public int[] BoxesTypeIds;

    //Visuals
    public Transform BoxesParent;
    public Transform Floor;

    //Misc
    public GameObject LoadingCover;

    //Layers
    public LayerMask BoxesLayer;
    public LayerMask LifterLayer;

    //Data
    [HideInInspector]
    /// <summary>
    /// Current level, must be the words total box count
    /// </summary>
    public int BoxesN;

    public Text BoxesNText;

    #region Callbacks

    private void Awake()//Callback executed when the instance is created
    {
        Instance = this;
    }

    private void Start()//Start gets called before the first frame
    {
        // The first run uses 2 boxes, and each finished level adds one.
        BoxesN = PlayerPrefs.GetInt("BoxesN", 2);
        BoxesNText.text = BoxesN.ToString();

        // The floor grows one unit per box, so 5 boxes give 105 by 105.
        Floor.localScale = new Vector3(100 + BoxesN, 1, 100 + BoxesN);

        // Load and Arrange fill this by index, so it must be sized first.
        BoxesTypeIds = new int[BoxesN];

        if (PlayerPrefs.HasKey("Data"))
        {
            Load();
        }
        else
        {
            GetComponent<BoxArranger>().Arrange(BoxesN);
        }

        // The cover is hidden only after the boxes exist.
        LoadingCover.SetActive(false);

        AudioManager.Instance.Play("level_start");

        CameraControll.Instance.Goto(new Vector2(Lifter.Instance.transform.position.x, Lifter.Instance.transform.position.z));
    }
    #endregion
    #region Public Voids
    /// <summary>
    /// This is used for a restart button
    /// </summary>
    public void Restart()
    {
        // Dropping the saved state makes Start arrange a fresh layout at the same level.
        PlayerPrefs.DeleteKey("Data");
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Check the end condition
    /// If boxes are in right places can is regular box parent should have 1 child
    /// </summary>
    public void CheckEnd()
    {
        // The level is won when every box is stacked into one chain under a single direct child.
        // Any other state is saved, so each move persists.
        if (BoxesParent.childCount == 1)
        {
            StartCoroutine(LevelDone());
        }
        else
        {
            Save();
        }
    }
    /// <summary>
    /// This is the routine which is executed after player have done the level
    /// Destrot boxes one be one, show the completion sound and reload the scene
    /// </summary>
    /// <returns></returns>
    IEnumerator LevelDone()
    {
        // Progress is stored before any wait, so leaving during the animation still advances the
        // level.
        PlayerPrefs.DeleteKey("Data");
        PlayerPrefs.SetInt("BoxesN", BoxesN + 1);
        Lifter.Instance.MoveLock = true;
        yield return new WaitForSeconds(0.3f);

        List<Transform> children = new List<Transform>();

        Transform currentChild = BoxesParent;

        // This follows the first child down, collecting the stack from bottom to top.
        while (currentChild.childCount > 0)
        {
            currentChild = currentChild.GetChild(0);
            children.Add(currentChild);
        }

        // Boxes go top-down, so each Destroy removes a leaf rather than the rest of the stack.
        for (int i = children.Count - 1; i >= 0; i--)
        {
            CameraControll.Instance.Goto(children[i].position);
            yield return new WaitForSeconds(0.3f);
            Destroy(children[i].gameObject);
            AudioManager.Instance.Play("box_correct");
        }

        AudioManager.Instance.Play("level_complete");

        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("Main");
    }

    #endregion
    #region Classes
    /// <summary>
    /// Class that stores everything that is needed to save and restore level state
    /// </summary>
    [System.Serializable]
    public class DataBundle
    {
        public Vector3 LifterPos;
        public Quaternion LifterRot;

        public int ForkLevel;

        public BoxData[] Boxes;
    }
    /// <summary>
    /// Class that store all information about a box to save and load
    /// </summary>
    [System.Serializable]
    public class BoxData
    {
        public string Name;
        public int TypeId;
        public Vector3 Pos;
        public Quaternion Rot;

        public string ParentName;
    }

    #endregion
    #region Saving & Loading
    /// <summary>
    /// Load the previous game state
    /// </summary>
    public void Load()
    {
        DataBundle loadData = JsonUtility.FromJson<DataBundle>(PlayerPrefs.GetString("Data"));

        // A save with a different box count is discarded for a fresh layout.
        if(loadData.Boxes.Length != BoxesN)
        {
            GetComponent<BoxArranger>().Arrange(BoxesN);
            return;
        }

        Lifter.Instance.transform.position = loadData.LifterPos;
        Lifter.Instance.transform.rotation = loadData.LifterRot;

        Lifter.Instance.liftPos = loadData.ForkLevel;

        Lifter.Instance.Fork.position = new Vector3(Lifter.Instance.Fork.position.x, loadData.ForkLevel, Lifter.Instance.Fork.position.z);

        // BoxesList must start empty so that index i matches saved entry i.
        for (int i = 0; i < BoxesN; i++)
        {
            Transform box = Instantiate(BoxTypes[loadData.Boxes[i].TypeId].Prefab,
                loadData.Boxes[i].Pos,
                loadData.Boxes[i].Rot, BoxesParent).transform;

            // The parent lookup below matches saved parent names against these names.
            box.name = "B" + i;

            Instance.BoxesList.Add(box);
            Instance.BoxesTypeIds[i] = loadData.Boxes[i].TypeId;
        }

        // Parenting waits for a second pass because a parent may have a higher index than its
        // child.
        for (int i = 0; i < BoxesN; i++)
        {
            // "Boxes" means loose and "Fork" means held, so those object names must stay
            // unchanged.
            if (loadData.Boxes[i].ParentName != "Boxes")
            {
                if (loadData.Boxes[i].ParentName == "Fork")
                {
                    BoxesList[i].SetParent(Lifter.Instance.Fork);
                    // A held box moves to layer 0, and so do its children below.
                    BoxesList[i].gameObject.layer = 0;
                    Lifter.Instance.HasBox = true;
                    Lifter.Instance.mBox = BoxesList[i];
                    Lifter.Instance.mBoxBox = BoxesList[i].GetComponent<Box>();
                }
                else
                {
                    for (int x = 0; x < BoxesN; x++)
                    {
                        if (loadData.Boxes[i].ParentName == BoxesList[x].name)
                        {
                            BoxesList[i].SetParent(BoxesList[x]);
                            BoxesList[x].GetComponent<Box>().AddChildBox(BoxesList[i]);
                        }
                    }
                }
            }
        }

        if (Lifter.Instance.HasBox)
        {
            // The lifter shares the same array instance as the held box.
            Lifter.Instance.ChildBoxes = Lifter.Instance.mBoxBox.ChildBoxes;

            for (int i = 0; i < Lifter.Instance.ChildBoxes.Length; i++)
            {
                Lifter.Instance.ChildBoxes[i].gameObject.layer = 0;
            }
        }
    }
    /// <summary>
    /// Save the current game state
    /// </summary>
    public void Save()
    {
        DataBundle saveData = new DataBundle();

        saveData.LifterPos = Lifter.Instance.transform.position;
        saveData.LifterRot = Lifter.Instance.transform.rotation;

        saveData.ForkLevel = Lifter.Instance.liftPos;

        // This assumes BoxesList holds at least BoxesN boxes in saved order.
        saveData.Boxes = new BoxData[BoxesN];

        for (int i = 0; i < BoxesN; i++)
        {
            saveData.Boxes[i] = new BoxData();
            saveData.Boxes[i].Name = BoxesList[i].name;
            saveData.Boxes[i].TypeId = BoxesTypeIds[i];
            saveData.Boxes[i].Pos = BoxesList[i].position;
            saveData.Boxes[i].Rot = BoxesList[i].rotation;
            saveData.Boxes[i].ParentName = BoxesList[i].parent.name;
        }

        // The whole state is stored as JSON under one key that Start checks for.
        PlayerPrefs.SetString("Data", JsonUtility.ToJson(saveData));
    }
    #endregion
}
