namespace PhotoMizer3.Utils
{
    /// <summary>
    /// Lets a view model close the window that shows it.
    /// </summary>
    interface ICloseable
    {
        event CloseEventHandler OnCloseEvent;
    }

    delegate void CloseEventHandler(object sender);
}
