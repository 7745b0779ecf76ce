/*
 * Exercises four Igloo helpers: an EnumMapper filled from JSON, FastAction listener lists,
 * MonoSingleton lookup and creation, and the UGuiFactory widget builders. The EnumMapper tests
 * feed saved key and value arrays that no longer match the enum and check which pairs survive. The
 * FastAction tests check call order, duplicate adds and a listener removing itself during a call.
 * Tests that create engine objects start with Host.Reset, so objects and singletons from earlier
 * tests are gone.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.CheatManager.MonoExtention;
using Allalor.Igloo.EnumMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Cheats.Tests
{
    /// <summary>
    /// Apple is 0, Banana 1 and Cherry 2, so saved keys 0 to 2 are valid and 7 is not.
    /// </summary>
    public enum EFruit { Apple, Banana, Cherry }

    /// <summary>
    /// Maps each EFruit to a string; these tests fill it only through JSON.
    /// </summary>
    public class FruitNames : EnumMapper<EFruit, string> { }

    public class Service : MonoSingleton<Service>
    {
        public int m_InitCount;

        /// <summary>
        /// Counts Init calls, so the test can check that creating the instance runs Init exactly
        /// once.
        /// </summary>
        protected override void Init() { m_InitCount++; }
    }

    /// <summary>EnumMapper, FastAction, MonoSingleton and UGuiFactory.</summary>
    public class IglooJobsTests
    {
        [Fact]
        public void EnumMapper_MapsItsEnumValuesAfterDeserialization()
        {
            Host.Reset();
            var names = ScriptableObject.CreateInstance<FruitNames>();

            // Saved when the enum had a value 7 and no Banana.
            JsonUtility.FromJsonOverwrite("{\"m_SerializedT\":[0,7,2],\"m_SerializedU\":[\"apple\",\"gone\",\"cherry\"]}", names);

            // Keys pair with values by position: 0 with apple, 7 with gone, 2 with cherry. Key 7
            // is no EFruit, so its pair is dropped and its lookup throws, while Banana, never
            // saved, maps to null.
            Assert.Equal("apple", names[EFruit.Apple]);
            Assert.Null(names[EFruit.Banana]);
            Assert.Equal("cherry", names[EFruit.Cherry]);
            Assert.Throws<KeyNotFoundException>(() => names[(EFruit)7]);
        }

        [Fact]
        public void FastAction_AddsRemovesAndCallsItsListeners()
        {
            var calls = new List<string>();
            var action = new FastAction<int>();
            Action<int> first = aValue => calls.Add("first " + aValue);
            Action<int> second = aValue => calls.Add("second " + aValue);

            action.Add(first);
            action.Add(second);
            action.Add(first);
            // first was added twice but logs once on this call, so a second Add of the same
            // delegate adds nothing; after Remove, only second runs.
            action.Call(1);
            action.Remove(first);
            action.Call(2);

            Assert.Equal(new[] { "first 1", "second 1", "second 2" }, calls);
        }

        [Fact]
        public void MonoSingleton_FindsOrCreatesItsInstance()
        {
            Host.Reset();
            Assert.False(Service.IsInstantiated);

            // InstanceOrCreate builds a GameObject named after the type and runs Init once; the
            // later Service component is then destroyed.
            var created = Service.InstanceOrCreate;
            var duplicate = new GameObject("Second").AddComponent<Service>();

            Assert.Equal("Service", created.name);
            Assert.Equal(1, created.m_InitCount);
            Assert.Same(created, Service.Instance);
            // Unity's overloaded == reports a destroyed component as null, so the duplicate was
            // removed rather than replacing the instance.
            Assert.True(duplicate == null);
            UnityEngine.Object.DestroyImmediate(created.gameObject);
            // Destroying the instance's GameObject clears the singleton, so IsInstantiated goes
            // back to false.
            Assert.False(Service.IsInstantiated);
        }

        [Fact]
        public void UGuiFactory_BuildsItsWidgetsUnderACanvas()
        {
            Host.Reset();
            // The Canvas sits on the root's first child, and 7 becomes its sortingOrder.
            var root = UGuiFactory.CreateBaseCanvas("Menu", 7);
            var canvas = root.transform.GetChild(0).GetComponent<Canvas>();
            var clicks = 0;

            var button = UGuiFactory.CreateButtonWithLabel("Play", "Play", 20, canvas.transform, null, null);
            button.onClick.AddListener(() => clicks++);
            button.onClick.Invoke();
            var scroll = UGuiFactory.CreateScrollView("List", null, null, canvas.transform);
            var field = UGuiFactory.CreateInputField("Name", 20, null, null, canvas.transform);
            field.text = "Ada";

            Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
            Assert.Equal(7, canvas.sortingOrder);
            Assert.NotNull(canvas.GetComponent<CanvasScaler>());
            Assert.Equal(LayerMask.NameToLayer("UI"), root.layer);
            Assert.Same(button.GetComponent<Image>(), button.targetGraphic);
            Assert.Equal("Play", button.GetComponentInChildren<Text>().text);
            Assert.Equal(1, clicks);
            // The scroll content is the viewport's first child, and the vertical bar runs bottom
            // to top.
            Assert.Same(scroll.viewport.GetChild(0), scroll.content);
            Assert.Equal(Scrollbar.Direction.BottomToTop, scroll.verticalScrollbar.direction);
            // Setting field.text shows up in textComponent; the placeholder is a Text with the
            // default "Enter value...".
            Assert.Equal("Ada", field.textComponent.text);
            Assert.Equal("Enter value...", ((Text)field.placeholder).text);
        }

        [Fact]
        public void EnumMapper_DropsAnObsoleteValueBeyondTheValueList()
        {
            Host.Reset();
            var names = ScriptableObject.CreateInstance<FruitNames>();

            // Saved with one value only and an obsolete key 7 after it.
            JsonUtility.FromJsonOverwrite("{\"m_SerializedT\":[0,1,7],\"m_SerializedU\":[\"apple\"]}", names);

            // Only key 0 has a value, so the pairs for keys 1 and 7 are dropped: Banana and the
            // never-listed Cherry both map to null.
            Assert.Equal("apple", names[EFruit.Apple]);
            Assert.Null(names[EFruit.Banana]);
            Assert.Null(names[EFruit.Cherry]);
        }

        [Fact]
        public void EnumMapper_MapsAKeyListedTwice()
        {
            Host.Reset();
            var names = ScriptableObject.CreateInstance<FruitNames>();

            // The inspector's "+" duplicated the last element.
            JsonUtility.FromJsonOverwrite("{\"m_SerializedT\":[0,1,2,2],\"m_SerializedU\":[\"apple\",\"banana\",\"cherry\",\"cherry\"]}", names);

            // Key 2 is listed twice with the same value; the lookup still returns cherry instead
            // of failing on the duplicate.
            Assert.Equal("apple", names[EFruit.Apple]);
            Assert.Equal("banana", names[EFruit.Banana]);
            Assert.Equal("cherry", names[EFruit.Cherry]);
        }

        [Fact]
        public void FastAction_CallsTheLaterListenersWhenOneRemovesItself()
        {
            var calls = new List<string>();
            var action = new FastAction();
            Action once = null;
            // once removes itself during the first Call, yet always still runs in that call; the
            // second Call runs only always.
            once = () => { calls.Add("once"); action.Remove(once); };
            action.Add(once);
            action.Add(() => calls.Add("always"));

            action.Call();
            action.Call();

            Assert.Equal(new[] { "once", "always", "always" }, calls);
        }
    }
}
