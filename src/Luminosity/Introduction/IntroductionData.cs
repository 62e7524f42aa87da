/*
 * Asset holding an introduction's title and subtitle, which the managers look up as localization
 * keys, plus its graphic and timeout, all exposed read-only through the interface.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewAIntroductionData")]
public class IntroductionData : ScriptableObject, IIntroductionData
{
    [SerializeField]
    string _title;

    [SerializeField]
    public string _subTitle;

    [SerializeField]
    public Sprite _graphic;

    /// <summary>
    /// The managers treat zero or below as no timeout.
    /// </summary>
    [SerializeField]
    float _timeout = -1.0f;

    public string Title
    {
        get { return _title; }
    }

    public string SubTitle
    {
        get { return _subTitle; }
    }

    public Sprite Graphic
    {
        get { return _graphic; }
    }

    public float Timeout
    {
        get { return _timeout; }
    }
}
