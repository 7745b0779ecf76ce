using System;
using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using Allalor.Igloo.ExtensionMethods.Unity;
using UnityEngine;
using Xunit;

namespace Libs.Tests
{
    public class ExtensionMethodsTests
    {
        [Theory]
        [InlineData(-1, 0, 9, 9)]
        [InlineData(12, 0, 9, 2)]
        [InlineData(5, 5, 5, 5)]
        public void WrapKeepsTheValueInTheInclusiveRange(int value, int min, int max, int expected)
        {
            Assert.Equal(expected, value.Wrap(min, max));
        }

        [Fact]
        public void WrapRefusesAnInvertedRange()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => 3.Wrap(9, 0));
        }

        [Fact]
        public void StringHelpers()
        {
            Assert.Equal("ab", " a b ".RemoveSpacesExt());
            Assert.Equal("ab", " a\tb\n".RemoveAllWhiteSpacesExt());
            Assert.True("Hello World".ContainsIgnoreCaseExt("WORLD"));
            Assert.Equal(0, "abc".CompareInvariantExt("ABC"));
            Assert.NotEqual(0, "xabc".CompareInvariantExt(1, "xABC", 1, 3));
            Assert.Equal("a/b/c", "a\\b\\c".ToSlashExt());
            Assert.True("null".NullExt());
            Assert.False("value".NullExt());
        }

        interface IMarker { }

        class Sample : IMarker
        {
            public static int Counter { get; set; }
            public static void Bump() { Counter++; }
            int m_Secret = 7;
            int Twice(int a) { return a * 2 + m_Secret * 0; }
        }

        [Fact]
        public void ReflectionHelpers()
        {
            Assert.True(typeof(Sample).ImplementsExt<IMarker>());
            Assert.True(typeof(Sample).ImplementsExt("IMarker"));
            Assert.NotNull(typeof(Sample).GetStaticMethodExt("bump", true));
            Assert.Contains(typeof(Sample).GetStaticPropertiesExt(), p => p.Name == "Counter");
            Sample sample = new Sample();
            Assert.Equal(7, sample.GetPrivateFieldExt<int>("m_Secret"));
            Assert.Equal(8, sample.CallPrivateMethodExt<int>("Twice", 4));
        }

        sealed class Host : MonoBehaviour { }

        static IEnumerator Steps(string name, int count, List<string> log)
        {
            for (int i = 1; i <= count; i++)
            {
                log.Add(name + i);
                yield return null;
            }
        }

        [Fact]
        public void WaitStepsEveryEnumeratorEachFrameUntilAllEnd()
        {
            Engine.Fresh();
            List<string> log = new List<string>();
            IList<IEnumerator> both = new List<IEnumerator> { Steps("a", 1, log), null, Steps("b", 3, log) };
            Coroutine waiting = new GameObject("Host").AddComponent<Host>().StartCoroutine(both.Wait());
            bool done = false;
            new GameObject("Watcher").AddComponent<Host>().StartCoroutine(AfterWait(waiting, () => done = true));
            Assert.Equal(new[] { "a1", "b1" }, log);
            EngineLoop.Run(2);
            Assert.Equal(new[] { "a1", "b1", "b2", "b3" }, log);
            Assert.False(done);
            EngineLoop.Run(2);
            Assert.True(done);
            Assert.False(new List<IEnumerator>().Wait().MoveNext());
        }

        static IEnumerator AfterWait(Coroutine waiting, Action then)
        {
            yield return waiting;
            then();
        }

        [Fact]
        public void FullDescriptionDumpsTheHierarchyAndComponents()
        {
            Engine.Fresh();
            GameObject root = new GameObject("Root");
            GameObject keys = new GameObject("Keys");
            keys.transform.SetParent(root.transform);
            root.transform.SetLayerOnChildrenExt("UI");
            string dump = root.FullDescription();
            Assert.Same(keys.transform, root.transform.FindChildByNameExt("Keys"));
            Assert.Equal(5, keys.layer);
            Assert.Contains("name: \"Root\"", dump);
            Assert.Contains("\t\t\t\tname: \"Keys\"", dump);
            Assert.Contains("type: UnityEngine.Transform", dump);
            Assert.Contains("layer: 5", dump);
            GameObject gone = new GameObject("Gone");
            UnityEngine.Object.DestroyImmediate(gone);
            Assert.Equal("{(UnityEngine.GameObject) null}", gone.FullDescription());
        }
    }
}
