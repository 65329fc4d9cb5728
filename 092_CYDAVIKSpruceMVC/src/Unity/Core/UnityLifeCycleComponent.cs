/*
 * Turns Unity's OnEnable, OnDisable and OnDestroy messages into events; when the component is
 * added to an active object, OnEnable runs during AddComponent, before any handler can subscribe.
 */
using System;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Unity.Core
{
    public class UnityLifeCycleComponent : MonoBehaviour, IUnityLifeCycleComponent
    {
        public event EventHandler Enabled;
        public event EventHandler Disabled;
        public event EventHandler Destroyed;

        private void OnEnable()
        {
            Enabled?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisable()
        {
            Disabled?.Invoke(this, EventArgs.Empty);
        }

        private void OnDestroy()
        {
            Destroyed?.Invoke(this, EventArgs.Empty);
        }
    }
}
