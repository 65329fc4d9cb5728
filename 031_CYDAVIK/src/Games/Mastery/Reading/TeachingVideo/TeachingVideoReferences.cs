/*
 * Holds the scene objects the teaching video controller needs and fills in any that were left
 * unset in the inspector.
 */
using CYDAVIK.Mastery.Reading.Videos;
using UnityEngine;
namespace CYDAVIK.Games.Mastery.Reading.TeachingVideo
{
    public class TeachingVideoReferences : MonoBehaviour
    {
        public Component FullScreenVideoScreen;
        public Camera Camera;

        public LetterBoxHandler LetterBoxHandler;

        /// <summary>
        /// Only null fields are searched for, so inspector assignments are kept; the screen is
        /// found by object name, the camera and letterbox handler by component type.
        /// </summary>
        public void VerifyReferences()
        {
            if (FullScreenVideoScreen == null)
            {
                FullScreenVideoScreen = FindComponentByNameInChildren("FullScreenVideoScreen", transform);
            }

            if (Camera == null)
                Camera = GetComponentInChildren<Camera>();

            if (LetterBoxHandler == null)
                LetterBoxHandler = GetComponentInChildren<LetterBoxHandler>();
        }

        /// <summary>
        /// Depth-first search below the given transform that checks each child's name before
        /// descending into that child; the starting transform itself is never checked. It returns
        /// the matching child's Transform, or null if no descendant matches.
        /// </summary>
        private Component FindComponentByNameInChildren(string name, Transform transform)
        {
            if (transform.childCount > 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).name == name)
                        return transform.GetChild(i);

                    Component component = FindComponentByNameInChildren(name, transform.GetChild(i));
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }
    }
}
