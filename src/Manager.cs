/*
 * Runs a single-scene block-jumping game and all of its menus, with this MonoBehaviour acting as a
 * scene-wide singleton that shares progress and settings through MyObject.myChar. Awake caches
 * every UI object by name and hides most panels. Start shows a preview character and block, then
 * the Start button builds the level from numbered tile columns. During a run, swipes or the
 * up/down buttons shift the current column, Move_Btn jumps onto it and advances the count, and
 * Update drains GameTime until it reaches zero. The same class also handles unlocks, gacha,
 * popups, cloud save and load feedback, and the timed ad reward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Analytics;

public class Manager : MonoBehaviour
{
    /// <summary>
    /// Returns the instance assigned in Awake. If it is read before Awake has run, it logs an error
    /// and returns null, so callers must not read it from their own Awake.
    /// </summary>
    public static Manager Instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogError("Singleton == null");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set only in Awake. A second Manager in the scene would overwrite it without any warning.
    /// </summary>
    private static Manager _instance = null;

    /// <summary>
    /// Unity creates MonoBehaviours itself, so the private constructor only stops other code from
    /// calling new on this class.
    /// </summary>
    private Manager() { }

    #region Variable
    private Color[] Colors = new Color[5];

    /// <summary>
    /// Number of the next tile column to generate. TestInit and TestGenBlock advance it, and each
    /// column is named "Block_" plus this number and placed at x = -8 + 2 * blocknum.
    /// </summary>
    private int blocknum = 1;
    /// <summary>
    /// Number of the column the character is about to land on; the score shown is this minus one.
    /// It is a float, so the divisions by 60 in TimePass are not rounded down.
    /// </summary>
    public float blockCount = 1;

    /// <summary>
    /// Pointer id passed to IsPointerOverGameObject in Touch. Awake sets it to 0.
    /// </summary>
    private int fingerID = -1;

    // Character
    private MyObject myChar;
    /// <summary>
    /// Seconds left in the run. It starts at 4, TimePass caps it at 8 and drains it, Jump refills
    /// it, and the gauge shows it as GameTime / 8.
    /// </summary>
    public float GameTime = 4f;

    // Panel       
    private GameObject InGameMenu, MainMenu, SubMenu;
    private GameObject EndPanel;
    private GameObject MenuPanel;
    private GameObject CharacterList, TileList, OptionList, ModeList, PetList;
    private GameObject ScorePanel;
    private GameObject SetPanel;
    private GameObject Logo;
    private GameObject SelectPopup;
    private GameObject SimplePopup;
    private GameObject UpDown;
    private GameObject MainOption;
    private GameObject Credit, CreditPanel;
    private GameObject JoystickPanel;
    private GameObject Tutorial;
    private GameObject LoadingPanel;
    private GameObject GachaPanel;
    private GameObject GachaCharacter;
    private GameObject GaCha, xPanel;
    private GameObject BonusPanel;
    private GameObject SpeedUpBtn;
    private Text BonusText;

    private Transform StartBlockPos;
    private Transform StartCharPos;

    private Text ComboText;
    public Text InCoinText;
    private Text MainCoinText, MainTicketText, MainModeText;
    private Text SelectText, SimpleText;

    private Text CharacterBestScoreText;

    // UI Text
    private Text PointText;
    private Text EndScoreText, EndCoinText, EndComboText, EndBestScoreText;

    private Image GaugeImage;
    private Image SoundImage, InGameSoundImage;

    // Panel_array
    private GameObject[] CharLockPanel;
    /// <summary>
    /// Indexed like CharLockPanel: slot i belongs to button "Char(i+2)_Btn".
    /// </summary>
    private GameObject[] charcheckImagePanel;
    private GameObject[] charcostPanel;

    /// <summary>
    /// Slot i belongs to hidden character i+1 and to the scene object "Char(34+i)".
    /// </summary>
    public GameObject[] HiddenCharLockPanel;
    public GameObject[] HiddenCharcheckImagePanel;
    public GameObject[] HiddenCharcostPanel;
    public Image[] HiddenGaugeImage;
    public Text[] HiddenGaugeText;

    private GameObject[] PetLockPanel;
    private GameObject[] PetcheckImagePanel;
    private GameObject[] PetcostPanel;

    public GameObject[] BackGroundImage;

    private AudioSource Sound;

    /// <summary>
    /// Tile sprites loaded from "Tile/TileSet_" plus myChar.blockType. GenBlock and TileSetting
    /// index it by tile Type 0..2, so it needs at least three sprites.
    /// </summary>
    public Sprite[] BlockList;
    public Sprite[] TestList;
    /// <summary>
    /// Sprite for every tile, set by MapSelect. SelectMode then tints each tile with SelectColor.
    /// </summary>
    public Sprite BlockImage;
    public Sprite Map;
    public GameObject BlocksPrefab, BlockPrefab, CharacterPrefab;
    /// <summary>
    /// Block is the column that Up, Down and Jump act on. It is re-found by name from blockCount
    /// after each jump. Character is the runner spawned by TestInit.
    /// </summary>
    public GameObject Block, Character, Pet;

    public GameObject CoinPrefab, MailPrefab, FogPrefab;
    public GameObject CheckPrefab;
    public GameObject GachaPrefab;
    /// <summary>
    /// Exists only during Fog-mode runs. Update keeps it 8.5 units ahead of the character, and
    /// leaving Fog mode destroys it.
    /// </summary>
    private GameObject Fog;
    /// <summary>
    /// Menu preview objects. Display destroys and rebuilds them, and StartBtn destroys them before
    /// the run begins.
    /// </summary>
    private GameObject DisplayChar;
    private GameObject DisplayBlock;
    private GameObject DisplayPet;

    //bool value
    public bool isSetEffect = false;
    /// <summary>
    /// Set by login buttons. While it is true and GoogleManager is not in the middle of a login,
    /// Update keeps the loading panel shown.
    /// </summary>
    public bool loading = false;

    // int value
    public int Combo = 0;
    /// <summary>
    /// Highest combo of the run. Jump records a combo only once it is 3 or more.
    /// </summary>
    public int MaxCombo = 0;
    /// <summary>
    /// Tile type 0..2 drawn at the start of each run. The start block is tinted with it, and
    /// CoinGen places coins only on tiles of this Type.
    /// </summary>
    public int startNum = 0;

    /// <summary>
    /// Counts StartBtn presses and restarts. GameEnd shows a full-screen ad once it reaches 5, then
    /// sets it back to 0.
    /// </summary>
    public int ADNum = 0;

    // bool value
    public bool GameStart = false;
    /// <summary>
    /// True while a run is in progress. It gates the gauge drain, camera following and the up, down
    /// and jump controls.
    /// </summary>
    public bool GamePlay = false;
    private bool Drag = false;
    /// <summary>
    /// buttonPhase is true between a valid press and release in slide mode. While it is set,
    /// Move_Btn is ignored. flagReview is set when the review page is opened and grants tickets on
    /// the next resume.
    /// </summary>
    private bool buttonPhase = false, flagReview = false;
    private bool BGChange = false;
    /// <summary>
    /// True while the simple popup is open. On the next mouse press Update closes the popup, and
    /// SaveLoad also reads this flag to act on cloud results.
    /// </summary>
    private bool flagPopup = false;
    /// <summary>
    /// True from a paid gacha roll until the reveal scale animation calls GachaEnd. While set,
    /// ButtonDown and Escape do nothing and the reveal cannot be dismissed.
    /// </summary>
    private bool Gachaing = false;
    /// <summary>
    /// Tells SaveLoad whether a reported cloud failure came from a save (true) or from a load
    /// (false).
    /// </summary>
    private bool cloudsave = false;

    // Button
    public Vector3 startTouch, endTouch;

    // time
    private float ComboTime = 0f;
    public float BGTime = 0f;
    /// <summary>
    /// Accumulates frame time for ADTimePass. One whole second is taken off myChar.ADTime each time
    /// it reaches 1.
    /// </summary>
    private float adtime;

    private int colorNum = 0;
    /// <summary>
    /// Records which question the select popup is asking. Select_Yes_Btn, Select_No_Btn and Escape
    /// branch on it: 1 quit, 2 load, 3 load another account, 4 save, 5 buy coins, 6 rewarded ad, 7
    /// and 8 are also handled there.
    /// </summary>
    private int selectType = 0;
    /// <summary>
    /// Coins picked up during the current run. TestInit and GoMenu reset it to 0, and GameEnd
    /// prints it.
    /// </summary>
    public int nowCoin = 0;

    /// <summary>
    /// Speed setting cycled by SpeedUpBtn through 1, 2, 3 and 4, and only when myChar.crack is set.
    /// TimePass gives levels 1 to 3 drain rates; level 4 matches none of its branches, so the gauge
    /// does not drain.
    /// </summary>
    private int speedLv = 1;
    public AudioClip BGM;
    public AudioClip[] effectSound;

    // int num
    private int characterlocklength;
    /// <summary>
    /// Number of "HiddenCharacter" resources. It sizes the hidden unlock arrays and must not exceed
    /// the length of hiddenGoal.
    /// </summary>
    private int hiddencharacterlocklength;
    /// <summary>
    /// Total of regular and hidden character resources.
    /// </summary>
    private int pluslength;
    private int petlength;

    /// <summary>
    /// One check-mark instance shared by CheckMode and CheckButton. Each call re-parents it, so it
    /// moves between the mode list and the control list.
    /// </summary>
    private GameObject Check;
    /// <summary>
    /// Every object tagged "Blocks" at the moment Invisual ran.
    /// </summary>
    private GameObject[] InvisualBlock;
    private bool temprestart;
    /// <summary>
    /// Reveal shown after a hidden character is unlocked. Update destroys it on the next mouse
    /// press and reopens the character list.
    /// </summary>
    private GameObject hiddenPrefab;
    /// <summary>
    /// TotalScore needed to unlock hidden characters 1, 2 and 3. Index i goes with hidden character
    /// i+1 in HiddenCharacterSelect and LockHiddenCharacter.
    /// </summary>
    private int[] hiddenGoal = { 5000, 10000, 7000 };
    #endregion

    #region Method

    #region Setup
    /// <summary>
    /// Caches every scene object this class uses. GameObject.Find only returns active objects, so
    /// each panel is looked up first and deactivated afterwards; reordering these steps would leave
    /// fields null. It ends by loading the map sprites so that Start's Display can use BlockImage.
    /// </summary>
    private void Awake()
    {
        // The singleton is assigned first so that anything reading Manager.Instance later in this
        // frame finds it.
        _instance = this;
        Screen.SetResolution(Screen.width, Screen.height, false);
        // Later code in this class, and code in Awake, depends on MyObject.myChar already being
        // loaded when this runs.
        myChar = MyObject.myChar;

        // Found while it is still active, then hidden. Start shows it again only when myChar.crack
        // is set.
        SpeedUpBtn = GameObject.Find("SpeedUpBtn");
        SpeedUpBtn.SetActive(false);

        // Character 1 needs no lock panel, so the lock arrays hold one entry fewer than the number
        // of "Character" resources. Example: 33 resources give 32 slots for Char2 to Char33.
        characterlocklength = Resources.LoadAll("Character").Length - 1;
        hiddencharacterlocklength = Resources.LoadAll("HiddenCharacter").Length;
        // Loads the "Character" folder again instead of reusing the earlier count; the result is
        // the regular count plus the hidden count.
        pluslength = Resources.LoadAll("Character").Length + Resources.LoadAll("HiddenCharacter").Length;
        petlength = Resources.LoadAll("Pet").Length;

        /// <summary>
        /// Panel package
        /// </summary>
        CharLockPanel = new GameObject[characterlocklength];
        charcheckImagePanel = new GameObject[characterlocklength];
        charcostPanel = new GameObject[characterlocklength];

        HiddenCharLockPanel = new GameObject[hiddencharacterlocklength];
        HiddenCharcheckImagePanel = new GameObject[hiddencharacterlocklength];
        HiddenGaugeImage = new Image[hiddencharacterlocklength];
        HiddenGaugeText = new Text[hiddencharacterlocklength];
        HiddenCharcostPanel = new GameObject[hiddencharacterlocklength];

        PetLockPanel = new GameObject[petlength];
        PetcheckImagePanel = new GameObject[petlength];
        PetcostPanel = new GameObject[petlength];

        // Slot i is bound to "Char(i+2)" and its button, which matches the characterLock[_num - 2]
        // indexing used elsewhere. Every named object must exist and be active, or Find returns
        // null and the next access throws.
        for (int i = 0; i < CharLockPanel.Length; i++)
        {
            // FindChild searches only direct children by name and returns null when nothing
            // matches.
            CharLockPanel[i] = GameObject.Find("Char" + (i + 2)).transform.FindChild("LockPanel").gameObject;
            charcheckImagePanel[i] = GameObject.Find("Char" + (i + 2) + "_Btn").transform.FindChild("checkImage").gameObject;
            charcostPanel[i] = GameObject.Find("Char" + (i + 2) + "_Btn").transform.FindChild("cost").gameObject;
        }

        // Pet slot i is bound to "Pet(i+1)" and its button, matching petLock[_num - 1]. "Pet0",
        // the no-pet entry, has no lock panel.
        for (int i = 0; i < PetLockPanel.Length; i++)
        {
            PetLockPanel[i] = GameObject.Find("Pet" + (i + 1)).transform.FindChild("LockPanel").gameObject;
            PetcheckImagePanel[i] = GameObject.Find("Pet" + (i + 1) + "_Btn").transform.FindChild("checkImage").gameObject;
            PetcostPanel[i] = GameObject.Find("Pet" + (i + 1) + "_Btn").transform.FindChild("cost").gameObject;
        }

        // Hidden slot i uses the scene object "Char(34+i)". This assumes 33 regular characters,
        // which is the same offset Display uses when it subtracts 33.
        for (int i = 0; i < HiddenCharLockPanel.Length; i++)
        {
            // Gauge_(i+1) holds the progress bar and text that LockHiddenCharacter fills from
            // TotalScore against hiddenGoal[i].
            HiddenCharLockPanel[i] = GameObject.Find("Char" + (33 + 1 + i)).transform.FindChild("LockPanel").gameObject;
            HiddenGaugeImage[i] = GameObject.Find("Gauge_" + (i + 1)).transform.FindChild("GaugeImage").GetComponent<Image>();
            HiddenGaugeText[i] = GameObject.Find("Gauge_" + (i + 1)).transform.FindChild("GaugeText").GetComponent<Text>();
            HiddenCharcheckImagePanel[i] = GameObject.Find("HiddenChar" + (i + 1) + "_Btn").transform.FindChild("checkImage").gameObject;
            HiddenCharcostPanel[i] = GameObject.Find("HiddenChar" + (i + 1) + "_Btn").transform.FindChild("LockImage").gameObject;
        }

        CreditPanel = GameObject.Find("CreditPanel");
        CreditPanel.SetActive(false);
        xPanel = GameObject.Find("xPanel");
        xPanel.SetActive(false);

        // The camera, the background and the two check markers are moved sideways together in
        // Update to follow the character.
        mainCamera = GameObject.Find("Main Camera");
        ScorePanel = GameObject.Find("ScorePanel");

        SetPanel = GameObject.Find("SetPanel");
        SetPanel.SetActive(false);

        BonusPanel = GameObject.Find("Bonus_Panel");
        BonusText = GameObject.Find("Bonus_Text").GetComponent<Text>();

        SoundImage = GameObject.Find("SoundImage").GetComponent<Image>();
        InGameSoundImage = GameObject.Find("InGameSoundImage").GetComponent<Image>();
        MainOption = GameObject.Find("MainOption");

        Tutorial = GameObject.Find("Tutorial");
        Tutorial.SetActive(false);

        JoystickPanel = GameObject.Find("JoyStickPanel");
        JoystickPanel.SetActive(false);

        GachaPanel = GameObject.Find("GachaPanel");
        GachaPanel.SetActive(false);

        CharacterBestScoreText = GameObject.Find("CharBestScore").GetComponent<Text>();


        CheckPos = GameObject.Find("CheckPos");
        CheckBlock = GameObject.Find("CheckBlock");

        InCoinText = GameObject.Find("inCoin_Text").GetComponent<Text>();
        MainCoinText = GameObject.Find("maincoin_text").GetComponent<Text>();
        MainTicketText = GameObject.Find("mainticket_text").GetComponent<Text>();
        MainModeText = GameObject.Find("mainmode_text").GetComponent<Text>();

        PointText = GameObject.Find("Point_Text").GetComponent<Text>();
        ComboObject = GameObject.Find("Combo_Object");
        ComboText = GameObject.Find("Combo_Text").GetComponent<Text>();
        ComboObject.SetActive(false);

        GaugeImage = GameObject.Find("FrontGauge_Image").GetComponent<Image>();

        Logo = GameObject.Find("Logo");

        InGameMenu = GameObject.Find("InGameMenu");
        UpDown = GameObject.Find("UpDown_Object");
        MenuPanel = GameObject.Find("Menu_Panel");
        MenuPanel.SetActive(false);
        InGameMenu.SetActive(false);

        MainMenu = GameObject.Find("MainMenu");

        SubMenu = GameObject.Find("SubMenu");

        CharacterList = GameObject.Find("CharacterList");
        CharacterList.SetActive(false);

        TileList = GameObject.Find("TileList");
        TileList.SetActive(false);

        ModeList = GameObject.Find("ModeList");
        ModeList.SetActive(false);

        PetList = GameObject.Find("PetList");
        PetList.SetActive(false);

        OptionList = GameObject.Find("OptionList");
        OptionList.SetActive(false);

        SelectPopup = GameObject.Find("SelectPopup");
        SelectText = GameObject.Find("SelectText").GetComponent<Text>();
        SelectPopup.SetActive(false);

        SimplePopup = GameObject.Find("SimplePopup");
        SimpleText = GameObject.Find("SimpleText").GetComponent<Text>();
        SimplePopup.SetActive(false);

        Sound = GetComponent<AudioSource>();

        EndPanel = GameObject.Find("EndPanel");
        EndScoreText = GameObject.Find("score_num").GetComponent<Text>();
        EndCoinText = GameObject.Find("coin_num").GetComponent<Text>();
        EndComboText = GameObject.Find("combo_num").GetComponent<Text>();
        EndBestScoreText = GameObject.Find("bestscore_num").GetComponent<Text>();
        EndPanel.SetActive(false);

        // Loads the tile sprites for the saved block type. TileSelect reloads them when the player
        // picks a different tile set.
        BlockList = Resources.LoadAll<Sprite>("Tile/TileSet_" + myChar.blockType);

        StartBlockPos = GameObject.Find("StartBlockPos").GetComponent<Transform>();
        StartCharPos = GameObject.Find("StartCharPos").GetComponent<Transform>();

        BackGround = GameObject.Find("BG");

        LoadingPanel = GameObject.Find("Loading");
        LoadingPanel.SetActive(false);

        // Must run before Display in Start, because Display assigns BlockImage to the preview
        // block.
        MapSelect();

        // Initialises the ad wrapper here, so that Start can show the banner and GameEnd can show
        // full-screen ads.
        Ads.Instance.m_Amob.Init();
        fingerID = 0;
    }

    #region Start
    // Use this for initialization
    void Start()
    {
        // Builds the preview character and block, and shows the saved mode, before the sound
        // settings are applied.
        Display();
        DisplayMode(myChar.Mode);
        SetSound();

        // The tutorial opens automatically on first launch. Closing it with Skip or Escape then
        // opens the control chooser and clears isfirst.
        if (myChar.isfirst)
        {
            Tutorial.SetActive(true);
        }

        // Stores the current platform sign-in state in myChar and saves it.
        if (Social.localUser.authenticated)
        {
            MyObject.myChar.isPlatformLogin = 1;
        }
        else
        {
            MyObject.myChar.isPlatformLogin = 0;
        }
        MyObject.myChar.SavePlatformLogin();
        Ads.Instance.m_Amob.ShowBanner();
        // Works out how much of the ad cooldown passed while the app was closed, using the time
        // saved on the last quit or pause.
        SetADTime(System.DateTime.Now);

        // myChar.crack is cast to bool. When it is set, the speed button is made available.
        if ((bool)myChar.crack)
        {
            SpeedUpBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Writes the mode label on the main menu. Any GameMode value not listed keeps the previous
    /// text.
    /// </summary>
    void DisplayMode(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Blocks3:
                MainModeText.text = "3Block";
                break;
            case GameMode.Blocks5:
                MainModeText.text = "5Block";
                break;
            case GameMode.Fog:
                MainModeText.text = "Fog";
                break;
            case GameMode.Invisual:
                MainModeText.text = "Invisual";
                break;
        }
    }

    /// <summary>
    /// Moves the shared check mark onto the button of the current mode. The marker is created on
    /// first use and reused afterwards.
    /// </summary>
    void CheckMode()
    {
        // A null Check means no marker has been created yet, or it was destroyed together with a
        // former parent. Either way a fresh one is made.
        if (Check == null)
        {
            Check = Instantiate(CheckPrefab);
        }

        switch (myChar.Mode)
        {
            case GameMode.Blocks3:
                Check.transform.SetParent(GameObject.Find("3BlockBtn").transform);
                Check.transform.localPosition = new Vector3(-80f, 150f, 0f);
                break;
            case GameMode.Blocks5:
                Check.transform.SetParent(GameObject.Find("5BlockBtn").transform);
                Check.transform.localPosition = new Vector3(-80f, 150f, 0f);
                break;
            case GameMode.Fog:
                Check.transform.SetParent(GameObject.Find("FogBtn").transform);
                Check.transform.localPosition = new Vector3(-80f, 150f, 0f);
                break;
            case GameMode.Invisual:
                Check.transform.SetParent(GameObject.Find("InvisualBtn").transform);
                Check.transform.localPosition = new Vector3(-80f, 150f, 0f);
                break;
        }
    }

    /// <summary>
    /// Same as CheckMode, but for the control scheme, with a larger offset from the button.
    /// </summary>
    void CheckButton()
    {
        if (Check == null)
        {
            Check = Instantiate(CheckPrefab);
        }

        switch (myChar.ButtonMode)
        {
            case ButtonModeIndex.Slide:
                Check.transform.SetParent(GameObject.Find("SlideBtn").transform);
                Check.transform.localPosition = new Vector3(-150f, 200f, 0f);
                break;
            case ButtonModeIndex.Button:
                Check.transform.SetParent(GameObject.Find("TouchBtn").transform);
                Check.transform.localPosition = new Vector3(-150f, 200f, 0f);
                break;
        }
    }
    #endregion

    /// <summary>
    /// Applies the saved mute setting: the BGM plays or stops, and both sound icons are updated.
    /// </summary>
    void SetSound()
    {
        Sound.clip = BGM;
        if (!myChar.isMute)
        {
            Sound.Play();
            SoundImage.sprite = Resources.Load<Sprite>("Image/Sound/on");
            InGameSoundImage.sprite = Resources.Load<Sprite>("Image/Sound/on");
        }
        else if (myChar.isMute)
        {
            Sound.Stop();
            SoundImage.sprite = Resources.Load<Sprite>("Image/Sound/off");
            InGameSoundImage.sprite = Resources.Load<Sprite>("Image/Sound/off");
        }
    }

    /// <summary>
    /// Plays a one-off effect on a temporary object, so overlapping effects do not cut each other
    /// off. Nothing is created while muted.
    /// </summary>
    public void PlaySound(AudioClip sfx)
    {
        if (myChar.isMute)
            return;

        // A new GameObject with its own AudioSource for each sound. Destroy removes it when the
        // clip's length has passed.
        GameObject sfxAudio = new GameObject("Sfx");
        AudioSource clip = sfxAudio.AddComponent<AudioSource>();
        clip.clip = sfx;
        clip.volume = 1f;
        clip.Play();
        // sfx must not be null, since its length is read here.
        Destroy(sfxAudio, sfx.length);
    }

    /// <summary>
    /// Turns the set bonus on when the current character and pet are one of seven fixed pairs, and
    /// shows or hides SetPanel to match. Other code reads isSetEffect, for example to decide
    /// whether to re-show SetPanel after a popup.
    /// </summary>
    void SetEffect()
    {
        if (myChar.CharacterNum == 10 && myChar.petNum == 3)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 17 && myChar.petNum == 2)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 19 && myChar.petNum == 6)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 24 && myChar.petNum == 7)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 27 && myChar.petNum == 8)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 22 && myChar.petNum == 10)
        {
            isSetEffect = true;
        }
        else if (myChar.CharacterNum == 9 && myChar.petNum == 11)
        {
            isSetEffect = true;
        }
        else
        {
            isSetEffect = false;
        }

        // SetPanel is shown exactly when isSetEffect is true.
        if (isSetEffect)
        {
            SetPanel.SetActive(true);
        }
        else
        {
            SetPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the menu preview: the chosen character at StartCharPos, a block at StartBlockPos
    /// and the pet, if any. It then refreshes the set bonus, the top counters and the best score of
    /// the character. Called after every change to character, pet, tile or map.
    /// </summary>
    void Display()
    {
        #region DisplayCharacter
        // The old preview is destroyed first. The previous DisplayPet is a child of DisplayChar,
        // so it goes with it.
        if (DisplayChar != null)
            Destroy(DisplayChar);

        if (DisplayBlock != null)
            Destroy(DisplayBlock);

        // The preview block always uses the three-tile prefab, whatever the mode.
        BlockPrefab = Resources.Load("Prefabs/3/Block") as GameObject;
        // Hidden characters are stored as CharacterNum = 33 + their own number. Example: hidden
        // character 2 is CharacterNum 35 and loads "HiddenCharacter/2".
        if (!myChar.hidden) DisplayChar = Instantiate(Resources.Load("Character/" + myChar.CharacterNum), StartCharPos.position, Quaternion.identity) as GameObject;
        else DisplayChar = Instantiate(Resources.Load("HiddenCharacter/" + (myChar.CharacterNum - 33)), StartCharPos.position, Quaternion.identity) as GameObject;
        // The preview block takes the map's BlockImage, not a tile from BlockList.
        DisplayBlock = Instantiate(BlockPrefab, StartBlockPos.position, Quaternion.identity) as GameObject;
        DisplayBlock.GetComponent<SpriteRenderer>().sprite = BlockImage;



        // A petNum of 0 means no pet. Any other value loads "Pet/" plus the number.
        if (myChar.petNum != 0)
        {
            DisplayPet = Instantiate(Resources.Load("Pet/" + myChar.petNum)) as GameObject;
            DisplayPet.name = "Pet";
            // The pet is placed on the character's "PetPos" child, so the prefab must have one.
            DisplayPet.transform.SetParent(DisplayChar.transform.FindChild("PetPos"));
            DisplayPet.transform.localPosition = Vector3.zero;
        }
        else
        {

        }

        #endregion

        SetEffect();
        SetTopUI();
        // CharacterBestScore is indexed by CharacterNum - 1, for hidden characters as well.
        CharacterBestScoreText.text = myChar.CharacterBestScore[myChar.CharacterNum - 1].ToString();
    }

    void PetDisplay()
    {

    }

    /// <summary>
    /// Shows the combo counter only from the third consecutive jump. Each call replays a short
    /// scale-down from 1.7 times size and updates the number.
    /// </summary>
    void ComboCount()
    {
        if (Combo > 2)
        {
            ComboObject.SetActive(true);
            // iTween.ScaleFrom starts the object at the given scale and animates it back to its
            // current scale in 0.1 s.
            iTween.ScaleFrom(ComboText.gameObject, new Vector3(1.7f, 1.7f, 0f), 0.1f);
            ComboText.text = Combo.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Polls in a fixed order each frame: platform account, cloud results, ad timer, popup
        // clicks, slide input, Escape, camera follow, combo timeout and finally the time drain.
        // SaveLoad runs before the generic click handler below, so on the frame of a click it
        // still sees flagPopup set.
        Connect();
        SaveLoad();
        ADTimePass();

        // While the bonus panel is open it shows the cooldown, and it closes itself once the
        // reward becomes available.
        if (BonusPanel.activeSelf)
        {
            // ADTime is whole seconds, shown as minutes:seconds. For example, 125 gives "2:05".
            BonusText.text = (myChar.ADTime / 60) + ":" + (myChar.ADTime % 60).ToString("00");
            if (myChar.flagAD)
            {
                BonusPanel.SetActive(false);
            }
        }

        // A mouse press first closes the simple popup. Only if none is open does it dismiss a
        // finished gacha reveal, and after that a hidden-character reveal.
        if (Input.GetMouseButtonDown(0))
        {
            if (flagPopup)
            {
                SimplePopup.SetActive(false);
                flagPopup = false;
            }
            else if (GaCha != null && !Gachaing)
            {
                // The reveal is dismissed only after GachaEnd has cleared Gachaing. Destroying
                // GaCha also removes the prize, which is its child.
                Destroy(GaCha);
                Logo.SetActive(true);
                ScorePanel.SetActive(true);
                if (isSetEffect)
                {
                    SetPanel.SetActive(true);
                }

                xPanel.SetActive(false);
            }
            else if (hiddenPrefab != null)
            {
                // Brings back the character list that HiddenCharacterSelect hid for the reveal.
                Destroy(hiddenPrefab);
                CharacterList.SetActive(true);
                ScorePanel.SetActive(true);
                if (isSetEffect)
                {
                    SetPanel.SetActive(true);
                }
            }
        }

        // Keeps the loading panel shown while a login has been requested and GoogleManager is not
        // busy logging in. SaveLoad hides it when a cloud result arrives.
        if (loading && !GoogleManager.Instance.isNowLogin)
        {
            OnLoading(true);
        }

        // Swipe input is read only in slide mode. In button mode, the Up_Btn and Down_Btn objects
        // call UpDownButton instead.
        if (myChar.ButtonMode == ButtonModeIndex.Slide)
        {
            Touch();
        }

        Escape();

        // The view follows the character only after it passes x = 0. Reset and GoMenu move the
        // view back to 0.
        if (GamePlay)
        {
            if (Character.transform.position.x > 0)
            {
                BackGround.transform.position = new Vector3(Character.transform.position.x, BackGround.transform.position.y, 0);
                mainCamera.transform.position = new Vector3(Character.transform.position.x, mainCamera.transform.position.y, -10);
                CheckPos.transform.position = new Vector3(Character.transform.position.x, CheckPos.transform.position.y, 0);
                CheckBlock.transform.position = new Vector3(Character.transform.position.x, CheckBlock.transform.position.y, 0);
            }

            // The fog keeps a fixed lead of 8.5 units ahead of the character.
            if (myChar.Mode == GameMode.Fog)
            {
                Fog.transform.position = new Vector3(Character.transform.position.x + 8.5f, Fog.transform.position.y, 0f);
            }
        }
        // Both run every frame. ComboDelay works whether or not a run is active, and TimePass
        // returns at once when no run is in progress.
        ComboDelay();
        TimePass();
    }

    /// <summary>
    /// Moved sideways with the character in Update, and moved back to x = 0 by Reset and GoMenu.
    /// </summary>
    private GameObject mainCamera;
    private GameObject CheckPos, CheckBlock;

    private GameObject ComboObject;
    private GameObject BackGround;

    /// <summary>
    /// Builds a fresh run: it clears the coin counter, chooses prefabs for the mode, spawns the
    /// character and pet at x = -8, places the start block under them and then generates columns 1
    /// to 14. startNum must already be drawn, because the start block and CoinGen use it.
    /// </summary>
    void TestInit()
    {
        nowCoin = 0;
        InCoinText.text = nowCoin.ToString();

        // Blocks5 uses the "Prefabs/4" prefabs, which have the extra top2 and bottom2 tiles. The
        // other three modes share "Prefabs/3".
        if (myChar.Mode == GameMode.Blocks5)
        {
            BlockPrefab = Resources.Load("Prefabs/4/Block") as GameObject;
            BlocksPrefab = Resources.Load("Prefabs/4/Blocks") as GameObject;
        }
        else if (myChar.Mode == GameMode.Blocks3 || myChar.Mode == GameMode.Fog || myChar.Mode == GameMode.Invisual)
        {
            BlockPrefab = Resources.Load("Prefabs/3/Block") as GameObject;
            BlocksPrefab = Resources.Load("Prefabs/3/Blocks") as GameObject;
        }

        // The runner is spawned from the same resource paths as Display, including the 33 offset
        // for hidden characters.
        if (!myChar.hidden) Character = Instantiate(Resources.Load("Character/" + myChar.CharacterNum), new Vector3(-8, 2.5f, 0), Quaternion.identity) as GameObject;
        else Character = Instantiate(Resources.Load("HiddenCharacter/" + (myChar.CharacterNum - 33)), new Vector3(-8, 2.5f, 0), Quaternion.identity) as GameObject;

        if (myChar.petNum != 0)
        {
            Pet = Instantiate(Resources.Load("Pet/" + myChar.petNum)) as GameObject;
            Pet.name = "Pet";
            Pet.transform.SetParent(Character.transform.FindChild("PetPos"));
            Pet.transform.localPosition = Vector3.zero;
        }

        // The start block is a single tile tinted with startNum. It does not get a Blocks
        // component, so Invisual skips it.
        GameObject Start = Instantiate(BlockPrefab, new Vector3(-8f, 1f, 0), Quaternion.identity) as GameObject;
        Start.name = "StartBlock";

        Start.GetComponent<SpriteRenderer>().sprite = BlockImage;
        SelectColor(Start, startNum);

        // The loop starts from the current blocknum, which Reset and StartBtn leave at 1. So
        // columns 1 to 14 are created, and blocknum ends at 15.
        while (blocknum < 15)
        {
            if (myChar.Mode == GameMode.Blocks3 || myChar.Mode == GameMode.Fog || myChar.Mode == GameMode.Invisual)
            {
                SelectMode(3);
            }
            else if (myChar.Mode == GameMode.Blocks5)
            {
                SelectMode(5);
            }
            blocknum++;
        }
    }

    /// <summary>
    /// Used only in Invisual mode. It scans every "Blocks" object and changes the alpha of each
    /// column's three tiles according to its number relative to blockCount: the column two ahead is
    /// made half visible. On the first column the next one is also half visible; after that, the
    /// current and next columns become fully transparent.
    /// </summary>
    void Invisual()
    {
        // Objects tagged "Blocks" that have no Blocks component are skipped by the null check
        // below.
        InvisualBlock = GameObject.FindGameObjectsWithTag("Blocks");

        for (int i = 0; i < InvisualBlock.Length; i++)
        {
            // One GetComponent lookup is made for every comparison. Only top, middle and bottom
            // are changed, so top2 and bottom2 keep their alpha.
            if (InvisualBlock[i].GetComponent<Blocks>() != null)
            {
                // Example: with blockCount 4, column 6 goes to half alpha here, and columns 4 and
                // 5 are cleared by the branch below.
                if (InvisualBlock[i].GetComponent<Blocks>().BlockNum == blockCount + 2)
                {
                    Color color = InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color;
                    color.a = 0.5f;
                    InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color = color;

                    color = InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color;
                    color.a = 0.5f;
                    InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color = color;

                    color = InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color;
                    color.a = 0.5f;
                    InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color = color;
                }

                // At the very start, columns 1 and 2 are left half visible instead of hidden.
                // Later they are cleared once the player has moved past the start.
                if (blockCount == 1)
                {
                    if (InvisualBlock[i].GetComponent<Blocks>().BlockNum == blockCount + 1)
                    {
                        Color color = InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color;
                        color.a = 0.5f;
                        InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color = color;

                        color = InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color;
                        color.a = 0.5f;
                        InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color = color;

                        color = InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color;
                        color.a = 0.5f;
                        InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color = color;
                    }
                }
                else if (InvisualBlock[i].GetComponent<Blocks>().BlockNum == blockCount || InvisualBlock[i].GetComponent<Blocks>().BlockNum == blockCount + 1)
                {
                    // Alpha 0 hides the tiles, but their colliders and their Type are unchanged.
                    Color color = InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color;
                    color.a = 0f;
                    InvisualBlock[i].transform.FindChild("top").GetComponent<SpriteRenderer>().color = color;

                    color = InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color;
                    color.a = 0f;
                    InvisualBlock[i].transform.FindChild("middle").GetComponent<SpriteRenderer>().color = color;

                    color = InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color;
                    color.a = 0f;
                    InvisualBlock[i].transform.FindChild("bottom").GetComponent<SpriteRenderer>().color = color;
                }
            }
        }
    }

    /// <summary>
    /// Builds column blocknum with _num colors (3 or 5). A random starting color is drawn, and each
    /// tile from top down takes the next color, wrapping at _num, so no color repeats within a
    /// column. Example with _num 3 and start 2: top 2, middle 0, bottom 1. With _num 5 and start 3:
    /// top 3, middle 4, bottom 0, top2 1, bottom2 2.
    /// </summary>
    void SelectMode(int _num)
    {
        // The integer Random.Range excludes the upper bound, so the value is 0 to _num - 1.
        int _colorNum = Random.Range(0, _num);
        int Num = Random.Range(0, 3);

        // Columns are placed 2 units apart, starting one step to the right of the start block at x
        // = -8. Example: column 1 sits at x = -6.
        GameObject Block = Instantiate(BlocksPrefab, new Vector3(-8f + blocknum * 2, 1f, 0), Quaternion.identity) as GameObject;
        // BlockNum is what Invisual compares against blockCount, and the name is how BlockMove and
        // MoveButtonDown find the column.
        Block.GetComponent<Blocks>().BlockNum = blocknum;
        Block.name = "Block_" + blocknum;

        Block.transform.FindChild("top").GetComponent<SpriteRenderer>().sprite = BlockImage;
        Block.transform.FindChild("top").GetComponent<Block>().Type = _colorNum;
        CoinGen(Block.transform.FindChild("top").gameObject);
        SelectColor(Block.transform.FindChild("top").gameObject, _colorNum);
        // The index wraps back to 0 when it reaches _num, which keeps it a valid color for
        // SelectColor.
        _colorNum++;

        if (_colorNum == _num)
        {
            _colorNum = 0;
        }

        Num = Random.Range(0, 3);
        Block.transform.FindChild("middle").GetComponent<SpriteRenderer>().sprite = BlockImage;
        Block.transform.FindChild("middle").GetComponent<Block>().Type = _colorNum;
        CoinGen(Block.transform.FindChild("middle").gameObject);
        SelectColor(Block.transform.FindChild("middle").gameObject, _colorNum);
        _colorNum++;

        if (_colorNum == _num)
        {
            _colorNum = 0;
        }

        Num = Random.Range(0, 3);
        Block.transform.FindChild("bottom").GetComponent<SpriteRenderer>().sprite = BlockImage;
        Block.transform.FindChild("bottom").GetComponent<Block>().Type = _colorNum;
        CoinGen(Block.transform.FindChild("bottom").gameObject);
        SelectColor(Block.transform.FindChild("bottom").gameObject, _colorNum);

        // The extra tiles are filled only in Blocks5 mode, continuing the same color rotation.
        if (myChar.Mode == GameMode.Blocks5)
        {
            _colorNum++;
            if (_colorNum == _num)
            {
                _colorNum = 0;
            }

            Num = Random.Range(0, 3);
            Block.transform.FindChild("top2").GetComponent<SpriteRenderer>().sprite = BlockImage;
            Block.transform.FindChild("top2").GetComponent<Block>().Type = _colorNum;
            CoinGen(Block.transform.FindChild("top2").gameObject);
            SelectColor(Block.transform.FindChild("top2").gameObject, _colorNum);
            _colorNum++;

            if (_colorNum == _num)
            {
                _colorNum = 0;
            }

            Num = Random.Range(0, 3);
            Block.transform.FindChild("bottom2").GetComponent<SpriteRenderer>().sprite = BlockImage;
            Block.transform.FindChild("bottom2").GetComponent<Block>().Type = _colorNum;
            CoinGen(Block.transform.FindChild("bottom2").gameObject);
            SelectColor(Block.transform.FindChild("bottom2").gameObject, _colorNum);
        }
    }

    /// <summary>
    /// Tints one sprite by color index 0 to 4. Any other index leaves the current color as it is.
    /// </summary>
    public void SelectColor(GameObject _object, int _colorNum)
    {
        switch (_colorNum)
        {
            case 0:
                _object.GetComponent<SpriteRenderer>().color = new Color(156f / 255f, 255f / 255f, 165f / 255f);
                break;
            case 1:
                _object.GetComponent<SpriteRenderer>().color = new Color(236f / 255f, 223f / 255f, 146f / 255f);
                break;
            case 2:
                _object.GetComponent<SpriteRenderer>().color = new Color(246f / 255f, 132f / 255f, 132f / 255f);
                break;
            case 3:
                _object.GetComponent<SpriteRenderer>().color = new Color(141f / 255f, 0.80487806f, 249f / 255f);
                break;
            case 4:
                _object.GetComponent<SpriteRenderer>().color = new Color(255f / 255f, 1.554878f, 255f / 255f);
                break;
        }
    }

    /// <summary>
    /// Slide controls: a press not over UI begins a swipe, and a release not over UI finishes it
    /// and hands the two screen positions to BlockMove. Releasing over UI cancels the swipe.
    /// </summary>
    void Touch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Presses that start on a UI element are ignored, so tapping a menu button never
            // counts as a swipe.
            if (EventSystem.current.IsPointerOverGameObject(fingerID))
            {
                return;
            }
            // buttonPhase also makes MoveButtonDown ignore the jump button while a swipe is in
            // progress.
            buttonPhase = true;
            startTouch = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (EventSystem.current.IsPointerOverGameObject(fingerID))
            {
                buttonPhase = false;
                return;
            }
            if (buttonPhase)
            {
                buttonPhase = false;
                endTouch = Input.mousePosition;
                // The direction is judged only by screen y. A horizontal swipe with equal y does
                // nothing.
                BlockMove();
            }
        }
    }

    /// <summary>
    /// Moves the current column down one step and makes the tile that now sits on the running line
    /// solid. Blocks.Pos records the offset: 0 means middle, -1 top and 1 bottom, with -2 (top2)
    /// and 2 (bottom2) only in Blocks5. The solid tile is the one whose collider is not a trigger;
    /// all others let the character pass through.
    /// </summary>
    void Down()
    {
        float value;
        // The step size matches the tile spacing of each prefab: 2 units for five tiles and 2.5
        // for three.
        if (myChar.Mode == GameMode.Blocks5) value = 2f;
        else value = 2.5f;

        // Example: from Pos 0, moving down brings the top tile onto the line, so only top is solid
        // and Pos becomes -1.
        if (Block.GetComponent<Blocks>().Pos == 0)
        {
            iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y - value, 0), 0.1f);
            // Collider flags change at once, while the move takes 0.1 s, so the solid tile is
            // chosen before the column has finished moving.
            Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = false;
            Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
            Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
            if (myChar.Mode == GameMode.Blocks5)
            {
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
            }
            // In three-tile modes, Pos -1 is the lowest setting. A further Down does nothing
            // because none of the branches match.
            Block.GetComponent<Blocks>().Pos = -1;
        }
        else if (Block.GetComponent<Blocks>().Pos == 1)
        {
            iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y - value, 0), 0.1f);
            Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
            Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = false;
            Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
            if (myChar.Mode == GameMode.Blocks5)
            {
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
            }
            Block.GetComponent<Blocks>().Pos = 0;
        }
        else if (myChar.Mode == GameMode.Blocks5)
        {
            // Only Blocks5 columns can go down to -2, which brings top2 onto the line.
            if (Block.GetComponent<Blocks>().Pos == -1)
            {
                // From Pos 2, moving down brings the bottom tile back onto the line.
                iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y - value, 0), 0.1f);
                Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = false;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.GetComponent<Blocks>().Pos = -2;
            }
            else if (Block.GetComponent<Blocks>().Pos == 2)
            {
                iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y - value, 0), 0.1f);
                Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = false;
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.GetComponent<Blocks>().Pos = 1;
            }
        }
    }

    /// <summary>
    /// The mirror of Down: it moves the current column up one step and lowers Pos by... raises Pos
    /// by one, making the tile that reaches the line solid. In three-tile modes Pos 1 is the top
    /// limit, and in Blocks5 it is 2.
    /// </summary>
    void Up()
    {
        float value;
        if (myChar.Mode == GameMode.Blocks5) value = 2f;
        else value = 2.5f;

        // Example: from Pos 0, moving up brings the bottom tile onto the line, so Pos becomes 1.
        if (Block.GetComponent<Blocks>().Pos == 0)
        {
            iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y + value, 0), 0.1f);
            Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
            Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
            Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = false;
            if (myChar.Mode == GameMode.Blocks5)
            {
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
            }
            // A further Up at Pos 1 in three-tile modes matches no branch and is ignored.
            Block.GetComponent<Blocks>().Pos = 1;
        }
        else if (Block.GetComponent<Blocks>().Pos == -1)
        {
            iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y + value, 0), 0.1f);
            Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
            Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = false;
            Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
            if (myChar.Mode == GameMode.Blocks5)
            {
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
            }
            Block.GetComponent<Blocks>().Pos = 0;
        }
        else if (myChar.Mode == GameMode.Blocks5)
        {
            // From Pos -2, moving up returns the solid tile to top. From Pos 1 it continues to
            // bottom2.
            if (Block.GetComponent<Blocks>().Pos == -2)
            {
                iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y + value, 0), 0.1f);
                Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = false;
                Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.GetComponent<Blocks>().Pos = -1;
            }
            else if (Block.GetComponent<Blocks>().Pos == 1)
            {
                iTween.MoveTo(Block, new Vector3(Block.transform.position.x, Block.transform.position.y + value, 0), 0.1f);
                Block.transform.FindChild("top").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("middle").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("top2").GetComponent<BoxCollider2D>().isTrigger = true;
                Block.transform.FindChild("bottom2").GetComponent<BoxCollider2D>().isTrigger = false;
                Block.GetComponent<Blocks>().Pos = 2;
            }
        }
    }

    /// <summary>
    /// Swipe handler: it acts only during a run, re-finds the current column when the cached one is
    /// gone, and then shifts it according to the vertical direction of the swipe.
    /// </summary>
    void BlockMove()
    {
        if (!GamePlay) return;

        // A Unity object that has been destroyed compares equal to null, so after a reset the
        // column is looked up again by its number.
        if (Block == null)
        {
            Block = GameObject.Find("Block_" + blockCount);
        }

        // Screen y increases upward, so a swipe that ends lower than it started moves the column
        // down.
        if (startTouch.y > endTouch.y)
        {
            Down();
        }
        else if (startTouch.y < endTouch.y)
        {
            Up();
        }
    }

    /// <summary>
    /// Clears the pet's jump animation flag. Nothing happens when there is no pet.
    /// </summary>
    public void JumpEnd()
    {
        if (Pet != null)
            Pet.GetComponent<Animator>().SetBool("jump", false);
    }

    /// <summary>
    /// Jumps onto the current column if the runner allows it. It moves the character, adds to the
    /// combo and the score, refills time, and locks further jumps until the Character component
    /// sets canMove again.
    /// </summary>
    void Jump()
    {
        // canMove is set to false below, so repeated presses during one jump are ignored.
        if (Character.GetComponent<Character>().canMove)
        {
            Character.GetComponent<Animator>().SetBool("jump", true);
            if (Pet != null)
            {
                Pet.GetComponent<Animator>().SetBool("jump", true);

                // With a pet, three particle effects from "Effect/" plus the pet number are thrown
                // with random forces and removed after 0.5 s.
                for (int i = 0; i < 3; i++)
                {
                    // The integer overload of Random.Range is used, so x is -70 to 69 and y is 70
                    // to 219.
                    float x = Random.Range(-70, 70);
                    float y = Random.Range(70, 220);
                    GameObject effect = Instantiate(Resources.Load("Effect/" + myChar.petNum)) as GameObject;
                    effect.transform.position = Character.transform.FindChild("EffectPos").transform.position;
                    effect.GetComponent<Rigidbody2D>().AddForce(new Vector2(x, y));
                    Destroy(effect, 0.5f);
                }
            }
            // The character moves to the column's x at a fixed height of 2.35 over 0.2 s,
            // whichever tile is solid.
            iTween.MoveTo(Character, new Vector3(Block.transform.position.x, 2.35f, 0), 0.2f);
            Combo++;
            // Only combos of 3 or more are recorded as the maximum, in line with ComboCount, which
            // shows the counter only from 3.
            if (MaxCombo < Combo)
            {
                if (Combo > 2)
                {
                    MaxCombo = Combo;
                }

            }
            // Moving to the next column number raises the score by one. MoveButtonDown then
            // re-finds Block for the new number.
            blockCount++;
            // The lifetime TotalScore stops rising once it reaches 10,000,000, and is saved after
            // each increase.
            if (myChar.TotalScore < 1e+7)
            {
                myChar.TotalScore++;
                myChar.SaveTotalScore();
            }
            PointText.text = (blockCount - 1).ToString();
            // Each jump refills 1 second plus 0.01 per combo step. Example: on combo 20 it adds
            // 1.2 s. TimePass caps the total at 8.
            GameTime += 1f + Combo * 0.01f;
            ComboTime = 0;
            Character.GetComponent<Character>().canMove = false;
            ComboCount();

            // In Invisual mode, the visibility of the columns is updated for the new blockCount.
            if (myChar.Mode == GameMode.Invisual)
            {
                Invisual();
            }
        }
    }

    /// <summary>
    /// Ends a combo when more than one second of frame time passes without a jump. Jump sets
    /// ComboTime back to 0, and it only counts while the combo counter is on screen.
    /// </summary>
    void ComboDelay()
    {
        if (ComboObject.activeSelf)
        {
            ComboTime += Time.deltaTime;

            if (ComboTime > 1)
            {
                if (ComboObject.activeSelf)
                {
                    ComboObject.SetActive(false);
                }

                // Combo is cleared only when the counter was shown, which means a combo below 3 is
                // not timed out here.
                Combo = 0;
            }
        }
    }

    /// <summary>
    /// Drains the time gauge during a run. Over 8 it is clamped; at 0 or below the run stops and
    /// the character shows its end icon; otherwise it drains at a rate set by progress, mode and
    /// speed level, and the gauge is redrawn. Time.deltaTime is 0 while paused, so nothing drains
    /// then.
    /// </summary>
    void TimePass()
    {
        if (GamePlay)
        {
            // On a clamping frame the drain and the gauge redraw are skipped, and the next frame
            // continues from exactly 8.
            if (GameTime > 8)
            {
                GameTime = 8;
            }
            else if (GameTime <= 0)
            {
                // When myChar.crack is set the run does not end at zero. GameTime then stays at or
                // below 0 without any further change.
                if (!(bool)myChar.crack)
                {
                    GamePlay = false;
                    Character.GetComponent<Character>().SetIcon();
                }

            }
            else
            {
                // Normal drain applies without crack, or with crack at speed level 1.
                if (!(bool)myChar.crack || ((bool)myChar.crack && speedLv == 1))
                {
                    if (myChar.Mode != GameMode.Blocks5)
                    {
                        if (blockCount < 180)
                        {
                            // The rate grows smoothly with progress, since blockCount is a float.
                            // Example: at column 90 it is 1 + 90 / 60 = 2.5 times real time.
                            GameTime -= Time.deltaTime * (1 + blockCount / 60);
                        }
                        else
                        {
                            GameTime -= Time.deltaTime * 3;
                        }
                    }
                    else
                    {
                        // Blocks5 adds higher fixed rates after column 300 (3.8 times) and column
                        // 500 (4.2 times). Between 180 and 300 it drains at 3 times, as in the
                        // other modes.
                        if (blockCount < 180)
                        {
                            GameTime -= Time.deltaTime * (1 + blockCount / 60);
                        }
                        else if (blockCount > 500)
                        {
                            GameTime -= Time.deltaTime * 4.2f;
                        }
                        else if (blockCount > 300)
                        {
                            GameTime -= Time.deltaTime * 3.8f;
                        }
                        else
                        {
                            GameTime -= Time.deltaTime * 3;
                        }
                    }
                }
                else if ((bool)myChar.crack && speedLv == 2)
                {
                    // Speed levels 2 and 3 use fixed rates of 4 and 4.5 times real time, whatever
                    // the progress.
                    GameTime -= Time.deltaTime * 4;
                }
                else if ((bool)myChar.crack && speedLv == 3)
                {
                    GameTime -= Time.deltaTime * 4.5f;
                }
                // The gauge is full at 8 seconds. Example: GameTime 2 fills a quarter of it.
                GaugeImage.fillAmount = GameTime / 8;
            }
        }
    }

    /// <summary>
    /// Handler for the on-screen Up_Btn and Down_Btn in button mode. Like BlockMove, it works only
    /// during a run and first re-finds a missing column.
    /// </summary>
    public void UpDownButton(GameObject pGameObject)
    {
        if (!GamePlay) return;

        // The lookup happens before the null check on pGameObject, so it also runs for a null
        // argument.
        if (Block == null)
        {
            Block = GameObject.Find("Block_" + blockCount);
        }

        if (pGameObject == null)
        {
            return;
        }

        switch (pGameObject.name)
        {
            case "Up_Btn":
                Up();
                break;
            case "Down_Btn":
                Down();
                break;
        }
    }

    /// <summary>
    /// Appends one column after the last one, with the color count for the current mode, and
    /// advances blocknum.
    /// </summary>
    public void TestGenBlock()
    {
        if (myChar.Mode == GameMode.Blocks3 || myChar.Mode == GameMode.Fog || myChar.Mode == GameMode.Invisual)
        {
            SelectMode(3);
        }
        else if (myChar.Mode == GameMode.Blocks5)
        {
            SelectMode(5);
        }

        // blocknum is advanced only after SelectMode, because SelectMode uses it to name and place
        // the column.
        blocknum++;
    }

    /// <summary>
    /// Appends a three-tile column using BlockList sprites instead of tints. It uses the same
    /// rotation as SelectMode, starting from a random Type 0 to 2. Unlike SelectMode, it does not
    /// set Blocks.BlockNum.
    /// </summary>
    public void GenBlock()
    {
        GameObject Block = Instantiate(BlocksPrefab, new Vector3(-8f + blocknum * 2, 1f, 0), Quaternion.identity) as GameObject;
        Block.name = "Block_" + blocknum;

        // Num is both the sprite index and the tile Type, so BlockList needs at least three
        // entries.
        int Num = Random.Range(0, 3);
        Block.transform.FindChild("top").GetComponent<SpriteRenderer>().sprite = BlockList[Num];
        Block.transform.FindChild("top").GetComponent<Block>().Type = Num;
        CoinGen(Block.transform.FindChild("top").gameObject);

        // The same wrap as in SelectMode. Example: start 1 gives top 1, middle 2, bottom 0.
        Num++;
        if (Num == 3)
        {
            Num = 0;
        }
        Block.transform.FindChild("middle").GetComponent<SpriteRenderer>().sprite = BlockList[Num];
        Block.transform.FindChild("middle").GetComponent<Block>().Type = Num;
        CoinGen(Block.transform.FindChild("middle").gameObject);

        Num++;
        if (Num == 3)
        {
            Num = 0;
        }

        Block.transform.FindChild("bottom").GetComponent<SpriteRenderer>().sprite = BlockList[Num];
        Block.transform.FindChild("bottom").GetComponent<Block>().Type = Num;
        CoinGen(Block.transform.FindChild("bottom").gameObject);
        blocknum++;
    }

    void BackGroundChange()
    {
    }

    /// <summary>
    /// Finishes a run. It saves new best scores, reports all four mode bests to the leaderboards,
    /// possibly shows a full-screen ad, opens the end panel and fills in its texts.
    /// </summary>
    public void GameEnd()
    {
        // The score is blockCount - 1. The mode and character bests are updated before they are
        // reported and the end texts read them.
        if (blockCount - 1 > myChar.ModeBestScore[(int)myChar.Mode])
        {
            myChar.ModeBestScore[(int)myChar.Mode] = blockCount - 1;
            myChar.SaveBestScore((int)myChar.Mode);
        }

        // The best score of the character is stored separately from the best score of the mode,
        // under index CharacterNum - 1.
        if (blockCount - 1 > myChar.CharacterBestScore[myChar.CharacterNum - 1])
        {
            myChar.CharacterBestScore[myChar.CharacterNum - 1] = blockCount - 1;
            myChar.SaveCharacterBestScore(myChar.CharacterNum - 1);
        }

        // The bests of all four modes are reported on every game end, not only the one just
        // played. The callbacks ignore the result.
        GoogleManager.Instance.ReportScore((long)myChar.ModeBestScore[0], "YOUR_LEADERBOARD_ID_1", (bool success) =>
        {
        });
        GoogleManager.Instance.ReportScore((long)myChar.ModeBestScore[1], "YOUR_LEADERBOARD_ID_2", (bool success) =>
        {
        });
        GoogleManager.Instance.ReportScore((long)myChar.ModeBestScore[2], "YOUR_LEADERBOARD_ID_3", (bool success) =>
        {
        });
        GoogleManager.Instance.ReportScore((long)myChar.ModeBestScore[3], "YOUR_LEADERBOARD_ID_4", (bool success) =>
        {
        });

        // ADNum goes up on every start and restart. Example: after the fifth, this shows a
        // full-screen ad and starts counting again.
        if (ADNum >= 5)
        {
            Ads.Instance.m_Amob.FullAd();
            ADNum = 0;
        }
        EndPanel.SetActive(true);
        // The bonus panel appears only while the timed ad reward is still cooling down.
        if (myChar.flagAD)
            BonusPanel.SetActive(false);
        else
            BonusPanel.SetActive(true);

        // The end sound plays first and the BGM stops afterwards. The sound is an effect object,
        // so stopping the BGM does not cut it off.
        PlaySound(effectSound[3]);
        if (!myChar.isMute)
            Sound.Stop();

        // The end menu grows from 0.9 times its size over 0.3 s.
        iTween.ScaleFrom(EndPanel.transform.FindChild("EndMenu").gameObject, new Vector3(0.9f, 0.9f, 0), 0.3f);
        EndScoreText.text = (blockCount - 1).ToString();
        EndCoinText.text = "x " + nowCoin.ToString();
        EndComboText.text = MaxCombo.ToString();
        EndBestScoreText.text = myChar.ModeBestScore[(int)myChar.Mode].ToString();
    }

    /// <summary>
    /// Restart from the end panel. It starts the run at once, moves the view back, removes every
    /// column, resets counters and time, and rebuilds the level with TestInit. This is Unity's
    /// editor Reset message name, but here it is called from Restart_Btn.
    /// </summary>
    void Reset()
    {
        // Counts toward the ad shown in GameEnd, in the same way as StartBtn.
        ADNum++;
        GamePlay = true;
        if (!myChar.isMute)
            Sound.Play();
        Debug.Log("Reset");

        EndPanel.SetActive(false);
        // Every object tagged "Blocks" is collected for destruction. Destroy takes effect at the
        // end of the frame, so old columns named "Block_1" still exist when Find runs a few steps
        // later.
        GameObject[] Blocks = GameObject.FindGameObjectsWithTag("Blocks");
        // The view goes back to x = 0 before the new level is built at the start position.
        BackGround.transform.position = new Vector3(0, BackGround.transform.position.y, 0);
        mainCamera.transform.position = new Vector3(0, mainCamera.transform.position.y, -10);
        CheckPos.transform.position = new Vector3(0, CheckPos.transform.position.y, 0);
        CheckBlock.transform.position = new Vector3(0, CheckBlock.transform.position.y, 0);
        for (int i = 0; i < Blocks.Length; i++)
        {
            Destroy(Blocks[i]);
        }

        // A new start type is drawn before TestInit, which tints the start block and places coins
        // with it.
        startNum = Random.Range(0, 3);
        colorNum = Random.Range(0, 5);
        Combo = 0;
        blockCount = 1;
        MaxCombo = 0;
        PointText.text = (blockCount - 1).ToString();
        blocknum = 1;
        GameTime = 4f;

        // blocknum and blockCount must both be 1 before this call, so the new columns are numbered
        // from 1 again.
        TestInit();
        // Example: just after the Destroy calls, Find can still return the old "Block_1", because
        // destroyed objects remain until the end of the frame.
        Block = GameObject.Find("Block_" + blockCount);

        // The fog is rebuilt at x = 8 for a new Fog-mode run. Invisual mode gets its starting
        // visibility pass here.
        if (myChar.Mode == GameMode.Fog)
        {
            Destroy(Fog);
            Fog = Instantiate(FogPrefab, new Vector3(8f, 0, 0), Quaternion.identity) as GameObject;
        }
        else if (myChar.Mode == GameMode.Invisual)
        {
            Invisual();
        }

        Debug.Log("after Init");
    }

    /// <summary>
    /// Returns from a run to the main menu. It resets run counters, shows the main panels, closes
    /// every list and the end panel, resumes music unless muted, moves the view back, removes the
    /// columns and the fog. It does not rebuild the preview, so callers follow it with Display.
    /// </summary>
    void GoMenu()
    {
        Combo = 0;
        blockCount = 1;
        MaxCombo = 0;
        PointText.text = (blockCount - 1).ToString();
        blocknum = 1;
        GameTime = 4f;
        nowCoin = 0;
        MainMenu.SetActive(true);
        Logo.SetActive(true);
        SubMenu.SetActive(true);
        CharacterList.SetActive(false);
        PetList.SetActive(false);
        ModeList.SetActive(false);
        TileList.SetActive(false);
        OptionList.SetActive(false);

        InGameMenu.SetActive(false);
        EndPanel.SetActive(false);
        if (!myChar.isMute)
            Sound.Play();

        BackGround.transform.position = new Vector3(0, BackGround.transform.position.y, 0);
        mainCamera.transform.position = new Vector3(0, mainCamera.transform.position.y, -10);
        CheckPos.transform.position = new Vector3(0, CheckPos.transform.position.y, 0);
        CheckBlock.transform.position = new Vector3(0, CheckBlock.transform.position.y, 0);
        GameObject[] Blocks = GameObject.FindGameObjectsWithTag("Blocks");
        for (int i = 0; i < Blocks.Length; i++)
        {
            Destroy(Blocks[i]);
        }

        // The fog is removed only in Fog mode, since it exists only then.
        if (myChar.Mode == GameMode.Fog)
        {
            Destroy(Fog);
        }
    }

    /// <summary>
    /// Adds a coin above a tile with a one-in-six chance, but only on tiles whose Type equals
    /// startNum. Example: with startNum 1, about one type-1 tile in six carries a coin, and tiles
    /// of other types never do.
    /// </summary>
    void CoinGen(GameObject _pos)
    {
        // The integer Random.Range(0, 6) returns 0 to 5, so 0 comes up one time in six.
        if (_pos.GetComponent<Block>().Type == startNum && Random.Range(0, 6) == 0)
        {
            GameObject Coin = Instantiate(CoinPrefab);

            // An empty "coinPos" child is placed 0.65 units above the tile's center, and the coin
            // is placed at its origin, so the coin moves with the column.
            GameObject CoinPos = new GameObject();
            CoinPos.transform.parent = _pos.transform;
            CoinPos.name = "coinPos";
            CoinPos.transform.localPosition = new Vector3(0, 0.65f, 0);
            Coin.transform.parent = CoinPos.transform;
            Coin.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Makes a tile solid only when its Type equals startNum. Otherwise it lets the character pass
    /// through.
    /// </summary>
    void ColliderCheck(GameObject _Check)
    {
        if (_Check.GetComponent<Block>().Type == startNum)
        {
            _Check.GetComponent<BoxCollider2D>().isTrigger = false;
        }
        else
        {
            _Check.GetComponent<BoxCollider2D>().isTrigger = true;
        }
    }

    /// <summary>
    /// Sets the named tile of the current Block from BlockList by index, adds a possible coin and
    /// applies the startNum collider rule. Block must already be assigned.
    /// </summary>
    void TileSetting(string _loc, int _num)
    {
        Block.transform.FindChild(_loc).GetComponent<SpriteRenderer>().sprite = BlockList[_num];
        Block.transform.FindChild(_loc).GetComponent<Block>().Type = _num;
        CoinGen(Block.transform.FindChild(_loc).gameObject);
        ColliderCheck(Block.transform.FindChild(_loc).gameObject);
    }
    #endregion

    #region FirstSelect
    /// <summary>
    /// Highlights the chosen tile-set button among Tile1 to Tile4, dims the rest, and reloads
    /// BlockList for the new set.
    /// </summary>
    void TileSelect()
    {
        // The loop runs over tile types 1 to 4. A blockType outside that range leaves every button
        // dimmed.
        for (int i = 1; i < 5; i++)
        {
            if (i == myChar.blockType)
            {
                GameObject.Find("Tile" + myChar.blockType + "_Btn").GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
            }
            else
            {
                GameObject.Find("Tile" + i + "_Btn").GetComponent<Image>().color = new Color(100f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
            }
        }
        // Only the sprite list changes. Tiles already built keep their old sprites.
        BlockList = Resources.LoadAll<Sprite>("Tile/TileSet_" + myChar.blockType);
    }

    /// <summary>
    /// Highlights the button of the current character among the regular characters and dims the
    /// others. Every "Char" object from 1 to the resource count must be active.
    /// </summary>
    void FirstCharacterSelect()
    {
        for (int i = 1; i < Resources.LoadAll("Character").Length + 1; i++)
        {
            if (i == myChar.CharacterNum)
            {
                GameObject.Find("Char" + myChar.CharacterNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
            }
            else
            {
                GameObject.Find("Char" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
            }
        }
    }

    /// <summary>
    /// As FirstCharacterSelect, but for pets, starting at "Pet0", the no-pet entry.
    /// </summary>
    void FirstPetSelect()
    {
        // The loop starts at 0 and runs to the resource count inclusive, so "Pet0" to "Pet(count)"
        // must all exist.
        for (int i = 0; i < Resources.LoadAll("Pet").Length + 1; i++)
        {
            if (i == myChar.petNum)
            {
                GameObject.Find("Pet" + myChar.petNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
            }
            else
            {
                GameObject.Find("Pet" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
            }
        }
    }
    #endregion

    #region Tile
    /// <summary>
    /// Selects regular character _num (2 and above) if it is unlocked. Otherwise it unlocks it
    /// without charging and refreshes the lock panels. Called from InAppTest when myChar.crack is
    /// set.
    /// </summary>
    void CharacterSelect(int _num)
    {
        // characterLock has no entry for character 1, so character _num is stored under index _num
        // - 2.
        if (myChar.characterLock[_num - 2])
        {
            myChar.hidden = false;
            myChar.SaveHidden();
            // CharacterNum is changed before Display, which loads the preview from it, and is
            // saved afterwards.
            myChar.CharacterNum = _num;
            Display();
            myChar.SaveCharacterNum();
            for (int i = 1; i < Resources.LoadAll("Character").Length + 1; i++)
            {
                if (i == myChar.CharacterNum)
                {
                    GameObject.Find("Char" + myChar.CharacterNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
                }
                else
                {
                    GameObject.Find("Char" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
                }
            }
        }
        else
        {
            // Unlocking only marks the character as owned. A second press then selects it.
            myChar.characterLock[_num - 2] = true;
            myChar.SaveCharacterLock(_num - 2);
            LockCharacter();
        }
    }

    /// <summary>
    /// Selects or unlocks hidden character _num. It unlocks freely when myChar.crack is set, and
    /// otherwise only when the lifetime TotalScore has reached _count, which is its entry in
    /// hiddenGoal. A successful unlock shows a reveal that Update dismisses on the next press.
    /// </summary>
    void HiddenCharacterSelect(int _num, int _count)
    {
        // hiddenCharacterLock is indexed from 0, so hidden character _num is stored under _num -
        // 1.
        if (myChar.hiddenCharacterLock[_num - 1])
        {
            myChar.hidden = true;
            myChar.SaveHidden();
            // Example: with 33 regular characters, hidden character 1 becomes CharacterNum 34.
            // Display subtracts 33 again to load "HiddenCharacter/1".
            myChar.CharacterNum = _num + Resources.LoadAll("Character").Length;
            Display();
            myChar.SaveCharacterNum();
            for (int i = 1; i < Resources.LoadAll("HiddenCharacter").Length + Resources.LoadAll("Character").Length + 1; i++)
            {
                if (i == myChar.CharacterNum)
                {
                    GameObject.Find("Char" + myChar.CharacterNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
                }
                else
                {
                    GameObject.Find("Char" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
                }
            }
        }
        else if ((bool)myChar.crack)
        {
            // Unlocking does not select the character. The player has to press the button again.
            myChar.hiddenCharacterLock[_num - 1] = true;
            myChar.SaveHiddenCharacterLock(_num - 1);
            LockHiddenCharacter();

            // The reveal is a gacha prefab with the hidden character as its child, shown at three
            // times its size with gravity off. The character list, score panel and set panel are
            // hidden until Update destroys hiddenPrefab.
            hiddenPrefab = Instantiate(GachaPrefab, new Vector3(0, 2f, 0), Quaternion.identity) as GameObject;
            GameObject Character = Instantiate(Resources.Load("HiddenCharacter/" + _num), new Vector3(0, 2f, 0), Quaternion.identity) as GameObject;
            Character.transform.localScale = Character.transform.localScale * 3;
            Character.GetComponent<Rigidbody2D>().gravityScale = 0;
            Character.GetComponent<Character>().gacha = true;
            Character.GetComponent<SpriteRenderer>().sortingLayerName = "GachaChar";
            Character.transform.SetParent(hiddenPrefab.transform);
            CharacterList.SetActive(false);
            ScorePanel.SetActive(false);
            SetPanel.SetActive(false);
        }
        else if (myChar.TotalScore >= _count)
        {
            myChar.hiddenCharacterLock[_num - 1] = true;
            myChar.SaveHiddenCharacterLock(_num - 1);
            LockHiddenCharacter();

            hiddenPrefab = Instantiate(GachaPrefab, new Vector3(0, 2f, 0), Quaternion.identity) as GameObject;
            GameObject Character = Instantiate(Resources.Load("HiddenCharacter/" + _num), new Vector3(0, 2f, 0), Quaternion.identity) as GameObject;
            Character.transform.localScale = Character.transform.localScale * 3;
            Character.GetComponent<Rigidbody2D>().gravityScale = 0;
            Character.GetComponent<Character>().gacha = true;
            Character.GetComponent<SpriteRenderer>().sortingLayerName = "GachaChar";
            Character.transform.SetParent(hiddenPrefab.transform);
            CharacterList.SetActive(false);
            ScorePanel.SetActive(false);
            SetPanel.SetActive(false);
        }
        else
        {
            // No unlock and no cost: a popup only tells the player the condition has not been met.
            OnPopup("조건 미달성", -1, false, false);
        }
    }

    /// <summary>
    /// Selects pet _num if it is owned. Otherwise it unlocks it for free when myChar.crack is set,
    /// or for _cost tickets when enough tickets are held. Unlocking does not select the pet.
    /// </summary>
    void PetSelect(int _num, int _cost)
    {
        // petLock is indexed from 0 for pets numbered from 1.
        if (myChar.petLock[_num - 1])
        {
            myChar.petNum = _num;
            Display();
            myChar.SavePetNum();
            for (int i = 0; i < Resources.LoadAll("Pet").Length + 1; i++)
            {
                if (i == myChar.petNum)
                {
                    GameObject.Find("Pet" + myChar.petNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
                }
                else
                {
                    GameObject.Find("Pet" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
                }
            }
        }
        else if ((bool)myChar.crack)
        {
            // Unlocks without spending tickets and refreshes the pet panels.
            myChar.petLock[_num - 1] = true;
            myChar.SavePetLock(_num - 1);
            LockPet();
        }
        else if (!(bool)myChar.crack)
        {
            // Example: with 4 tickets and a cost of 5, the popup is shown and nothing is spent.
            // With 5 tickets, the count goes to 0 and the pet is unlocked.
            if ((int)myChar.Ticket >= _cost)
            {
                myChar.Ticket -= _cost;
                myChar.SaveTicket();
                SetTopUI();
                myChar.petLock[_num - 1] = true;
                myChar.SavePetLock(_num - 1);
                LockPet();
            }
            else
            {
                OnPopup("티켓 부족", -1, false, false);
            }
        }
    }

    /// <summary>
    /// Handler for regular characters 2 to 33. With myChar.crack set it goes through
    /// CharacterSelect, which unlocks for free. Otherwise an owned character is selected, and a
    /// locked one starts a purchase, but only when the network is reachable and the platform user
    /// is signed in.
    /// </summary>
    void InAppTest(int _num)
    {
        // When crack is set, a locked character is unlocked rather than bought.
        if ((bool)myChar.crack)
        {
            CharacterSelect(_num);
        }
        else if (!(bool)myChar.crack)
        {
            // Same selection steps as CharacterSelect, for a character that is already owned.
            if (myChar.characterLock[_num - 2])
            {
                myChar.hidden = false;
                myChar.SaveHidden();
                myChar.CharacterNum = _num;
                Display();
                myChar.SaveCharacterNum();
                for (int i = 1; i < Resources.LoadAll("Character").Length + 1; i++)
                {
                    if (i == myChar.CharacterNum)
                    {
                        GameObject.Find("Char" + myChar.CharacterNum).GetComponent<Image>().color = new Color(200f / 255f, 100f / 255f, 100f / 255f, 100f / 255f);
                    }
                    else
                    {
                        GameObject.Find("Char" + i).GetComponent<Image>().color = new Color(220f / 255f, 220f / 255f, 220f / 255f, 100f / 255f);
                    }
                }
            }
            else
            {
                // Each failed condition shows a popup and leaves the lock unchanged.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    if (Social.localUser.authenticated)
                    {
                        // Purchaser receives the character number as the product selector. No
                        // unlock happens here.
                        Purchaser.Instance.BuyConsumable(_num);
                    }
                    else
                    {
                        OnPopup("로그인 필요", -1, false, false);

                    }
                }
                else
                {
                    OnPopup("네트워크가\n 연결되지않았습니다", -1, false, false);
                }
            }
        }
    }
    #endregion

    #region Escape

    /// <summary>
    /// Handles the Back key. Outside a run it closes the top-most open layer in a fixed priority
    /// order; with nothing open on the main menu it asks to quit. During a run it toggles the pause
    /// menu. It does nothing while a gacha roll is animating.
    /// </summary>
    void Escape()
    {
        // Unlike the rest of the method, this check does not depend on the key, so the method
        // returns every frame while Gachaing is set.
        if (Gachaing) return;
        // GetKeyUp is true only on the frame the key is released, so one press closes one layer.
        if (!GamePlay)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // The first close of the tutorial on a first launch opens the control chooser and
                // saves that the first launch is over.
                if (Tutorial.activeSelf)
                {
                    Tutorial.SetActive(false);
                    if (myChar.isfirst)
                    {
                        JoystickPanel.SetActive(true);
                        myChar.isfirst = false;
                        myChar.SaveIsFirst();
                    }
                }
                else if (SimplePopup.activeSelf)
                {
                    SimplePopup.SetActive(false);
                    flagPopup = false;
                }
                else if (GaCha != null && !Gachaing)
                {
                    Destroy(GaCha);
                    Logo.SetActive(true);
                    ScorePanel.SetActive(true);
                    if (isSetEffect)
                    {
                        SetPanel.SetActive(true);
                    }
                    xPanel.SetActive(false);
                }
                else if (SelectPopup.activeSelf)
                {
                    SelectPopup.SetActive(false);
                    // When a type-7 question is dismissed this way, TotalScore is set to 0 and
                    // saved.
                    if (selectType == 7)
                    {
                        myChar.TotalScore = 0;
                        myChar.SaveTotalScore();
                    }
                }
                else if (EndPanel.activeSelf)
                {
                    // Leaving the end panel has the same effect as GoMenu_Btn.
                    GoMenu();
                    Display();
                    GameStart = false;
                }
                else if (GachaPanel.activeSelf)
                {
                    GachaPanel.SetActive(false);
                }
                else if (CharacterList.activeSelf)
                {
                    CharacterList.SetActive(false);
                    Logo.SetActive(true);
                }
                else if (PetList.activeSelf)
                {
                    PetList.SetActive(false);
                    Logo.SetActive(true);
                }
                else if (JoystickPanel.activeSelf)
                {
                    JoystickPanel.SetActive(false);
                }
                else if (ModeList.activeSelf)
                {
                    ModeList.SetActive(false);
                    Logo.SetActive(true);
                }
                else if (OptionList.activeSelf)
                {
                    OptionList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    // No quit prompt while a run is marked as started.
                    if (GameStart)
                        return;
                    OnSelectPopup("종료하시겠습니까?");
                    selectType = 1;
                }
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Time.timeScale 0 freezes Time.deltaTime, which stops the gauge drain, the combo
                // timer and the ad timer while the pause menu is open.
                if (MenuPanel.activeSelf)
                {
                    MenuPanel.SetActive(false);
                    Time.timeScale = 1;
                }
                else
                {
                    MenuPanel.SetActive(true);
                    Time.timeScale = 0;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Picks the tile sprite and background for myChar.Map and applies the background at once. Maps
    /// not listed keep the current sprites.
    /// </summary>
    void MapSelect()
    {
        switch (myChar.Map)
        {
            case MapIndex.Sky:
                BlockImage = Resources.Load<Sprite>("Block/Cloud/1");
                Map = Resources.Load<Sprite>("Map/1");
                GameObject.Find("BackGround").GetComponent<SpriteRenderer>().sprite = Map;
                break;
            case MapIndex.Korea:
                BlockImage = Resources.Load<Sprite>("Block/Circle");
                Map = Resources.Load<Sprite>("Map/2");
                GameObject.Find("BackGround").GetComponent<SpriteRenderer>().sprite = Map;
                break;
        }
    }

    /// <summary>
    /// Makes the lock, check and cost overlays of every regular character button match
    /// myChar.characterLock. Owned characters show the check, and locked ones show the lock and the
    /// price.
    /// </summary>
    public void LockCharacter()
    {
        for (int i = 0; i < characterlocklength; i++)
        {
            if (myChar.characterLock[i])
            {
                CharLockPanel[i].SetActive(false);
                charcheckImagePanel[i].SetActive(true);
                charcostPanel[i].SetActive(false);
            }
            else if (!myChar.characterLock[i])
            {
                CharLockPanel[i].SetActive(true);
                charcheckImagePanel[i].SetActive(false);
                charcostPanel[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// As LockCharacter, for hidden characters. Locked ones also show progress as TotalScore
    /// against hiddenGoal, with the text capped at the goal.
    /// </summary>
    public void LockHiddenCharacter()
    {
        for (int i = 0; i < hiddencharacterlocklength; i++)
        {
            if (myChar.hiddenCharacterLock[i])
            {
                HiddenCharLockPanel[i].SetActive(false);
                HiddenCharcheckImagePanel[i].SetActive(true);
                HiddenCharcostPanel[i].SetActive(false);
            }
            else if (!myChar.hiddenCharacterLock[i])
            {
                HiddenCharLockPanel[i].SetActive(true);
                HiddenCharcheckImagePanel[i].SetActive(false);
                HiddenCharcostPanel[i].SetActive(true);
                // Example: with TotalScore 6200, goal 5000 shows "5000", and goal 10000 shows
                // "6200".
                HiddenGaugeText[i].text = myChar.TotalScore < hiddenGoal[i] ? myChar.TotalScore.ToString() : hiddenGoal[i].ToString();
                HiddenGaugeImage[i].fillAmount = myChar.TotalScore / hiddenGoal[i];
            }
        }
    }

    /// <summary>
    /// Makes the pet overlays match myChar.petLock.
    /// </summary>
    public void LockPet()
    {
        for (int i = 0; i < petlength; i++)
        {
            if (myChar.petLock[i])
            {
                PetLockPanel[i].SetActive(false);
                PetcheckImagePanel[i].SetActive(true);
                PetcostPanel[i].SetActive(false);
            }
            else if (!myChar.petLock[i])
            {
                PetLockPanel[i].SetActive(true);
                PetcheckImagePanel[i].SetActive(false);
                PetcostPanel[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resolves one gacha roll, which is paid for by GachaBoxBtn. With a one-in-ten chance it gives
    /// a ticket; otherwise it gives a random regular character from 2 to the last, or 100 coins if
    /// that character is already owned. The prize is shown inside a scaled gacha object, and
    /// Gachaing stays set until its scale animation ends.
    /// </summary>
    public void GetGacha()
    {
        // xPanel, shown here and hidden again when the reveal is dismissed, is visible only while
        // a reveal is on screen.
        xPanel.SetActive(true);

        Analytics.CustomEvent("GetGacha", new Dictionary<string, object>
        {
            { "CharacterNum",myChar.CharacterNum }
        });
        // The same panels are restored when Update or Escape destroys GaCha.
        GachaPanel.SetActive(false);
        Logo.SetActive(false);
        ScorePanel.SetActive(false);
        if (isSetEffect)
            SetPanel.SetActive(false);

        GaCha = Instantiate(GachaPrefab, new Vector3(0f, 2f, 0f), Quaternion.identity) as GameObject;
        GaCha.name = "Gacha";
        // Integer Random.Range(0, 10) gives 0 to 9, so the ticket comes up one time in ten.
        int GachaNum = Random.Range(0, 10);
        if (GachaNum == 0)
        {
            GachaCharacter = Instantiate(Resources.Load("Prefabs/Tikcet"), new Vector3(0f, 0f, 0f), Quaternion.Euler(0, 0, -45)) as GameObject;
            GachaCharacter.GetComponent<SpriteRenderer>().sortingLayerName = "GachaChar";
            GachaCharacter.transform.SetParent(GaCha.transform);
            GachaCharacter.transform.localPosition = new Vector3(0, 0, 0);
            // The ticket is added and saved immediately, while the reveal is still animating.
            myChar.Ticket += 1;
            myChar.SaveTicket();
            SetTopUI();
        }
        else
        {
            // The upper bound is exclusive, so this picks from 2 to the number of "Character"
            // resources. Character 1 is never drawn.
            int RandomNum = Random.Range(2, Resources.LoadAll("Character").Length + 1);
            GachaCharacter = Instantiate(Resources.Load("Character/" + RandomNum), new Vector3(0f, 2f, 0f), Quaternion.identity) as GameObject;
            GachaCharacter.transform.localScale = GachaCharacter.transform.localScale * 3;
            GachaCharacter.GetComponent<Rigidbody2D>().gravityScale = 0;
            GachaCharacter.GetComponent<Character>().gacha = true;
            GachaCharacter.GetComponent<SpriteRenderer>().sortingLayerName = "GachaChar";
            GachaCharacter.transform.SetParent(GaCha.transform);
            // characterLock[RandomNum - 2] is the usual offset for characters from 2 upward.
            if (myChar.characterLock[RandomNum - 2])
            {
                OnPopup("케릭터가 이미 있어요\n100코인 드릴게요", -1, false, false);
                myChar.Coin += 100;
                myChar.SaveCoin();
                SetTopUI();
            }
            else
            {
                myChar.characterLock[RandomNum - 2] = true;
                myChar.SaveCharacterLock(RandomNum - 2);
                LockCharacter();
            }
        }

        // The gacha object grows from half size over 0.2 s. On completion iTween sends "GachaEnd"
        // to this GameObject, which clears Gachaing and allows the reveal to be dismissed.
        iTween.ScaleFrom(GaCha, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0f), "time", 0.2f, "oncomplete", "GachaEnd", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Called by name by the iTween oncomplete set up in GetGacha, so renaming it would leave
    /// Gachaing set for good.
    /// </summary>
    void GachaEnd()
    {
        Gachaing = false;
    }

    #region Load/Save


    /// <summary>
    /// Shows or hides the loading overlay.
    /// </summary>
    public void OnLoading(bool flag)
    {
        if (flag)
        {
            LoadingPanel.SetActive(true);
        }
        else
        {
            LoadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Turns GoogleManager's cloud flags into popups while myChar.m_flagCloud is set. A failure
    /// shows a save or load message, chosen by cloudsave. A finished save or load shows its result.
    /// Closing the result popup clears every flag and, after a successful load, reloads "LogoScene"
    /// so the loaded data is used.
    /// </summary>
    void SaveLoad()
    {
        // All of this is skipped until myChar.m_flagCloud is set.
        if (MyObject.myChar.m_flagCloud)
        {
            // Each result branch below opens a popup, which sets flagPopup, so the next press is
            // handled here. That is also the press Update uses to close the popup.
            if (flagPopup)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (SimplePopup != null)
                    {
                        MyObject.myChar.m_flagCloud = false;
                        flagPopup = false;
                        SimplePopup.gameObject.SetActive(false);
                        // Only a load that did not fail reloads the scene. A save, or a failed
                        // load, just returns to the current screen.
                        if (GoogleManager.Instance.CloudLoad && !GoogleManager.Instance.CloudFail)
                        {
                            GoogleManager.Instance.CloudSave = false;
                            GoogleManager.Instance.CloudLoad = false;
                            GoogleManager.Instance.CloudFail = false;
                            SceneManager.LoadScene("LogoScene");
                        }

                        // The flags are cleared in both cases, so the same result is not reported
                        // twice.
                        GoogleManager.Instance.CloudSave = false;
                        GoogleManager.Instance.CloudLoad = false;
                        GoogleManager.Instance.CloudFail = false;
                    }
                }
            }
            else
            {
                // Failure is checked first. cloudsave tells a failed save apart from a failed
                // load, and CloudLoad then separates a load that found no data from other load
                // errors.
                if (GoogleManager.Instance.CloudFail)
                {
                    OnLoading(false);
                    if (cloudsave)
                    {
                        OnPopup("저장 실패", -1, false, false);
                    }
                    else
                    {
                        if (GoogleManager.Instance.CloudLoad)
                        {
                            OnPopup("저장된 데이터가\n없습니다", -1, false, false);
                        }
                        else
                        {
                            OnPopup("불러오기 실패", -1, false, false);

                        }
                    }
                    // InAppCheck marks a save that followed a purchase. It is cleared once any
                    // cloud result has been shown.
                    myChar.InAppCheck = false;

                }
                else if (GoogleManager.Instance.CloudSave)
                {
                    Debug.Log("Save Complete!!!!!!!!!!");
                    // A save that follows a purchase gets a different success message.
                    if (!myChar.InAppCheck)
                        OnPopup("저장 완료", -1, false, false);
                    else if (myChar.InAppCheck)
                        OnPopup("성공(자동 저장)", -1, false, false);
                    OnLoading(false);
                    myChar.InAppCheck = false;
                    // Only CloudSave is cleared here. CloudLoad stays set until the popup is
                    // closed, because the close handler uses it to decide whether to reload the
                    // scene.
                    GoogleManager.Instance.CloudSave = false;
                }
                else if (GoogleManager.Instance.CloudLoad)
                {
                    // On a successful load the flags stay set, so the next press can reload the
                    // scene.
                    OnLoading(false);
                    OnPopup("불러오기 성공", -1, false, false);
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// Grants a purchase: either character index _num, used directly as the characterLock index, or
    /// 600 coins. It then offers a cloud save. Calls with neither flag set do nothing.
    /// </summary>
    public void InApp(int _num = -1, bool _character = false, bool _money = false)
    {
        if (_character)
        {
            // Unlike the buttons, which pass a character number, _num here is already the array
            // index.
            MyObject.myChar.characterLock[_num] = true;
            MyObject.myChar.SaveCharacterLock(_num);
            LockCharacter();
            // cloudsave is set before the question is asked, so a failure after Yes is reported as
            // a save failure.
            cloudsave = true;
            OnSelectPopup("게임을\n저장하시겠습니까?\n(추천)");
            selectType = 4;
        }
        else if (_money)
        {
            MyObject.myChar.Coin += 600;
            MyObject.myChar.SaveCoin();
            SetTopUI();
            cloudsave = true;
            OnSelectPopup("게임을\n저장하시겠습니까?\n(추천)");
            selectType = 4;
        }
    }

    #region Popup
    /// <summary>
    /// Shows a one-button message. Only _message is used; the other parameters have no effect. The
    /// next mouse press closes it through Update.
    /// </summary>
    public void OnPopup(string _message, int _num = -1, bool _character = false, bool _money = false)
    {
        SimplePopup.SetActive(true);
        SimpleText.text = _message;
        flagPopup = true;
    }

    /// <summary>
    /// Shows a yes/no question. The caller sets selectType right after, and the Yes and No buttons
    /// act on it.
    /// </summary>
    void OnSelectPopup(string _message)
    {
        SelectPopup.SetActive(true);
        SelectText.text = _message;
    }
    #endregion

    /// <summary>
    /// Binds the saved data to a platform account while signed in. On first sign-in it records the
    /// account's id and name and saves progress to disk. If a different account is signed in later,
    /// it asks whether to load that account's data.
    /// </summary>
    void Connect()
    {
        if (GoogleManager.Instance.Authenticated)
        {
            // An empty stored UserID means no account has been bound yet.
            if (SecurityPlayerPrefs.UserID == string.Empty)
            {
                Debug.Log("connect!!!!!!!!!!!!");
                SecurityPlayerPrefs.UserID = Social.Active.localUser.id;
                SecurityPlayerPrefs.UserName = Social.Active.localUser.userName;
                myChar.SaveUserID();
                Debug.Log("SecurityPlayerPrefs.UserID : " + SecurityPlayerPrefs.UserID);
                Debug.Log("Social.Active.localUser.id : " + Social.Active.localUser.id);
                Debug.Log("SecurityPlayerPrefs.UserName : " + SecurityPlayerPrefs.UserName);
                Debug.Log("Social.Active.localUser.userName : " + Social.Active.localUser.userName);
                // The current progress is written to disk right after the account is bound.
                GoogleManager.Instance.mProgress.SaveToDisk();
            }
            else if (Social.Active.localUser.id != SecurityPlayerPrefs.UserID)
            {
                // The question is raised again every frame while the ids differ. Yes stores the
                // new id and loads; No signs out.
                OnSelectPopup("새데이터를\n불러오시겠습니까??");
                selectType = 3;
            }
        }
    }

    /// <summary>
    /// Saves the current time and the remaining ad cooldown, so SetADTime can deduct the time spent
    /// away on the next start.
    /// </summary>
    private void OnApplicationQuit()
    {
        myChar.NowDate = System.DateTime.Now.ToString();
        myChar.SaveNowDate();
        myChar.SaveADTime();
    }

    /// <summary>
    /// Going to the background saves the same timestamp as quitting. Coming back recomputes the ad
    /// cooldown, opens the pause menu if a run was active, or gives the review reward when the
    /// review page was opened.
    /// </summary>
    public void OnApplicationPause(bool _status)
    {
        if (_status)
        {
            myChar.NowDate = System.DateTime.Now.ToString();
            myChar.SaveNowDate();
            myChar.SaveADTime();
        }
        else
        {
            // The cooldown is recomputed from the saved time before anything else on resume.
            SetADTime(System.DateTime.Now);
            // A run interrupted by the app going to the background resumes paused, with the time
            // scale at 0.
            if (GamePlay)
            {
                MenuPanel.SetActive(true);
                Time.timeScale = 0;
            }
            else if (!GamePlay && flagReview)
            {
                // flagReview is set only by the Yes answer that opens the store page, and it is
                // cleared here, so each such visit pays 3 tickets once.
                OnPopup("티켓 3개 획득", -1, false, false);
                myChar.Ticket += 3;
                myChar.Review = true;
                myChar.SaveTicket();
                myChar.SaveReview();
                SetTopUI();
                flagReview = false;
            }
        }
    }

    /// <summary>
    /// Pays the rewarded-ad prize and restarts the 300-second cooldown. One time in twenty it gives
    /// a ticket; otherwise it gives 70 to 169 coins.
    /// </summary>
    public void EndAd()
    {
        // Random.Range(0, 20) returns 0 to 19, so matching 1 happens one time in twenty.
        if (Random.Range(0, 20) == 1)
        {
            myChar.Ticket += 1;
            myChar.SaveTicket();
            OnPopup("티켓 " + 1 + "개 획득", -1, false, false);
        }
        else
        {
            // The integer upper bound is exclusive, so the coins range from 70 to 169.
            int num = Random.Range(70, 170);
            myChar.Coin += num;
            myChar.SaveCoin();
            OnPopup("코인 " + num + " 획득", -1, false, false);
        }
        myChar.flagAD = false;
        // flagAD false plus ADTime 300 starts a new cooldown, which ADTimePass counts down.
        myChar.ADTime = 300;
        myChar.SaveADTime();
        myChar.SaveFlagAD();
        SetTopUI();
        // Showing the bonus panel displays the new countdown right away.
        BonusPanel.SetActive(true);
    }

    /// <summary>
    /// Counts the ad cooldown down by one each time a full second of scaled time passes. At zero
    /// the reward becomes available and the counter goes back to 300. It saves both values every
    /// frame while counting.
    /// </summary>
    void ADTimePass()
    {
        if (!myChar.flagAD)
        {
            adtime += Time.deltaTime;
            // adtime is set back to 0, not reduced by 1, so the spare fraction is lost and each
            // tick takes slightly more than a second.
            if (adtime >= 1)
            {
                myChar.ADTime--;
                adtime = 0;
            }

            // Reaching 0 makes the reward available; ADTime goes back to 300 so that the next
            // cooldown starts full.
            if (myChar.ADTime <= 0)
            {
                myChar.flagAD = true;
                myChar.ADTime = 300;
            }
            // Saving every frame keeps the stored cooldown current even if the app is killed
            // without a quit message.
            myChar.SaveADTime();
            myChar.SaveFlagAD();


        }
    }

    /// <summary>
    /// Reloads the saved cooldown and deducts the time since the saved timestamp. A cooldown still
    /// running is kept, capped at 300. One that has run out makes the reward available. The
    /// timestamp is then moved to now.
    /// </summary>
    public void SetADTime(System.DateTime _TimeNow)
    {
        Debug.Log("SetADTime");
        myChar.ADTime = myChar.LoadADTime();
        myChar.NowDate = myChar.LoadNowDate();
        // The stored date string is parsed with the same culture it was written in, by
        // DateTime.Now.ToString().
        System.TimeSpan term = _TimeNow - System.DateTime.Parse(myChar.NowDate);

        // A stored ADTime of 0 or less is left as it is.
        if (myChar.ADTime > 0)
        {
            // Example: with 200 seconds left and 150 seconds away, 50 remain. With 250 seconds
            // away, the result is -50, which falls into the else branch.
            int remaining = myChar.ADTime - (int)term.TotalSeconds;
            if (remaining > 0)
            {
                // If the clock moved backwards, the elapsed time is negative and remaining can
                // exceed the stored value. The cap keeps it at 300 or less.
                if (remaining > 300)
                {
                    myChar.ADTime = 300;
                }
                else
                {
                    myChar.ADTime = remaining;
                }
            }
            else
            {
                // The cooldown ended while the app was away, so the reward is made available and
                // the counter is refilled.
                myChar.ADTime = 300;
                myChar.flagAD = true;
            }
        }
        // Only the in-memory timestamp changes here. SaveNowDate is not called, so the stored date
        // is updated by the next pause or quit.
        myChar.NowDate = System.DateTime.Now.ToString();
        myChar.SaveADTime();
        myChar.SaveFlagAD();
    }
    #endregion

    #region Button

    /// <summary>
    /// Jump button. During a run, and when no swipe is in progress, it jumps onto the current
    /// column and then re-finds Block under the possibly new blockCount. The jump sound plays
    /// whenever pGameObject is not null, even outside a run.
    /// </summary>
    public void MoveButtonDown(GameObject pGameObject)
    {
        if (pGameObject == null)
        {
            return;
        }

        switch (pGameObject.name)
        {
            case "Move_Btn":
                // This returns before the sound, so a press during a swipe is silent.
                if (buttonPhase) return;
                if (GamePlay)
                {
                    if (Block == null)
                    {
                        Block = GameObject.Find("Block_" + blockCount);
                    }

                    // Jump uses Block's position, so the old column has to be found before
                    // jumping.
                    Jump();
                    // After a jump, blockCount has moved on, so Up and Down now act on the next
                    // column. If the jump was refused, the same column is found again.
                    Block = GameObject.Find("Block_" + blockCount);
                }
                break;
        }

        // The effect sound is played through PlaySound, which skips it while muted.
        PlaySound(effectSound[1]);
    }

    /// <summary>
    /// Main menu and in-game button router, switching on the name of the pressed GameObject.
    /// Unknown names do nothing except the click sound at the end. Every button is ignored while a
    /// gacha roll is animating.
    /// </summary>
    public void ButtonDown(GameObject pGameObject)
    {
        if (pGameObject == null)
        {
            return;
        }

        // This return also skips the click sound.
        if (Gachaing) return;

        switch (pGameObject.name)
        {
            // Cycles the speed through 1, 2, 3, 4 and back to 1, only when myChar.crack is set.
            case "SpeedUpBtn":
                if ((bool)myChar.crack)
                {
                    if (speedLv < 4)
                    {
                        speedLv++;
                    }
                    else
                    {
                        speedLv = 1;
                    }
                }
                break;
            // Starts a run. The preview is replaced by a generated level, the menus give way to
            // the in-game UI, and the controls and the mode's extra objects are set up.
            case "StartBtn":
                Analytics.CustomEvent("StargGame", new Dictionary<string, object>
                {
                    { "GameMode",myChar.Mode }
                });
                // Counts toward the full-screen ad shown in GameEnd.
                ADNum++;
                Destroy(DisplayChar);
                Destroy(DisplayBlock);
                GamePlay = true;
                GameStart = true;

                // startNum must be drawn before TestInit, because the start block and coins depend
                // on it.
                startNum = Random.Range(0, 3);
                //기본 색 입력
                colorNum = Random.Range(0, 5);

                // blocknum and blockCount are 1 here, after Awake or GoMenu, so the new columns
                // are numbered from 1.
                TestInit();

                // Block_1 is the first column the player moves and jumps onto.
                Block = GameObject.Find("Block_" + blockCount);

                MainMenu.SetActive(false);
                Logo.SetActive(false);
                SubMenu.SetActive(false);
                InGameMenu.SetActive(true);
                // The on-screen up and down buttons are shown only in button mode. Slide mode
                // reads swipes in Touch.
                if(myChar.ButtonMode == ButtonModeIndex.Button)
                {
                    UpDown.SetActive(true);
                }
                else
                {
                    UpDown.SetActive(false);
                }
                // This fog is created at the prefab's own position, unlike Reset, which places it
                // at x = 8.
                if (myChar.Mode == GameMode.Fog)
                {
                    Fog = Instantiate(FogPrefab);
                }

                if (myChar.Mode == GameMode.Invisual)
                {
                    Invisual();
                }
                break;
            case "ShopBtn":
                OnSelectPopup("600코인\n구매하시겠습니까?");
                selectType = 5;
                break;
            case "SaveBtn":
                OnSelectPopup("게임 저장하시겠습니까?<color=#0000ff>\n(이전 데이터 소멸)</color>");
                selectType = 4;
                break;
            case "LoadBtn":
                OnSelectPopup("게임 불러오시겠습니까?<color=#0000ff>\n(현재 데이터 소멸)</color>");
                selectType = 2;
                break;
            // The list buttons toggle their own panel and close the other lists. The logo is shown
            // only when no list is open.
            case "CharacterBtn":
                if (CharacterList.activeSelf)
                {
                    CharacterList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    CharacterList.SetActive(true);
                    TileList.SetActive(false);
                    OptionList.SetActive(false);
                    Logo.SetActive(false);
                    ModeList.SetActive(false);
                    PetList.SetActive(false);
                    // Opening the character list refreshes the highlight and every lock overlay
                    // from saved data.
                    FirstCharacterSelect();
                    LockCharacter();
                    LockHiddenCharacter();
                }
                break;
            case "TileBtn":
                if (TileList.activeSelf)
                {
                    TileList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    TileList.SetActive(true);
                    CharacterList.SetActive(false);
                    OptionList.SetActive(false);
                    Logo.SetActive(false);
                    ModeList.SetActive(false);
                    PetList.SetActive(false);
                }
                break;
            case "PetBtn":
                if (PetList.activeSelf)
                {
                    PetList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    PetList.SetActive(true);
                    TileList.SetActive(false);
                    CharacterList.SetActive(false);
                    OptionList.SetActive(false);
                    Logo.SetActive(false);
                    ModeList.SetActive(false);
                    FirstPetSelect();
                    LockPet();
                }
                break;
            case "OptionBtn":
                if (OptionList.activeSelf)
                {
                    OptionList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    TileList.SetActive(false);
                    CharacterList.SetActive(false);
                    OptionList.SetActive(true);
                    Logo.SetActive(false);
                    ModeList.SetActive(false);
                    PetList.SetActive(false);
                }
                break;
            case "OptionExitBtn":
                OptionList.SetActive(false);
                Logo.SetActive(true);
                break;
            case "ModeBtn":
                if (ModeList.activeSelf)
                {
                    ModeList.SetActive(false);
                    Logo.SetActive(true);
                }
                else
                {
                    TileList.SetActive(false);
                    CharacterList.SetActive(false);
                    OptionList.SetActive(false);
                    Logo.SetActive(false);
                    ModeList.SetActive(true);
                    PetList.SetActive(false);
                    CheckMode();
                }
                break;
            case "ModeExitBtn":
                ModeList.SetActive(false);
                Logo.SetActive(true);
                break;
            // Opens the gacha panel over the menu and closes every list.
            case "GachaBtn":
                Logo.SetActive(true);
                TileList.SetActive(false);
                CharacterList.SetActive(false);
                OptionList.SetActive(false);
                ModeList.SetActive(false);
                PetList.SetActive(false);
                GachaPanel.SetActive(true);
                break;
            // A login request also sets loading, so Update shows the loading overlay.
            case "LoginBtn":
                if (!Social.localUser.authenticated)
                {
                    loading = true;
                    GoogleManager.Instance.Login();
                }
                break;
            case "GachaExitBtn":
                if (!Gachaing)
                {
                    GachaPanel.SetActive(false);
                }
                break;
            case "JoyStickBtn":
                JoystickPanel.SetActive(true);
                CheckButton();
                break;
            case "SlideBtn":
                myChar.ButtonMode = ButtonModeIndex.Slide;
                JoystickPanel.SetActive(false);
                myChar.SaveButton();
                break;
            case "TouchBtn":
                myChar.ButtonMode = ButtonModeIndex.Button;
                JoystickPanel.SetActive(false);
                myChar.SaveButton();
                break;
            case "RankBtn":
                if (!Social.localUser.authenticated)
                {
                    loading = true;
                    GoogleManager.Instance.Login();
                }
                else
                {
                    GoogleManager.Instance.ShowLeaderboard();
                }
                break;
            // Opens the game's store page through a market URL.
            case "HomeBtn":
                Application.OpenURL("market://details?id=" + "com.Talvefen.Run");
                break;
            // Takes 150 coins and starts the box's shake animation, then sets Gachaing. The result
            // is resolved later by GetGacha, and GachaEnd clears the flag.
            case "GachaBoxBtn":
                if (Gachaing)
                    return;

                // myChar.Coin is cast to int before comparison. Example: with 149 coins, only the
                // shortage popup appears.
                if ((int)myChar.Coin >= 150)
                {
                    GameObject.Find("GachaBox").GetComponent<Animator>().SetBool("shake", true);
                    myChar.Coin -= 150;
                    myChar.SaveCoin();
                    SetTopUI();
                    PlaySound(effectSound[6]);
                    // From here until GachaEnd, ButtonDown and Escape ignore all input.
                    Gachaing = true;
                }
                else
                {
                    OnPopup("코인이 부족합니다", -1, false, false);
                }
                break;
            case "ExitBtn":
                OnSelectPopup("종료하시겠습니까?");
                selectType = 1;
                break;
            case "MedalBtn":
                if (!Social.localUser.authenticated)
                {
                    loading = true;
                    GoogleManager.Instance.Login();
                }
                else
                {
                    GoogleManager.Instance.ShowAchievements();
                }
                break;
            case "LanguageBtn":
                OnPopup("아직 준비가\n`되지 않았습니다", -1, false, false);
                break;
            // Both sound buttons switch the same mute setting, update both icons and save it.
            case "SoundBtn":
            case "InGameSoundBtn":
                if (myChar.isMute)
                {
                    myChar.isMute = false;
                    SoundImage.sprite = Resources.Load<Sprite>("Image/Sound/on");
                    InGameSoundImage.sprite = Resources.Load<Sprite>("Image/Sound/on");
                    Sound.Play();
                }
                else if (!myChar.isMute)
                {
                    myChar.isMute = true;
                    SoundImage.sprite = Resources.Load<Sprite>("Image/Sound/off");
                    InGameSoundImage.sprite = Resources.Load<Sprite>("Image/Sound/off");
                    Sound.Stop();
                }
                myChar.SaveMute();
                break;
            // Restarts the run straight from the end panel.
            case "Restart_Btn":
                Reset();
                break;
            case "Bonus_Btn":
                OnSelectPopup("광고를 보시겠습니까?<color=#0000ff>\n(보상 : 티켓/ 코인)</color>");
                selectType = 6;
                break;
            case "GuideBtn":
                Tutorial.SetActive(true);
                Logo.SetActive(true);
                OptionList.SetActive(false);
                break;
            case "SkipBtn":
                Tutorial.SetActive(false);
                if (myChar.isfirst)
                {
                    JoystickPanel.SetActive(true);
                    myChar.isfirst = false;
                    myChar.SaveIsFirst();
                }
                break;
            // The time scale is restored before leaving, since the pause menu set it to 0. The
            // runner is destroyed here because GoMenu does not destroy it.
            case "InGameGoMenuBtn":
                Time.timeScale = 1;
                MenuPanel.SetActive(false);
                // GamePlay is cleared further down, after GoMenu and Display.
                Destroy(Character);
                GoMenu();
                Display();
                GameStart = false;
                GamePlay = false;
                break;
            case "GoMenu_Btn":
                GoMenu();
                Display();
                GameStart = false;
                break;
            // Pausing sets the time scale to 0, which stops every Time.deltaTime timer until
            // Return_Btn.
            case "Menu_Btn":
                MenuPanel.SetActive(true);
                Time.timeScale = 0;
                break;
            case "Return_Btn":
                MenuPanel.SetActive(false);
                Time.timeScale = 1;
                break;
            // Every tile button saves the new blockType and redraws the preview. TileSelect then
            // reloads the sprites for the next run.
            case "Tile1_Btn":
                myChar.blockType = 1;
                Display();
                TileSelect();
                myChar.SaveBlockType();
                break;
            case "Tile2_Btn":
                myChar.blockType = 2;
                Display();
                TileSelect();
                myChar.SaveBlockType();
                break;
            case "Tile3_Btn":
                myChar.blockType = 3;
                Display();
                TileSelect();
                myChar.SaveBlockType();
                break;
            case "Tile4_Btn":
                myChar.blockType = 4;
                Display();
                TileSelect();
                myChar.SaveBlockType();
                break;
            // Leaving Fog mode removes any existing fog. Choosing Fog does not create one;
            // StartBtn does that.
            case "3BlockBtn":
                if (myChar.Mode == GameMode.Fog)
                {
                    Destroy(Fog);
                }

                myChar.Mode = GameMode.Blocks3;
                DisplayMode(myChar.Mode);
                CheckMode();
                myChar.SaveMode();
                break;
            case "5BlockBtn":
                if (myChar.Mode == GameMode.Fog)
                {
                    Destroy(Fog);
                }

                myChar.Mode = GameMode.Blocks5;
                DisplayMode(myChar.Mode);
                CheckMode();
                myChar.SaveMode();
                break;
            // The mode is only saved here; the fog is created when the run starts.
            case "FogBtn":
                myChar.Mode = GameMode.Fog;
                DisplayMode(myChar.Mode);
                CheckMode();
                myChar.SaveMode();
                break;
            case "InvisualBtn":
                if (myChar.Mode == GameMode.Fog)
                {
                    Destroy(Fog);
                }

                myChar.Mode = GameMode.Invisual;
                DisplayMode(myChar.Mode);
                CheckMode();
                myChar.SaveMode();
                break;
            // No answer. It signs out for a type-3 question (another account), clears Review for
            // type 7, and otherwise just closes the popup.
            case "Select_No_Btn":
                SelectPopup.SetActive(false);
                // Signing out stops Connect from asking again, because it runs only while
                // authenticated.
                if (selectType == 3)
                {
                    GoogleManager.Instance.SignOut();
                }
                else if (selectType == 7)
                {
                    myChar.Review = false;
                    myChar.SaveTotalScore();
                    myChar.SaveReview();
                }
                else if (selectType == 8)
                {
                    SelectPopup.SetActive(false);
                }
                break;
            // Yes answer, dispatched on selectType.
            case "Select_Yes_Btn":
                // Type 1 quits. Process.Kill ends the app at once, so the quit handler is called
                // by hand first to save the timestamp and ad cooldown.
                if (selectType == 1)
                {
                    OnApplicationQuit();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else if (selectType == 2)
                {
                    // Type 2 loads. Without sign-in it starts a login instead, and the player has
                    // to ask again afterwards.
                    if (!Social.localUser.authenticated)
                    {
                        loading = true;
                        SelectPopup.SetActive(false);
                        GoogleManager.Instance.Login();
                    }
                    else
                    {
                        cloudsave = false;
                        SelectPopup.SetActive(false);
                        GoogleManager.Instance.AutoLoad();
                    }
                }
                else if (selectType == 3)
                {
                    // Type 3 binds the new account's id and name and then loads its cloud data.
                    // Connect stops asking because the ids now match.
                    cloudsave = false;
                    SecurityPlayerPrefs.UserID = Social.Active.localUser.id;
                    SecurityPlayerPrefs.UserName = Social.Active.localUser.userName;
                    myChar.SaveUserID();
                    SelectPopup.SetActive(false);
                    GoogleManager.Instance.AutoLoad();
                }
                else if (selectType == 4)
                {
                    // Type 4 saves. cloudsave = true makes SaveLoad report any failure as a save
                    // failure.
                    if (!Social.localUser.authenticated)
                    {
                        loading = true;
                        SelectPopup.SetActive(false);
                        GoogleManager.Instance.Login();
                    }
                    else
                    {
                        cloudsave = true;
                        SelectPopup.SetActive(false);
                        GoogleManager.Instance.AutoSave();
                    }
                }
                else if (selectType == 5)
                {
                    // Type 5 buys 600 coins. With myChar.crack set they are added directly;
                    // otherwise they go through the store.
                    if ((bool)myChar.crack)
                    {
                        SelectPopup.SetActive(false);
                        MyObject.myChar.Coin += 600;
                        MyObject.myChar.SaveCoin();
                        SetTopUI();
                    }
                    else if (!(bool)myChar.crack)
                    {
                        // The purchase needs network and sign-in. Otherwise a popup explains the
                        // problem and nothing is bought.
                        if (Application.internetReachability != NetworkReachability.NotReachable)
                        {
                            if (Social.localUser.authenticated)
                            {
                                SelectPopup.SetActive(false);
                                // 1000 is the coin pack selector passed to Purchaser, as opposed
                                // to the character numbers used in InAppTest.
                                Purchaser.Instance.BuyConsumable(1000);
                            }
                            else
                            {
                                SelectPopup.SetActive(false);
                                OnPopup("로그인이 필요합니다", -1, false, false);
                            }
                        }
                        else
                        {
                            SelectPopup.SetActive(false);
                            OnPopup("네트워크 미연결", -1, false, false);
                        }
                    }
                }
                else if (selectType == 6)
                {
                    // Type 6 shows a rewarded ad. The reward itself is given by EndAd.
                    SelectPopup.SetActive(false);
                    Singleton<UnityAds>.Instance.ShowRewardedAd();
                }
                else if (selectType == 7)
                {
                    SelectPopup.SetActive(false);
                }
                else if (selectType == 8)
                {
                    // Type 8 opens the store page and sets flagReview, so returning to the app
                    // gives 3 tickets in OnApplicationPause.
                    SelectPopup.SetActive(false);
                    flagReview = true;
                    Application.OpenURL("market://details?id=" + "com.Talvefen.Run");
                }
                break;
            default:
                break;
        }
        // The click sound plays for every name that reaches the end, including unknown ones.
        PlaySound(effectSound[0]);
    }

    /// <summary>
    /// Redraws the coin and ticket counters on the main menu. Called after each change to either
    /// value.
    /// </summary>
    public void SetTopUI()
    {
        MainCoinText.text = "" + myChar.Coin;
        MainTicketText.text = "" + myChar.Ticket;
    }

    /// <summary>
    /// Character list router. Char1 is free and always selectable. Char2 to Char33 go through
    /// InAppTest. HiddenChar1 to 3 go through HiddenCharacterSelect with their hiddenGoal. The
    /// Question buttons show the goals.
    /// </summary>
    public void CharacterButton(GameObject pGameObject)
    {
        if (pGameObject == null)
        {
            return;
        }

        switch (pGameObject.name)
        {
            // Character 1 has no lock entry, so it is selected directly and saved as a regular
            // character.
            case "Char1_Btn":
                myChar.hidden = false;
                myChar.SaveHidden();
                myChar.CharacterNum = 1;
                Display();
                FirstCharacterSelect();
                myChar.SaveCharacterNum();
                break;
            // The number passed is the character number; InAppTest subtracts 2 for the lock index.
            case "Char2_Btn":
                InAppTest(2);
                break;
            case "Char3_Btn":
                InAppTest(3);
                break;
            case "Char4_Btn":
                InAppTest(4);
                break;
            case "Char5_Btn":
                InAppTest(5);
                break;
            case "Char6_Btn":
                InAppTest(6);
                break;
            case "Char7_Btn":
                InAppTest(7);
                break;
            case "Char8_Btn":
                InAppTest(8);
                break;
            case "Char9_Btn":
                InAppTest(9);
                break;
            case "Char10_Btn":
                InAppTest(10);
                break;
            case "Char11_Btn":
                InAppTest(11);
                break;
            case "Char12_Btn":
                InAppTest(12);
                break;
            case "Char13_Btn":
                InAppTest(13);
                break;
            case "Char14_Btn":
                InAppTest(14);
                break;
            case "Char15_Btn":
                InAppTest(15);
                break;
            case "Char16_Btn":
                InAppTest(16);
                break;
            case "Char17_Btn":
                InAppTest(17);
                break;
            case "Char18_Btn":
                InAppTest(18);
                break;
            case "Char19_Btn":
                InAppTest(19);
                break;
            case "Char20_Btn":
                InAppTest(20);
                break;
            case "Char21_Btn":
                InAppTest(21);
                break;
            case "Char22_Btn":
                InAppTest(22);
                break;
            case "Char23_Btn":
                InAppTest(23);
                break;
            case "Char24_Btn":
                InAppTest(24);
                break;
            case "Char25_Btn":
                InAppTest(25);
                break;
            case "Char26_Btn":
                InAppTest(26);
                break;
            case "Char27_Btn":
                InAppTest(27);
                break;
            case "Char28_Btn":
                InAppTest(28);
                break;
            case "Char29_Btn":
                InAppTest(29);
                break;
            case "Char30_Btn":
                InAppTest(30);
                break;
            case "Char31_Btn":
                InAppTest(31);
                break;
            case "Char32_Btn":
                InAppTest(32);
                break;
            case "Char33_Btn":
                InAppTest(33);
                break;

            // Each hidden button passes its own number and the matching hiddenGoal entry.
            case "HiddenChar1_Btn":
                HiddenCharacterSelect(1, hiddenGoal[0]);
                break;
            case "HiddenChar2_Btn":
                HiddenCharacterSelect(2, hiddenGoal[1]);
                break;
            case "HiddenChar3_Btn":
                HiddenCharacterSelect(3, hiddenGoal[2]);
                break;
            // The scores in these popups repeat the values in hiddenGoal, so both have to be
            // changed together.
            case "Question1_Btn":
                OnPopup("총점 5000점 달성", -1, false, false);
                break;
            case "Question2_Btn":
                OnPopup("총점 10000점 달성", -1, false, false);
                break;
            case "Question3_Btn":
                OnPopup("총점 7000점 달성", -1, false, false);
                break;
            default:
                break;
        }
        PlaySound(effectSound[0]);
    }

    /// <summary>
    /// Pet list router. Pet0 removes the pet; PetN calls PetSelect with its ticket cost.
    /// </summary>
    public void PetButton(GameObject pGameObject)
    {
        if (pGameObject == null)
        {
            return;
        }

        switch (pGameObject.name)
        {
            // Pet 0 needs no unlock; it is selected and saved directly.
            case "Pet0_Btn":
                myChar.petNum = 0;
                Display();
                FirstPetSelect();
                myChar.SavePetNum();
                break;
            // The second argument is the ticket cost PetSelect charges when buying without
            // myChar.crack.
            case "Pet1_Btn":
                PetSelect(1, 3);
                break;
            case "Pet2_Btn":
                PetSelect(2, 3);
                break;
            case "Pet3_Btn":
                PetSelect(3, 5);
                break;
            case "Pet4_Btn":
                PetSelect(4, 3);
                break;
            case "Pet5_Btn":
                PetSelect(5, 5);
                break;
            case "Pet6_Btn":
                PetSelect(6, 5);
                break;
            case "Pet7_Btn":
                PetSelect(7, 5);
                break;
            case "Pet8_Btn":
                PetSelect(8, 5);
                break;
            case "Pet9_Btn":
                PetSelect(9, 5);
                break;
            case "Pet10_Btn":
                PetSelect(10, 5);
                break;
            case "Pet11_Btn":
                PetSelect(11, 5);
                break;
            default:
                break;
        }
        PlaySound(effectSound[0]);
    }

    /// <summary>
    /// Sets the map by button name, then reloads map sprites and rebuilds the preview. The choice
    /// is not saved here. Unknown names leave the map as it is, but still refresh.
    /// </summary>
    public void MapSelectButton(GameObject pGameObject)
    {
        if (pGameObject == null)
        {
            return;
        }

        switch (pGameObject.name)
        {
            case "Map1_Btn":
                myChar.Map = MapIndex.Sky;
                break;
            case "Map2_Btn":
                myChar.Map = MapIndex.Korea;
                break;
            default:
                break;
        }
        // MapSelect runs before Display, so the preview block uses the new BlockImage.
        MapSelect();
        Display();
        PlaySound(effectSound[0]);
    }


    #endregion
}
