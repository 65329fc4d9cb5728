/*
 * Asset that groups tile styles into intro, outro, gameplay and lane arrays.
 * DiscoLightUpdateService picks intro, outro and gameplay styles by index, and lane styles by the
 * suffix after the last underscore in their asset names.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    [CreateAssetMenu(fileName = "NewDiscoTileStyleGuide", menuName = "Brightpath Studio/Reading/Create DiscoLightStyleGuide", order = 430)]
    public class DiscoTileStyleGuide : ScriptableObject
    {
        [SerializeField]
        private DiscoTileGroupStyle[] _intros;
        
        [SerializeField]
        private DiscoTileGroupStyle[] _outros;
        
        [SerializeField]
        private DiscoTileGroupStyle[] _gameplay;
        
        [SerializeField]
        private DiscoTileGroupStyle[] _lanes;

        public DiscoTileGroupStyle[] Intros
        {
            get
            {
                return _intros;
            }
        }
        
        public DiscoTileGroupStyle[] Outros
        {
            get
            {
                return _outros;
            }
        }
        
        public DiscoTileGroupStyle[] Gameplay
        {
            get
            {
                return _gameplay;
            }
        }
        
        public DiscoTileGroupStyle[] Lanes
        {
            get
            {
                return _lanes;
            }
        }
    }
}
