namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IScene.SceneCompleted, carrying scene-completed arguments to listeners.
	/// </summary>
	public delegate void SceneCompletedHandler(object sender, SceneCompletedEventArgs e);
}
