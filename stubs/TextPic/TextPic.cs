// Stand-in for Unity UI Extensions' TextPic (UnityEngine.UI): a Text that keeps the sprite to draw for each icon name found in its text.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class TextPic : Text
    {
        /// <summary>The sprite drawn for each icon name; adding a name again replaces its sprite.</summary>
        public readonly Dictionary<string, Sprite> Icons = new Dictionary<string, Sprite>();

        public void AddIcon(string iconName, Sprite sprite)
        {
            Icons[iconName] = sprite;
            SetVerticesDirty();
        }
    }
}
