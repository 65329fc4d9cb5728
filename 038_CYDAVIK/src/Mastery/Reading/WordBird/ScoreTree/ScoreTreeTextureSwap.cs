/*
 * Swaps the main texture on one renderer to match a four- or five-nest tree layout.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
    public class ScoreTreeTextureSwap : MonoBehaviour {

        [SerializeField]
        private Texture _fourNestsTexture = null;

        [SerializeField]
        private Texture _fiveNestsTexture = null;

        [SerializeField]
        private Transform _objectToSwap = null;

        /// <summary>
        /// Only 4 and 5 are handled; any other count leaves the texture unchanged. Writing to
        /// sharedMaterial changes every renderer that shares that material.
        /// </summary>
        public void UpdateScoreTreeTexture(int num)
        {
            
            if(num == 4)
            {
                _objectToSwap.GetComponent<Renderer>().sharedMaterial.mainTexture = _fourNestsTexture;
            }
            else if(num == 5)
            {   
                _objectToSwap.GetComponent<Renderer>().sharedMaterial.mainTexture = _fiveNestsTexture;
            }
            
        }
    }
}
