/*
 * Declares the word-association item contract and its own HighlightState. That enum has the same
 * members as the pretest one but is a separate type, so the two convert only by cast. Items are
 * set up and placed from PhotoshopData and switch highlight by state or color.
 */
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces
{
    public enum HighlightState
    {
        CorrectAnswer,
        WrongAnswer,
        Select,
        None
    }
    public interface IWordAssociationItem
    {
        string Name { get; }
        GameObject GameObject { get; }
        void Setup(PhotoshopData data);
        Vector3 CalculateLocalPositionFromData(PhotoshopData data, float z);
        void SetHighlight(GameObject highlight);
        void SetSelectHighlight(GameObject highlight);
        void SetCAHighlight(GameObject highlight);
        void SetWAHighlight(GameObject highlight);

        void Highlight(bool on, Color color);
        void Highlight(HighlightState state);
    }
}
