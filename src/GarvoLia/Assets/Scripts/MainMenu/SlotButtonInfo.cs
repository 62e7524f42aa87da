using UnityEngine;
using UnityEngine.UI;

namespace MainMenuUI
{
    /// <summary>A save slot's button: its slot name, whether it is empty or usable, and its progress line.</summary>
    public class SlotButtonInfo : MonoBehaviour
    {
        public string SlotName;
        public bool isEmpty = true;
        public bool isUsable;
        public Button slotButton;
        public Text progressLabel;
    }
}
