/*
 * Paints one grid of disco tiles from a sequence of textures. SetupNewStyle copies a style's
 * values into fields, and NewFrame selects the current texture. CustomUpdate reads that texture's
 * pixels row by row, matches each colour against a reference list, and hands the paired texture to
 * the tile at that position. Painting repeats each step while the frame is marked dirty and stops
 * once the frame period completes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoTileGroupView : MonoBehaviour
    {
        [SerializeField]
        private DiscoMonobehavior[] _discoTiles;
        
        [SerializeField]
        protected bool _isPaused;
        
        [SerializeField]
        private Texture[] _colorTextures;
        
        [SerializeField]
        private Color[] _colorReference;

        protected float _currentTime;
        
        protected int _currentFrame;
        
        protected int _currentLoop;
        
        protected float _blend;

        private int _discoTilesCount;
        
        private Texture2D _currentFrameTexture;
        
        private Color _newColor;
        
        private bool _dirtyColor;
        
        private int _cordinate;
        
        private int _colorRefLength;
        
        private bool _dirtyPixel;
        
        protected float _frameRate;
        
        protected int _totalLoops;
        
        protected int _endFrame;
        
        private List<Texture2D> _texturePattern;
        
        private int _gridWidth;
        
        private int _gridHeight;

        /// <summary>
        /// Public field and property share one value. ResetStyleValues reads it, so it must be set
        /// first.
        /// </summary>
        public DiscoTileGroupStyle _style;
        
        public DiscoTileGroupStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }
        
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                _isPaused = value;
            }
        }

        public int FrameCount
        {
            get
            {
                return _endFrame;
            }
        }

        public void ResetStyleValues()
        {
            _currentFrame = 0;
            _frameRate = Style.Framerate;
            _texturePattern = Style.TexturePattern;
            _gridWidth = Style.GridWidth;
            _gridHeight = Style.GridHeight;
            _endFrame = Style.TexturePattern.Count;
            _totalLoops = Style.TotalLoops;
            _currentLoop = 0;
            _currentTime = 0f;
            // The tile count comes from the serialized array, so CustomUpdate skips painting when
            // the array holds no tiles.
            _discoTilesCount = _discoTiles.Length;
            
            for (int i = 0; i < _discoTilesCount; i++)
            {
                _discoTiles[i].UpdateLocalReferences();  
            }
            // Marks the frame for repainting. A style with no frames is only logged.
            _dirtyColor = true;
            if (_endFrame < 1)
            {
                Debug.Log("Number of Frames is less than 1, check that style is not wrong.");
            }
        }

        public void SetupNewStyle (DiscoTileGroupStyle newDiscoTileGroupStyle)
        {
            Style = newDiscoTileGroupStyle;
            // Order matters: Style must be set before ResetStyleValues copies from it, and the
            // texture list must be copied before NewFrame indexes it.
            ResetStyleValues();
            NewFrame();
        }

        protected void CustomUpdate(float blend)
        {
            if (!_dirtyColor || _discoTilesCount < 1)
            {
                return;
            }
            
            _cordinate = 0;
            _colorRefLength = _colorReference.Length;
			for (int i = 0; i < _gridHeight; i++)
			{
				for (int j = 0; j < _gridWidth; j++)
				{
                    _dirtyPixel = true;
					_newColor = _currentFrameTexture.GetPixel(j,i);

                    for (int k = 0; k < _colorRefLength; k++)
                    {
                        // Compares RGB exactly and ignores alpha, so pixel (0, 1, 0) matching
                        // reference 2 gives the tile texture 2.
                        if(_colorReference[k].r == _newColor.r && _colorReference[k].g == _newColor.g && _colorReference[k].b == _newColor.b)
                        {
                            _discoTiles[_cordinate].SetProperties(_colorTextures[k]);
                            _dirtyPixel = false;
                            break;
                        }
                    }

                    if (_dirtyPixel)
                    {
                        _discoTiles[_cordinate].SetProperties(_colorTextures[0]);
                    }
                    
                    _cordinate++;
				}
			}

            // The group clamps blend to 1 at the end of a frame period. The frame is therefore
            // repainted every step until then, and the next NewFrame marks it dirty again.
            if(blend >= 1f)
            {
                _dirtyColor = false;
            }
        }

        public void NewFrame()
        {
            // _currentFrame must index _texturePattern; UpdateGroup keeps it below the style's
            // frame count.
            _currentFrameTexture = _texturePattern[_currentFrame];
            _dirtyColor = true;
        }
    }
}
