/*
 * Runs a persistent pause menu that freezes and unfreezes gameplay time and reacts to
 * interruptions: the Pause button, loss of window focus, the Steam overlay, controller disconnects
 * and profile sign-outs. Freezing sets MCTime.PauseTimeScale to 0 and blocks pause input.
 * Unfreezing restores the time scale at once but clears gameIsPaused and the input block two
 * frames later. Automatic unpausing waits until isReadyToBeUnpaused reports focus and no open
 * disconnect or sign-out panel. Quitting either clears the lobby and loads "Menu", or saves
 * vikings and followers into the profile and then loads "Map", unfreezing once the new scene
 * becomes active.
 */
using System.Collections;
using System.Collections.Generic;
using MCStorage;
using Fenlemex;
using Rewired;
using Steamworks;
using TeamUtility.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using MainMenuUI;
using I2.Loc;
using UnityEngine.EventSystems;

public class PauseMenuScript : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance's Start; any later copy destroys itself so one menu survives scene
	/// loads.
	/// </summary>
	public static PauseMenuScript Instance = null;

	public PausePanelMode            panelMode;
	public Button                    Resume;
	public Button                    RestartBtn;
	public Button                    DisconnectPlayer;
	public Button                    Win;
	public Text                      ExitBtnText;
	/// <summary>
	/// True from FreezeGame until two frames after UnFreezeGame, and decides whether a Pause press
	/// pauses or resumes.
	/// </summary>
	public bool                      gameIsPaused;
	public AudioMixerSnapshot        audioSnapshot;
	public GameObject				 controllerDisconnected;
	public GameObject                pauseMenu;
	public GameObject                profileSignOut;
	public SaveFailedIndicator       saveFailedInd;
	public GameObject                saveIconIndicator;
	public GameObject                quitConfirmation;
	protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

	public GameObject minorPanel;
	public NestedPrefab optionSpawner;
	/// <summary>
	/// UI selection to restore when the panel hides; left null when it was the Resume button.
	/// </summary>
	GameObject _previouslySelectedGo;

	private OptionsButtonHandler _optionsBtnHndlInternal;

	/// <summary>
	/// Last focus state from the application or the Steam overlay; while false, isReadyToBeUnpaused
	/// refuses to unpause.
	/// </summary>
	bool _hasFocus = true;
	/// <summary>
	/// Reset by every ShowPausePanel and set through MarkAsReadyToLeave; while paused and true, the
	/// button with id 28 removes that player.
	/// </summary>
	bool _readyToLeave;

	/// <summary>
	/// Players waiting for a controller, served oldest first by ControllerConnected.
	/// </summary>
	List<LobbyPlayer> disconnectedPlayers = new List<LobbyPlayer>();

	/// <summary>
	/// The Steam callback is created before the duplicate check, so a duplicate that destroys
	/// itself still releases it in OnDestroy.
	/// </summary>
	IEnumerator Start()
	{
		if (SteamManager.Initialized) {
			m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		}

		if (Instance != null)
		{
			Destroy(gameObject);
			yield break;
		}
		else
		{
			saveFailedInd.CreateSingleton();

			Instance = this;

			DontDestroyOnLoad(gameObject);
		}

		// Polls once per frame because the lobby manager may not exist yet; its controller events
		// are subscribed only after it appears.
		while (LobbyPlayersManager.Instance == null) {
			yield return null;
		}
		

		LobbyPlayersManager.Instance.ControllerPreDisconnected.Add(ControllerDisconnectedWarning);
		LobbyPlayersManager.Instance.ControllerConnected.Add(ControllerConnected);

		quitConfirmation.SetActive(false);
	}
	void OnDestroy()
	{
		if (m_GameOverlayActivated != null) {
			m_GameOverlayActivated.Dispose();
			m_GameOverlayActivated = null;
		}

		if (LobbyPlayersManager.Instance != null) {
			LobbyPlayersManager.Instance.ControllerPreDisconnected.Remove(ControllerDisconnectedWarning);
			LobbyPlayersManager.Instance.ControllerConnected.Remove(ControllerConnected);
		}
	}

	/// <summary>
	/// A non-zero m_bActive means the overlay opened, which is handled like losing focus.
	/// </summary>
	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
		if (pCallback.m_bActive != 0) {
			Minimized(false);
		}
		else {
			//Game overlay closed
			Minimized(true);
		}
	}

	private void Update()
	{
		// Input is ignored while the save-failed indicator is up, so its retry prompt owns the
		// controls.
		if (SaveFailedIndicator.I == null)
		{
			return;
		}

		if (SaveFailedIndicator.I.gameObject.activeInHierarchy)
		{
			return;
		}

		if(LobbyPlayersManager.Instance == null){ return; }

		if (panelMode == PausePanelMode.InGame || panelMode == PausePanelMode.OnMap)
		{
			var players = LobbyPlayersManager.Instance.LobbyPlayers;
			for (int i = 0; i < players.Count; i++)
			{
				LobbyPlayer player = players[i];

				if (player.InputPlayer.GetButtonDown("Pause"))
				{
					if (!gameIsPaused)
					{
						FreezeGame();
						ShowPausePanel();
					}
					else
					{
						// With the options screen open, Pause does not resume; options must be
						// closed first.
						if (!optionsButtonHandler.gameObject.activeInHierarchy){
							ResumeGame();
						}
					}
				}

				// A leaving player is removed and the game resumed in the same frame.
				if (gameIsPaused && _readyToLeave && player.InputPlayer.GetButtonDown(28))
				{
					StartCoroutine(RemovePlayer(player));
					ResumeGame();
				}
			}
		}
	}


	/// <summary>
	/// Waiting two frames keeps the removal out of Update's loop over the same player list.
	/// </summary>
	IEnumerator RemovePlayer(LobbyPlayer player)
	{
		yield return null;
		yield return null;
		player.profile.storedViking = StoredViking.Empty;
		LobbyPlayersManager.Instance.RemoveLobbyPlayer(player);
	}

	/// <summary>
	/// Disabling navigation events stops menu navigation while a disconnect or sign-out message is
	/// shown.
	/// </summary>
	private void BlockMenuInput(bool blocked)
	{
		if(EventSystem.current != null){
			EventSystem.current.sendNavigationEvents = !blocked;
		}
	}

	private void FreezeGame()
	{
		GameGlobals.Global.blockUserInputPause = true;

		MCTime.PauseTimeScale = 0;
		gameIsPaused = true;
	}

	/// <summary>
	/// The gameObject check guards calls arriving from the scene-change handler.
	/// </summary>
	public void UnFreezeGame()
	{
		if(this.gameObject == null){ return; }

		MCTime.PauseTimeScale = 1;		

		//some weird problem with double pause button press
		StartCoroutine(UnFreezePlayer());
	}

	/// <summary>
	/// During these two frames gameIsPaused stays true, so a Pause press is routed to ResumeGame
	/// instead of pausing again.
	/// </summary>
	IEnumerator UnFreezePlayer()
	{
		yield return null;
		yield return null;

		GameGlobals.Global.blockUserInputPause = false;
		gameIsPaused = false;
	}


	/// <summary>
	/// Also picks the exit label by mode, allows DisconnectPlayer only with more than one lobby
	/// player, and closes options in favour of the minor panel.
	/// </summary>
	public void ShowPausePanel()
	{
		if(EventSystem.current != null){
			_previouslySelectedGo = EventSystem.current.currentSelectedGameObject;
		}

		if(_previouslySelectedGo == this.Resume.gameObject){
			_previouslySelectedGo = null;
		}

		saveIconIndicator.SetActive(false);

		_readyToLeave = false;

		if (MainSoundPlayer.Instance != null){
			MainSoundPlayer.Instance.SnapshotTransmit(audioSnapshot, 1);
		}

		if (GameGod.I != null && GameGod.I.CardManager != null){
			GameGod.I.CardManager.PauseTimeShow();
		}


		if (this.panelMode == PausePanelMode.OnMap) {
			ExitBtnText.text = LocalizationDictionary.I.Get("menu.quit");
		}else if (panelMode == PausePanelMode.InGame){
			ExitBtnText.text = LocalizationDictionary.I.Get("menu.quitToMap");
		}

		pauseMenu.SetActive(true);

		DisconnectPlayer.interactable = LobbyPlayersManager.Instance.LobbyPlayers.Count > 1;

		optionsButtonHandler.gameObject.SetActive(false);
		minorPanel.SetActive(true);
	}

	/// <summary>
	/// Waits one frame, then restores the audio snapshot and card timer and hides both the quit
	/// confirmation and the panel.
	/// </summary>
	IEnumerator HidePausePanel()
	{
		yield return null;

		// might cause errors, but we need to make sure the music keeps playing
		if (MainSoundPlayer.Instance != null){
			MainSoundPlayer.Instance.GetBackToPreviousSnapshot(1f);
		}


		if(GameGod.I != null && GameGod.I.CardManager != null){
			GameGod.I.CardManager.PauseTimeHide();
		}

		quitConfirmation.SetActive(false);
		pauseMenu.SetActive(false);

		if(_previouslySelectedGo != null && EventSystem.current != null){
			EventSystem.current.SetSelectedGameObject(_previouslySelectedGo, new BaseEventData(EventSystem.current));
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		Minimized(hasFocus);
	}

	/// <summary>
	/// Losing focus pauses in every mode but shows the panel only in InGame or OnMap; regaining
	/// focus unpauses automatically only in InMenu, so in play the panel waits for an explicit
	/// resume.
	/// </summary>
	public void Minimized(bool hasFocus)
	{
		_hasFocus = hasFocus;

		if (!hasFocus)
		{
			AudioListener.pause = true;
			FreezeGame();
			if (panelMode == PausePanelMode.InGame || panelMode == PausePanelMode.OnMap)
			{
				ShowPausePanel();
			}
		}
		else
		{
			AudioListener.pause = false;
			if (panelMode == PausePanelMode.InMenu && isReadyToBeUnpaused())
			{
				UnFreezeGame();
			}
		}
	}

	/// <summary>
	/// Called from ControllerPreDisconnected; the player is queued and the game stays frozen until
	/// ControllerConnected empties the queue.
	/// </summary>
	public void ControllerDisconnectedWarning(LobbyPlayer player)
	{
		FreezeGame();

		BlockMenuInput(true);

		if (panelMode == PausePanelMode.InGame || panelMode == PausePanelMode.OnMap)
		{
			ShowPausePanel();
		}

		disconnectedPlayers.Add(player);

		controllerDisconnected.SetActive(true);
	}
	/// <summary>
	/// Each new controller goes to the oldest waiting player; with nobody waiting the call does
	/// nothing. For example, with players A and B queued, the first controller goes to A and the
	/// warning stays up until B gets one.
	/// </summary>
	public void ControllerConnected(Controller c)
	{
		if (disconnectedPlayers.Count > 0){
			LobbyPlayer player = disconnectedPlayers[0];
			player.InputPlayer.controllers.AddController(c, true);
			player.ColorizeGameControler();

			disconnectedPlayers.RemoveAt(0);

			if (disconnectedPlayers.Count == 0)
			{
				controllerDisconnected.SetActive(false);

				BlockMenuInput(false);

				if (panelMode == PausePanelMode.InMenu && isReadyToBeUnpaused()){
					UnFreezeGame();
				}
			}
		}
	}

	/// <summary>
	/// The user name is formatted into the localized "menu.logBackIn" text; the freeze lasts until
	/// PlayerDisconnectedDismiss.
	/// </summary>
	public void PlayerDisconnectedWarning(string userName)
	{
		FreezeGame();

		BlockMenuInput(true);

		if (panelMode == PausePanelMode.InGame || panelMode == PausePanelMode.OnMap)
		{
			ShowPausePanel();
		}

		profileSignOut.SetActive(true);
		profileSignOut.GetComponentInChildren<TextMeshProUGUI>().text = string.Format(LocalizationDictionary.I.Get("menu.logBackIn"), userName);
	}

	public void PlayerDisconnectedDismiss()
	{
		profileSignOut.SetActive(false);

		BlockMenuInput(false);

		if (panelMode == PausePanelMode.InMenu && isReadyToBeUnpaused())
		{
			UnFreezeGame();
		}
	}

	/// <summary>
	/// Reports level end for every lobby player, then reloads: "Map" when on the map, otherwise the
	/// scene of the found Level, otherwise this object's scene.
	/// </summary>
	public void Restart()
	{
		GameGod.I.StopAllCoroutines();

		UnFreezeGame();
		StartCoroutine(HidePausePanel());
			

		foreach (LobbyPlayer lPlayer in LobbyPlayersManager.Instance.LobbyPlayers)
		{
			lPlayer.profile.levelStatistics.ReportLevelEnd();
			lPlayer.profile.levelStatistics.LeaveVikingTime();
		}

		Level level = FindObjectOfType<Level>();
		if (panelMode == PausePanelMode.OnMap)
		{
			GameGlobals.CustomSceneManager.LoadWithLoading("Map", true);

		}
		else if (level != null)
		{
			GameGlobals.CustomSceneManager.LoadWithLoading(level.gameObject.scene.name, true);
		}
		else
		{
			GameGlobals.CustomSceneManager.LoadWithLoading(this.gameObject.scene.name, true);
		}
	}

	public void AutoWin()
	{
		if (GameStateWatchman.Instance != null)
		{
			GameStateWatchman.Instance.GameWon();
		}
	}

	OptionsButtonHandler optionsButtonHandler{
		get{
			if(_optionsBtnHndlInternal == null){
				// Searches inactive children too, since the options handler is normally hidden;
				// the result is cached.
				_optionsBtnHndlInternal = optionSpawner.Instance.GetComponentInChildren<OptionsButtonHandler>(true);
			}
			return _optionsBtnHndlInternal;
		}
	}

	public void OpenOptions()
	{
		optionsButtonHandler.gameObject.SetActive(true);
		minorPanel.SetActive(false);
		// Registered as one-time, so each opening restores the minor panel exactly once.
		optionsButtonHandler.OptionsClosed.AddOneTime(OptionsClosed);
	}

	void OptionsClosed()
	{
		minorPanel.SetActive(true);
	}

	public void ReturnToMenu()
	{
		// Roguelike runs ask for confirmation before leaving a level; every other case quits
		// straight away.
		if (panelMode == PausePanelMode.InGame && GameProfileManager.Instance.gameProfile.itsRoguelike)
		{
			quitConfirmation.SetActive(true);
		}
		else
		{
			ConfirmReturnToMenu();
		}
	}

	public void ConfirmReturnToMenu()
	{
		var profile = GameProfileManager.Instance.gameProfile;

		// this is to stop the actor messages about player leaving
		if(GameGod.I != null){
			GameGod.I.StopAllCoroutines();
		}

		// Deathmatch and map quits clear stored vikings or the lobby and go to "Menu"; an in-game
		// quit keeps progress and goes to "Map" through Save.
		var deathmatch = profile.deathMatchProfile.isDeathMatch;
		if (deathmatch)
		{
			foreach (VikingPlayer vikingPlayer in GameplayPlayersManager.Instance.VikingPlayers)
			{
				
				vikingPlayer._player.profile.storedViking = StoredViking.Empty;
			}

			LobbyPlayersManager.Instance.LobbyPlayers.Clear();
			SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
			StartCoroutine(HidePausePanel());
			GameGlobals.CustomSceneManager.LoadWithLoading("Menu", false);
		}
		else if (panelMode == PausePanelMode.InGame)
		{
			foreach (VikingPlayer vikingPlayer in GameplayPlayersManager.Instance.VikingPlayers)
			{
				// Roguelike and dead vikings are cleared; a living viking is serialized so it
				// returns on the map.
				if (profile.itsRoguelike)
				{
					vikingPlayer._player.profile.storedViking = StoredViking.Empty;
				}
				else if (vikingPlayer.Viking == null)
				{
					vikingPlayer._player.profile.storedViking = StoredViking.Empty;
				}
				else
				{
					vikingPlayer._player.profile.storedViking = vikingPlayer.Viking.Serialize();
				}
				vikingPlayer._player.profile.levelStatistics.ReportLevelEnd();
				vikingPlayer._player.profile.levelStatistics.LeaveVikingTime();
			}

			// Add follower-data to saved profile to it'll respawn in map
			GameProfileManager.Instance.gameProfile.followers = new List<StoredFollower>();

			// In roguelike runs the followers list stays empty.
			if (!profile.itsRoguelike)
			{
				foreach (FollowerBrain follower in GameGod.I.LivingFollowers)
				{
					GameProfileManager.Instance.gameProfile.followers.Add(follower.Serialize());
				}
			}

			Save();
		}
		else if (panelMode == PausePanelMode.OnMap)
		{
			LobbyPlayersManager.Instance.LobbyPlayers.Clear();
			SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
			StartCoroutine(HidePausePanel());
			GameGlobals.CustomSceneManager.LoadWithLoading("Menu", false);
		}
	}

	/// <summary>
	/// Success hides the icon and loads "Map"; failure shows the indicator with Save itself as the
	/// retry action, which repeats until a save succeeds.
	/// </summary>
	void Save()
	{
		saveIconIndicator.SetActive(true);

		GameProfileManager.Instance.gameProfile.Save(() => {
			saveIconIndicator.SetActive(false);
			
			SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
			StartCoroutine(HidePausePanel());
			GameGlobals.CustomSceneManager.LoadWithLoading("Map", true);
		}, () => {
			SaveFailedIndicator.I.Show(Save);
		});
	}
	/// <summary>
	/// Unsubscribes itself so it fires once per quit, unfreezing only after the new scene is
	/// active, so loading happens while frozen.
	/// </summary>
	void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
	{
		SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
		if(this.gameObject == null){ return; }

		UnFreezeGame();
	}

	private bool isReadyToBeUnpaused()
	{
		return _hasFocus && !profileSignOut.activeInHierarchy && !controllerDisconnected.activeInHierarchy;
	}

	public void MarkAsReadyToLeave(bool readyToLeave){
		_readyToLeave = readyToLeave;
	}

	/// <summary>
	/// Does nothing while unfocused or while a disconnect or sign-out panel is open.
	/// </summary>
	public void ResumeGame()
	{
		if(isReadyToBeUnpaused()){
			UnFreezeGame();
			StartCoroutine(HidePausePanel());
		}
	}
}
