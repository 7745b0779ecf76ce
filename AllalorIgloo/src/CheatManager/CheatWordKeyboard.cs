/*
 * Drives an on-screen keyboard for typing a cheat word with navigation events. Awake maps the
 * child widgets under "Keys" onto a five-row grid, Init resets the highlighting, OnMove walks a
 * row/column cursor across the grid, and OnSubmit acts on the highlighted key by editing the
 * inherited text buffer at the caret. m_Current holds the cursor as (row, column) in its x and y,
 * and Current reads the key at that position. Every move dims the key being left and highlights
 * the key reached. m_PreviousKey remembers the last position left, so leaving the space key
 * returns to the column it was entered from.
 */
using Allalor.Igloo.CheatManager.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Allalor.Igloo.CheatManager
{
    public class CheatWordKeyboard : CheatKeyboard
    {
        /// <summary>
        /// Cursor position stored as floats but used as integer indices: x is the row in m_Keys and
        /// y is the column.
        /// </summary>
        private Vector2 m_Current;
        private Vector2 m_PreviousKey;
        /// <summary>
        /// Rows hold 11, 11, 10, 9 and 1 keys, 42 in all, which is the same count Awake collects;
        /// keys are indexed [row][column].
        /// </summary>
        private readonly CheatKeyboardKey[][] m_Keys =
        {
            new CheatKeyboardKey[11],
            new CheatKeyboardKey[11],
            new CheatKeyboardKey[10],
            new CheatKeyboardKey[9],
            new CheatKeyboardKey[1]
        };

        /// <summary>
        /// Dims the key under the old cursor and then every key, so exactly one key ends up
        /// highlighted after the cursor is reset.
        /// </summary>
        protected override void Init()
        {
            Current.Color = m_KeyInactiveColor;
            for (int i = 0; i < m_Keys.Length; i++)
            {
                for (int j = 0; j < m_Keys[i].Length; j++)
                {
                    m_Keys[i][j].Color = m_KeyInactiveColor;
                }
            }
            
            // The starting key is row 1, column 0, the first key of the second row.
            m_Current = new Vector2(1f, 0f);
            Current.Color = m_KeyActiveColor;
        }

        protected override void Awake()
        {
            base.Awake();
            var keys = transform.FindChildByNameExt("Keys");
            // Children of the Keys transform are taken in sibling order, and a child without a
            // CheatKeyboardKey leaves its slot null.
            var widgets = new CheatKeyboardKey[42];
            for (var i = 0; i < keys.childCount; i++)
            {
                var tmpWidget = keys.GetChild(i).GetComponent<CheatKeyboardKey>();
                if (tmpWidget != null)
                {
                    widgets[i] = tmpWidget;
                }
            }

            // The 42 slots are dealt row by row: children 0 to 10 fill row 0, 11 to 21 row 1, 22
            // to 31 row 2, 32 to 40 row 3, and child 41 the bottom row.
            int index = 0;
            for (int i = 0; i < m_Keys.Length; i++)
            {
                for (int j = 0; j < m_Keys[i].Length; j++)
                {
                    m_Keys[i][j] = widgets[index++];
                }
            }
        }


        public override void OnSubmit(BaseEventData aEventData)
        {
            // Classic keys insert their own character at the caret and advance the caret; the
            // other types map to editing, caret or confirm actions. The display is refreshed after
            // any key, including a type with no case here.
            switch (Current.m_Type)
            {
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeClassic:
                    m_Result.Insert(m_CarretPosition, Current.Key);
                    MoveCarret(1);
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeEnter:
                    Confirm();
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeBackspace:
                    EraseChar();
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeSpace:
                    AddSpace();
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeMoveLeft:
                    MoveCarret(-1);
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeMoveRight:
                    MoveCarret(1);
                    break;
                case CheatKeyboardKey.ECheatKeyType.CheatKeyTypeShift:
                    ToggleUpperCase();
                    break;
            }
            UpdateDisplay();
        }

        public override void OnCancel(BaseEventData aEventData)
        {
            Cancel();
        }

        public override void OnMove(AxisEventData aAxisData)
        {
            DetermineMoveOrientation(aAxisData);

            // When the list holds several directions, each one is applied from the position the
            // previous one reached.
            for (int i = 0; i < m_MoveDirectionList.Count; i++)
            {
                var currentX = (int)m_Current.x;
                var currentY = (int)m_Current.y;
                Current.Color = m_KeyInactiveColor;
                switch (m_MoveDirectionList[i])
                {
                    case MoveDirection.Up:
                        // Leaving the space key upward restores the key it was entered from and
                        // forces the row to index 3, the last row above the bottom one. Example:
                        // entered from (3,5), Up puts the cursor back on (3,5).
                        if (Current.m_Type == CheatKeyboardKey.ECheatKeyType.CheatKeyTypeSpace)
                        {
                            m_Current = m_PreviousKey;
                            m_Current.x = m_Keys.Length - 2;
                        }
                        else
                        {
                            m_Current.x--;
                        }
                        m_Current = CheckForXKeyboardBounds(m_Current, m_Keys);
                        // Rows differ in length, so the column is clamped to the new row's last
                        // key. Up from row 1, column 10 keeps column 10 on the 11-key row 0, while
                        // Down from row 2, column 9 becomes column 8 on the 9-key row 3.
                        m_Current.y = Mathf.Min(m_Current.y, m_Keys[(int)m_Current.x].Length - 1);
                        break;
                    case MoveDirection.Right:
                        m_Current.y++;
                        m_Current = CheckForYKeyboardBounds(m_Current, m_Keys);
                        break;
                    case MoveDirection.Down:
                        // Down from the space key jumps to row 0 at the column it was entered
                        // from.
                        if (Current.m_Type == CheatKeyboardKey.ECheatKeyType.CheatKeyTypeSpace)
                        {
                            m_Current = m_PreviousKey;
                            m_Current.x = 0;
                        }
                        else
                        {
                            m_Current.x++;
                        }
                        m_Current = CheckForXKeyboardBounds(m_Current, m_Keys);
                        // Same clamp as for Up; entering the one-key bottom row always yields
                        // column 0.
                        m_Current.y = Mathf.Min(m_Current.y, m_Keys[(int)m_Current.x].Length - 1);
                        break;
                    case MoveDirection.Left:
                        m_Current.y--;
                        m_Current = CheckForYKeyboardBounds(m_Current, m_Keys);
                        break;
                    default:
                        break;
                    
                }

                // m_PreviousKey changes only when the cursor actually moved, so a blocked move
                // does not overwrite the key remembered for leaving the space key.
                if (currentX != (int)m_Current.x || currentY != (int)m_Current.y)
                {
                    m_PreviousKey = new Vector2(currentX, currentY);
                }
                Current.Color = m_KeyActiveColor;
            }
        }
        
        protected void EraseChar()
        {
            // With the caret at the start there is nothing before it to erase; this early return
            // also skips the display refresh.
            if (m_CarretPosition == 0)
            {
                return;
            }

            if (m_Result.Length > 0)
            {
                // Removes the character just before the caret, then steps the caret back onto the
                // gap.
                m_Result.Remove(m_CarretPosition - 1, 1);
                MoveCarret(-1);
            }

            UpdateDisplay();
        }

        protected void AddSpace()
        {
            // Inserts at the caret rather than at the end, so a space can go in the middle of the
            // word.
            m_Result.Insert(m_CarretPosition, ' ');

            MoveCarret(1);
            UpdateDisplay();
        }

        protected void ToggleUpperCase()
        {
            IsUpper = !IsUpper;
            // Row 0 is skipped, and only letter keys refresh their label.
            for (int i = 1; i < m_Keys.Length; i++)
            {
                for (int j = 0; j < m_Keys[i].Length; j++)
                {
                    if (m_Keys[i][j].IsLetter)
                    {
                        m_Keys[i][j].UpdateText();
                    }
                }
            }
            UpdateDisplay();
        }


        public CheatKeyboardKey Current
        {
            get
            {
                return m_Keys[(int)m_Current.x][(int)m_Current.y];
            }
        } 
}
}
