/*
 * Defines a service that spawns a student avatar button and fills it from a profile; it can use a
 * caller-supplied container or its own.
 */
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryUI.API.Avatar
{
    public interface IMasteryUIAvatarButtonService
    {
        UniTask<StudentIconController> CreateAndConfigureAvatarButton(DiContainer container, Transform parentTransform, IProfile studentProfile);
        UniTask<StudentIconController> CreateAndConfigureAvatarButton(Transform parentTransform, IProfile studentProfile);
    }
}
