/// <summary>
/// The answer a popup gives its OnClose handler: Okay for the confirm button, Close for cancel or
/// close, Buy and ConfirmTransaction for the purchase popups.
/// </summary>
public enum EScreenResponse
{
    Okay,
    Close,
    Buy,
    ConfirmTransaction
}
