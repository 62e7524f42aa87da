/*
 * Drives the main menu by switching its panels on and off: the menu, the save slot list, the
 * difficulty panel, the overwrite and delete confirmations, options and the player profile
 * selector. Continue opens the slot list in load mode and NewGame opens it in create mode.
 * SlotSelected then either loads a saved profile or leads through the difficulty panel to
 * GenerateProfile, which saves a new one. Both paths end in CreateProfile, which registers the
 * profile and opens the selector. DeathMatch and Challange build fixed-slot profiles and go there
 * without saving. Update turns cancel and delete presses from every Rewired player into these
 * calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using System.Collections;
using MCStorage;
using Rewired;
using System.Linq;
using TMPro;
using System.Collections.Generic;
using UnityPlugins.SimpleJSON;

namespace MainMenuUI
{
    public class MainMenuButtonHandlers : MonoBehaviour
    {
        public GameObject mainMenu;
        public GameObject playerProfiles;
        public GameObject confirmationBox;
        public GameObject deleteConfirmation;
        public GameObject optionPanel;
        public GameObject twitchPanel;
        public SlotInfo slots;

        [Header("Buttony do wywolania SELECT")]
        public Button newGame;
        public Button contin;
        public Button options;
        public Button deathmatchBtn;
        public Button[] slotBtns;

        public AudioMixer mixer;

        public GameObject logo;
        public GameObject autosaveIcon;
        public GameObject loadingValknut;

        public GameObject difficultyPanel;

        public TextPic leftSlotLabel;
        public TextPic rightSlotLabel;

        /// <summary>
        /// Slot index remembered by SlotSelected. GenerateProfile and DontOverwriteProfile read it
        /// later, so SlotSelected must run first.
        /// </summary>
        private int confirmationForSlotId;
        /// <summary>
        /// The profile being built or loaded, which CreateProfile hands on. SlotSelected clears it.
        /// </summary>
        private GameProfile profile;

        /// <summary>
        /// True when the slot list was opened from Continue. It changes the SetSelectedSlot labels,
        /// what SlotSelected does and the selector's newGame flag.
        /// </summary>
        private bool _loadSlots;

        /// <summary>
        /// The slot last reported by SetSelectedSlot. While it is null, Update will not open the
        /// delete confirmation.
        /// </summary>
        private SlotButtonInfo currentSelectedSlot;

        public Button ExitBtn;
        public Button SwitchPlayerBtn;

        public LeanTweenColor fadeOut;
        public SceneField CreditsScene;

        public OptionsButtonHandler optionsButtonHandler;

        public Button ResolutionPanelCancel;

        public GameObject rogulikeDeathMessageBox;

        void Awake()
        {
            SwitchPlayerBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the slot list in load mode, clears the lobby players and turns off joining.
        /// </summary>
        public void Continue()
        {
            _loadSlots = true;

            mainMenu.SetActive(false);

            slots.useForLoad = true;
            slots.gameObject.SetActive(true);

            LobbyPlayersManager.Instance.ClearLobbyPlayers();
            LobbyPlayersManager.Instance.allowToJoin = false;
        }

        /// <summary>
        /// Hides every panel but keeps the logo visible. Callers then enable the one panel they
        /// need.
        /// </summary>
        private void DisableAll()
        {
            mainMenu.SetActive(false);
            slots.gameObject.SetActive(false);
            optionPanel.SetActive(false);
            loadingValknut.SetActive(false);
            playerProfiles.SetActive(false);
            twitchPanel.SetActive(false);
            difficultyPanel.SetActive(false);
            logo.SetActive(true);
        }

        /// <summary>
        /// Works like Continue but in create mode, and it also reports the new game to analytics.
        /// </summary>
        public void NewGame()
        {
            _loadSlots = false;

            mainMenu.SetActive(false);

            slots.useForLoad = false;
            slots.gameObject.SetActive(true);

            LobbyPlayersManager.Instance.ClearLobbyPlayers();
            LobbyPlayersManager.Instance.allowToJoin = false;

            AnalyticsProxy.ReportNewGame();
        }

        /// <summary>
        /// Creates new deathmatch profile and starts to start screen of the game
        /// </summary>
        public void DeathMatch(BalancingData difficulty)
        {
            _loadSlots = false;

            mainMenu.SetActive(false);

            LobbyPlayersManager.Instance.ClearLobbyPlayers();
            LobbyPlayersManager.Instance.allowToJoin = false;

            loadingValknut.SetActive(true);

            // Every deathmatch uses the same slot name. The profile is not saved here but passed
            // straight to CreateProfile, where isDeathMatch keeps Continue from being enabled.
            profile = new GameProfile("DeathMatchSlot_01",
                GameProfileManager.Instance.GetPlayerProfiles(GetValkiriaNames()));
            profile.difficultyLevel = difficulty.difficultyName;
            profile.deathMatchProfile = new DeathMatchProfile(true);
            profile.deathMatchProfile.isDeathMatch = true;

            CreateProfile();
        }
        /// <summary>
        /// Creates new challange profile and starts to start screen of the game
        /// </summary>
        public void Challange(BalancingData difficulty)
        {
            _loadSlots = false;

            mainMenu.SetActive(false);

            LobbyPlayersManager.Instance.ClearLobbyPlayers();
            LobbyPlayersManager.Instance.allowToJoin = false;

            loadingValknut.SetActive(true);

            // Uses a second fixed slot. isDeathMatch is left as the DeathMatchProfile constructor
            // sets it, and that value decides in CreateProfile whether Continue is enabled.
            profile = new GameProfile("DeathMatchSlot_02",
                GameProfileManager.Instance.GetPlayerProfiles(GetValkiriaNames()));
            profile.difficultyLevel = difficulty.difficultyName;
            profile.deathMatchProfile = new DeathMatchProfile(true);
            profile.deathMatchProfile.IsResurrectionOn = false;
            profile.deathMatchProfile.isSurvivalMode = true;

            CreateProfile();
        }

        /// <summary>
        /// The right label offers delete only for non-empty slots. In create mode, the left label
        /// is blank for a used but unusable slot and offers select otherwise. In load mode, it
        /// offers load only for usable slots. Example: an empty, usable slot in load mode shows
        /// load on the left and nothing on the right.
        /// </summary>
        public void SetSelectedSlot(SlotButtonInfo slot)
        {
            currentSelectedSlot = slot;

            if (slot != null)
            {
                if (!slot.isEmpty)
                {
                    rightSlotLabel.text = LocalizationDictionary.I.Get("menu.game_slots.deleteSlot");
                }
                else
                {
                    rightSlotLabel.text = string.Empty;
                }

                if (!_loadSlots)
                {
                    if (!slot.isEmpty && !slot.isUsable)
                    {
                        leftSlotLabel.text = string.Empty;
                    }
                    else
                    {
                        leftSlotLabel.text = LocalizationDictionary.I.Get("menu.game_slots.selectSlot");
                    }
                }
                else
                {
                    if (slot.isUsable)
                    {
                        leftSlotLabel.text = LocalizationDictionary.I.Get("menu.game_slots.loadSlot");
                    }
                    else
                    {
                        leftSlotLabel.text = string.Empty;
                    }
                }

            }
            else
            {
                leftSlotLabel.text = string.Empty;
                rightSlotLabel.text = string.Empty;
            }
        }

        public void CleanSelectedSlot()
        {
            currentSelectedSlot = null;

            leftSlotLabel.text = string.Empty;
            rightSlotLabel.text = string.Empty;
        }

        /// <summary>
        /// Needs currentSelectedSlot to be set, which Update checks before it opens the
        /// confirmation. The slot list stays hidden behind the loading indicator while
        /// ProfileBase.Delete runs, and its callback shows the list again.
        /// </summary>
        public void DeleteCurrentSelectedSlot()
        {
            deleteConfirmation.SetActive(false);

            Debug.Log(currentSelectedSlot.SlotName);
            slots.gameObject.SetActive(false);

            loadingValknut.SetActive(true);
            ProfileBase.Delete(currentSelectedSlot.SlotName, () =>
			{
				slots.gameObject.SetActive(true);
			});
        }

        public void DontDeleteCurrentSelectedSlot()
        {
            deleteConfirmation.SetActive(false);

            // Returns focus to the selected slot's button.
            currentSelectedSlot.slotButton.Select();
        }

        public void Options()
        {
            DisableAll();

            optionPanel.SetActive(true);

            logo.SetActive(false);
        }

        public void Credits()
        {
            // Clears the UI selection first. The credits scene is loaded through the loading
            // screen only when the fade-out tween completes.
            EventSystem.current.SetSelectedGameObject(null, new BaseEventData(EventSystem.current));
            fadeOut.TweenColor().setOnComplete(() =>
            {
                GameGlobals.CustomSceneManager.LoadWithLoading((string)CreditsScene, false);
            });
        }

        public void Exit()
        {
            Application.Quit();
        }

        /// <summary>
        /// The order matters. With options open it does nothing, because OptionsClosed restores the
        /// menu. An open dialog is dismissed instead of leaving the slot list. Only when neither
        /// applies does it return to the main menu.
        /// </summary>
        public void Back()
        {
            if (optionPanel.activeInHierarchy)
            {
                return;
            }

            if (confirmationBox.activeInHierarchy)
            {
                DontOverwriteProfile();
            }
            else if (deleteConfirmation.activeInHierarchy)
            {
                DontDeleteCurrentSelectedSlot();
            }
            else if (rogulikeDeathMessageBox.activeInHierarchy)
            {
                DismissRogulikeDeathMessageBox();
            }
            else
            {
                DisableAll();

                mainMenu.SetActive(true);
            }
        }

        /// <summary>
        /// In load mode, only non-empty usable slots load. In create mode, a used usable slot asks
        /// whether to overwrite, an empty slot goes to the difficulty panel, and a used unusable
        /// slot does nothing. An out-of-range id only logs an error.
        /// </summary>
        public void SlotSelected(int slotId)
        {
            profile = null;

            if (slotBtns.Length > slotId)
            {
                var slotBtn = slotBtns[slotId].GetComponent<SlotButtonInfo>();
                confirmationForSlotId = slotId;

                if (_loadSlots)
                {
                    if (!slotBtn.isEmpty && slotBtn.isUsable)
                    {
                        loadingValknut.SetActive(true);
                        slots.gameObject.SetActive(false);
						// CreateProfile receives the loaded profile as its argument.
						ProfileBase.LoadProfile<GameProfile>(slotBtn.SlotName, CreateProfile);
                    }
                }
                else
                {
                    if (!slotBtn.isEmpty && slotBtn.isUsable)
                    {
                        //jesli uzywany i ma objetosc to pytanie let's go
                        confirmationBox.SetActive(true);
                    }
                    else if (slotBtn.isEmpty)
                    {
                        //jesli jest pusty i mozna kontynuowac to wybor i let's go

                        slots.gameObject.SetActive(false);
                        difficultyPanel.SetActive(true);
                    }
                }
            }
            else
            {
                Debug.LogError("Brak nazwy slota w parametrach");
            }
        }

        /// <summary>
        /// Builds a profile for the slot chosen in SlotSelected, using the difficulty's name, label
        /// and roguelike setting, then saves it. CreateProfile follows only after a successful
        /// save.
        /// </summary>
        public void GenerateProfile(DifficultyLevelInfo difficulty)
        {
            loadingValknut.SetActive(true);
            string slotName = slotBtns[confirmationForSlotId].GetComponent<SlotButtonInfo>().SlotName;
			profile = new GameProfile(slotName, GameProfileManager.Instance.GetPlayerProfiles(GetValkiriaNames()));
            profile.difficultyLevel = difficulty.balancingData.difficultyName;
            profile.difficultyLevelKey = difficulty.balancingData.label;
            profile.itsRoguelike = difficulty.balancingData.rogulikeMode;

			SaveProfile();

            difficultyPanel.SetActive(false);
        }

        /// <summary>
        /// Four localization keys, one per player colour, passed to GetPlayerProfiles for every
        /// profile created here.
        /// </summary>
        private string[] GetValkiriaNames()
        {
            return new string[]
            {
                "coregame.valkiriaName.blue",
                "coregame.valkiriaName.green",
                "coregame.valkiriaName.yellow",
                "coregame.valkiriaName.red"
            };
        }

        /// <summary>
        /// On failure, SaveFailedIndicator is given SaveProfile itself as its retry, so a retry
        /// saves the same profile again.
        /// </summary>
        void SaveProfile()
		{
			profile.Save(
				() => CreateProfile(), //and display player profile window
				() => SaveFailedIndicator.I.Show(SaveProfile)); //and retry immediately if needed
		}

        public void DontOverwriteProfile()
        {
            confirmationBox.SetActive(false);

            slotBtns[confirmationForSlotId].Select();
        }

        /// <summary>
        /// After the player confirms, this continues as for an empty slot: the difficulty panel
        /// leads to GenerateProfile, which saves a new profile under that slot's name.
        /// </summary>
        public void OverwriteProfile()
        {
            confirmationBox.SetActive(false);

            slots.gameObject.SetActive(false);

            difficultyPanel.SetActive(true);
        }

        /// <summary>
        /// The optional argument lets this method serve both as LoadProfile's callback and as a
        /// direct call that uses the profile field. If both are null, only the loading indicator is
        /// hidden. Continue is enabled for any profile that is not a deathmatch and is never turned
        /// off here.
        /// </summary>
        private void CreateProfile(GameProfile prof = null)
        {
            loadingValknut.SetActive(false);
            if (prof != null)
            {
                profile = prof;
            }

			if (profile != null) {
                //persistent event with difficulty
                if(PotionEffectManager.I != null)
                {
                    PotionEffectManager.I.Initialize(profile);
                }

				GameProfileManager.CreateGameProfileInstance(profile);

                if(profile.deathMatchProfile == null || profile.deathMatchProfile.isDeathMatch == false) {
				    GameProfileManager.Instance.isContinueAvailable = true;
                }

				contin.interactable = GameProfileManager.Instance.isContinueAvailable;

				playerProfiles.SetActive(true);
                playerProfiles.GetComponent<PlayerProfileSelector>().newGame = !_loadSlots;

                slots.gameObject.SetActive(false);
            }
        }

        public void DismissRogulikeDeathMessageBox()
        {
            slots.gameObject.SetActive(true);

            rogulikeDeathMessageBox.SetActive(false);
        }

        /// <summary>
        /// Waits for LobbyPlayersManager before using it. It then applies the global profile:
        /// language, Continue state, mixer volumes and clan, plus a corrupted-profile notice that
        /// selects New Game when dismissed.
        /// </summary>
        IEnumerator Start()
        {
            while(LobbyPlayersManager.Instance == null)
            {
                yield return null;
            }
            optionsButtonHandler.OptionsClosed.Add(OptionsClosed);

			GameProfileManager.Instance.SetRichStatus("Menu");

            if (!string.IsNullOrEmpty(GameProfileManager.Instance.globalProfile.LanguageCode))
            {
                LocalizationDictionary.I.ChangeLanguage(GameProfileManager.Instance.globalProfile.LanguageCode);
            }

            contin.interactable = GameProfileManager.Instance.isContinueAvailable;

            LobbyPlayersManager.Instance.allowToJoin = false;

            // MusicVol and SfxVol are exposed mixer parameters, set from the stored decibel
            // values.
            mixer.SetFloat("MusicVol", GameProfileManager.Instance.globalProfile.musicVolumeDb);
            mixer.SetFloat("SfxVol", GameProfileManager.Instance.globalProfile.soundVolumeDb);
            ClanManager.Instance.SetClan(GameProfileManager.Instance.globalProfile.selectedClan);

			if (GameGlobals.Global.GlobalProfileDamaged) {
				// The flag is cleared first so the notice appears only once.
				GameGlobals.Global.GlobalProfileDamaged = false;
				SaveFailedIndicator.I.ShowInfoCorruptedGlobal (() => newGame.Select ());
			}
        }

        /// <summary>
        /// Restores what Options hid, once the options panel reports that it has closed.
        /// </summary>
        void OptionsClosed()
        {
            mainMenu.SetActive(true);
            logo.SetActive(true);
        }

        /// <summary>
        /// Input is ignored while the save failure indicator is visible. Cancel closes the delete
        /// confirmation first, then the overwrite box, and otherwise calls Back. Delete opens the
        /// confirmation only when the slot list is visible, no dialog is open and a non-empty slot
        /// is selected.
        /// </summary>
        void Update()
        {
            if (!SaveFailedIndicator.I.gameObject.activeInHierarchy)
            {
                IList<Player> players = ReInput.players.Players;

                for (int i = 0; i < players.Count; ++i)
                {
                    var player = players[i];

                    if (player.GetButtonDown((int)ActionId.MainMenuCancel))
                    {
                        if (deleteConfirmation.activeInHierarchy)
                        {
                            DontDeleteCurrentSelectedSlot();
                        }
                        else if (confirmationBox.activeInHierarchy)
                        {
                            DontOverwriteProfile();
                        }
                        else
                        {
                            Back();
                        }
                    }

                    if (slots.gameObject.activeInHierarchy && player.GetButtonDown((int)ActionId.MainMenuDelete))
                    {
                        if(!deleteConfirmation.activeInHierarchy && !confirmationBox.activeInHierarchy &&
                            currentSelectedSlot != null && slots.gameObject.activeInHierarchy && !currentSelectedSlot.isEmpty)
                        {
                            deleteConfirmation.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
