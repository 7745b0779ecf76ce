using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the UI tests share: a screen or widget built as its prefab would be, its serialized links
/// to components filled with plain children of the right type.
/// </summary>
public static class Ui
{
    /// <summary>
    /// A T on a new object; each serialized field of a component (or GameObject) type still empty
    /// gets a child holding one, itself linked the same way, down to aDepth levels. The object is
    /// activated once linked, so Awake sees the links.
    /// </summary>
    public static T Build<T>(int aDepth = 2) where T : Component
    {
        GameObject l_Object = new GameObject(typeof(T).Name);
        l_Object.SetActive(false);
        l_Object.AddComponent<RectTransform>();
        T l_Component = l_Object.AddComponent<T>();
        Fill(l_Component, aDepth);
        l_Object.SetActive(true);
        return l_Component;
    }

    /// <summary>
    /// A screen of the given type known to the ScreenManager, so SCREEN_OPEN opens it.
    /// </summary>
    public static T Screen<T>(EScreen aScreen) where T : BaseScreen
    {
        T l_Screen = Build<T>();
        Manager.Screen.AddSceneScreen(aScreen, l_Screen);
        return l_Screen;
    }

    private static void Fill(Component aComponent, int aDepth)
    {
        for (Type l_Type = aComponent.GetType(); l_Type != null && l_Type.Assembly == typeof(Manager).Assembly; l_Type = l_Type.BaseType)
        {
            foreach (FieldInfo l_Field in l_Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (l_Field.GetValue(aComponent) as UnityEngine.Object != null || !l_Field.IsDefined(typeof(SerializeField), false) && !l_Field.IsPublic)
                {
                    continue;
                }
                Type l_FieldType = l_Field.FieldType;
                if (l_FieldType == typeof(GameObject))
                {
                    l_Field.SetValue(aComponent, Child(aComponent, l_Field.Name));
                }
                else if (typeof(Transform).IsAssignableFrom(l_FieldType))
                {
                    l_Field.SetValue(aComponent, Child(aComponent, l_Field.Name).transform);
                }
                else if (typeof(Component).IsAssignableFrom(l_FieldType) && !l_FieldType.IsAbstract && !l_FieldType.ContainsGenericParameters)
                {
                    Component l_Child = Child(aComponent, l_Field.Name).AddComponent(l_FieldType);
                    if (aDepth > 0)
                    {
                        Fill(l_Child, aDepth - 1);
                    }
                    l_Field.SetValue(aComponent, l_Child);
                }
            }
        }
    }

    private static GameObject Child(Component aParent, string aName)
    {
        GameObject l_Child = new GameObject(aName);
        l_Child.AddComponent<RectTransform>();
        l_Child.transform.SetParent(aParent.transform, false);
        return l_Child;
    }
}
