// The host: plays the Unity player's part for the game's scripts, and nothing more. It registers the
// assets as blank placeholders, builds the main scene with its buttons wired to the Manager, runs frames
// of 1/60 s, reads one command a line and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's methods share the global state of Engine, Input and Resources. Boot must run before
/// Run, and Run advances the game one frame after each command it knows.
/// </summary>
public static class Host
{
    /// <summary>
    /// Printed once at start and again for any command Run does not know.
    /// </summary>
    public const string Help = "commands: click NAME | frames N | wait SECONDS | tap | swipe up | swipe down | key Escape | pause | resume | quit | show [NAME]";

    /// <summary>Starts the game anew in this process: assets, the main scene, then half a second of frames.</summary>
    public static void Boot()
    {
        // Engine and Social are reset and the service singletons are replaced, so a second Boot in
        // the same process starts with no old scene, sign-in, purchase state or user name.
        Engine.Reset();
        Social.Reset();
        GoogleManager.Instance = new GoogleManager();
        Purchaser.Instance = new Purchaser();
        SecurityPlayerPrefs.UserID = SecurityPlayerPrefs.UserName = string.Empty;
        RegisterAssets();
        // Both scene names map to the same builder, so a script that loads either one gets an
        // identical scene.
        Engine.RegisterScene("Main", BuildScene);
        Engine.RegisterScene("LogoScene", BuildScene);
        Engine.LoadNow("Main");
        Frames(30);
    }

    /// <summary>
    /// A count of zero or less runs no frames.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    /// <summary>Runs one command, then a frame. Returns false once the game has quit.</summary>
    public static bool Run(string line)
    {
        // Splits into at most two parts, the command word and the rest. "click Char1_Btn" gives
        // the argument "Char1_Btn", and a blank line gives no words, which falls to the default
        // case.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "click":
                Click(arg);
                break;
            case "frames":
                // One less because the frame after the switch makes up the count: "frames 10" runs
                // 9 here and 1 below. "frames 0" runs none here and still 1 below.
                Frames(int.Parse(arg, CultureInfo.InvariantCulture) - 1);
                break;
            case "wait":
                // Seconds become frames at 60 a second, less the closing frame: "wait 0.5" rounds
                // to 30, runs 29 here and 1 below.
                Frames((int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) * 60) - 1);
                break;
            case "tap":
                // The press lands at the screen's centre and gets a frame of its own, so scripts
                // see the press before the release; the release is read in the frame after the
                // switch.
                Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                Input.mouseDown = true;
                Engine.Frame();
                Input.mouseUp = true;
                break;
            // The release point is 100 pixels above or below the press. Any other argument matches
            // no case and prints the help.
            case "swipe" when arg == "up" || arg == "down":
                Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                Input.mouseDown = true;
                Engine.Frame();
                Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2 + (arg == "up" ? 100 : -100), 0);
                Input.mouseUp = true;
                break;
            // Only Escape is taken; any other key prints the help.
            case "key" when arg == "Escape":
                Input.escapeUp = true;
                break;
            case "pause":
            case "resume":
                // Scripts get true for pause and false for resume.
                Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                break;
            case "quit":
                // Quit sends its message and returns at once without running a frame, which ends
                // the loop in Main.
                Engine.Broadcast("OnApplicationQuit");
                return false;
            case "show":
                Show(arg);
                break;
            default:
                Console.WriteLine(Help);
                // A command it does not know runs no frame.
                return true;
        }
        Engine.Frame();
        return true;
    }

    /// <summary>
    /// Presses the named button by invoking its listeners directly, so nothing passes through input
    /// or hit tests.
    /// </summary>
    static void Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target != null && target.GetComponent<Button>() != null)
        {
            target.GetComponent<Button>().onClick.Invoke();
            return;
        }
        // When Find gives no object that has a Button, the whole scene list is searched by name.
        // This tells a hidden button apart from a name that no button has.
        bool hidden = Engine.Scene.Any(go => go.name == name && go.GetComponent<Button>() != null);
        Console.WriteLine(hidden ? name + " is hidden and can't be pressed" : "no button " + name);
    }

    /// <summary>Prints the active objects under NAME (or the whole scene), one a line, indented by depth.</summary>
    public static void Show(string name)
    {
        // With no name the roots are every parentless object, active or not, and Print drops the
        // inactive ones. With a name, only the first active object of that name is printed.
        var roots = name == "" ? Engine.Scene.Where(go => go.transform.parent == null) : Engine.Scene.Where(go => go.name == name && go.activeInHierarchy).Take(1);
        // When nothing active matches, an inactive object of that name is reported as hidden;
        // otherwise the name is unknown.
        if (!roots.Any()) Console.WriteLine(Engine.Scene.Any(go => go.name == name) ? name + " is hidden" : "nothing named " + name);
        foreach (GameObject root in roots.ToList())
            Print(root, 0);
    }

    static void Print(GameObject go, int depth)
    {
        // An inactive object ends the branch, so none of its children are printed either.
        if (!go.activeInHierarchy) return;
        string line = new string(' ', depth * 2) + go.name;
        // Objects whose root is named Canvas print no position. All others print their world
        // position as a 2D vector, which drops z.
        if (go.transform.root.gameObject.name != "Canvas")
            line += " at " + ((Vector2)go.transform.position);
        // Newlines are escaped so that each object keeps to one output line.
        if (go.GetComponent<Text>() is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sr) line += (sr.sprite != null ? " sprite " + sr.sprite.name : "") + " " + sr.color.Hex();
        if (go.GetComponent<Image>() is Image image)
            line += (image.sprite != null ? " sprite " + image.sprite.name : "") + " " + image.color.Hex() + (image.fillAmount < 1 ? $" fill {image.fillAmount:0.##}" : "");
        if (go.GetComponent<BoxCollider2D>() is BoxCollider2D box) line += box.isTrigger ? " trigger" : " solid";
        // An AudioSource on an object named Sfx is left out; every other one is reported as music.
        if (go.GetComponent<AudioSource>() is AudioSource audio && go.name != "Sfx") line += audio.isPlaying ? " music playing" : " music stopped";
        if (go.GetComponent<Button>() != null) line += " [button]";
        Console.WriteLine(line);
        // The children are copied first, so the loop does not depend on the live child list.
        foreach (Transform child in go.transform.children.ToList()) Print(child.gameObject, depth + 1);
    }

    /// <summary>
    /// Creates the object, parents it when a parent is given, then adds the components in the order
    /// given.
    /// </summary>
    static GameObject Node(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    static GameObject Node(string name, GameObject parent, Vector3 localPosition, params Type[] components)
    {
        GameObject go = Node(name, parent, components);
        // The position is set after parenting, so it is relative to the parent.
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Returns the same object, so a registration can be used inline.
    /// </summary>
    static GameObject Asset(string path, GameObject go)
    {
        Resources.Register(path, go);
        return go;
    }

    /// <summary>
    /// Makes a parentless object and passes it to Engine.MakeAsset before it is handed to the
    /// Manager as a prefab.
    /// </summary>
    static GameObject Placeholder(string name, params Type[] components)
    {
        GameObject go = Node(name, null, components);
        Engine.MakeAsset(go);
        return go;
    }

    // Blank placeholders for the game's art and prefabs, sized as DESIGN.md lays out.
    static void RegisterAssets()
    {
        // Numbers 1 to 33 become "Character/n". Numbers 34 to 36 are counted again from 1 as
        // hidden characters: n = 35 gives "HiddenCharacter2" at "HiddenCharacter/2".
        for (int n = 1; n <= 36; n++)
        {
            bool hidden = n > 33;
            GameObject character = Node(hidden ? "HiddenCharacter" + (n - 33) : "Character" + n, null,
                typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Character));
            Node("PetPos", character, new Vector3(-0.6f, 0.3f, 0));
            Node("EffectPos", character, new Vector3(0, -0.4f, 0));
            Asset(hidden ? "HiddenCharacter/" + (n - 33) : "Character/" + n, character);
        }
        // Pets and effects share the range 1 to 11 and are registered at "Pet/n" and "Effect/n".
        for (int n = 1; n <= 11; n++)
        {
            Asset("Pet/" + n, Node("Pet" + n, null, typeof(SpriteRenderer), typeof(Animator)));
            Asset("Effect/" + n, Node("Effect" + n, null, typeof(SpriteRenderer), typeof(Rigidbody2D)));
        }
        Asset("Prefabs/Tikcet", Node("Ticket", null, typeof(SpriteRenderer)));
        // Folder "3" holds a column of three slots 2.5 apart, and folder "4" holds a column of
        // five slots 2 apart. Both the single block and the column carry the tag Blocks.
        foreach (string folder in new[] { "3", "4" })
        {
            GameObject block = Asset("Prefabs/" + folder + "/Block", Node("Block", null, typeof(SpriteRenderer), typeof(BoxCollider2D)));
            block.tag = "Blocks";
            block.GetComponent<BoxCollider2D>().size = new Vector2(1.8f, 1f);
            GameObject column = Node("Blocks", null, typeof(Blocks));
            column.tag = "Blocks";
            var slots = folder == "3"
                ? new[] { ("top", 2.5f), ("middle", 0f), ("bottom", -2.5f) }
                : new[] { ("top2", 4f), ("top", 2f), ("middle", 0f), ("bottom", -2f), ("bottom2", -4f) };
            foreach (var (slotName, y) in slots)
            {
                GameObject slot = Node(slotName, column, new Vector3(0, y, 0), typeof(SpriteRenderer), typeof(Block), typeof(BoxCollider2D));
                slot.GetComponent<BoxCollider2D>().size = new Vector2(1.8f, 1f);
                // Only the middle slot is solid and the others are triggers. A falling character
                // therefore rests, and gets OnCollisionEnter2D, only on the middle slot.
                slot.GetComponent<BoxCollider2D>().isTrigger = slotName != "middle";
            }
            Asset("Prefabs/" + folder + "/Blocks", column);
        }
        // There are four tile sheets of three sprites each, named like "TileSet_2_0" to
        // "TileSet_2_2".
        for (int set = 1; set <= 4; set++)
            Resources.RegisterSheet("Tile/TileSet_" + set, Enumerable.Range(0, 3).Select(i => new Sprite("TileSet_" + set + "_" + i)).ToArray());
        // Each of these sprites is named by its own path.
        foreach (string path in new[] { "Block/Cloud/1", "Block/Circle", "Map/1", "Map/2", "Image/Sound/on", "Image/Sound/off" })
            Resources.Register(path, new Sprite(path));
    }

    // The main scene; "LogoScene" builds the same. Manager is activated last, so its Awake finds the whole scene.
    static void BuildScene()
    {
        GameObject managerObject = Node("Manager", null);
        // The Manager object stays inactive while its component is added and its fields are
        // filled, so they are all set before it wakes at the end of the build.
        managerObject.SetActive(false);
        Manager manager = managerObject.AddComponent<Manager>();
        managerObject.AddComponent<AudioSource>();
        manager.BGM = new AudioClip("BGM", 60f);
        // Seven short clips named effect0 to effect6, so valid indexes are 0 to 6.
        manager.effectSound = Enumerable.Range(0, 7).Select(i => new AudioClip("effect" + i, 0.05f)).ToArray();
        manager.CheckPrefab = Placeholder("Check", typeof(SpriteRenderer));
        manager.GachaPrefab = Placeholder("GachaLight", typeof(SpriteRenderer));
        manager.CoinPrefab = Placeholder("Coin", typeof(SpriteRenderer));
        manager.FogPrefab = Placeholder("Fog", typeof(SpriteRenderer));
        manager.MailPrefab = Placeholder("Mail", typeof(SpriteRenderer));

        Node("Main Camera", null, new Vector3(0, 0, -10));
        // BackGround is a child of BG, not a root.
        Node("BackGround", Node("BG", null), typeof(SpriteRenderer));
        Node("StartBlockPos", null, new Vector3(0, -2, 0));
        Node("StartCharPos", null, new Vector3(0, -0.5f, 0));
        Node("CheckPos", null, new Vector3(0, 1, 0));
        Node("CheckBlock", null, new Vector3(0, 1, 0));

        GameObject canvas = Node("Canvas", null);
        Button(canvas, "SpeedUpBtn");
        // These panels are empty nodes with no components or children.
        foreach (string name in new[] { "Logo", "MainOption", "CreditPanel", "xPanel", "Loading", "SetPanel" })
            Node(name, canvas);
        Node("CharBestScore", Node("ScorePanel", canvas), typeof(Text));
        GameObject mainMenu = Node("MainMenu", canvas);
        Texts(mainMenu, "maincoin_text", "mainticket_text", "mainmode_text");
        Buttons(mainMenu, "StartBtn", "ShopBtn", "SaveBtn", "LoadBtn", "LoginBtn", "RankBtn", "MedalBtn", "HomeBtn", "ExitBtn");
        Buttons(Node("SubMenu", canvas), "CharacterBtn", "TileBtn", "PetBtn", "ModeBtn", "OptionBtn", "GachaBtn");

        GameObject characterList = Node("CharacterList", canvas);
        // Char1 gets only its button, with none of the lock panel, check image or cost that the
        // later entries have.
        Button(Node("Char1", characterList, typeof(Image)), "Char1_Btn");
        for (int n = 2; n <= 36; n++)
        {
            GameObject entry = Node("Char" + n, characterList, typeof(Image));
            Node("LockPanel", entry);
            // Entries 2 to 33 get a normal button. Entries 34 to 36 get, for k = 1 to 3, a
            // hidden-character button, a gauge and a question button: n = 34 gives
            // HiddenChar1_Btn, Gauge_1 and Question1_Btn.
            if (n <= 33)
            {
                GameObject button = Button(entry, "Char" + n + "_Btn");
                Node("checkImage", button);
                Node("cost", button);
                continue;
            }
            int k = n - 33;
            GameObject hiddenButton = Button(entry, "HiddenChar" + k + "_Btn");
            Node("checkImage", hiddenButton);
            Node("LockImage", hiddenButton);
            GameObject gauge = Node("Gauge_" + k, entry);
            Node("GaugeImage", gauge, typeof(Image));
            Node("GaugeText", gauge, typeof(Text));
            Button(entry, "Question" + k + "_Btn");
        }

        GameObject tileList = Node("TileList", canvas);
        // Each tile button gets its Image after it is wired, next to its Button.
        for (int n = 1; n <= 4; n++) Button(tileList, "Tile" + n + "_Btn").AddComponent<Image>();
        Buttons(tileList, "Map1_Btn", "Map2_Btn");

        GameObject petList = Node("PetList", canvas);
        // Pet0 gets only its button, with no lock panel, check image or cost.
        Button(Node("Pet0", petList, typeof(Image)), "Pet0_Btn");
        for (int n = 1; n <= 11; n++)
        {
            GameObject entry = Node("Pet" + n, petList, typeof(Image));
            Node("LockPanel", entry);
            GameObject button = Button(entry, "Pet" + n + "_Btn");
            Node("checkImage", button);
            Node("cost", button);
        }

        Buttons(Node("ModeList", canvas), "3BlockBtn", "5BlockBtn", "FogBtn", "InvisualBtn", "ModeExitBtn");
        GameObject optionList = Node("OptionList", canvas);
        Node("SoundImage", Button(optionList, "SoundBtn"), typeof(Image));
        Buttons(optionList, "JoyStickBtn", "GuideBtn", "LanguageBtn", "OptionExitBtn");
        Buttons(Node("JoyStickPanel", canvas), "SlideBtn", "TouchBtn");
        Buttons(Node("Tutorial", canvas), "SkipBtn");

        GameObject gachaPanel = Node("GachaPanel", canvas);
        GameObject gachaBox = Node("GachaBox", gachaPanel, typeof(Animator));
        // Once "shake" turns true on GachaBox, "shakeEnd" is sent to that object 1 s later. The
        // message reaches the Box component added next.
        gachaBox.GetComponent<Animator>().AddEvent("shake", "shakeEnd", 1f);
        gachaBox.AddComponent<Box>();
        Buttons(gachaPanel, "GachaBoxBtn", "GachaExitBtn");

        GameObject inGame = Node("InGameMenu", canvas);
        Texts(inGame, "Point_Text", "inCoin_Text");
        // Only the score text starts at "0"; every other text starts empty.
        inGame.transform.FindChild("Point_Text").GetComponent<Text>().text = "0";
        Node("FrontGauge_Image", inGame, typeof(Image));
        Node("Combo_Text", Node("Combo_Object", inGame), typeof(Text));
        Buttons(Node("UpDown_Object", inGame), "Up_Btn", "Down_Btn");
        Buttons(inGame, "Move_Btn", "Menu_Btn");
        Node("InGameSoundImage", Button(inGame, "InGameSoundBtn"), typeof(Image));
        Buttons(Node("Menu_Panel", inGame), "Return_Btn", "InGameGoMenuBtn");

        GameObject selectPopup = Node("SelectPopup", canvas);
        Texts(selectPopup, "SelectText");
        Buttons(selectPopup, "Select_Yes_Btn", "Select_No_Btn");
        Texts(Node("SimplePopup", canvas), "SimpleText");

        GameObject endPanel = Node("EndPanel", canvas);
        GameObject endMenu = Node("EndMenu", endPanel);
        Texts(endMenu, "score_num", "coin_num", "combo_num", "bestscore_num");
        Buttons(endMenu, "Restart_Btn", "GoMenu_Btn");
        Buttons(endPanel, "Bonus_Btn");
        Texts(Node("Bonus_Panel", endPanel), "Bonus_Text");

        managerObject.SetActive(true);
    }

    static void Texts(GameObject parent, params string[] names)
    {
        foreach (string name in names) Node(name, parent, typeof(Text));
    }

    static void Buttons(GameObject parent, params string[] names)
    {
        foreach (string name in names) Button(parent, name);
    }

    // A button wired, as in the scene, to the Manager method it calls, with itself as argument.
    static GameObject Button(GameObject parent, string name)
    {
        GameObject go = Node(name, parent, typeof(Button));
        Action<GameObject> call;
        // Manager.Instance is looked up when the button is clicked, not when it is wired, so the
        // lambdas work even though the Manager object is still inactive here.
        if (name == "Move_Btn") call = g => Manager.Instance.MoveButtonDown(g);
        else if (name == "Up_Btn" || name == "Down_Btn") call = g => Manager.Instance.UpDownButton(g);
        else if (Regex.IsMatch(name, @"^(Char|HiddenChar|Question)\d+_Btn$")) call = g => Manager.Instance.CharacterButton(g);
        else if (Regex.IsMatch(name, @"^Pet\d+_Btn$")) call = g => Manager.Instance.PetButton(g);
        else if (Regex.IsMatch(name, @"^Map\d+_Btn$")) call = g => Manager.Instance.MapSelectButton(g);
        else call = g => Manager.Instance.ButtonDown(g);
        // The listener passes the button's own object, which the Manager method receives as its
        // argument.
        go.GetComponent<Button>().onClick.AddListener(() => call(go));
        return go;
    }
}

public static class Program
{
    public static void Main()
    {
        Host.Boot();
        Console.WriteLine(Host.Help);
        string line;
        // The loop ends at the end of input or after quit.
        while ((line = Console.ReadLine()) != null)
        {
            // With redirected input the command is echoed, so the output shows each command above
            // its result.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!Host.Run(line)) break;
        }
    }
}
