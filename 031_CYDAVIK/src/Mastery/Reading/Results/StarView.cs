/*
 * Shows one results star as either its empty or its filled object, toggling the pair so exactly
 * one is active, starting empty.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Results
{
    public class StarView
    {

        private GameObject _emptyStar;
        private GameObject _filledStar;

        public StarView(GameObject emptyStar, GameObject filledStar)
        {
            _emptyStar = emptyStar;
            _filledStar = filledStar;
            _emptyStar.SetActive(true);
            _filledStar.SetActive(false); 
        }

        public void SetFill()
        {
            _emptyStar.SetActive(false);
            _filledStar.SetActive(true);
        }
    }
}
