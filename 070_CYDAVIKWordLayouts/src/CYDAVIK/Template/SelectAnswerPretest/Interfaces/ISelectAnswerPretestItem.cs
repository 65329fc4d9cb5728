/*
 * Declares HighlightState and the pretest item contract: items are set up and placed from
 * PhotoshopData, receive one highlight object per state, and switch highlight by state or by an
 * explicit color.
 */
using UnityEngine;

namespace CYDAVIK.Template.SelectAnswerPretest.Interfaces
{
    public enum HighlightState
    {
        CorrectAnswer,
        WrongAnswer,
        Select,
        None
    }
    public interface ISelectAnswerPretestItem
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
