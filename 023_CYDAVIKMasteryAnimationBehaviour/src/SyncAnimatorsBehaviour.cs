/*
 * Makes other animators follow this one. On a listed callback it plays a named state on layer 0 of
 * each, at this state's current time, and other behaviours call its Sync methods to copy parameter
 * writes and speed. Targets are collected from the animator's children, or from the children of an
 * ancestor, leaving out the calling animator itself. The list is kept between calls when
 * GetAnimatorsOnce is set, and inactive objects are collected but skipped on each call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class SyncAnimatorsBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Exact matches the seconds into the state and Normalized matches the fraction of it; the
        /// two differ when the target clip has another length.
        /// </summary>
        public enum SyncTimeMode { Exact, Normalized }

        [SerializeField] internal string m_stateName;
        [SerializeField] internal SyncTimeMode m_syncTimeMode;
        [SerializeField] internal bool m_findChildrenOfAncestor;
        /// <summary>
        /// Caching is skipped while the list is empty, so finding no animators leads to a new
        /// search on every call.
        /// </summary>
        [SerializeField] internal bool m_getAnimatorsOnce = true;
        [SerializeField] internal int m_ancestorLevel = 1;

        private List<Animator> m_animators = new List<Animator>();

        public string StateName { get { return m_stateName; } set { m_stateName = value; } }
        public SyncTimeMode SyncMode { get { return m_syncTimeMode; } set { m_syncTimeMode = value; } }
        public bool FindChildrenOfAncestor { get { return m_findChildrenOfAncestor; } set { m_findChildrenOfAncestor = value; } }
        public int AncestorLevel { get { return m_ancestorLevel; } set { m_ancestorLevel = value; } }
        public bool GetAnimatorsOnce { get { return m_getAnimatorsOnce; } set { m_getAnimatorsOnce = value; } }

        /// <summary>
        /// Refreshes the list when it is empty or caching is off. Callers must call this before
        /// indexing m_animators, because FindAnimators replaces the list.
        /// </summary>
        private List<Animator> GetAnimators(Animator animator)
        {
            if (m_animators.Count == 0 || !m_getAnimatorsOnce)
            {
                FindAnimators(animator);
            }
            return m_animators;
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            Sync(animator, stateInfo);
        }

        public void FindAnimators(Animator animator)
        {
            // With no parent, the ancestor search is skipped and only the animator's own children
            // are used.
            if (m_findChildrenOfAncestor && animator.transform.parent != null)
            {
                Transform ancestor = animator.transform;
                // Level 1 is the parent, which gathers siblings and their children; the loop
                // assumes that many parents exist.
                for (int i = 0; i < m_ancestorLevel; i++)
                {
                    ancestor = ancestor.parent;
                }
                // The true argument includes inactive objects, so animators activated later are
                // already in a cached list.
                m_animators = ancestor.GetComponentsInChildren<Animator>(true).ToList();
            }
            else
            {
                m_animators = animator.GetComponentsInChildren<Animator>(true).ToList();
            }
            // Without this removal, the caller would be played and set along with its targets.
            m_animators.Remove(animator);
        }

        public void Sync(Animator animator, AnimatorStateInfo stateInfo)
        {
            // The count is taken from GetAnimators, so the list is refreshed before m_animators is
            // indexed.
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                // activeSelf checks only the target's own object, not its parents.
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    switch (m_syncTimeMode)
                    {
                        case SyncTimeMode.Exact:
                            // Targets always play on layer 0, whatever layer the source runs on.
                            // For example, normalizedTime 1.25 on a 2 s clip starts the target 2.5
                            // s in.
                            m_animators[i].PlayInFixedTime(m_stateName, 0, stateInfo.normalizedTime * stateInfo.length);
                            break;
                        case SyncTimeMode.Normalized:
                            m_animators[i].Play(m_stateName, 0, stateInfo.normalizedTime);
                            break;
                    }
                }
            }
        }

        public void SyncTriggers(Animator animator, string trigger)
        {
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                // Like Sync, these methods skip destroyed animators held in a cached
                // list.
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    m_animators[i].SetTrigger(trigger);
                }
            }
        }

        public void SyncIntegers(Animator animator, string name, int value)
        {
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    m_animators[i].SetInteger(name, value);
                }
            }
        }

        public void SyncBools(Animator animator, string name, bool value)
        {
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    m_animators[i].SetBool(name, value);
                }
            }
        }

        public void SyncFloats(Animator animator, string name, float value)
        {
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    m_animators[i].SetFloat(name, value);
                }
            }
        }

        /// <summary>
        /// AnimatorSpeedBehaviour uses this to give every target the same speed as the source.
        /// </summary>
        public void SyncSpeeds(Animator animator, float speed)
        {
            for (int i = 0, imax = GetAnimators(animator).Count; i < imax; i++)
            {
                if (m_animators[i] != null && m_animators[i].gameObject.activeSelf)
                {
                    m_animators[i].speed = speed;
                }
            }
        }
    }
}
