/*
 * Keeps a scroll speed that can be set per RuntimePlatform, read, reset and applied under a root
 * GameObject.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGameScrollSpeedService {
        float GetScrollSpeed();
        void SetScrollSpeed(RuntimePlatform platform, float scrollSpeed);
        void Reset();
        
        void ApplyScrollSpeed(GameObject rootGameObject);
    }
}
