// Stand-in for the Bone2D plug-in's Slot (not the real one): shows one of its display children and tints them.
using UnityEngine;

namespace Bone2D
{
    public class Slot : MonoBehaviour
    {
        int _displayIndex;
        Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                foreach (var r in GetComponentsInChildren<SpriteRenderer>(true)) r.color = value;
            }
        }

        // -1 shows none of the display children, i shows child i only.
        public int displayIndex
        {
            get { return _displayIndex; }
            set
            {
                _displayIndex = value;
                UpdateCurrentDisplay();
            }
        }

        public void UpdateCurrentDisplay()
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(i == _displayIndex);
            color = _color;
        }
    }
}
