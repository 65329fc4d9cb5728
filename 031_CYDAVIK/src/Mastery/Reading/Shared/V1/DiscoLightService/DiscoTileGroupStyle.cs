/*
 * Asset, created from the editor's create menu, describing one tile animation: its frame textures,
 * per-frame duration, loop count, and the grid size read from each texture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    [CreateAssetMenu(fileName = "NewDiscoTileGroupStyle", menuName = "Brightpath Studio/Reading/Create DiscoTileGroupStyle", order = 440)]
    public class DiscoTileGroupStyle : ScriptableObject
    {
        [SerializeField]
        private float _frameRate;
        
        [SerializeField]
        private int _totalLoops;
        
        [SerializeField]
        private List<Texture2D> _texturePattern;
        
        [SerializeField]
        private int _gridWidth;
        
        [SerializeField]
        private int _gridHeight;
        
        public float Framerate
        {
            get
            {
                return _frameRate;
            }
        }

        public int TotalLoops
        {
            get
            {
                return _totalLoops;
            }
        }

        public List<Texture2D> TexturePattern
        {
            get
            {
                return _texturePattern;
            }
        }

        public int GridWidth
        {
            get
            {
                return _gridWidth;
            }
        }

        public int GridHeight
        {
            get
            {
                return _gridHeight;
            }
        }

        public int FrameCount
        {
            get
            {
                return _texturePattern.Count;
            }
        }
    }
}
