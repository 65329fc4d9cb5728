/*
 * Resolves the score board's slot transforms from the model's view data when ready, tilting each
 * slot by a random angle about its forward axis, and drives the first slot's Animator with Play
 * and Reset triggers. SetMaterials relies on the view data stored in OnReady, so it must come
 * after it.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class ScoreBoardView : View<IScoreBoardModel>, IScoreBoardView
    {
        [InjectReference] public Transform Transform { get; set; }
        public Transform[] SlotTransforms { get; private set; }
        [InjectReference("Slots/Slot_01/CardHolder")] public Animator Anim { get; set; }
        public bool IsTutorialRound
        {
            get
            {
                return _isTutorialRound;
            }
            set
            {
                _isTutorialRound = value;
            }
        }

        public override void OnReady()
        {
            base.OnReady();

            _data = Model.ViewData;

            SlotTransforms = new Transform[_data.CardSlotPaths.Length];
            for(int i = 0; i < _data.CardSlotPaths.Length; i++)
            {
                SlotTransforms[i] = Transform.GetChild(_data.CardSlotPaths[i]);
            }

            for(int i = 0; i < SlotTransforms.Length; i++)
            {
                // The angle comes from MathUtilities.GetRandom between CardRotationRange.x and
                // CardRotationRange.y, so each slot gets its own tilt.
                SlotTransforms[i].Rotate(Vector3.forward, MathUtilities.GetRandom(_data.CardRotationRange.x, _data.CardRotationRange.y));
            }
        }

        public void SetMaterials(Material cardMaterial, Material scoreCardMaterial)
        {
            // The border takes the card material, and every listed card path takes the score card
            // material.
            Transform.GetChild(_data.BorderMaterialPath).GetComponent<MeshRenderer>().material = cardMaterial;

            for(int i = 0; i < _data.CardMaterialPaths.Length; i++)
            {
                Transform.GetChild(_data.CardMaterialPaths[i]).GetComponent<MeshRenderer>().material = scoreCardMaterial;
            }
        }

        public void Pause()
        {
            // Disabling the Animator halts its animation until Resume enables it again.
            Anim.enabled = false;
        }

        public void Resume()
        {
            Anim.enabled = true;
        }

        public void PlaySlot()
        {
            Anim.SetTrigger("Play");
            // Playing the slot also clears the tutorial flag.
            _isTutorialRound = false;
        }

        public void ResetSlot()
        {
            Anim.SetTrigger("Reset");
        }

        #region Fields
        private ScoreBoardViewData _data;
        private bool _isTutorialRound;
        #endregion
    }
}
