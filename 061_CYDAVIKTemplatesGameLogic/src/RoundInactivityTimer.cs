/*
 * A MonoBehaviour that holds only a private Coroutine field and has no methods.
 */
using UnityEngine;

namespace CYDAVIK.TemplatesGameLogic
{
    public class RoundInactivityTimer : MonoBehaviour
    {
        private Coroutine Timer;
    }
}
