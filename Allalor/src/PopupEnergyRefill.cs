/*
 * Offers to refill a shuttle's energy for hard currency. Setup takes an object array holding the
 * base popup info and the Shuttle. It prices the refill from the energy still missing and wires
 * the transaction button to the confirm handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEnergyRefill : BasePopup
{
    [SerializeField]    private TransactionButton    m_BtnTransaction;

    private             Shuttle                      m_Shuttle;


    public override void Setup ( object aInfo )
    {
        object[] lData = aInfo as object[];
        // Input that is not an object array leaves the popup without setup.
        if ( lData != null )
        {
            base.Setup( lData[0] );
            m_Shuttle = ( Shuttle ) lData[1];
            SetPrice( m_Shuttle );

		    m_CancelButton.gameObject.SetActive( true );
            // The confirm button is shown only when the shuttle's subzone differs from
            // SpaceMapManager.ALPHA_ID; the cancel button is always shown.
            bool lIsAlpha = !m_Shuttle.Data.SubZoneId.Equals( SpaceMapManager.ALPHA_ID );
            m_ConfirmButton.gameObject.SetActive( lIsAlpha );
        }
    }

    private void SetPrice ( Shuttle aShuttle )
    {
        int lPrice = Mathf.CeilToInt( GetRefillEnergyCost( aShuttle ) );
        m_BtnTransaction.Setup( "PopupRefillEnergy", 
                                "Refill Energy",
                                lPrice,
                                TemplateConfig.GetHardCurrency(),
                                OnConfirmTransactionClicked );
    }

    public void OnConfirmTransactionClicked()
    {
        // Closes first, then passes float.MaxValue as the energy change, reports SHUTTLE_REPAIR
        // and answers Buy to any registered callback.
        Close();
        m_Shuttle.ChangeEnergy( float.MaxValue );
        Manager.CDCore.BroadcastReport( CDDispatchId.SHUTTLE_REPAIR, m_Shuttle );
        if ( m_OnButtonClicked != null )
        {
            m_OnButtonClicked.Invoke( EScreenResponse.Buy );    
        }
    }

    private float GetRefillEnergyCost( Shuttle aShuttle )
    {
        float lUsedEnergy = aShuttle.MaxEnergy - aShuttle.Energy;
        // Energy above the maximum costs nothing; zero regeneration also returns 0, which avoids a
        // division by zero.
        if ( lUsedEnergy < 0 )
        {
            return 0;
        }

        float lRegenerationPerSecond = aShuttle.GetEnergyRegeneration() + TemplateConfig.GlobalConfig().RegenBonusInAlpha;
        if ( lRegenerationPerSecond == 0 )
        {
            return 0;
        }
        // The ratio is scaled by 3600 before the table lookup: 50 missing energy at 0.5 per second
        // gives 100, which is looked up as 360000.
        float lMinutes = lUsedEnergy / lRegenerationPerSecond;

        TBracketCostTable lTable = TemplateConfig.GetBracketCostTable( TemplateConfig.GlobalConfig().RefillEnergyCost.Id );
        return lTable.MathIntervalFunction.GetValueInt( lMinutes * 3600f );
    }
}
