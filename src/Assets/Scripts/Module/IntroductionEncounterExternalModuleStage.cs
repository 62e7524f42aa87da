/*
 * An encounter stage that also supplies introduction data. When its encounter starts, it waits
 * until some actor of the current wave is visible, pauses briefly, and then asks
 * IntroductionManager to play an introduction built from its title, subtitle and graphic. The
 * encounter used is the one the base class stored in _encounter.
 */
using System.Collections;
using UnityEngine;

public class IntroductionEncounterExternalModuleStage : EncounterExternalModuleStage, IIntroductionData
{
    [Header("Introduction Data")] 
    [SerializeField] private string _title;
    [SerializeField] public string _subTitle;
    [SerializeField] public Sprite _graphic;

    public string Title { get { return _title; } }
    public string SubTitle { get { return _subTitle; } }
    public Sprite Graphic { get { return _graphic; } }
    /// <summary>
    /// Every instance returns -1 as its timeout.
    /// </summary>
    public float Timeout { get { return -1f; } }

    public float IntroductionDelayAfterEnemVisible = 0.35f;

    public float VisibilityMargin = -1f;

    public override void ProcessChildLoadedModule(Level level, Module module)
    {
        base.ProcessChildLoadedModule(level, module);
        // This subscribes to the encounter found by the base call. The handler is added with
        // AddOneTime rather than a plain add.
        _encounter.Started.AddOneTime(OnEncounterStarted);
    }

    private void OnEncounterStarted(Encounter e)
    {
        // Without a title, no introduction is played at all.
        if (string.IsNullOrEmpty(Title))
        {
            return;
        }

        StartCoroutine(_delayedPlayIntroduction());
    }

    private IEnumerator _delayedPlayIntroduction()
    {
        // This skips one frame, then polls visibility once per frame.
        yield return null;

        var enemyNotVisible = true;
        while (enemyNotVisible)
        {
            var currentWave = _encounter.CurrentWave;
            if (currentWave == null)
            {
                // If there is no current wave, the wait ends and the introduction still plays
                // after the delay.
                break;
            }

            var actors = currentWave.Actors;
            foreach(var a in actors)
            {
                // VisibilityMargin, -1 by default, is passed as is to each actor's IsVisible
                // check.
                if (a.IsVisible(VisibilityMargin))
                {
                    enemyNotVisible = false;
                    break;
                }
            }

            yield return null;
        }

        // With the default of 0.35 s, the introduction starts that long after the first visible
        // actor. A value of zero or less plays it immediately.
        if (IntroductionDelayAfterEnemVisible > 0)
        {
            yield return new WaitForSeconds(IntroductionDelayAfterEnemVisible);
        }

        IntroductionManager.I.PlayIntroduction(this);
    }
}
