// The scenes the game loads by name, each built from the first commit's components as its scene file would hold them.
using System.Collections.Generic;
using System.Reflection;
using MainMenuUI;
using RogulikeMap;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const string Menu = "Menu";
    public const string Loading = GameGlobals.CustomSceneManager.LoadingScene;
    public const string Credits = "Credits";
    public const string UpgradeScreen = "UpgradeScreen";
    public const string Map = "Map";

    /// <summary>The game's mixer asset, shared by the menu and the level's pause menu: the snapshot heard at the start and
    /// the pause menu's.</summary>
    public static readonly AudioMixer Mixer = new AudioMixer("Master");
    public static readonly AudioMixerSnapshot Calm = Mixer.AddSnapshot("Calm"), Paused = Mixer.AddSnapshot("Paused");

    public static void Register()
    {
        SceneManager.RegisterScene(Menu, BuildMenu);
        SceneManager.RegisterScene(Loading, BuildLoading);
        SceneManager.RegisterScene(LevelScene.Name, LevelScene.Build);
        SceneManager.RegisterScene(ArenaScene.Name, ArenaScene.Build);
        SceneManager.RegisterScene(Credits, BuildCredits);
        SceneManager.RegisterScene(UpgradeScreen, BuildUpgradeScreen);
        SceneManager.RegisterScene(Map, BuildMap);
    }

    /// <summary>The first scene: starts the startup scene (the main menu) and reads the command line.</summary>
    public static void Boot()
    {
        var boot = new GameObject("Boot");
        boot.AddComponent<LoadStartupScene>().startupScene = new SceneField(Menu);
        boot.AddComponent<HandleCmdArgs>();
    }

    public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        return Make<RectTransform>(name, parent, active).gameObject;
    }

    /// <summary>What the loading screen waits for in a scene it loads: the global hubs and LevelLoaded, which
    /// LoadingEventForce fires in a scene without a Level.</summary>
    static void LoadingEvents()
    {
        Make<GlobalEventHubResolver>("GlobalEventHubResolver");
        Make<LoadingManagerEventHub>("LoadingManagerEventHub");
        Make<LoadingEventForce>("LoadingEventForce").timeOut = 0.5f;
    }

    /// <summary>The main menu with the game's persistent managers (they keep themselves across scenes).</summary>
    static void BuildMenu()
    {
        LoadingEvents();
        Make<LocalizationDictionary>("LocalizationDictionary").Languages.Add(GameData.English());
        Make<GameProfileManager>("GameProfileManager");
        Make<LobbyPlayersManager>("LobbyPlayersManager");
        var clans = Make<ClanManager>("ClanManager");
        clans.Clans.Add(GameData.Clan());
        Make<TwitchSettings>("TwitchSettings"); // logs TwitchIrc (persistent) in with the global profile's Twitch fields
        Make<EventSystem>("EventSystem");

        // the music: a calm track and a fight track (drums) it crossfades to while enemies live
        var sound = Make<MainSoundPlayer>("MainSoundPlayer");
        sound.currentSnapshot = Calm; // the snapshot Resume goes back to after the paused one
        var music = Make<MultiAudioSource>("Music", sound.transform);
        music.gameObject.AddComponent<AudioSource>();
        music.gameObject.AddComponent<AudioSource>();
        sound.Music = music;
        var tracks = ScriptableObject.CreateInstance<MultiTrackSound>();
        tracks.clips = new List<AudioClipDefinition>
        {
            new AudioClipDefinition { clip = new AudioClip { name = "Calm" }, volume = 1f },
            new AudioClipDefinition { clip = new AudioClip { name = "Fight" }, volume = 1f },
        };
        sound.gameObject.AddComponent<StartMusic>().Tracks = tracks;

        var canvas = Make<Canvas>("Canvas").transform;
        var menu = Make<MainMenuButtonHandlers>("MainMenu", canvas);
        menu.mainMenu = Panel("Buttons", canvas);
        menu.newGame = Make<Button>("NewGame", menu.mainMenu.transform);
        menu.contin = Make<Button>("Continue", menu.mainMenu.transform);
        menu.options = Make<Button>("Options", menu.mainMenu.transform);
        menu.deathmatchBtn = Make<Button>("Deathmatch", menu.mainMenu.transform);
        menu.ExitBtn = Make<Button>("Exit", menu.mainMenu.transform);
        menu.SwitchPlayerBtn = Make<Button>("SwitchPlayer", canvas);
        menu.newGame.onClick.AddListener(menu.NewGame);
        menu.contin.onClick.AddListener(menu.Continue);
        menu.options.onClick.AddListener(menu.Options);
        menu.ExitBtn.onClick.AddListener(menu.Exit);
        Make<Button>("Credits", menu.mainMenu.transform).onClick.AddListener(menu.Credits);
        // the two-player modes: each button hands its difficulty asset to its handler
        menu.deathmatchBtn.onClick.AddListener(() => menu.DeathMatch(GameData.Difficulties()[0]));
        Make<Button>("Challenge", menu.mainMenu.transform).onClick.AddListener(() => menu.Challange(GameData.Difficulties()[0]));

        var slots = menu.slots = Make<SlotInfo>("Slots", canvas, false);
        slots.panel = Panel("SlotsPanel", slots.transform, false);
        slots.loadingValknut = Panel("SlotsValknut", slots.transform, false);
        slots.backBtn = Make<Button>("Back", slots.panel.transform);
        slots.backBtn.onClick.AddListener(menu.Back);
        // the selection leaves the slots for Back: no slot is chosen (the Delete question's buttons keep it)
        Trigger(slots.backBtn.gameObject, EventTriggerType.Select, e => menu.CleanSelectedSlot());
        menu.slotBtns = new Button[2];
        for (int i = 0; i < 2; i++)
        {
            var slot = Make<SlotButtonInfo>("Slot" + (i + 1), slots.panel.transform);
            slot.slotButton = slot.gameObject.AddComponent<Button>();
            slot.progressLabel = Make<Text>("Progress", slot.transform);
            int id = i;
            slot.slotButton.onClick.AddListener(() => menu.SlotSelected(id));
            Trigger(slot.gameObject, EventTriggerType.Select, e => menu.SetSelectedSlot(slot));
            menu.slotBtns[i] = slot.slotButton;
            if (i == 0) slots.slot1 = slot; else slots.slot2 = slot;
        }

        menu.difficultyPanel = Panel("Difficulty", canvas, false);
        foreach (var balancing in GameData.Difficulties())
        {
            var info = Make<DifficultyLevelInfo>(balancing.difficultyName, menu.difficultyPanel.transform);
            info.balancingData = balancing;
            info.gameObject.AddComponent<Button>().onClick.AddListener(() => menu.GenerateProfile(info));
        }

        var selector = Make<PlayerProfileSelector>("PlayerProfiles", canvas, false);
        selector.newGameScene = new SceneField(LevelScene.Name);
        selector.continueScene = new SceneField(LevelScene.Name);
        selector.deathMatchScene = new SceneField(ArenaScene.Name);
        selector.profileLabels = new Text[4];
        for (int i = 0; i < 4; i++) selector.profileLabels[i] = Make<Text>("Profile" + i, selector.transform);
        menu.playerProfiles = selector.gameObject;

        menu.confirmationBox = Panel("Overwrite?", canvas, false);
        Make<Button>("Yes", menu.confirmationBox.transform).onClick.AddListener(menu.OverwriteProfile);
        Make<Button>("No", menu.confirmationBox.transform).onClick.AddListener(menu.DontOverwriteProfile);
        menu.deleteConfirmation = Panel("Delete?", canvas, false);
        Make<Button>("Yes", menu.deleteConfirmation.transform).onClick.AddListener(menu.DeleteCurrentSelectedSlot);
        Make<Button>("No", menu.deleteConfirmation.transform).onClick.AddListener(menu.DontDeleteCurrentSelectedSlot);
        menu.rogulikeDeathMessageBox = Panel("RogulikeDeath", canvas, false);
        Make<Button>("Ok", menu.rogulikeDeathMessageBox.transform).onClick.AddListener(menu.DismissRogulikeDeathMessageBox);
        menu.twitchPanel = Panel("Twitch", canvas, false);
        var pool = Make<TwitchPool>("TwitchPool"); // the chat's poll: removes itself when the chat is not connected
        PoolOption(pool, "New Game", menu.NewGame);
        PoolOption(pool, "Options", menu.Options);
        menu.optionsButtonHandler = Make<OptionsButtonHandler>("Options", canvas, false);
        menu.optionPanel = menu.optionsButtonHandler.gameObject;
        OptionsControls(menu.optionsButtonHandler);
        menu.logo = Panel("Logo", canvas);
        menu.autosaveIcon = Panel("Autosave", canvas, false);
        menu.loadingValknut = Panel("Valknut", canvas, false);
        menu.leftSlotLabel = Make<TextPic>("LeftLabel", canvas);
        menu.rightSlotLabel = Make<TextPic>("RightLabel", canvas);
        menu.fadeOut = Make<LeanTweenColor>("FadeOut", canvas);
        menu.CreditsScene = new SceneField("Credits");
        menu.mixer = Mixer;
        menu.mixer.Expose("MusicVol", 0f);
        menu.mixer.Expose("SfxVol", 0f);
        var saveFailed = Make<SaveFailedIndicator>("SaveFailed", canvas);
        saveFailed.message = Make<Text>("Message", saveFailed.transform);
        Make<Button>("Ok", saveFailed.transform).onClick.AddListener(saveFailed.Confirm);
        Make<PauseMenuMode>("PauseMenuMode").Mode = PausePanelMode.InMenu;

        // the attract movie: shown instead of the menu after timeOut seconds without input
        var movie = Make<MoviePlayerScript>("MoviePlayer");
        movie.timeOut = 60f; // longer than the chat's poll in the menu
        movie.menuCanvas = canvas.gameObject;
        Make<UnityEngine.Video.VideoPlayer>("VideoPlayer", movie.transform, false);
    }

    /// <summary>An options panel's controls: the music and sound volume sliders (in dB) and Close; the game's mixer.</summary>
    public static void OptionsControls(OptionsButtonHandler options)
    {
        options.mixer = Mixer;
        options.musicVolume = Make<Slider>("MusicVolume", options.transform);
        options.soundVolume = Make<Slider>("SoundVolume", options.transform);
        options.musicVolume.minValue = options.soundVolume.minValue = -80f;
        options.musicVolume.maxValue = options.soundVolume.maxValue = 0f;
        options.musicVolume.onValueChanged.AddListener(options.SetMusicVolume);
        options.soundVolume.onValueChanged.AddListener(options.SetSoundVolume);
        Make<Button>("Close", options.transform).onClick.AddListener(options.Close);
    }

    /// <summary>Adds an EventTrigger entry to the object: the call runs on that event.</summary>
    public static void Trigger(GameObject go, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        (go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>()).triggers.Add(entry);
    }

    /// <summary>Adds an option to TwitchPool's serialized list, as the scene file holds it: the chat keyword and the action
    /// its win runs (PoolOption is internal to the game).</summary>
    static void PoolOption(TwitchPool pool, string keyword, UnityAction action)
    {
        var options = (System.Collections.IList)typeof(TwitchPool).GetField("poolOptions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pool);
        var option = System.Activator.CreateInstance(options.GetType().GetGenericArguments()[0]);
        option.GetType().GetField("keyword").SetValue(option, keyword);
        var optionAction = new UnityEvent();
        optionAction.AddListener(action);
        option.GetType().GetField("optionAction").SetValue(option, optionAction);
        options.Add(option);
    }

    /// <summary>The loading screen: LoadingScript loads the level behind it; its event object waits for LevelLoaded.</summary>
    static void BuildLoading()
    {
        var loading = Make<LoadingScript>("Loading");
        loading.hintLabel = Make<Text>("Hint", loading.transform);
        loading.textList = ScriptableObject.CreateInstance<RandomTextScriptableObj>();
        loading.textList.texts.Add("loading.hint.possess");
        loading.delayBefore = 0.5f;
        loading.delayAfter = 0.5f;
        Make<AudioListener>("Listener", loading.transform);

        var onLoaded = Make<ActionOnLoadingManagerEvent>("LevelLoadedEvent", loading.transform, false);
        onLoaded.ListenToAllActors = true;
        onLoaded.Event = LoadingManagerEvents.LevelLoaded;
        var sw = onLoaded.gameObject.AddComponent<SwitchToLoadedSceneAction>();
        sw.Loading = loading;
        onLoaded.Actions = new List<EventAction> { sw };
        loading.loadingEventGo = onLoaded.gameObject;
    }

    /// <summary>The credits: CreditsScript lays out its credit groups from the template texts and scrolls them.</summary>
    static void BuildCredits()
    {
        LoadingEvents();
        Make<PauseMenuMode>("PauseMenuMode").Mode = PausePanelMode.InMenu;
        var credits = Make<CreditsScript>("Credits", Make<Canvas>("Canvas").transform);
        credits.firstLogo = Make<RectTransform>("FirstLogo", credits.transform);
        credits.endingLogo = Make<RectTransform>("EndingLogo", credits.transform);
        credits.headerBig = Make<Text>("HeaderBig", credits.transform).rectTransform;
        credits.headerSmall = Make<Text>("HeaderSmall", credits.transform).rectTransform;
        credits.content = Make<Text>("Content", credits.transform).rectTransform;
        credits.ThreeColumn = Make<RectTransform>("ThreeColumn", credits.transform);
        credits.TwoColumn = Make<RectTransform>("TwoColumn", credits.transform);
        credits.ColumnContent = Make<Text>("ColumnContent", credits.transform).rectTransform;
        credits.baseSpeed = 100f;
        credits.credits.Add(JsonUtility.FromJson<CreditGroup>(
            "{\"name\":\"Team\",\"credits\":[{\"_tekst\":\"Vikings\",\"type\":1},{\"_tekst\":\"Design,Code,Art\",\"type\":4}]}"));
    }

    /// <summary>The rune board: RunesUIPlayersManager lays out the boards for the number of players, a BoardManager each.</summary>
    static void BuildUpgradeScreen()
    {
        LoadingEvents();
        Make<PauseMenuMode>("PauseMenuMode").Mode = PausePanelMode.InMenu;
        var runes = Make<RunesUIPlayersManager>("RunesUIPlayersManager");
        runes.autosaveIcon = Panel("Autosave", runes.transform, false);
        runes.fadeOut = Make<LeanTweenColor>("FadeOut", runes.transform);
        runes.playerBoardsPref = new List<BoardCompositeManager>();
        for (int players = 1; players <= 4; players++)
        {
            var layout = Host.Prefab("Boards" + players, typeof(BoardCompositeManager)).GetComponent<BoardCompositeManager>();
            layout.boards = new GameObject[players];
            for (int i = 0; i < players; i++) layout.boards[i] = Make<BoardManager>("Board" + (i + 1), layout.transform).gameObject;
            runes.playerBoardsPref.Add(layout);
        }
    }

    /// <summary>The map: the players' marker on the map point of the level.</summary>
    static void BuildMap()
    {
        LoadingEvents();
        Make<PauseMenuMode>("PauseMenuMode").Mode = PausePanelMode.OnMap;
        var point = Make<MapPoint>("MapPoint_" + LevelScene.Name);
        point.Level = new SceneField(LevelScene.Name);
        point.unlocked = true;
        Make<MapPlayerManager>("MapPlayerManager").Current = point;
    }
}

/// <summary>The loading screen's event object calls LoadingScript.SwitchToLoadedScene (a UnityEvent in the scene file).</summary>
public class SwitchToLoadedSceneAction : EventAction
{
    public LoadingScript Loading;

    protected override void Act(EventActionArgs args = null)
    {
        Loading.SwitchToLoadedScene();
    }
}

/// <summary>Hands the music's tracks to MainSoundPlayer.SetMusic (the game's caller of it is not in the first commit).</summary>
public class StartMusic : MonoBehaviour
{
    public MultiTrackSound Tracks;

    void Start()
    {
        MainSoundPlayer.Instance.SetMusic(Tracks);
    }
}

/// <summary>Gives the pause menu (kept across scenes) this scene's mode when the scene loads (the scene's UnityEvent sets
/// PauseMenuScript.panelMode).</summary>
public class PauseMenuMode : MonoBehaviour
{
    public PausePanelMode Mode;

    void Start()
    {
        if (PauseMenuScript.Instance != null) PauseMenuScript.Instance.panelMode = Mode;
    }
}
