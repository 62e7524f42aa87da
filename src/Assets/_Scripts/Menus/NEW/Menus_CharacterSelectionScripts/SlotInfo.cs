/*
 * Shows the two save slots with their descriptions and picks which button to select. Awake copies
 * the slot names from the profile manager. Each enable shows a loading marker and, after 0.1 s,
 * requests slot 1's description; only inside that callback is slot 2's requested, so the panel
 * appears once both answers have arrived. Disabling hides the panel, so the next enable again
 * starts with the loading marker alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DFV.Localization;

public class SlotInfo : MonoBehaviour 
{

    public GameObject panel;
    public GameObject loadingValknut;
    public MainMenuUI.SlotButtonInfo slot1;
    public MainMenuUI.SlotButtonInfo slot2;
    public bool useForLoad;
    public Button backBtn;
    void OnEnable()
    {
        loadingValknut.SetActive(true);
        StartCoroutine(RefreshInfo());
    }

    void OnDisable()
    {
        panel.SetActive(false);
    }

    void Awake()
    {
        slot1.SlotName = GameProfileManager.Instance.slot1Name;
        slot2.SlotName = GameProfileManager.Instance.slot2Name;
    }

    IEnumerator RefreshInfo()
    {
        yield return new WaitForSeconds(0.1f);

        MideRel.GameProfile.GetSlotDescription(slot1.SlotName, delegate (string n, bool u)
        {
            UpdateSlot(slot1, n, u);
        
            MideRel.GameProfile.GetSlotDescription(slot2.SlotName, delegate(string n2, bool u2)
            {
                UpdateSlot(slot2, n2, u2);
        
                loadingValknut.SetActive(false);
                panel.SetActive(true);
        
                // When not loading, slot 1 is always selected. When loading, the first non-empty
                // slot is chosen, and the back button is selected when both slots are empty.
                if ( !useForLoad )
                {
                    slot1.slotButton.Select();
                    return;
                }
        
                if ( !slot1.isEmpty )
                {
                    slot1.slotButton.Select();
                    return;
                }
                if ( !slot2.isEmpty )
                {
                    slot2.slotButton.Select();
                    return;
                }
                backBtn.Select();
            });
        });
    }

    /// <summary>
    /// A null description marks the slot empty and, when loading, non-interactable. A non-null but
    /// unusable description is labelled corrupted yet stays interactable. Otherwise the description
    /// itself becomes the label.
    /// </summary>
    private void UpdateSlot(MainMenuUI.SlotButtonInfo slot,string val, bool usable)
    {
        slot.isUsable = usable;
        slot.slotButton.interactable = true;
        if (val == null)
        {
            slot.progressLabel.text = LocalizationDictionary.I.Get( "menu.game_slots.empty" );
            slot.isEmpty = true;

            if ( useForLoad )
            {
                slot.slotButton.interactable = false;
            }
        }
        if (val != null && !usable )
        {
            slot.progressLabel.text = LocalizationDictionary.I.Get( "menu.game_slots.corrupted" );
            slot.isEmpty = false;
        }
        if (val != null && usable)
        {
            slot.progressLabel.text = val;
            slot.isEmpty = false;
        }
    }
}
