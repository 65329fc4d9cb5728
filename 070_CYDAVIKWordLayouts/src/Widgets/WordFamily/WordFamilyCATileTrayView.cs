/*
 * Moves tiles into a fixed, ordered list of tray slots, one per call. Each call reparents the tile
 * under the current slot and tweens it there over half a second. Only after the tween ends does
 * the slot index advance, and nothing shown here resets that index.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyCATileTrayView : MonoBehaviour
    {
        [SerializeField] private List<Transform> _cATrays;
        private int _trayIt = 0;

        /// <summary>
        /// If a second call starts before the first tween ends, both calls target the same slot.
        /// </summary>
        public async UniTask AssignToTray(Transform caTile)
        {
            await AnimateTileToTray(caTile);
            IterateTrays();
        }

        private Transform GetCurrentTray()
        {
            return _cATrays[_trayIt];
        }

        private async UniTask AnimateTileToTray(Transform caTile)
        {
            caTile.SetParent(GetCurrentTray());
            await TweenTile(caTile, GetCurrentTray());
        }

        private void IterateTrays()
        {
            _trayIt++;
        }
        
        public async UniTask TweenTile(Transform tile, Transform parent)
        {
            await tile.DOMove(parent.position, 0.5f).SetEase(Ease.Unset).AsyncWaitForCompletion();
        }
    }
}
