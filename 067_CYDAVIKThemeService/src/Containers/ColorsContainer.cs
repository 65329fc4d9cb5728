/*
 * ScriptableObject asset, created from the Theme/Containers/Colors menu, that holds five theme
 * colors. Serializing the backing fields lets the colors be set in the inspector while code can
 * only read them.
 */
using UnityEngine;

namespace CYDAVIK.ThemeService.Containers
{
    [CreateAssetMenu(
        fileName = "ColorsContainer",
        menuName = "Theme/Containers/Colors",
        order = 1)]
    public sealed class ColorsContainer : ScriptableObject
    {
        [field: SerializeField]
        public Color RoundTracker { get; private set; }

        [field: SerializeField]
        public Color Dropzone { get; private set; }

        [field: SerializeField]
        public Color ActiveButton { get; private set; }

        [field: SerializeField]
        public Color DisabledButton { get; private set; }

        [field: SerializeField]
        public Color Grids { get; private set; }
    }
}
