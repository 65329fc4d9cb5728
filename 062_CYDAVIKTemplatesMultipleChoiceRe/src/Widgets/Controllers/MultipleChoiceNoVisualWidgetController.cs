/*
 * Configures a no-visual multiple-choice round that picks between two scene objects, a three-seat
 * and a four-seat spot, at the start of each round. The choice depends on how many answer options
 * the round has. Both objects are searched by name the first time they are needed and kept for
 * later rounds. The round also sets its own correct and wrong answer sound keys.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Controllers
{
    public class MultipleChoiceNoVisualWidgetController : MultipleChoiceWidgetController<MultipleChoiceNoVisualWidgetData>
    {
        private GameObject _dino3SpotGameObject;
        private const string Dino3SpotGameObjectName = "DinoMouth_Dino:seat_x3";
        /// <summary>
        /// Three or fewer options use the three-seat spot; four or more use the four-seat spot.
        /// Together the two thresholds cover every count.
        /// </summary>
        private const int Dino3SpotThreshold = 3;

        private GameObject _dino4SpotGameObject;
        private const string Dino4SpotGameObjectName = "DinoMouth_Dino:seat_x4";
        private const int Dino4SpotThreshold = 4;

        protected override Vector3 ItemScale => Vector3.one;
        protected override string CorrectAnswerSfxKey => "sfx_CA_Dino";
        protected override string WrongAnswerSfxKey => "sfx_WA_Dino";

        protected override UniTask StartRound()
        {
            // The search only repeats while the cached reference is still null, so an object found
            // once is not looked up again.
            if (_dino3SpotGameObject == null)
            {
                _dino3SpotGameObject = FindGameObjectInScene(Dino3SpotGameObjectName);
            }

            if (_dino4SpotGameObject == null)
            {
                _dino4SpotGameObject = FindGameObjectInScene(Dino4SpotGameObjectName);
            }

            // If either object is missing, neither one is toggled, and they keep whatever active
            // state they already had.
            if (_dino3SpotGameObject != null && _dino4SpotGameObject != null)
            {
                // Example: 2 or 3 options turn on the three-seat spot, and 5 options turn on the
                // four-seat spot. In each case the other spot is hidden.
                if (Data.MultipleChoiceOptions.Count <= Dino3SpotThreshold)
                {
                    _dino3SpotGameObject.SetActive(true);
                    _dino4SpotGameObject.SetActive(false);
                }
                else if (Data.MultipleChoiceOptions.Count >= Dino4SpotThreshold)
                {
                    _dino3SpotGameObject.SetActive(false);
                    _dino4SpotGameObject.SetActive(true);
                }
            }

            return UniTask.CompletedTask;
        }
        
        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects. This matters because one
        /// spot is always deactivated and must still be found in later rounds. The first object
        /// with a matching name wins. Otherwise it logs a warning and returns null.
        /// </summary>
        private GameObject FindGameObjectInScene(string gameObjectName)
        {
            var allObjects = Resources.FindObjectsOfTypeAll<GameObject>();
            foreach (var obj in allObjects)
            {
                if (obj.name == gameObjectName)
                {
                    return obj;
                }
            }
            
            Debug.LogWarning($"Did not find the gameObject - {gameObjectName}");
            return null;
        }
    }
}
