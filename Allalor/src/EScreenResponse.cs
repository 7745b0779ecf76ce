/// <summary>
/// The answer a popup gives its OnClose handler: Okay for the confirm button, Close for cancel or
/// close, Buy and ConfirmTransaction for the purchase popups.
/// </summary>
public enum EScreenResponse
{
    Okay,
    Close,
    Buy,
    /// <summary>
    /// The same answer as Buy: the energy refill popup answers Buy, and the energy button that
    /// opened it goes on with its transaction on ConfirmTransaction.
    /// </summary>
    ConfirmTransaction = Buy
}
