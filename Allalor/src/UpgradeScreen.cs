/*
 * A BaseScreen subclass with no members; all behaviour is inherited.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeScreen : BaseScreen
{

}
