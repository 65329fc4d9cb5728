/*
 * Swaps the main texture on a set of renderers to the night texture that is assigned in the
 * inspector.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    public class MainMaterialChanger : MonoBehaviour
    {
        [SerializeField] public Texture DayTimeTextureMain;
        [SerializeField] public Texture NightTimeTextureMain;

        public void MakeTexturesDark(Renderer[] listOfRenderers)
        {
            foreach (var renderer in listOfRenderers)
            {
                // The texture is set on sharedMaterial, so every other renderer that uses the same
                // material asset changes as well.
                renderer.sharedMaterial.mainTexture = NightTimeTextureMain;
            }
        }
    }
}
