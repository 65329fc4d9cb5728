/*
 * Advances a tile group's animation using fixed-step time. Frames switch once a full frame period
 * has passed, and loops either repeat or stop. Starting a pattern resets the group and resumes it.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoTileGroupController : DiscoTileGroupView
    {
        public void UpdateGroup (float deltaTime)
        {
            if (_isPaused)
            {
                return;
            }     
             
            _currentTime += deltaTime;
            // Clamping makes the equality check below exact, so a step that overshoots still ends
            // the frame.
            if (_currentTime > _frameRate)
            {
                _currentTime = _frameRate;
            }
            
            _blend = _currentTime/_frameRate;
            CustomUpdate(_blend);

            if(_currentTime == _frameRate)
            {    
                _currentTime = 0;
                // True on the last frame, index endFrame − 1. With 4 frames and TotalLoops 2,
                // frames 0–3 play and the loop count becomes 1, so playback restarts. After the
                // second pass the count reaches 2, resets to 0, and the group pauses on frame 3.
                if (_currentFrame > _endFrame - 2)
                {
                    if (_totalLoops == -1)
                    {
                        _currentFrame = 0;
                        NewFrame();
                        return;
                    }

                    _currentLoop++;
                    
                    if(_currentLoop < _totalLoops)
                    {
                        _currentFrame = 0;
                        NewFrame();
                        return;
                    }
                    
                    _currentLoop =  0;
                    IsPaused = true;
                    return;
                }

                _currentFrame++;
                NewFrame();
            }
        }

        public void StartWithNewPattern(DiscoTileGroupStyle newDiscoTileGroupStyle)
        {
            // The final unpause also resumes a group that had stopped after its last loop.
            IsPaused = true;
            SetupNewStyle(newDiscoTileGroupStyle);
            IsPaused = false;
        }

        public void StartWithCurrentPattern()
        {
            IsPaused = true;
            SetupNewStyle(Style);
            IsPaused = false;
        }
    }
}
