/*
 * Draws an IMGUI test panel that asks AssetDictionaryManager for a texture, a sprite and a
 * GameObject, first with the configured names and then with the key "WrongItem". It shows the
 * results in the assigned RawImage, Image and container. Buttons are laid out through a shared
 * m_ButtonPosition: GuiButton moves it down a column after each button, and NextLineButton moves
 * it to the next column. OnGUI runs several times per frame, so it resets the position first;
 * without that reset the buttons would drift.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetDictionaryManagerTester : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private AssetDictionaryManager m_AssetDictionaryManager;
    [SerializeField]
    private Image m_Sprite;
    [SerializeField]
    private RawImage m_Texture;
    [SerializeField]
    private string m_TextureName = "Agent_ArysumKormn_F00_Big";
    [SerializeField]
    private string m_SpriteName = "Agent_ArysumKormn_F00_Card";
    [SerializeField]
    private string m_GameObjectName = "Shuttle_00_Inspect";
    [SerializeField]
    private GameObject m_Container;
    /// <summary>
    /// Width and height of each button; 10 pixels of spacing are added between buttons in both
    /// directions.
    /// </summary>
    private readonly Vector2 BUTTON_SIZE = new Vector2(100f, 60f);

    /// <summary>
    /// Only one spawned instance is kept; it is destroyed before a new one is created.
    /// </summary>
    private GameObject m_Current3dItem;
    private Vector2 m_ButtonPosition;
    #endregion

    #region Public Methods
    #endregion

    #region Event Handler
    #endregion

    #region Helper

    private void OnGUI()
    {
        ResetButton();
        if (GuiButton("Correct Texture"))
        {
            var tex = m_AssetDictionaryManager.GetTextureByKey(m_TextureName);
            m_Texture.texture = tex;
        }
        if (GuiButton("Correct Sprite"))
        {
            var tex = m_AssetDictionaryManager.GetSpriteByKey(m_SpriteName);
            m_Sprite.sprite = tex;
        }
        if (GuiButton("Correct GameObject"))
        {
            Create3dItem(m_GameObjectName);
        }
        NextLineButton();
        if (GuiButton("Incorrect Texture"))
        {
            var tex = m_AssetDictionaryManager.GetTextureByKey("WrongItem");
            m_Texture.texture = tex;
        }
        if (GuiButton("Incorrect Sprite"))
        {
            var tex = m_AssetDictionaryManager.GetSpriteByKey("WrongItem");
            m_Sprite.sprite = tex;
        }
        if (GuiButton("Incorrect GameObject"))
        {
            Create3dItem("WrongItem");
        }
    }

    private void Create3dItem(string aPath)
    {
        if (m_Current3dItem != null)
        {
            Destroy(m_Current3dItem);
        }
        var _ReceivedGo = m_AssetDictionaryManager.GetGameObjectByKey(aPath);
        m_Current3dItem = Instantiate(_ReceivedGo);
        m_Current3dItem.transform.SetParent(m_Container.transform, false);
    }

    private void ResetButton()
    {
        m_ButtonPosition = new Vector2(10f, 10f);
    }

    private void NextLineButton()
    {
        // Moves right by one button width plus 10, so a column at x 10 is followed by one at x
        // 120; y becomes 0 rather than the 10 that ResetButton uses.
        m_ButtonPosition = new Vector2(m_ButtonPosition.x + BUTTON_SIZE.x + 10f, 0f);
    }

    private bool GuiButton(string aText)
    {
        // Wraps once y has passed 600: buttons sit at y 10, 80, …, 570 (nine of them), and the
        // tenth, at 640, moves to the next column.
        if (m_ButtonPosition.y > 600)
        {
            NextLineButton();
        }
        var _Return = GUI.Button(new Rect(m_ButtonPosition.x, m_ButtonPosition.y, BUTTON_SIZE.x, BUTTON_SIZE.y), aText);
        // Each button advances the column by its height plus 10, that is 60 + 10 = 70 pixels.
        m_ButtonPosition = new Vector2(m_ButtonPosition.x, m_ButtonPosition.y + BUTTON_SIZE.y + 10f);
        return _Return;
    }

    #endregion
}
