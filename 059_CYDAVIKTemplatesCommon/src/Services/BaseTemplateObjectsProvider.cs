/*
 * Keeps references to the submit button and the global replay button, which callers register
 * through the two Initialize methods. Each getter logs an error when its button is missing but
 * still returns the null reference, so reading before registration does not throw here.
 */
using UnityEngine;

using CYDAVIK.TemplatesCommon.API.Services;

namespace CYDAVIK.TemplatesCommon.Services
{
    public class BaseTemplateObjectsProvider : IBaseTemplateObjectsProvider
    {
        private GameObject _submitButton;
        private GameObject _globalReplayButton;
        
        public GameObject SubmitButton
        {
            get
            {
                // Unity's overloaded equality also treats a destroyed GameObject as null, so this
                // error is logged after a registered button has been destroyed as well.
                if (_submitButton == null)
                {
                    Debug.LogError("No Submit button registered with BaseTemplateObjectsProvider. Make sure you call InitializeSubmitButton");
                }
        
                return _submitButton;
            }
        
            private set
            {
                _submitButton = value;
            }
        }
        
        public void InitializeSubmitButton(GameObject submitButtonView) 
            => SubmitButton = submitButtonView;
        
        public GameObject GlobalReplayButton
        {
            get
            {
                if (_globalReplayButton == null)
                {
                    Debug.LogError("No global replay button registered with BaseTemplateObjectsProvider. Make sure you call InitializeGlobalReplayButton");
                }
        
                return _globalReplayButton;
            }
        
            private set
            {
                _globalReplayButton = value;
            }
        }
        
        public void InitializeGlobalReplayButton(GameObject globalReplayButtonView) 
            => GlobalReplayButton = globalReplayButtonView;
    }
}
