/*
 * Checks StringSection's indexes against the shipped data for every language and section. Every
 * guid and resource id must resolve to the string its index points at, and each prefix range must
 * contain the position it was derived from. ShippedSections crosses en and fr with every
 * ELocSections name to feed the theory, and Read decodes a file into LocalizationSection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using allalor.localization.driver;
using allalor.localization.driver.messaging;
using allalor.localization.driver.utils;
using Ionic.Zlib;
using Snowstorm.Serialization.Amf;
using Xunit;

namespace Localization.Tests
{
    /// <summary>The sorted indexes of the shipped sections and the binary searches over them.</summary>
    public class StringSectionTests
    {
        public static IEnumerable<object[]> ShippedSections()
        {
            foreach (string language in new[] { "en", "fr" })
            {
                foreach (string section in Enum.GetNames(typeof(ELocSections)))
                {
                    // One case per language and section name, so adding a section to the enum
                    // requires a file for it in both language folders.
                    yield return new object[] { language, section };
                }
            }
        }

        static LocalizationSection Read(string aLanguage, string aSection)
        {
            // Registration must come first so the section alias maps to LocalizationSection;
            // without it the cast below fails.
            LocalizationDriverAssembly.Initialize();
            byte[] file = File.ReadAllBytes(Path.Combine(TestGame.ResourcesRoot, "Localization", aLanguage, aSection + ".bytes"));
            return (LocalizationSection)AmfUtils.Deserialize(ZlibStream.UncompressBuffer(file));
        }

        [Theory]
        [MemberData(nameof(ShippedSections))]
        public void ShippedSection_EveryKeyIdAndPrefixIsFound(string aLanguage, string aSection)
        {
            LocalizationSection data = Read(aLanguage, aSection);
            Assert.Equal(aSection, data.sectionName);
            StringSection section = new StringSection(data);

            foreach (List<int> pair in data.sortedByGuid)
            {
                // pair[0] is an offset into guids and pair[1] an offset into strings; ReadUtf
                // reads the string stored at each.
                Assert.True(section.TryGetString(StringConvertion.ReadUtf(data.guids, pair[0]), out string text));
                Assert.Equal(StringConvertion.ReadUtf(data.strings, pair[1]), text);
            }

            for (int i = 0; i < data.sortedByUTF.Count; i++)
            {
                string text = StringConvertion.ReadUtf(data.strings, data.sortedByUTF[i]);
                Assert.True(section.TryGetString(data.resourceIdSortedByUTF[i], out string byId));
                Assert.Equal(text, byId);

                // Takes up to three characters, e.g. "Cancel" gives "Can"; a shorter text is used
                // whole.
                string prefix = text.Substring(0, Math.Min(3, text.Length));
                LocalizerIndexRange range = section.GetStringIndexRange(prefix);
                // Range positions are indexes into sortedByUTF, and InRange treats both bounds as
                // inclusive, so End is the last matching index.
                Assert.InRange(i, range.Start, range.End);
                Assert.All(section.GetString(range), s => Assert.StartsWith(prefix, s, StringComparison.OrdinalIgnoreCase));
            }
        }

        [Fact]
        public void Searches_NarrowOnTheLastRangeAndReportMisses()
        {
            StringSection section = new StringSection(Read("en", "general"));

            LocalizerIndexRange wide = section.GetStringIndexRange("ne");
            LocalizerIndexRange narrow = section.GetStringIndexRange("new s");
            Assert.Equal(new[] { "New sector unlocked", "New shuttle" }, section.GetString(narrow));
            // A longer prefix narrows the search to a range that starts inside the wider one.
            Assert.InRange(narrow.Start, wide.Start, wide.End);

            Assert.False(section.GetStringIndexRange("zz").IsFound);
            // A miss returns false but still sets the out value to the key, and a missed id to its
            // decimal text, "0".
            Assert.False(section.TryGetString("UI_BTN_Nope", out string key));
            Assert.Equal("UI_BTN_Nope", key);
            Assert.False(section.TryGetString(0L, out string id));
            Assert.Equal("0", id);
            // Reverse lookup from a string's text to its guid.
            Assert.Equal("UI_BTN_Dismantle", section.GetStringGuid("Dismantle"));
        }
    }
}
