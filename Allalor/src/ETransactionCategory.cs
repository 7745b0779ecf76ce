/// <summary>
/// Black market tab of a transaction; transactions of different categories sort in this order.
/// </summary>
public enum ETransactionCategory
{
    Currency,
    Agent,
    LootBox,
    Bundle
}
