/*
 * Builds a credits roll and scrolls it upward until a player presses a button. Start clones
 * template text and column objects for every credit in every group. It places each clone below the
 * last by moving a shared y cursor down by a spacing that depends on the credit type, with the
 * first logo on top and the ending logo last. Update then moves each placed item up at baseSpeed
 * per second and holds the ending logo at y 300. It returns to the Menu scene on any button from
 * any Rewired player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditsScript : MonoBehaviour
{
    public RectTransform headerBig;
    public RectTransform headerSmall;
    public RectTransform content;
    public RectTransform endingLogo;
    public RectTransform firstLogo;
    public RectTransform ThreeColumn;
    public RectTransform TwoColumn;
    public RectTransform ColumnContent;
    /// <summary>
    /// Holds every placed item in creation order. The last entry is always endingLogo, which Update
    /// clamps.
    /// </summary>
    List<RectTransform> creditsGOs = new List<RectTransform>();
    public List<CreditGroup> credits = new List<CreditGroup>();

    public float baseSpeed;

    public float BigHeaderSpace = 120;
    public float SmallHeaderSpace = 100;
    public float regularSpace = 80;
    public float cellY = 75f;
    /// <summary>
    /// Y cursor that only decreases. The first logo sits at -500 and the next item starts from
    /// -1000, so a big header lands at -1120 with the default spacing.
    /// </summary>
    float currentPos = -500;
    // Start is called before the first frame update
    void Start()
    {
        if (LobbyPlayersManager.Instance != null)
        {
            if (LobbyPlayersManager.Instance.LobbyPlayers != null)
            {
                LobbyPlayersManager.Instance.LobbyPlayers.Clear();
            }
        }
        creditsGOs.Add(firstLogo);
        firstLogo.localPosition = new Vector3(0, currentPos, 0);
        currentPos -= 500;
        foreach (var item in credits)
        {
            foreach (var credit in item.credits)
            {
                GameObject go = null;
                if (credit.type == CreditType.HeaderBig)
                {
                    go = Instantiate(headerBig.gameObject, gameObject.transform);
                    // The gap is subtracted before placing, so each item's spacing sits above it.
                    currentPos -= BigHeaderSpace;
                    go.GetComponent<Text>().text = credit.Tekst;
                    RectTransform rectTransform = go.GetComponent<RectTransform>();
                    creditsGOs.Add(rectTransform);
                    rectTransform.localPosition = new Vector3(0, currentPos, 0);

                }
                else if (credit.type == CreditType.HeaderSmall)
                {
                    go = Instantiate(headerSmall.gameObject, gameObject.transform);
                    currentPos -= SmallHeaderSpace;
                    go.GetComponent<Text>().text = credit.Tekst;
                    var xd = go.GetComponent<RectTransform>();
                    creditsGOs.Add(xd);
                    xd.localPosition = new Vector3(0, currentPos, 0);

                }
                else if (credit.type == CreditType.Content)
                {

                    go = Instantiate(content.gameObject, gameObject.transform);
                    currentPos -= regularSpace;
                    go.GetComponent<Text>().text = credit.Tekst;
                    var xd = go.GetComponent<RectTransform>();
                    creditsGOs.Add(xd);
                    xd.localPosition = new Vector3(0, currentPos, 0);
                }
                else if (credit.type == CreditType.ThreeColumn)
                {
                    go = Instantiate(ThreeColumn.gameObject, gameObject.transform);
                    string[] split = credit.Tekst.Split(',');
                    // Rows needed at three names per row: 7 names give ceil(7/3) = 3 rows.
                    int cellsCount = Mathf.CeilToInt(split.Length / 3f);
                    currentPos -= regularSpace * 0.5f;
                    foreach (var item2 in split)
                    {
                        var go2 = Instantiate(ColumnContent.gameObject, go.transform);
                        go2.GetComponent<Text>().text = item2.Replace(",", string.Empty);
                    }
                    var xd = go.GetComponent<RectTransform>();
                    creditsGOs.Add(xd);
                    xd.localPosition = new Vector3(0, currentPos, 0);
                    // The block takes half a regular gap above and below, plus cellY for each
                    // extra row. With the defaults and 3 rows that is 40 + 40 + 150 = 230 units.
                    currentPos -= regularSpace * 0.5f;
                    if (cellsCount > 1)
                    {
                        currentPos -= cellY * (cellsCount - 1);
                    }
                }
                else if (credit.type == CreditType.TwoColumn)
                {
                    go = Instantiate(TwoColumn.gameObject, gameObject.transform);
                    string[] split = credit.Tekst.Split(',');

                    // Rows at two names per row: 5 names give ceil(5/2) = 3 rows.
                    int cellsCount = Mathf.CeilToInt(split.Length / 2f);


                    currentPos -= regularSpace * 0.5f;
                    foreach (var item2 in split)
                    {
                        var go2 = Instantiate(ColumnContent.gameObject, go.transform);
                        go2.GetComponent<Text>().text = item2.Replace(",", string.Empty);
                    }
                    var xd = go.GetComponent<RectTransform>();
                    creditsGOs.Add(xd);
                    xd.localPosition = new Vector3(0, currentPos, 0);
                    currentPos -= regularSpace * 0.5f;
                    if (cellsCount > 1)
                    {
                        currentPos -= cellY * (cellsCount - 1);
                    }
                }
            }
        }
        // The ending logo goes one big-header gap below the last credit.
        currentPos -= BigHeaderSpace;
        endingLogo.localPosition = new Vector3(0, currentPos, 0);
        creditsGOs.Add(endingLogo);
        // Templates are hidden only after all cloning is done, so every clone was copied while its
        // template was active.
        headerBig.gameObject.SetActive(false);
        headerSmall.gameObject.SetActive(false);
        content.gameObject.SetActive(false);
        ThreeColumn.gameObject.SetActive(false);
        TwoColumn.gameObject.SetActive(false);
        ColumnContent.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var item in creditsGOs)
        {
            // Items past y 20000 are no longer moved.
            if (item.localPosition.y > 20000)
            {
                continue;
            }
            item.localPosition = new Vector3(0, item.localPosition.y + (Time.deltaTime * baseSpeed), 0);
        }
        // The last item is the ending logo. Clamping it at 300 makes it stop there while earlier
        // items keep rising.
        if (creditsGOs[creditsGOs.Count - 1].localPosition.y > 300)
        {
            creditsGOs[creditsGOs.Count - 1].localPosition = new Vector3(0, 300, 0);
        }
        foreach (var item in Rewired.ReInput.players.Players)
        {
            if (item.GetAnyButtonDown() || item.GetAnyNegativeButtonDown())
            {
                GameGlobals.CustomSceneManager.LoadWithLoading("Menu", false);

            }
        }

    }

}
[System.Serializable]
public class Credits
{
    [SerializeField]
    string _tekst;
    public bool localize;
    /// <summary>
    /// Looks the stored text up as a localization key when localize is set, and upper-cases big
    /// headers. Because type is read here, a header's casing follows its type.
    /// </summary>
    public string Tekst
    {
        get
        {
            string retVal = _tekst;
            if (localize)
            {
                retVal = LocalizationDictionary.I.Get(_tekst);
            }
            if (type == CreditType.HeaderBig)
            {
                return retVal.ToUpper();
            }
            return retVal;
        }
    }
    public CreditType type;
}
[System.Serializable]
public class CreditGroup
{
    /// <summary>
    /// Only the credits array is read by CreditsScript, which walks the groups in order.
    /// </summary>
    public string name;
    public Credits[] credits;

}
