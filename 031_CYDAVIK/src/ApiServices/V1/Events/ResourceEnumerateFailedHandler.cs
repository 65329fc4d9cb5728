namespace CYDAVIK.ApiServices.V1.Events
{
    /// <summary>
    /// Delegates whenever a API Service fails to enumerate its endpoints
    /// </summary>
    /// <param name="sender">The object that raised the event</param>
    /// <param name="e">Returns an error message when a message fails</param>
    public delegate void ResourceEnumerateFailedHandler(object sender, ResourceEnumerateFailedEventArgs e);
}
