// Stand-in for UniTask (Cysharp.Threading.Tasks): the exception for a failed UnityWebRequest.
using System;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }

        public UnityWebRequestException(UnityWebRequest unityWebRequest) : base(unityWebRequest.error)
        {
            UnityWebRequest = unityWebRequest;
        }
    }
}
