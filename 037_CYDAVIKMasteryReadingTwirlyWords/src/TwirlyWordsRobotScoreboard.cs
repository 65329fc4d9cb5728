/*
 * Drives the round scoreboard beside the robot. It shows the word, pops checkmarks in one at a
 * time, flips between a front side and a lit back side, and plays a one-time intro. _checkIndex,
 * _frontSide and _didIntro carry state between calls, and SetupForRound returns the board to a
 * clean, front-facing state each round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    public class TwirlyWordsRobotScoreboard : MonoBehaviour
    {
        //injected services
        [Inject] private IGameAudioService _audioManager;
        [Inject] private GameAudioData _gameAudioData;
        
        [SerializeField] private Animator _robotAnimator;
        [SerializeField] private Animator _scoreboardAnimator;
        [SerializeField] private List<GameObject> _checkmarks = new List<GameObject>();
        [SerializeField] private TextMeshPro _text;
        [SerializeField] private MeshRenderer _scoreboardMesh;
        private int _checkIndex = 0;
        private bool _frontSide = true;
        private bool _didIntro = false;

        void Awake()
        {
            // Checkmarks start at zero scale, and the board stays unlit and parked at x -5 until
            // PlayIntro moves it to the origin.
            foreach (GameObject check in _checkmarks)
            {
                check.transform.localScale = Vector3.zero;
            }

            ToggleLights(false);

            gameObject.transform.localPosition = new Vector3(-5, 0, 0);
        }

        public void SetupForRound(string word){
            // A lone lowercase i is shown capitalised.
            if(word == "i")
            {
                word = "I";
            }            
            _text.text = word;
            ResetCheckmarks();
            // Flips back to the front if the last round left the board turned.
            if (!_frontSide)
            {
                Flip();
            }
            if (!_didIntro)
            {
                PlayIntro();
            }
        }

        public void PlayIntro()
        {
            _robotAnimator.SetTrigger("Intro");
            _scoreboardAnimator.SetTrigger("Intro");
            _didIntro = true;
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
        }

        public void Flip()
        {
            if(_frontSide){
                _robotAnimator.SetTrigger("Flip");
                _scoreboardAnimator.SetTrigger("Flip");
            }               
            else{
                _robotAnimator.SetTrigger("Reset");
                _scoreboardAnimator.SetTrigger("Reset");
            }
            // Lights follow the side before the toggle: flipping away from the front turns them
            // on, and resetting to the front turns them off.
            ToggleLights(_frontSide);
            _audioManager.Play(_gameAudioData.SFXKeys.SfxScoreboardFlip);

            _frontSide = !_frontSide;
        }

        public void AddCheckmark()
        {            
            _audioManager.Play(_gameAudioData.SFXKeys.SfxCheckmarkSpawn);
            // Each call uses the next checkmark, so calls between resets must not exceed the
            // number of checkmarks.
            _checkmarks[_checkIndex].PopOpen();
            _checkIndex++;
        }

        public void ResetCheckmarks()
        {
            float delay = 0f;
            foreach (var check in _checkmarks)
            {
                check.PopClose(1.2f, 0.32f, delay);
                // Closes are staggered 0.05 s apart; for example, three checkmarks get delays of
                // 0, 0.05 and 0.1 s.
                delay += 0.05f;
            }
            
            //move the index
            _checkIndex = 0;
        }

        public void ToggleLights(bool turnOn)
        {
            // Renderer.materials returns a copy of the array, so the edited array is assigned
            // back. The back material is the second slot, so at least two materials are needed.
            Material[] mats = _scoreboardMesh.materials;
            Material backMat = mats[1];
            if (turnOn){
                backMat.color = new Color(1f, 0.84705883f, 0f, 1f);
            } else {
                backMat.color = Color.white;
            }
            mats[1] = backMat;            
            _scoreboardMesh.materials = mats;
        }
    }
}
