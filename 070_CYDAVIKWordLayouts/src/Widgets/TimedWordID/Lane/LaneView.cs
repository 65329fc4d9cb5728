/*
 * Runs one lane of the timed word game by sending its WordTileView along a set of points
 * configured in the scene. Init must come before any launch, because it hands the view its lane
 * and root transform. Deinit disables the lane, tears the view down and clears the cancel flag.
 * Both launch methods reset the tile, lock its input and move it to its start before the path
 * move, and ToggleCancel lets a caller stop the current move.
 */
using Cysharp.Threading.Tasks;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Lane
{
    public sealed class LaneView : MonoBehaviour
    {
        private bool _canceled;
        
        [field: SerializeField] public Vector3 ResizePoint { get; private set; }
        [field: SerializeField] public Vector3 FlipPoint { get; private set; }
        [field: SerializeField] public Vector3 DownHillPoint { get; private set; }
        [field: SerializeField] public Vector3 HidePoint { get; private set; }
        [field: SerializeField] public Vector3 GutterPoint { get; private set; }
        [field: SerializeField] public Vector3 WA3WaitPoint { get; private set; }
        [field: SerializeField] public WordTileView WordTileView { get; private set; }
        
        public Transform ToyRootTransform { get; private set; }
        public bool IsEnabled { get; private set; }
        public int Index { get; private set; }
        
        public async UniTask Init(Transform toyRootTransform, int laneIndex)
        {
            ToyRootTransform = toyRootTransform;
            Index = laneIndex;
            await WordTileView.Init(this);
        }
        
        public async UniTask Deinit()
        {
            Toggle(false);
            await WordTileView.Deinit();
            ToyRootTransform = null;
            _canceled = false;
        }
        
        public async UniTask Launch(LaunchData launchData)
        {
            await WordTileView.Reset();
            // A cancel flag left set by ToggleCancel calls CancelMove again after the reset. The
            // flag stays set until ToggleCancel(false) or Deinit clears it.
            if (_canceled) WordTileView.CancelMove();
            WordTileView.ToggleInteractivity(false);
            await WordTileView.MoveToStart();
            await WordTileView.MoveAndFlip(ResizePoint, FlipPoint, DownHillPoint, HidePoint, GutterPoint,
                                           launchData.LaneSpeed);
        }
        
        public async UniTask LaunchToWA3Point(LaunchData launchData)
        {
            await WordTileView.Reset();
            WordTileView.ToggleInteractivity(false);
            await WordTileView.MoveToStart();
            // The wait point fills the last three path slots, so the tile ends there instead of
            // going downhill and into the gutter. This path ignores the cancel flag.
            await WordTileView.MoveAndFlip(ResizePoint, FlipPoint, WA3WaitPoint, WA3WaitPoint, WA3WaitPoint,
                                           launchData.LaneSpeed);
        }
        
        public async UniTask DropInGutter(LaunchData launchData) =>
            await WordTileView.Move(GutterPoint, launchData.LaneSpeed);
        
        /// <summary>
        /// Only records the flag; the tile and view are not touched.
        /// </summary>
        public void Toggle(bool active) => IsEnabled = active;
        
        public void ToggleCancel(bool active)
        {
            _canceled = active;
            if (active) WordTileView.CancelMove();
        }
    }
}
