/*
 * A Timeline asset: when its playable is created, it finds the nearest TeachingMomentContent above
 * the owner, inactive objects included, and hands the first RectTransform registered under _key to
 * a PointerBehaviour. OnDestroy removes that key from the content found by the last CreatePlayable
 * call; if none was found, it does nothing.
 */
using CYDAVIK.TemplatesBookPlayer.Timeline;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class PointerWebFormLinker : PlayableAsset
    {
        #region Properties
        [SerializeField] string _key = "";
        public string Key => _key;
        #endregion

        TeachingMomentContent _content;

        #region Playable Methods
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<PointerBehaviour>.Create(graph);
            _content = owner.GetComponentInParent<TeachingMomentContent>(true);

            if (_content)
            {
                // FirstOrDefault leaves the pointer null when nothing is registered under the key;
                // passing this identifies the asset to the content.
                playable.GetBehaviour().SetPointer(_content.GetReferencedComponents<RectTransform>(_key, this).FirstOrDefault());
            }

            return playable;
        }

        public void OnDestroy()
        {
            if (_content)
            {
                _content.RemoveReferencedComponent(_key);
            }
        }
        #endregion Playable Methods
    }
}
