// The scenes the game loads by name, each built from the first commit's components as its scene file would hold them.
using MainMenuUI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const string Menu = "Menu";
    public const string Loading = GameGlobals.CustomSceneManager.LoadingScene;

    public static void Register()
    {
        SceneManager.RegisterScene(Menu, BuildMenu);
        SceneManager.RegisterScene(Loading, BuildLoading);
        SceneManager.RegisterScene(LevelScene.Name, LevelScene.Build);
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

    /// <summary>The main menu with the game's persistent managers (they keep themselves across scenes).</summary>
    static void BuildMenu()
    {
        Make<LocalizationDictionary>("LocalizationDictionary").Languages.Add(GameData.English());
        Make<GameProfileManager>("GameProfileManager");
        Make<LobbyPlayersManager>("LobbyPlayersManager");
        var clans = Make<ClanManager>("ClanManager");
        clans.Clans.Add(GameData.Clan());
        Make<EventSystem>("EventSystem");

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

        var slots = menu.slots = Make<SlotInfo>("Slots", canvas, false);
        slots.panel = Panel("SlotsPanel", slots.transform, false);
        slots.loadingValknut = Panel("SlotsValknut", slots.transform, false);
        slots.backBtn = Make<Button>("Back", slots.panel.transform);
        slots.backBtn.onClick.AddListener(menu.Back);
        menu.slotBtns = new Button[2];
        for (int i = 0; i < 2; i++)
        {
            var slot = Make<SlotButtonInfo>("Slot" + (i + 1), slots.panel.transform);
            slot.slotButton = slot.gameObject.AddComponent<Button>();
            slot.progressLabel = Make<Text>("Progress", slot.transform);
            int id = i;
            slot.slotButton.onClick.AddListener(() => menu.SlotSelected(id));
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
        selector.deathMatchScene = new SceneField(LevelScene.Name);
        selector.profileLabels = new Text[4];
        for (int i = 0; i < 4; i++) selector.profileLabels[i] = Make<Text>("Profile" + i, selector.transform);
        menu.playerProfiles = selector.gameObject;

        menu.confirmationBox = Panel("Overwrite?", canvas, false);
        menu.deleteConfirmation = Panel("Delete?", canvas, false);
        menu.rogulikeDeathMessageBox = Panel("RogulikeDeath", canvas, false);
        menu.twitchPanel = Panel("Twitch", canvas, false);
        menu.optionsButtonHandler = Make<OptionsButtonHandler>("Options", canvas, false);
        menu.optionPanel = menu.optionsButtonHandler.gameObject;
        menu.logo = Panel("Logo", canvas);
        menu.autosaveIcon = Panel("Autosave", canvas, false);
        menu.loadingValknut = Panel("Valknut", canvas, false);
        menu.leftSlotLabel = Make<TextPic>("LeftLabel", canvas);
        menu.rightSlotLabel = Make<TextPic>("RightLabel", canvas);
        menu.fadeOut = Make<LeanTweenColor>("FadeOut", canvas);
        menu.CreditsScene = new SceneField("Credits");
        menu.mixer = new AudioMixer("Master");
        Make<SaveFailedIndicator>("SaveFailed", canvas).message = Make<Text>("Message", canvas);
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
        onLoaded.Actions = new System.Collections.Generic.List<EventAction> { sw };
        loading.loadingEventGo = onLoaded.gameObject;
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
