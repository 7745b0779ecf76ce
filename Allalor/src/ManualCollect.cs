/*
 * Fills one image and amount slot for each gathered item, then starts the collect animation with
 * ResourceNumber set to the item count minus one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ManualCollect : MonoBehaviour
{
    [SerializeField] private Animator m_Animator;
    [SerializeField] private Image[] m_Images;
    [SerializeField] private TextMeshProUGUI[] m_AmountTexts;

    private static readonly string ANIM_RESOURCE_NUMBER = "ResourceNumber";
    private static readonly string ANIM_IN = "In";

    public void PlayAnim(List<TemplateItemLot> aGatheredItems)
    {
        for (int i = 0; i < aGatheredItems.Count; i++)
        {
            TItem item = TemplateConfig.GetItem(aGatheredItems[i].TemplateId.Id);
            m_Images[i].sprite = AssetDictionaryUtil.GetCardSprite(item.AssetDictKey);
            m_AmountTexts[i].text = aGatheredItems[i].Quantity.ToString();
        }
        
        // The slot arrays need at least as many entries as there are items; an empty list sets
        // ResourceNumber to -1.
        m_Animator.SetInteger(ANIM_RESOURCE_NUMBER, aGatheredItems.Count - 1);
        m_Animator.SetTrigger(ANIM_IN);
    }
}
