using System;
using System.Collections.Generic;
using System.Text;
using Allalor.Igloo.CheatManager.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// An on-screen keyboard of the uGUI console, driven by the submit, cancel and move events
    /// that a cheat line passes on to it. Open starts it on a text; Confirm gives the typed text
    /// back and Cancel drops it, both closing the keyboard.
    /// </summary>
    public abstract class CheatKeyboard : MonoBehaviour
    {
        /// <summary>Below this, an axis of a move vector is not taken as a move.</summary>
        private const float MOVE_THRESHOLD = 0.5f;

        public Color m_KeyActiveColor = Color.yellow;
        public Color m_KeyInactiveColor = Color.white;
        /// <summary>Shows the typed text with the caret as '|'. Found as the child "Result" when not set.</summary>
        public Text m_ResultText;

        protected readonly StringBuilder m_Result = new StringBuilder();
        protected int m_CarretPosition;
        /// <summary>The directions of the last move, filled by DetermineMoveOrientation.</summary>
        protected readonly List<MoveDirection> m_MoveDirectionList = new List<MoveDirection>();

        private Action<string> m_OnConfirm;
        private Action m_OnCancel;

        public bool IsUpper { get; protected set; }

        public bool IsOpen { get; private set; }

        public string Result { get { return m_Result.ToString(); } }

        protected virtual void Awake()
        {
            if (m_ResultText == null)
            {
                var result = transform.FindChildByNameExt("Result");
                m_ResultText = result != null ? result.GetComponent<Text>() : null;
            }
        }

        /// <summary>Puts the selection back on the keyboard's first key.</summary>
        protected abstract void Init();

        public abstract void OnSubmit(BaseEventData aEventData);

        public abstract void OnCancel(BaseEventData aEventData);

        public abstract void OnMove(AxisEventData aAxisData);

        /// <summary>
        /// Shows the keyboard on aText with the caret at its end. Confirm calls aOnConfirm with the
        /// typed text, Cancel calls aOnCancel.
        /// </summary>
        public void Open(string aText, Action<string> aOnConfirm, Action aOnCancel)
        {
            m_OnConfirm = aOnConfirm;
            m_OnCancel = aOnCancel;
            m_Result.Length = 0;
            m_Result.Append(aText);
            m_CarretPosition = m_Result.Length;
            // Activating runs Awake the first time, which finds the keys Init uses.
            gameObject.SetActive(true);
            IsOpen = true;
            Init();
            UpdateDisplay();
        }

        protected void MoveCarret(int aOffset)
        {
            m_CarretPosition = Mathf.Clamp(m_CarretPosition + aOffset, 0, m_Result.Length);
            UpdateDisplay();
        }

        protected void Confirm()
        {
            var onConfirm = m_OnConfirm;
            Close();
            if (onConfirm != null)
            {
                onConfirm(m_Result.ToString());
            }
        }

        protected void Cancel()
        {
            var onCancel = m_OnCancel;
            Close();
            if (onCancel != null)
            {
                onCancel();
            }
        }

        private void Close()
        {
            IsOpen = false;
            m_OnConfirm = null;
            m_OnCancel = null;
            gameObject.SetActive(false);
        }

        protected void UpdateDisplay()
        {
            if (m_ResultText != null)
            {
                m_ResultText.text = m_Result.ToString().Insert(m_CarretPosition, "|");
            }
        }

        /// <summary>
        /// Fills m_MoveDirectionList with the horizontal then the vertical direction of the move,
        /// both for a diagonal. A zero vector takes the event's moveDir.
        /// </summary>
        protected void DetermineMoveOrientation(AxisEventData aAxisData)
        {
            m_MoveDirectionList.Clear();
            var move = aAxisData.moveVector;
            if (move == Vector2.zero)
            {
                if (aAxisData.moveDir != MoveDirection.None)
                {
                    m_MoveDirectionList.Add(aAxisData.moveDir);
                }
                return;
            }
            if (Mathf.Abs(move.x) >= MOVE_THRESHOLD)
            {
                m_MoveDirectionList.Add(move.x > 0f ? MoveDirection.Right : MoveDirection.Left);
            }
            if (Mathf.Abs(move.y) >= MOVE_THRESHOLD)
            {
                m_MoveDirectionList.Add(move.y > 0f ? MoveDirection.Up : MoveDirection.Down);
            }
        }

        /// <summary>x is the row: above the first row comes the last one, and below the last the first.</summary>
        protected Vector2 CheckForXKeyboardBounds(Vector2 aCurrent, CheatKeyboardKey[][] aKeys)
        {
            if (aCurrent.x < 0f)
            {
                aCurrent.x = aKeys.Length - 1;
            }
            else if (aCurrent.x >= aKeys.Length)
            {
                aCurrent.x = 0f;
            }
            return aCurrent;
        }

        /// <summary>y is the key in the row: it wraps around the row.</summary>
        protected Vector2 CheckForYKeyboardBounds(Vector2 aCurrent, CheatKeyboardKey[][] aKeys)
        {
            var rowLength = aKeys[(int)aCurrent.x].Length;
            if (aCurrent.y < 0f)
            {
                aCurrent.y = rowLength - 1;
            }
            else if (aCurrent.y >= rowLength)
            {
                aCurrent.y = 0f;
            }
            return aCurrent;
        }
    }
}
