/*
 * Contract that takes the submit and global replay button objects through Initialize methods and
 * exposes each one through a matching property.
 */
using UnityEngine;

namespace CYDAVIK.TemplatesCommon.API.Services
{
    public interface IBaseTemplateObjectsProvider
    {
        void InitializeSubmitButton(GameObject submitButtonView);
        GameObject SubmitButton { get; }

        void InitializeGlobalReplayButton(GameObject globalReplayButtonView);
        GameObject GlobalReplayButton { get; }
    }
}
