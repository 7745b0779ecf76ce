using TMPro;
using UnityEngine;

/// <summary>
/// A merchant on the space map, with the time left in its offer (its MerchantDiscountAction).
/// </summary>
public class MerchantMarker : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_TxtTimer;

    public TMerchant Merchant { get; private set; }

    public MerchantDiscountAction MerchantDiscountAction { get; set; }

    public void Init(TMerchant aMerchant)
    {
        Merchant = aMerchant;
    }

    private void Update()
    {
        if (MerchantDiscountAction != null && m_TxtTimer != null)
        {
            m_TxtTimer.text = MerchantDiscountAction.GetTimeRemainingInText();
        }
    }
}
