/*
 * Keeps the player's persistent progress and settings (coins, tickets, selections, best scores and
 * unlock flags) in one component that survives scene loads, and mirrors each value to
 * SecurityPlayerPrefs under a fixed string key. The constructor sizes every array and builds a
 * matching list of keys. Awake then runs Init, which writes defaults and calls Load so that stored
 * values replace them. Other code reaches the instance through myChar, changes a field and calls
 * the matching Save method. The array savers write one index at a time, while the version pair and
 * the user identity are each written as a group.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class MyObject : MonoBehaviour {
	public int blockType = 0;
	public int CharacterNum = 0;
	/// <summary>
	/// The Obscured fields convert implicitly to and from int, bool and float, which is how the
	/// Save and Load methods pass them to SecurityPlayerPrefs.
	/// </summary>
	public ObscuredInt Coin=0;
	public ObscuredBool Review = false;
	public int MaxCombo = 0;
	public int MaxScore = 0;
    public ObscuredFloat TotalScore = 0;
    public bool[] characterLock;
    public float[] ModeBestScore;
    public float[] CharacterBestScore;
    public bool isMute;
    public GameMode Mode;
    public MapIndex Map;
    public ButtonModeIndex ButtonMode;
    public bool isfirst = true;
    public ObscuredBool crack = false;
	public bool InAppCheck;
	public ObscuredInt Ticket;
	public bool[] petLock;
	public int petNum;
	private List<string> c_PetLock;
	public int isPlatformLogin = 1;
	/// <summary>
	/// CurrentVer starts at {1,3}, while NowVer starts at {0,0} and is filled from storage by Load,
	/// one key per element.
	/// </summary>
	public int[] CurrentVer = new int[2]{1,3};
	public int[] NowVer = new int[2];
	private string c_PlatformLogin = "PlatformLogin";
	private string c_isFirst = "isFirst";
	private string c_BlockType = "BlockType";
	private string c_CharacterNum = "CharacterNum";
	private string c_Review = "Review";
	private string c_TotalScore = "TotalScore";
	private string c_SaveCoin="Coin";
	private string c_SaveMaxCombo="MaxCombo";
	private string c_SaveMaxScore="MaxScore";
	private string c_IsMute = "IsMute";
	private string c_Button = "Button";
	private string c_Mode = "Mode";
    private string c_UserID = "UserID";
	private string c_UserName = "UserName";
    private List<string> c_ModeBestScore;
    private List<string> c_CharacterLock;
    private List<string> c_CharacterBestScore;
    private List<string> c_Ver;
	public bool m_flagCloud = false;

    public MyObject()
    {
        // These array lengths fix how many keys each loop below builds and how many entries the
        // Load methods read back. Growing an array adds new keys without renaming stored ones, and
        // shrinking it stops the highest-numbered keys from being read.
        ModeBestScore = new float[10];
        characterLock = new bool[149];
        // hiddenCharacterLock is declared further down but must be allocated here, before its key
        // loop and before Awake's Init runs Load.
        hiddenCharacterLock = new bool[50];
        CharacterBestScore = new float[200];
        petLock = new bool[80];
        c_ModeBestScore = new List<string>();
        c_CharacterLock = new List<string>();
        c_hiddenCharacterLock = new List<string>();
        c_PetLock = new List<string>();
        c_CharacterBestScore = new List<string>();
        c_Ver = new List<string>();
        // Keys are 1-based: ModeBestScore[0] is stored under "ModeBestScore1" and ModeBestScore[9]
        // under "ModeBestScore10". The same offset applies to the lock, best-score and pet lists.
        for (int i = 0; i < ModeBestScore.Length; i++)
        {
            c_ModeBestScore.Add("ModeBestScore" + (i + 1));
        }

        for (int i = 0; i < characterLock.Length; i++)
        {
            c_CharacterLock.Add("CharacterLock" + (i + 1));
        }

        for (int i = 0; i < hiddenCharacterLock.Length; i++)
        {
            c_hiddenCharacterLock.Add("HiddenCharacterLock" + (i + 1));
        }

        for (int i = 0; i < CharacterBestScore.Length; i++)
        {
            c_CharacterBestScore.Add("CharacterBestScore" + (i + 1));
        }
        for (int i = 0; i < petLock.Length; i++)
        {
            c_PetLock.Add("PetLock" + (i + 1));
        }
		// Version keys are zero-based ("Ver0", "Ver1"), unlike the other lists.
		for(int i = 0; i < NowVer.Length; i++)
		{
			c_Ver.Add("Ver" + i);
		}
    }

    static MyObject s_MyObject=null;
    public static MyObject myChar
    {
        get
        {
            // Returns the cached instance, or else the first MyObject found in the loaded scenes,
            // or else one added to a new "MyChar" GameObject. AddComponent runs Awake at once, so
            // a newly created instance has already loaded its saved data when it is returned.
            if(s_MyObject==null)
            {
                s_MyObject = FindObjectOfType(typeof(MyObject)) as MyObject;

                if (s_MyObject == null)
                {
                    GameObject memberObject = new GameObject("MyChar");
                    s_MyObject = memberObject.AddComponent(typeof(MyObject)) as MyObject;
                }
            }
            return s_MyObject;
        }
    }

	void Awake () {
    
		// Keeps this component's GameObject across scene changes, so the cached s_MyObject stays
		// valid.
		DontDestroyOnLoad(this);
		// Saved data is read here, not in the constructor, where Unity refuses PlayerPrefs; Load
		// indexes every key list that the constructor filled.
		Init();

	}
	void Start () {
	}

	private void Init(){
        // Defaults are written before Load because every Load method passes the field's current
        // value as the default argument. On a first launch with no saved keys, Coin therefore
        // comes back as 500 and Ticket as 3.
        TotalScore = 0;
		blockType = 3;
		CharacterNum = 1;
		Coin = 500;
		Review = false;
        petNum = 0;
        Ticket = 3;
        Mode = GameMode.Blocks3;
        Map = MapIndex.Sky;
        ButtonMode = ButtonModeIndex.Button;
        isMute = false;
        flagAD = true;
        ADTime = 300;
        // DateTime.Now.ToString() formats with the current culture, so the layout of the stored
        // string depends on device settings.
        NowDate = System.DateTime.Now.ToString();
        hidden = false;
		// Restores SecurityPlayerPrefs.UserID and UserName from plain PlayerPrefs before any
		// SecurityPlayerPrefs read in Load.
		LoadUserID();
		Load();
	}
	private void Load(){
		isPlatformLogin = LoadPlatformLogin ();
        isfirst = LoadIsFirst();
		blockType = LoadBlockType ();
		CharacterNum = LoadCharacterNum ();
		Review = LoadReview ();
        petNum = LoadPetNum();
        Ticket = LoadTicket();
        Coin = LoadCoin();
        isMute = LoadMute();
        // The int-to-enum casts accept any stored integer, including values that have no named
        // ButtonModeIndex or GameMode member.
        ButtonMode = (ButtonModeIndex)LoadButton();
        Mode = (GameMode)LoadMode();
        TotalScore = LoadTotalScore();
        flagAD = LoadFlagAD();
        ADTime = LoadADTime();
        NowDate = LoadNowDate();
        hidden = LoadHidden();
		// Reads Ver0 and Ver1 into NowVer. If both keys are absent and the fallback is returned,
		// NowVer stays {0,0}, so VersionCheck(CurrentVer, NowVer) would give true because 1 > 0.
		for(int i = 0; i < NowVer.Length; i++)
		{
			NowVer[i] = LoadVersion(i);
		}
		// The array loaders run last and overwrite every element, so an element keeps its
		// constructor value (false or 0) only where its key is absent.
		LoadBestScore();
        LoadCharacterLock();
        LoadHiddenCharacterLock();
        LoadCharacterBestScore();
        LoadPetLock();
	}

	/// <summary>
	/// Returns true only when HighVer is strictly newer, comparing element 0 first and element 1
	/// only on a tie. For example, {2,0} vs {1,9} and {1,4} vs {1,3} give true, while {1,3} vs
	/// {1,3} and {1,2} vs {1,3} give false. Elements past index 1 are ignored, and arrays shorter
	/// than two throw IndexOutOfRangeException.
	/// </summary>
	public bool VersionCheck(int[] HighVer, int[] LowVer)
	{
		bool flag = false;
		if(HighVer[0] > LowVer[0])
		{
			flag = true;
		}
		else if(HighVer[0] == LowVer[0])
		{
			if(HighVer[1] > LowVer[1])
			{
				flag = true;
			}
		}
		return flag;
	}

	//プラットフォームからのアクセス判定
	public void SavePlatformLogin(){
		SecurityPlayerPrefs.SetInt (c_PlatformLogin, isPlatformLogin);
	}
	/// <summary>
	/// Each scalar Load method reads its key, passing the field's present value as the fallback,
	/// and returns the result without assigning it. Load does the assignment.
	/// </summary>
	public int LoadPlatformLogin(){
		return SecurityPlayerPrefs.GetInt (c_PlatformLogin, isPlatformLogin);
	}


	//レビュー判定
	public void SaveReview(){
		SecurityPlayerPrefs.SetBool (c_Review, Review);
	}
	public bool LoadReview(){
		return SecurityPlayerPrefs.GetBool (c_Review, Review);
	}
	

	//初回で加算用の判定
	public void SaveIsFirst(){
		SecurityPlayerPrefs.SetBool (c_isFirst, isfirst);
	}
	public bool LoadIsFirst(){
		return SecurityPlayerPrefs.GetBool (c_isFirst, isfirst);
	}

	//トータルスコア情報の取得と保存
	public void SaveTotalScore(){
		SecurityPlayerPrefs.SetFloat (c_TotalScore, TotalScore);
	}
	
	public float LoadTotalScore(){
		return SecurityPlayerPrefs.GetFloat (c_TotalScore, TotalScore);
	}

	//ブロックの色情報の保存と取得
	public void SaveBlockType(){
		SecurityPlayerPrefs.SetInt (c_BlockType, blockType);
	}

	public int LoadBlockType(){
		return SecurityPlayerPrefs.GetInt (c_BlockType, blockType);
	}

	//キャラクター情報の保存と取得
	public void SaveCharacterNum(){
		SecurityPlayerPrefs.SetInt (c_CharacterNum, CharacterNum);
	}

	//キャラクター情報取得
	public int LoadCharacterNum(){
		return SecurityPlayerPrefs.GetInt (c_CharacterNum, CharacterNum);
	}

	//コイン取得
	public void SaveCoin(){
		SecurityPlayerPrefs.SetInt (c_SaveCoin, Coin);
	}

	public int LoadCoin(){
		return SecurityPlayerPrefs.GetInt (c_SaveCoin, Coin);
	}

    //チケット
    public void SaveTicket()
    {
        // c_Ticket and c_PetNum are declared lower in the class. Field initializers run at
        // construction, before Awake, so the keys are already set when Load reads them.
        SecurityPlayerPrefs.SetInt(c_Ticket, Ticket);
    }

    public int LoadTicket()
    {
        return SecurityPlayerPrefs.GetInt(c_Ticket, Ticket);
    }

	//Pet取得
	public void SavePetNum(){
		SecurityPlayerPrefs.SetInt (c_PetNum, petNum);
	}

	public int LoadPetNum(){
		return SecurityPlayerPrefs.GetInt (c_PetNum, petNum);
	}
	
    //BGM情報の取得と保存
	public void SaveMute(){
		SecurityPlayerPrefs.SetBool (c_IsMute, isMute);
	}

	public bool LoadMute(){
		return SecurityPlayerPrefs.GetBool (c_IsMute, isMute);
	}

    //ハイスコア情報の保存
    public void SaveBestScore(int _num)
    {
        // Saves one entry: SaveBestScore(2) writes ModeBestScore[2] under "ModeBestScore3". _num
        // must be 0..9, and an out-of-range value throws on the key-list lookup before anything is
        // written. Callers set ModeBestScore[_num] first, because the array value is what gets
        // stored.
        SecurityPlayerPrefs.SetFloat(c_ModeBestScore[_num], ModeBestScore[_num]);
    }

    public void LoadBestScore()
    {
        for (int i = 0; i < ModeBestScore.Length; i++)
        {
            ModeBestScore[i] = SecurityPlayerPrefs.GetFloat(c_ModeBestScore[i], ModeBestScore[i]);
        }
    }

    //キャラクターごとのハイスコア。
    public void SaveCharacterBestScore(int _num)
    {
        // Same single-index pattern as SaveBestScore, valid for 0..199; for example, index 0 is
        // written under "CharacterBestScore1".
        SecurityPlayerPrefs.SetFloat(c_CharacterBestScore[_num], CharacterBestScore[_num]);
    }

    public void LoadCharacterBestScore()
    {
        for (int i = 0; i < CharacterBestScore.Length; i++)
        {
            CharacterBestScore[i] = SecurityPlayerPrefs.GetFloat(c_CharacterBestScore[i], CharacterBestScore[i]);
        }
    }

    //ボタンがスライドかボタンか
	public void SaveButton(){
		SecurityPlayerPrefs.SetInt (c_Button, (int)ButtonMode);
	}

	public int LoadButton(){
		return SecurityPlayerPrefs.GetInt (c_Button, (int)ButtonMode);
	}

	//選んであるモード
	public void SaveMode(){
		SecurityPlayerPrefs.SetInt (c_Mode, (int)Mode);
	}
	
	public int LoadMode(){
		return SecurityPlayerPrefs.GetInt (c_Mode, (int)Mode);
	}

    private string c_hidden = "Hidden";
    public bool hidden;
    public bool[] hiddenCharacterLock;
    private List<string> c_hiddenCharacterLock;

    public void SaveHiddenCharacterLock(int _num)
    {
        // Valid _num is 0..49, matching the 50-element array and key list built in the
        // constructor.
        SecurityPlayerPrefs.SetBool(c_hiddenCharacterLock[_num], hiddenCharacterLock[_num]);
    }

    public void LoadHiddenCharacterLock()
    {
        for (int i = 0; i < hiddenCharacterLock.Length; i++)
        {
            hiddenCharacterLock[i] = SecurityPlayerPrefs.GetBool(c_hiddenCharacterLock[i], hiddenCharacterLock[i]);
        }
    }

	//すでに解放したキャラクターの情報
	public void SaveCharacterLock(int _num){
		// Valid _num is 0..148; index 148 is stored as "CharacterLock149".
		SecurityPlayerPrefs.SetBool (c_CharacterLock [_num], characterLock [_num]);
	}

	public void LoadCharacterLock(){
		for(int i = 0;i < characterLock.Length;i++)
		{
			characterLock [i] = SecurityPlayerPrefs.GetBool (c_CharacterLock [i], characterLock [i]);
		}
	}
	
    //ユーザー情報
    public void SaveUserID()
    {
        // UserID and UserName go to plain PlayerPrefs rather than SecurityPlayerPrefs. This is the
        // only method in the class that calls PlayerPrefs.Save, which flushes to disk immediately.
        PlayerPrefs.SetString(c_UserID, SecurityPlayerPrefs.UserID);
        PlayerPrefs.SetString(c_UserName, SecurityPlayerPrefs.UserName);
        PlayerPrefs.Save();
    }

    public string LoadUserID()
    {
        // PlayerPrefs.GetString returns its second argument when the key is absent, so with
        // nothing saved the values already held by SecurityPlayerPrefs are kept.
        SecurityPlayerPrefs.UserID = PlayerPrefs.GetString(c_UserID, SecurityPlayerPrefs.UserID);
        SecurityPlayerPrefs.UserName = PlayerPrefs.GetString(c_UserName, SecurityPlayerPrefs.UserName);
        return SecurityPlayerPrefs.UserID;
    }

	//PetLock
	public void SavePetLock(int _num){
		// Valid _num is 0..79, matching the 80 pet keys.
		SecurityPlayerPrefs.SetBool (c_PetLock [_num], petLock [_num]);
        
	}
	
	public void LoadPetLock(){
		for(int i = 0;i < petLock.Length;i++)
		{
			petLock [i] = SecurityPlayerPrefs.GetBool (c_PetLock [i], petLock [i]);
		}
	}

	//広告を見た時閲覧のロックを解除するかどうか
    public bool flagAD = true;
	/// <summary>
	/// These initializers run at construction. Init later assigns the same flagAD and ADTime values
	/// again and refreshes NowDate to the moment Init ran.
	/// </summary>
	public int ADTime = 300;
	public string NowDate = System.DateTime.Now.ToString();
	//保存用の文字列
	private string c_NowDate = "NowDate";
    private string c_Ticket = "Ticket";
	private string c_PetNum = "PetNum";
	private string c_flagAD = "FlagAD";
	private string c_ADTime = "ADTime";

	//広告を見た時間を保存。
	public void SaveADTime(){
		SecurityPlayerPrefs.SetInt (c_ADTime, ADTime);
		
	}
	
	public int LoadADTime(){
		return SecurityPlayerPrefs.GetInt (c_ADTime, ADTime);
	}
	//広告を見た場合のフラグを保存。
	public void SaveFlagAD(){
		SecurityPlayerPrefs.SetBool (c_flagAD, flagAD);
		
	}
	
	public bool LoadFlagAD(){
		return SecurityPlayerPrefs.GetBool (c_flagAD, flagAD);
	}
	public void SaveNowDate(){
		SecurityPlayerPrefs.SetString (c_NowDate, NowDate);
	}
	public string LoadNowDate(){
		return SecurityPlayerPrefs.GetString (c_NowDate, NowDate);
	}

	public void SaveHidden(){
		SecurityPlayerPrefs.SetBool(c_hidden, hidden);
	}
	
	public bool LoadHidden(){
		return SecurityPlayerPrefs.GetBool(c_hidden, hidden);
	}
	
	//Version
	public void SaveVersion(){
		// Writes both NowVer elements, as Ver0 and Ver1. There is no per-index save, so the pair
		// is always stored together.
		for(int i = 0; i < NowVer.Length; i++)
		{
			SecurityPlayerPrefs.SetInt(c_Ver[i],NowVer[i]);
		}
	}
	
	public int LoadVersion(int num){
		// num must be 0 or 1; Load passes each NowVer index in turn.
		return SecurityPlayerPrefs.GetInt(c_Ver[num],NowVer[num]);
	}





}
