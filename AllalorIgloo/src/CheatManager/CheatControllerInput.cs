/*
 * Turns Unity UI navigation events (submit, cancel and move) into navigation of a cheat console
 * drawn by the DisplayUGui component on the same object. Start takes the EventSystem selection so
 * that these events reach this component, and OnDestroy hands the selection back. m_HoveringState
 * records which console element is highlighted, and m_SelectedLine records which cheat line is
 * highlighted. Each event goes through a switch on that state and then calls DisplayUGui to move
 * the highlight, change page, scroll, or move or resize the window. m_IsStateSelected marks the
 * window or resize handle as grabbed, and while it is set, move events drag the window instead of
 * moving the highlight.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Allalor.Igloo.CheatManager {
    [RequireComponent( typeof(DisplayUGui) )]
    public class CheatControllerInput : MonoBehaviour, ISubmitHandler, ICancelHandler, IMoveHandler {
        /// <summary>
        /// Shared by every instance and filled in by SetupVirtualKeyboard, so the last instance to
        /// run Start decides which keyboard these fields hold.
        /// </summary>
        public static CheatKeyboard s_WordKeyboard;
        public static CheatKeyboard s_NumKeyboard;

        /// <summary>
        /// Assigned in the inspector; a missing keyboard only logs a warning.
        /// </summary>
        public CheatKeyboard m_CustomWordKeyboard;
        public CheatKeyboard m_CustomNumKeyboard;

        protected DisplayUGui m_DisplayUGui;

        /// <summary>
        /// The object that was selected before the console took focus, kept so it can be selected
        /// again on destroy.
        /// </summary>
        protected GameObject m_LastFocusGo = null;

        /// <summary>
        /// Index of the highlighted cheat line; it is used while the state is EselectionCheat and
        /// is reset to 0 on a page change.
        /// </summary>
        protected int m_SelectedLine;
        protected DisplayUGui.ESelectionState m_HoveringState;
        /// <summary>
        /// True while the window or resize element is grabbed, so moves act on the window instead
        /// of moving the highlight.
        /// </summary>
        protected bool m_IsStateSelected = false;

        protected virtual void Start() {
            m_DisplayUGui = GetComponent<DisplayUGui>();

            // Without DisplayUGui, every handler would dereference a null field, so the component
            // disables itself.
            if( !m_DisplayUGui ) {
                enabled = false;
                return;
            }

            // Focus is taken before the keyboards are set up, and it must be taken at all, because
            // the EventSystem sends submit, cancel and move events only to the selected object.
            OnFocusChanged( true );

            SetupVirtualKeyboard();
        }

        protected virtual void OnDestroy() {
            OnFocusChanged( false );
        }

        protected void SetupVirtualKeyboard() {
            //Because Resources.FindObjectsOfTypeAll does not works for Instanted UI, we need this fonction

            //Word Keyboard
            if( m_CustomWordKeyboard ) {
                // The static field is set before attaching so other code can reach the same
                // keyboard later.
                s_WordKeyboard = m_CustomWordKeyboard;
                m_DisplayUGui.AttachKeyboardToConsole( s_WordKeyboard.GetComponent<RectTransform>() );
            }
            else {
                Debug.LogWarning( "CheatControllerInput : Missing WordKeyboard!", gameObject );
            }

            //Num Keyboard
            if( m_CustomNumKeyboard ) {
                s_NumKeyboard = m_CustomNumKeyboard;
                m_DisplayUGui.AttachKeyboardToConsole( s_NumKeyboard.GetComponent<RectTransform>() );
            }
            else {
                Debug.LogWarning( "CheatControllerInput : Missing NumKeyboard!", gameObject );
            }
        }

        protected virtual void OnFocusChanged( bool aFocusGained ) {
            if( aFocusGained ) {
                // Stored before the selection is overwritten; otherwise the previous selection
                // could not be restored.
                m_LastFocusGo = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject( gameObject );
            }
            else {
                EventSystem.current.SetSelectedGameObject( m_LastFocusGo );
            }
        }

        #region UI Event System
        public void OnSubmit( BaseEventData aEventData ) {
            ProcessOnSubmit( aEventData );
        }

        public void OnCancel( BaseEventData aEventData ) {
            ProcessOnCancel( aEventData );
        }

        public void OnMove( AxisEventData aEventData ) {
            DetermineMoveOrientation( aEventData );
            ProcessOnMove( aEventData );
        }

        /// <summary>
        /// Replaces moveDir with the dominant axis of moveVector. For example, (0.3, -0.8) has the
        /// larger y magnitude and y is negative, so the result is Down. Equal magnitudes, including
        /// (0, 0), give None.
        /// </summary>
        protected void DetermineMoveOrientation( AxisEventData aEventData ) {
            if( Mathf.Abs( aEventData.moveVector.x ) > Mathf.Abs( aEventData.moveVector.y ) ) {
                aEventData.moveDir = aEventData.moveVector.x > 0f ? MoveDirection.Right : MoveDirection.Left;
            }
            else if( Mathf.Abs( aEventData.moveVector.x ) < Mathf.Abs( aEventData.moveVector.y ) ) {
                aEventData.moveDir = aEventData.moveVector.y > 0f ? MoveDirection.Up : MoveDirection.Down;
            }
            else {
                aEventData.moveDir = MoveDirection.None;
            }
        }
        #endregion

        #region Process Inputs
        /// <summary>
        /// The action depends on what is highlighted; every case except Close and the grab toggle
        /// flashes the highlight colour.
        /// </summary>
        public void ProcessOnSubmit( BaseEventData aEventData ) {
            switch( m_HoveringState ) {
                case DisplayUGui.ESelectionState.EselectionPrevious: {
                        // Flips to the previous page, and the line index returns to 0 because the
                        // old index may not exist on the new page.
                        m_DisplayUGui.OnSectionChangePressed( -1 );

                        m_DisplayUGui.ToggleSelectionColor( true );
                        m_SelectedLine = 0;
                        // Invoke calls the method by name on DisplayUGui after 0.1 s, which gives
                        // a short flash of the highlight colour.
                        m_DisplayUGui.Invoke( "RevertSelectionColor" , 0.1f );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionNext: {
                        m_DisplayUGui.OnSectionChangePressed( 1 );

                        m_DisplayUGui.ToggleSelectionColor( true );
                        m_SelectedLine = 0;
                        m_DisplayUGui.Invoke( "RevertSelectionColor" , 0.1f );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionRefresh: {
                        // Refresh reloads the current page and keeps m_SelectedLine.
                        m_DisplayUGui.UpdateSectionPage();

                        m_DisplayUGui.ToggleSelectionColor( true );
                        m_DisplayUGui.Invoke( "RevertSelectionColor" , 0.1f );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionClose: {
                        CheatManager.Instance.HideCheats();
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionCheat: {
                        m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).OnSubmit( aEventData );

                        m_DisplayUGui.ToggleSelectionColor( true );
                        // If the line stays selected after the submit, the highlight keeps its
                        // colour until the line is released.
                        if( !m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).GetIsSelected() ) {
                            m_DisplayUGui.Invoke( "RevertSelectionColor" , 0.1f );
                        }
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionWindow:
                case DisplayUGui.ESelectionState.EselectionResize: {
                        // Submit toggles the grab, and the colour shows whether the element is
                        // grabbed.
                        m_IsStateSelected = !m_IsStateSelected;
                        m_DisplayUGui.ToggleSelectionColor( m_IsStateSelected );
                    }
                    break;
            }
        }

        /// <summary>
        /// Cancel backs out one level: it releases a grabbed element or a selected line, and
        /// otherwise hides the console. Refresh has no case, so only the reset at the end runs for
        /// it.
        /// </summary>
        public void ProcessOnCancel( BaseEventData aEventData ) {
            switch( m_HoveringState ) {
                case DisplayUGui.ESelectionState.EselectionPrevious:
                case DisplayUGui.ESelectionState.EselectionNext:
                case DisplayUGui.ESelectionState.EselectionClose: {
                        CheatManager.Instance.HideCheats();
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionWindow:
                case DisplayUGui.ESelectionState.EselectionResize: {
                        if( !m_IsStateSelected ) {
                            CheatManager.Instance.HideCheats();
                        }
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionCheat: {
                        // A selected line takes the cancel itself; an unselected line sends the
                        // highlight to the top bar.
                        if( m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).GetIsSelected() ) {
                            m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).OnCancel( aEventData );
                        }
                        else {
                            m_HoveringState = DisplayUGui.ESelectionState.EselectionPrevious;
                        }
                    }
                    break;
            }

            // Cancel always ends a grab, so the colour is reset and the highlight image is moved
            // to match the new state.
            m_IsStateSelected = false;
            m_DisplayUGui.ToggleSelectionColor( m_IsStateSelected );
            m_DisplayUGui.RepositionSelectionImage( m_HoveringState , m_SelectedLine );
        }

        public void ProcessOnMove( AxisEventData aEventData ) {
            switch( m_HoveringState ) {
                case DisplayUGui.ESelectionState.EselectionPrevious:
                case DisplayUGui.ESelectionState.EselectionNext:
                case DisplayUGui.ESelectionState.EselectionRefresh:
                case DisplayUGui.ESelectionState.EselectionClose: {
                        OnMoveTopConsole( aEventData );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionWindow: {
                        OnMoveWindow( aEventData );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionResize: {
                        OnMoveResize( aEventData );
                    }
                    break;
                case DisplayUGui.ESelectionState.EselectionCheat: {
                        OnMoveLineCheat( aEventData );
                    }
                    break;
            }

            // Runs after every move, so the highlight image follows any state or line change.
            m_DisplayUGui.RepositionSelectionImage( m_HoveringState , m_SelectedLine );
        }

        /// <summary>
        /// Moves along the top bar by stepping the enum's integer value. Steps outside 0 to 4 are
        /// ignored, so the highlight stops at either end; Down enters the cheat lines and Up does
        /// nothing.
        /// </summary>
        protected void OnMoveTopConsole( AxisEventData aEventData ) {
            int stateDirection = (int)m_HoveringState;

            switch( aEventData.moveDir ) {
                case MoveDirection.Right:
                stateDirection++;
                break;
                case MoveDirection.Left:
                stateDirection--;
                break;
                case MoveDirection.Down: {
                        m_HoveringState = DisplayUGui.ESelectionState.EselectionCheat;
                        return;
                    }
                case MoveDirection.Up: {
                    return;
                }
            }

            if( stateDirection >= 0 && stateDirection < 5 ) {
                m_HoveringState = (DisplayUGui.ESelectionState)stateDirection;
            }
        }

        protected void OnMoveResize( AxisEventData aEventData ) {
            // When not grabbed, Left goes to the cheat lines, Up goes to Close, and other
            // directions are ignored.
            if( !m_IsStateSelected ) {
                switch( aEventData.moveDir ) {
                    case MoveDirection.Left: {
                            m_HoveringState = DisplayUGui.ESelectionState.EselectionCheat;
                        }
                        break;
                    case MoveDirection.Up: {
                            m_HoveringState = DisplayUGui.ESelectionState.EselectionClose;
                        }
                        break;
                }

                return;
            }

            // The grab step is 5% of the screen size per move, with the sign flipped. For example,
            // on a 1920×1080 screen, moveVector (1, 0) gives (-96, 0).
            Vector2 l_MoveVec = aEventData.moveVector.normalized;
            l_MoveVec.x *= (float)Screen.width * -0.05f;
            l_MoveVec.y *= (float)Screen.height * -0.05f;

            m_DisplayUGui.OnResizeWindow( l_MoveVec );
        }

        protected void OnMoveWindow( AxisEventData aEventData ) {
            // When not grabbed, the window element takes part in top-bar navigation.
            if( !m_IsStateSelected ) {
                OnMoveTopConsole( aEventData );
                return;
            }

            Vector2 l_MoveVec = aEventData.moveVector.normalized;
            l_MoveVec.x *= (float)Screen.width * -0.05f;
            l_MoveVec.y *= (float)Screen.height * -0.05f;

            m_DisplayUGui.OnRepositionWindow( l_MoveVec );
        }

        protected void OnMoveLineCheat( AxisEventData aEventData ) {
            // While a line is selected, every move goes to that line.
            if( m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).GetIsSelected() ) {
                m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).OnMove( aEventData );
                return;
            }

            switch( aEventData.moveDir ) {
                case MoveDirection.Up: {
                        m_SelectedLine--;
                    }
                    break;
                case MoveDirection.Down: {
                        m_SelectedLine++;
                    }
                    break;
                case MoveDirection.Left: {
                        m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).OnMove( aEventData );
                        return;
                    }
                case MoveDirection.Right: {
                        // Right is first offered to the line, and the highlight moves to the
                        // resize element only if the line returns false.
                        if( !m_DisplayUGui.GetCheatLineDisplay( m_SelectedLine ).OnMove( aEventData ) ) {
                            m_HoveringState = DisplayUGui.ESelectionState.EselectionResize;
                        }
                        return;
                    }
            }

            // Going above the first line moves the highlight to the top bar. Going past the last
            // line clamps the index: with 3 lines, Down from index 2 gives 3, which is set back to
            // 2. Only an in-range index scrolls the list.
            if( m_SelectedLine < 0 ) {
                m_HoveringState = DisplayUGui.ESelectionState.EselectionPrevious;
                m_SelectedLine = 0;
            }
            else if( m_SelectedLine >= m_DisplayUGui.GetCheatLineDisplayCount() ) {
                m_SelectedLine = m_DisplayUGui.GetCheatLineDisplayCount() - 1;
            }
            else {
                m_DisplayUGui.RepositionScrollRect( m_SelectedLine );
            }
        }
        #endregion
    }
}
