namespace CYDAVIK.ApiServices.V1.Events
{
    /// <summary>
    /// Delegates whenever a API Service enumerates its endpoints
    /// </summary>
    /// <param name="sender">The object that raised the event</param>
    /// <param name="e">Event containing the RE message sent</param>
    public delegate void ResourceEnumeratedHandler(object sender, ResourceEnumeratedEventArgs e);
}
