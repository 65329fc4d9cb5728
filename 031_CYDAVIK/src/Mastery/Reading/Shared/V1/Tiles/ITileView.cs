/*
 * Exposes the Unity parts of a tile that a controller works with: root object, box collider,
 * centre and back-side transforms, animator, TextMeshPro label, body renderer and two face-follow
 * objects.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.SpruceMVC.Interfaces;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public interface ITileView : IView<ITileModel>
    {
        GameObject RootObject { get; }
        BoxCollider Collider { get; }
        Transform TileCenter { get; }
        Transform BackSideParent { get; }
        Animator TileAnimator { get; }
        TextMeshPro Text { get; }
        MeshRenderer TileBodyMeshRenderer { get; }
        GameObject FaceFollowObject { get; }
        GameObject FaceFollowMatchObject { get; }
    }
}
