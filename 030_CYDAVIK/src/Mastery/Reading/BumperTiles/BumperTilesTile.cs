/*
 * A letter tile whose label is set from Setup and whose meshes can be recoloured. Init switches
 * off the shared shadow, Setup writes the letter into the child text component, and SetMaterial
 * puts one material into every slot of every renderer under the skinned mesh parent.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Utilities;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal class BumperTilesTile : Tile, IBumperTilesTile
    {
        public string Letter { get; private set; }
        public bool Correct { get; private set; }
        public bool AllowInteractions { get; set; }

        private TextMeshProUGUI _text;

        public void Init()
        {
            // Also stops the shadow from switching itself on or off with the object's enable
            // state.
            base.Shadow.IsEnabled = false;
            base.Shadow.AutoOnEnableOnDisable = false;
        }

        public void Setup(string letter)
        {
            Letter = letter;
            // Needs a TextMeshProUGUI child; the text is looked up again on every Setup.
            _text = GetComponentInChildren<TextMeshProUGUI>();
            _text.text = Letter;
        }

        public override void SetMaterial(Material material)
        {
            foreach (var compositeMeshTransform in transform.GetChild(base.Data.SkinnedMeshParentPath, true).GetChildren())
            {
                var meshRenderer = compositeMeshTransform.GetComponent<Renderer>();
                // Renderer.materials returns a copy, so a new array is filled and assigned back;
                // writing into the returned array would not change the renderer.
                var materials = new Material[meshRenderer.materials.Length];
                for (var i = 0; i < meshRenderer.materials.Length; i++)
                {
                    materials[i] = material;
                }
                compositeMeshTransform.GetComponent<Renderer>().materials = materials;
            }
        }
    }
}
