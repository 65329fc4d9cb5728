/*
 * Declares the cuckoo view: root object, collider, animator, the talons transform that tiles
 * attach to, its mesh renderers and an arm object.
 */
using System.Collections.Generic;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
    public interface ICuckooView : IView
    {
        GameObject RootObject { get; }
        BoxCollider Collider { get; }
        Animator CuckooAnimator { get; }
        Transform TalonsTileAttach { get; }
        List<MeshRenderer> CuckooMeshRenderers { get; }
        GameObject CuckooArmGameObject { get; }
    }
}
