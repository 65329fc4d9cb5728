/*
 * Sends the chosen picture number to the save endpoint through the session service's profile
 * request and wraps the result. Any exception is logged and turned into a failed response, so
 * callers check Success instead of catching.
 */
using CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI.Payload;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI
{
    internal class PicturePasswordAPIProcessor
    {
        private const string _savePicturePasswordEndpoint = "/Profile/SavePicturePassword/";
        private const string _pictureIDKey = "picture_id";
        
        private IUserSessionService _userSessionService;

        [Inject]
        private void InjectDependencies(IUserSessionService userSessionService)
        {
            _userSessionService = userSessionService;
        }

        public async UniTask<SavePicturePasswordResponse> SavePicturePassword(string passwordId)
        {
            try
            {
                // The body is a single-entry map under the picture id key. passwordId is passed as
                // given, and callers send the number as text.
                var msg = new Dictionary<string, object> { { _pictureIDKey, passwordId } };
                var response = await _userSessionService.RequestWithProfile<SavePicturePasswordPayload>(_savePicturePasswordEndpoint, msg);
                // ErrorMessage stays null on success.
                return new SavePicturePasswordResponse { Success = true, Payload = response };
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Logging exception [{0}] in PasswordAPIProcessor:Login", ex.Message);
                return new SavePicturePasswordResponse { Success = false, ErrorMessage = ex.Message };
            }
        }
    }
}
