// LetterSoundCorrespondenceWorkspaceView.cs
// LetterSoundCorrespondenceWorkspaceView supports drop zone retrieval for layouts with 3 tokens or 4 tokens.

using System.Collections.Generic;
using CYDAVIK.Template.WordLayouts;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public class LetterSoundCorrespondenceWorkspaceView : MonoBehaviour
    {
        public List<GameObject> DropZones;
        public GameObject ToyPosition;
        public GameObject BlurtContainer;
        public GameObject ThreeTokenLayout;
        public GameObject FourTokenLayout;
        private int filledDropzoneCount;

        /// <summary>
        /// Any count other than 3, such as 4 or 5, selects the four-token layout. BlurtContainer
        /// and DropZones are taken from the active layout's ShuttleLayoutView, so they keep their
        /// inspector values until Init runs.
        /// </summary>
        public void Init(int choices)
        {
            bool usingThreeTokenLayout = choices == 3;

            ThreeTokenLayout.SetActive(usingThreeTokenLayout);
            FourTokenLayout.SetActive(!usingThreeTokenLayout);

            if (usingThreeTokenLayout)
            {
                BlurtContainer = ThreeTokenLayout.GetComponent<ShuttleLayoutView>().blurtPosition;
                // Copying into a new list keeps later edits to DropZones from changing the
                // layout's own list.
                DropZones = new List<GameObject>(ThreeTokenLayout.GetComponent<ShuttleLayoutView>().tokenPositionsList);
            }
            else
            {
                BlurtContainer = FourTokenLayout.GetComponent<ShuttleLayoutView>().blurtPosition;
                DropZones = new List<GameObject>(FourTokenLayout.GetComponent<ShuttleLayoutView>().tokenPositionsList);
            }
        }

        public void ToggleVisibility(bool active) => gameObject.SetActive(active);

        /// <summary>
        /// Has nothing to refresh and returns an already completed task, so callers can still await
        /// it.
        /// </summary>
        public UniTask UpdateView()
        {
            return UniTask.CompletedTask;
        }
    }
}
