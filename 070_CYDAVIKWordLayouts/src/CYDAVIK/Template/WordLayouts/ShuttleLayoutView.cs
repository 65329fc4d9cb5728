/*
 * Holds scene references for a shuttle layout: a blurt anchor, a token anchor and a list of token
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Template.WordLayouts
{
    public class ShuttleLayoutView : MonoBehaviour
    {
        public GameObject blurtPosition;
        public GameObject tokenPosition;
        public List<GameObject> tokenPositionsList;
    }
}
