/*
 * Tints a hub tab button as selected or unselected; the page controller calls SetValue for each
 * button whenever the current page changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class HUBButton : MonoBehaviour
    {
        [SerializeField] private Color ButtonSelect;
        [SerializeField] private Color ButtonUnSelect;
        [SerializeField] private Color IconSelect;
        [SerializeField] private Color IconUnSelect;

        [SerializeField] private Image icon;
        [SerializeField] private Image button;
        [SerializeField] private Text text;

        public void SetValue(bool val)
        {
            if (button != null)
            {
                button.color = val ? ButtonSelect : ButtonUnSelect;
            }
            if (icon != null)
            {
                icon.color = val ? IconSelect : IconUnSelect;
            }
            if (text != null)
            {
                // The label reuses the icon colours, so it always matches the icon; any unassigned
                // image or text is skipped.
                text.color = val ? IconSelect : IconUnSelect;
            }
        }

    }
}
