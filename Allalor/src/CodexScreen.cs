/*
 * An empty screen type whose behaviour comes entirely from BaseScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CodexScreen : BaseScreen
{
}
