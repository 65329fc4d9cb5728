namespace CYDAVIK.GameSdk.V1.Events
{
    /// <summary>
    /// Listener signature for a game reward popup having been created.
    /// </summary>
    public delegate void GameRewardPopupCreatedHandler(object sender, GameRewardPopupCreatedEventArgs e);
}
