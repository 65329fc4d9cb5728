/*
 * Each public method sets one colour texture as the main texture of every material in an
 * inspector-assigned list. The last method called decides what all those materials show.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    public class SlimeMaterialChanger : MonoBehaviour
    {
        [SerializeField]
        public Texture PinkTexture;
        [SerializeField]
        public Texture CyanTexture;
        [SerializeField]
        public Texture GreenTexture;
        [SerializeField]
        public Texture PinkTextureSlimeBits;
        [SerializeField]
        public Texture CyanTextureSlimeBits;
        [SerializeField]
        public Texture GreenTextureSlimeBits;

        /// <summary>
        /// With an empty array the three methods do nothing. A missing element throws when its
        /// texture is set, which stops the loop partway with the earlier materials already changed.
        /// </summary>
        [SerializeField]
        private Material[] MaterialsToChange = null;

        public void MakeMaterialsPink()
        {
            foreach (Material material in MaterialsToChange)
            {
                material.mainTexture = PinkTexture;
            }
        }

        public void MakeMaterialsCyan()
        {
            foreach (Material material in MaterialsToChange)
            {
                material.mainTexture = CyanTexture;
            }
        }

        public void MakeMaterialsGreen()
        {
            foreach (Material material in MaterialsToChange)
            {
                material.mainTexture = GreenTexture;
            }
        }
    }
}
