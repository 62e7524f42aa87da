/*
 * Plays a queue of level cutscenes, one per visit to this scene. Start takes the head of a static
 * list. LoadCutscene waits for the object pool, adds four lobby players if none exist, applies
 * story statuses, removes the entry and loads its cutscene scene. Because the list is static, the
 * next Start plays the following entry, and FIN is shown once the list is empty. Titles containing
 * "botter" also start BotPlayer, which loads build index 0 after the cutscene's input block ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AllCutsceneShow : MonoBehaviour
{
    public List<LevelCutscene> cutscenes;
    [SerializeField]
    List<CutsceneWithStoryStatusDebug> debugStatusForCutscene;

    public Text cutsceneName;
    /// <summary>
    /// Filled from cutscenes only on the first Start. It is the same list object, so removals in
    /// LoadCutscene also shrink cutscenes.
    /// </summary>
    public static List<LevelCutscene> staticCutscenes = null;

    // Start is called before the first frame update
    private void Start()
    {

		FindObjectOfType<GameProfileManager>().Init(null, new ConsoleUser(-1));

		if (staticCutscenes == null)
        {
            staticCutscenes = cutscenes;
        }
        if (staticCutscenes.Count > 0)
        {
            Debug.Log(staticCutscenes.Count);
            cutsceneName.text = staticCutscenes[0].title;
            StartCoroutine(LoadCutscene(staticCutscenes[0]));
        }
        else
        {
            cutsceneName.text = "FIN";
        }


    }

    IEnumerator LoadCutscene(LevelCutscene s)
    {
        while (GameObjectPool.I == null || GameObjectPool.I.Initialized == false)
        {
            yield return null;
        }
        yield return new WaitForSeconds(3);
        // Pairs player ids 0 to 3 with profile entries 0 to 3, so playerProfiles needs at least
        // four entries.
        if (LobbyPlayersManager.Instance.LobbyPlayers.Count == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                LobbyPlayersManager.Instance.AddLobbyPlayer(Assets.Scripts.Common.CommonTools.GetPlayersById(i), GameProfileManager.Instance.gameProfile.playerProfiles[i]);
            }
        }
        // Every debug entry whose cutscene matches adds its status, so duplicate entries add it
        // more than once.
        foreach (var item in debugStatusForCutscene)
        {
            if (item.cutscene == s)
            {
                GameProfileManager.Instance.gameProfile.AddStoryStatus(item.statusBeforeCutscene);
            }
        }
        // Removed before the scene load so the next Start finds the following cutscene at index 0.
        staticCutscenes.Remove(s);
        if (s.title.ToLower().Contains("BOTTER".ToLower()))
        {

            // AddComponent runs Awake at once on the new active object, which sets I, so the call
            // below finds it.
            if (BotPlayer.I == null)
            {
                new GameObject().AddComponent<BotPlayer>().gameObject.name = "BotPlayer";
            }
            BotPlayer.I.StartBotter();
        }

		GameProfileManager.Instance.gameProfile.LevelAfterCutscene = gameObject.scene.name;
		GameProfileManager.Instance.gameProfile.AddStoryStatus(s.storyAddAfterCutscene);

		GameGlobals.CustomSceneManager.LoadWithLoading(s.cutscene);

    }
}
[System.Serializable]
class CutsceneWithStoryStatusDebug
{
    public LevelCutscene cutscene;
    public StoryStatus statusBeforeCutscene;
}

public class BotPlayer : MonoBehaviour
{
    public static BotPlayer I;

    private void Awake()
    {
        if (I == null)
        {
            I = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public void StartBotter()
    {
        StartCoroutine(StartWatching());

    }
    IEnumerator StartWatching()
    {
        GameGlobals.Global.blockUserInputCinematic = false;
        // Waits for the flag to go true and then false again, so the reload comes after one full
        // input block.
        while (!GameGlobals.Global.blockUserInputCinematic)
        {
            yield return null;
        }
        while (GameGlobals.Global.blockUserInputCinematic)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(0);


    }
}
