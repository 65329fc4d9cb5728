/*
 * Drives the cuckoo's Animator by name. Each CuckooAnimationNames value becomes a parameter string
 * through the model's name map. OnReady must run first, because it finds the Animator and the tile
 * parent that the setters and TileParentGameObject rely on.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
    /// <summary>
    /// The cuckoo prefab: its root, the Animator below it and the child that carries tiles.
    /// </summary>
    internal class CuckooView : CYDAVIK.SpruceMVC.Core.View<ICuckooModel>, ICuckooView
    {
        [InjectReference] private Transform _transform;
        private Animator _animator;

        public GameObject GameObject => _transform.gameObject;
        public Transform MyTransform => _transform;
        public GameObject TileParentGameObject { get; private set; }

        public override void OnReady()
        {
            base.OnReady();
            _animator = _transform.GetComponentInChildren<Animator>();
            // An empty or null path keeps tiles under the root itself.
            TileParentGameObject = string.IsNullOrEmpty(Model.ViewData.TileParentPath)
                ? _transform.gameObject
                : TransformUtilities.GetChildGameObject(_transform, Model.ViewData.TileParentPath, true);
        }

        public void SetTrigger(CuckooAnimationNames name) => _animator.SetTrigger(GetCuckooAnimString(name));
        public void SetBool(CuckooAnimationNames name, bool isOn) => _animator.SetBool(GetCuckooAnimString(name), isOn);
        public void SetFloat(CuckooAnimationNames name, float value) => _animator.SetFloat(GetCuckooAnimString(name), value);
        public void SetInt(CuckooAnimationNames name, int value) => _animator.SetInteger(GetCuckooAnimString(name), value);
        /// <summary>
        /// If the mapped format were "Drop{0}", num 2 would fire "Drop2".
        /// </summary>
        public void SetDropTileTrigger(int num) => _animator.SetTrigger(string.Format(GetCuckooAnimString(CuckooAnimationNames.DropTileFormat), num));
        public void Reset() => SetTrigger(CuckooAnimationNames.ResetTrigger);
        /// <summary>
        /// Only layer 0's current state is checked.
        /// </summary>
        public bool IsCurrentTag(string tag) => _animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);

        public string GetCuckooAnimString(CuckooAnimationNames animName)
            => Model.ViewData.AnimationNames.TryGetValue(animName.ToString(), out var name) ? name : animName.ToString();
    }
}
