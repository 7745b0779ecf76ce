/*
 * Holds the currency type and amount that CurrencyFeedback.Setup displays.
 */
using UnityEngine;

public class CurrencyFeedbackData
{
    public CurrencyFeedback.EType m_Type;
    public int m_Amount;

    public CurrencyFeedbackData(CurrencyFeedback.EType aType, int aAmount)
    {
        m_Type = aType;
        m_Amount = aAmount;
    }
}
