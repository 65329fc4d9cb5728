/*
 * Contract for an object that owns one 3D blurt: it creates the blurt from text data with type,
 * click-audio and size options, plays its audio for an action, exposes a drag component and clears
 * it.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.WordLayouts.BlurtComponents.Anchors
{
    public interface IBlurtAnchor
    {
        Blurt3d InstancedBlurt { get; }
        BlurtTextData BlurtTextData { get; }
        UniTask CreateBlurt3D(BlurtTextData blurtTextData,
            BlurtType3d blurtType = BlurtType3d.NormalBlurt,
            bool playAudioOnClick = true,
            float blurtSizeMultiplier = 1f);
        UniTask PlayAudioClip(BlurtAction blurtAction);
        IDragItem GetDragComponent();

        void Clear();
    }
}
