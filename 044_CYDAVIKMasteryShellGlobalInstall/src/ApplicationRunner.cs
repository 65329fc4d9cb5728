/*
 * Abstract component whose RunApplication starts the app once global startup completes.
 */
using UnityEngine;

namespace CYDAVIK.MasteryShellGlobalInstallers
{
    public abstract class ApplicationRunner : MonoBehaviour
    {
        public abstract void RunApplication();
    }
}
