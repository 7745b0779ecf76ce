/*
 * Marks a method or property as a cheat bound to a key code; the attribute can be applied more
 * than once to the same member.
 */
using UnityEngine;
using System;

namespace Allalor.Igloo.CheatManager {

    [AttributeUsage(AttributeTargets.Method|AttributeTargets.Property, AllowMultiple = true)]
    public class CheatKeyCodeAttribute : CheatAttribute {
        //fields
        protected KeyCode keyCode;

        public CheatKeyCodeAttribute( string aCategory, string aTitle, KeyCode aKeyCode ) : base( aCategory, aTitle, false, null, 0 ) {
            keyCode = aKeyCode;
        }

        /// <summary>
        /// Leaves keyCode at its default value, so Key returns that default for cheats declared
        /// without a key.
        /// </summary>
        public CheatKeyCodeAttribute( string aCategory, string aTitle, bool aIsValidation = false ) : base( aCategory, aTitle, aIsValidation, null, 0 ) {
        }

        public KeyCode Key { get { return keyCode; } }
    }
}
