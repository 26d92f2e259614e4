/*
 * Queued command that shows a DeltaDNA image message once its resources are fetched. It completes
 * after showing, after a failed fetch, or at once when no message was given.
 */
using DeltaDNA;
using EvtaTix.LocalDataCache;

public class ShowCRMCommand : AbstractCommand
{
    private ImageMessage _imageMessage;

    public ShowCRMCommand(ImageMessage msg)
    {
        Priority = CommandQueue.CommandPriority.SHOW_CRM;
        _imageMessage = msg;
    }

    public override bool CanExecute()
    {
        return true;
    }
    /// <summary>
    /// Completion waits for resources to arrive, or for their fetch to fail.
    /// </summary>
    public override void Execute()
    {
        if (_imageMessage == null)
        {
            Complete();
        }
        else
        {
            // The handlers are attached before FetchResources, so a callback raised during the
            // fetch is not missed. A failure skips Show but still completes, so the queue moves
            // on.
            _imageMessage.OnDidReceiveResources += () =>
                                                   {
                                                       _imageMessage.Show();
                                                       Complete();
                                               };
            _imageMessage.OnDidFailToReceiveResources += (reason) =>
                                                   {
                                                       Complete();
                                               };
            _imageMessage.FetchResources();
        }
    }
}
