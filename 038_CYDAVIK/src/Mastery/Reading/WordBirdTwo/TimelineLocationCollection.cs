/*
 * Holds an inspector-edited list of named locators, each with a transform, a free-text description
 * and a world position. ExecuteInEditMode lets the component run in the editor as well as in play
 * mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo
{
    [ExecuteInEditMode]
    public class TimelineLocationCollection : MonoBehaviour
    {
        [Serializable]
        private class Locator
        {
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public Transform Transform
            {
                get { return _transform; }
            }

            public Vector3 WorldPosition
            {
                get { return _worldPosition; }
                set { _worldPosition = value; }
            }

            [SerializeField]
            private string _name;

            [SerializeField]
            private Transform _transform;

            [SerializeField, TextArea]
            private string _description;

            /// <summary>
            /// This field is public, so Unity serializes it without SerializeField; WorldPosition
            /// reads and writes it.
            /// </summary>
            public Vector3 _worldPosition;
        }

        [SerializeField]
        private List<Locator> _locatorList = new List<Locator>();
    }
}
