/*
 * Declares only the ScreenType enum, which lists the kinds of summary screen.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SummaryScreen
{
    public enum ScreenType
    {
        DosntMatter,
        GameWon,
        GameLost,
        DeathMatch,
        Survival
    }

  
}
