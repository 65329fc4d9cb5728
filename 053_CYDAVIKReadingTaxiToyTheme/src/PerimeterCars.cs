/*
 * Spawns decorative cars from a fixed pool at random intervals: after Initialize, Update calls
 * SpawnCar whenever the scheduled time has passed and the component is not paused, then schedules
 * the next spawn 0.25 to 2 seconds later. Each SpawnCar takes the next car round-robin, shows it
 * and plays its PerimeterLoop state, then counts toward the reference clip's length, skipping
 * paused time, before hiding the car again. OnPause and Deinitialize reach loops that are already
 * running through the shared _isPaused and _isDeinitialized flags.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    /// <summary>
    /// Handles activation of perimeter car pool objects.
    /// </summary>
    public class PerimeterCars : MonoBehaviour
    {
        /// <summary>
        /// Animation clip used to derive animation length.
        /// </summary>
        [SerializeField]
        private AnimationClip _referenceAnimClip;

        [SerializeField]
        private List<GameObject> _perimeterCarPool = new List<GameObject>();

        private float _minSpawnTime = 0.25f;

        private float _maxSpawnTime = 2f;

        private float _triggerTime;

        private int _carPoolIndex;

        private float _animLength;

        private bool _isPaused;

        private bool _isDeinitialized;

        /// <summary>
        /// Required initialization.
        /// </summary>
        public void Initialize()
        {
            // Until this runs, _triggerTime is 0, so Update spawns a car on its first unpaused
            // frame with an _animLength of 0.
            _triggerTime = Random.Range(_minSpawnTime, _maxSpawnTime);
            _animLength  = _referenceAnimClip.length;
        }

        /// <summary>
        /// Called on scene deinitialization. Needed to stop lingering async operations.
        /// </summary>
        public void Deinitialize()
        {
            // Blocks new spawns and ends running SpawnCar loops.
            _isPaused = true;
            _isDeinitialized = true;

            // StopPlayback is called on the Animator of every pool car, so each car must have one.
            foreach (var car in _perimeterCarPool)
            {
                var animator = car.GetComponent<Animator>();
                animator.StopPlayback();
            }
        }

        private void Update()
        {
            // The trigger time is not pushed forward while paused, so if it passed during the
            // pause, a car spawns on the first unpaused frame.
            if (Time.time >= _triggerTime && !_isPaused)
            {
                SpawnCar();

                _triggerTime = Time.time + Random.Range(_minSpawnTime, _maxSpawnTime);
            }
        }

        public void OnPause(bool isPaused)
        {
            foreach (var car in _perimeterCarPool)
            {
                // _isPaused is set inside the loop, so an empty pool leaves it unchanged.
                if (isPaused)
                {
                    _isPaused       = true;
                    car.GetComponent<Animator>().speed = 0f;
                }
                else
                {
                    _isPaused       = false;
                    car.GetComponent<Animator>().speed = 1f;
                }
            }
        }

        private async void SpawnCar()
        {
            var finishTime    = Time.time + _animLength;
            var timer         = Time.time;
            // The pool must hold at least one car. The index wraps round-robin, so with three cars
            // the spawns take indices 0, 1, 2, 0 and so on.
            var car           = _perimeterCarPool[_carPoolIndex];

            if (_carPoolIndex < _perimeterCarPool.Count - 1)
            {
                _carPoolIndex++;
            }
            else
            {
                _carPoolIndex = 0;
            }

            car.transform.position = Vector3.zero;
            car.SetActive(true);

            car.GetComponent<Animator>().Play("PerimeterLoop");

            // timer starts at the current time and moves only while not paused, so paused passes
            // don't bring the hide closer; Deinitialize ends the loop at once.
            while (timer < finishTime && !_isDeinitialized)
            {
                if (!_isPaused)
                {
                    timer += Time.deltaTime;
                }

                await Task.Delay(1);
            }

            // The car is moved below its parent and deactivated, including when the loop ended
            // through Deinitialize.
            car.transform.localPosition = new Vector3(0f, -5f, 0f);
            car.SetActive(false);
        }
    }
}
