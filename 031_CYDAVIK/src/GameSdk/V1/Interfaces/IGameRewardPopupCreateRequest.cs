namespace CYDAVIK.GameSdk.V1.Interfaces
{
    /// <summary>
    /// What a reward popup is made from.
    /// </summary>
    public interface IGameRewardPopupCreateRequest
    {
    }
}
