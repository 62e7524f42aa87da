/*
 * Declares an interface that extends ICancelHandler. It adds a sprite, color and animation trigger
 * for the disabled highlighted state, an auto-navigation flag for each direction, and a cancel
 * event. The alias UI names the same ControlMapper namespace.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI=Rewired.UI.ControlMapper;

namespace Rewired.UI.ControlMapper {
	/// <summary>
	/// Defines a custom selectable entity that supports disabling.
	/// </summary>
	public interface ICustomSelectable : ICancelHandler {

		Sprite disabledHighlightedSprite { get; set; }
		Color disabledHighlightedColor { get; set; }
	    string disabledHighlightedTrigger { get; set; }

		bool autoNavUp { get; set; }
		bool autoNavDown { get; set; }
		bool autoNavLeft { get; set; }
		bool autoNavRight { get; set; }

		event UnityAction CancelEvent;
	}
}
