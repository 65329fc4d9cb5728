/*
 * Base class for every loading screen: it shows and hides itself asynchronously and, as an
 * IProgress<float>, receives load progress.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ApplicationStateLoader.Loading
{
    public abstract class LoadingScreen : MonoBehaviour, IProgress<float>
    {
        public abstract UniTask Show();
        public abstract UniTask Hide();
        public abstract void Report(float value);
    }
}
