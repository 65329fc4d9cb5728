/*
 * A Timeline asset that creates a TextHighlightBehaviour and gives it every Image registered under
 * _key on the nearest TeachingMomentContent above the owner, inactive objects included. OnDestroy
 * removes that key from the content found by the last CreatePlayable call, so the same key should
 * not be shared with another live linker.
 */
using CYDAVIK.TemplatesBookPlayer.Timeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class TextHighlightWebFormLinker : PlayableAsset
    {
        [SerializeField] string _key = "";
        public string Key => _key;
        TeachingMomentContent _content;
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TextHighlightBehaviour>.Create(graph);
            _content = owner.GetComponentInParent<TeachingMomentContent>(true);

            if (_content)
            {
                // When no content is found, the behaviour is returned without highlights set.
                playable.GetBehaviour().SetHighlights(_content.GetReferencedComponents<Image>(_key, this));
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
    }
}
