/*
 * Result of a login call: a success flag plus error text.
 */
namespace CYDAVIK.MasteryLogin.LoginAPI
{
    public class LoginResponse
    {
        public string errorMessage;
        public bool succeeded;
    }
}
