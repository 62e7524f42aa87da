using System;
using System.Collections.Generic;
using MCStorage;
using UnityEngine;

/// <summary>Holds the global profile and the game profile being played, the game slots, the profiles in use by
/// joined players and the platform's rich status.</summary>
public class GameProfileManager : MonoBehaviour
{
    public static GameProfileManager Instance;

    public string slot1Name = "GameSlot_01";
    public string slot2Name = "GameSlot_02";

    public GlobalProfile globalProfile = new GlobalProfile();
    [System.NonSerialized]
    public GameProfile gameProfile;
    public bool isContinueAvailable;
    public ConsoleUser User;
    public string RichStatus { get; private set; }

    public GenericEvent SerializeVikingsRequest = new GenericEvent();
    public GenericEvent SerializeCardsRequest = new GenericEvent();

    /// <summary>Raised with the profile as sender when a joined player takes a profile, or gives it back.</summary>
    public event EventHandler OnUsedProfilesAdded;
    public event EventHandler OnUsedProfilesRemoved;

    private readonly List<PlayerProfile> _usedProfiles = new List<PlayerProfile>();

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Init(null, new ConsoleUser(0));
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>Reads the user's global profile (or starts a new one) and finds out whether a slot can be continued.</summary>
    public void Init(Action onDone, ConsoleUser user)
    {
        User = user;
        bool damaged;
        var global = ProfileBase.TryLoad<GlobalProfile>(GlobalProfile.SlotName, out damaged);
        if (damaged)
        {
            GameGlobals.Global.GlobalProfileDamaged = true;
        }
        globalProfile = global ?? new GlobalProfile();
        isContinueAvailable = IsSlotUsable(slot1Name) || IsSlotUsable(slot2Name);
        if (gameProfile == null)
        {
            gameProfile = new GameProfile("Debug", GetPlayerProfiles(null));
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    private static bool IsSlotUsable(string slotName)
    {
        bool damaged;
        var profile = ProfileBase.TryLoad<GameProfile>(slotName, out damaged);
        return profile != null && (profile.deathMatchProfile == null || !profile.deathMatchProfile.isDeathMatch);
    }

    public static void CreateGameProfileInstance(GameProfile profile)
    {
        Instance.gameProfile = profile;
        Instance._usedProfiles.Clear();
    }

    /// <summary>Four new player profiles named by the given keys, in the four player colours.</summary>
    public PlayerProfile[] GetPlayerProfiles(string[] names)
    {
        int count = Enum.GetValues(typeof(PlayerColorType)).Length;
        var profiles = new PlayerProfile[count];
        for (int i = 0; i < count; i++)
        {
            string key = names != null && i < names.Length ? names[i] : "Player " + (i + 1);
            var profile = new PlayerProfile(LocalizationDictionary.I.Get(key));
            profile.colorType = (PlayerColorType)i;
            profile.playerColor = PlayerColors[i];
            profiles[i] = profile;
        }
        return profiles;
    }

    public static readonly Color[] PlayerColors =
    {
        new Color(0.2f, 0.5f, 1f), new Color(0.3f, 0.85f, 0.3f), new Color(1f, 0.85f, 0.2f), new Color(0.95f, 0.25f, 0.2f)
    };

    public List<string> GetUsedProfileNames()
    {
        var names = new List<string>();
        for (int i = 0; i < _usedProfiles.Count; i++)
        {
            names.Add(_usedProfiles[i].profileName);
        }
        return names;
    }

    public PlayerProfile GetFirstUnusedProfile()
    {
        if (gameProfile == null)
        {
            return null;
        }
        for (int i = 0; i < gameProfile.playerProfiles.Length; i++)
        {
            if (!_usedProfiles.Contains(gameProfile.playerProfiles[i]))
            {
                return gameProfile.playerProfiles[i];
            }
        }
        return null;
    }

    public void AddUsedProfile(PlayerProfile profile)
    {
        if (profile == null || _usedProfiles.Contains(profile))
        {
            return;
        }
        _usedProfiles.Add(profile);
        if (OnUsedProfilesAdded != null)
        {
            OnUsedProfilesAdded(profile, EventArgs.Empty);
        }
    }

    public void RemoveUsedProfile(PlayerProfile profile)
    {
        if (!_usedProfiles.Remove(profile))
        {
            return;
        }
        if (OnUsedProfilesRemoved != null)
        {
            OnUsedProfilesRemoved(profile, EventArgs.Empty);
        }
    }

    /// <summary>Collects the vikings, followers and cards of the running level into the game profile, then saves it.</summary>
    public void SaveGame(Action onSuccess, Action onFailure)
    {
        SerializeVikingsRequest.Invoke();
        SerializeCardsRequest.Invoke();
        gameProfile.Save(onSuccess, onFailure);
    }

    public void SaveGlobal(Action onSuccess = null, Action onFailure = null)
    {
        globalProfile.Save(onSuccess, onFailure);
    }

    /// <summary>What the platform shows friends about this player ("Menu", "Valhalla", "Runes", ...).</summary>
    public void SetRichStatus(string status)
    {
        RichStatus = status;
        if (SteamManager.Initialized)
        {
            Steamworks.SteamFriends.SetRichPresence("steam_display", "#" + status);
        }
    }
}
