namespace Gui.Wizard
{
    /// <summary>
    /// Handlers receive the raising object as sender and event data in e.
    /// </summary>
    public delegate void PageButtonClickEventHandler(object sender, PageButtonClickEventArgs e);
    public delegate void PageEventHandler(object sender, PageEventArgs e);
}
