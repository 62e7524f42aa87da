/*
 * Single reachable message box: Show or ShowInfoCorruptedGlobal fills the text from a localization
 * key, remembers one callback and opens the box. Confirm hides the box and runs that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The box shown when a save failed (retry) or the global profile was damaged (acknowledge).</summary>
public class SaveFailedIndicator : MonoBehaviour
{
    public static SaveFailedIndicator I;

    public Text message;
    public string saveFailedKey = "menu.save_failed";
    public string corruptedGlobalKey = "menu.global_profile_corrupted";

    private Action _onConfirm;

    public void CreateSingleton()
    {
        // Only the first instance registers and hides itself; later instances are left as they
        // are.
        if (I == null)
        {
            I = this;
            gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        CreateSingleton();
    }

    void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    public void Show(Action retry)
    {
        Open(saveFailedKey, retry);
    }

    public void ShowInfoCorruptedGlobal(Action onDismiss)
    {
        Open(corruptedGlobalKey, onDismiss);
    }

    private void Open(string key, Action onConfirm)
    {
        _onConfirm = onConfirm;
        if (message != null)
        {
            message.text = LocalizationDictionary.I.Get(key);
        }
        gameObject.SetActive(true);
    }

    /// <summary>The box's button: closes it and retries (or goes on).</summary>
    public void Confirm()
    {
        gameObject.SetActive(false);
        // The callback is taken and cleared before it runs, so a callback that opens the box
        // again, such as a retry that fails, keeps its new callback and the box stays shown.
        var action = _onConfirm;
        _onConfirm = null;
        if (action != null)
        {
            action();
        }
    }
}
