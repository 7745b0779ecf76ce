/*
 * Checks the AMF3 deserializer on hand-built byte sequences and on the shipped zlib-compressed
 * localization files. Amf and Convert.FromHexString build the inputs. The reference-table tests
 * check that repeated strings, objects and traits resolve to earlier entries, and the typed-object
 * tests call LocalizationDriverAssembly.Initialize first so that class aliases map to driver
 * types. Damaged input has to surface as FormatException from AmfUtils, and through
 * LocalizationDriver as failed loads with logged errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using allalor.localization.driver;
using allalor.localization.driver.messaging;
using Ionic.Zlib;
using Snowstorm.Serialization.Amf;
using Xunit;

namespace Localization.Tests
{
    /// <summary>The AMF3 reader on the values the localization files hold, and damaged data.</summary>
    public class AmfReaderTests
    {
        /// <summary>Bytes from parts: a byte as is, a string as an inline AMF3 string (header + UTF-8).</summary>
        static byte[] Amf(params object[] aParts)
        {
            List<byte> bytes = new List<byte>();
            foreach (object part in aParts)
            {
                if (part is string text)
                {
                    byte[] utf8 = Encoding.UTF8.GetBytes(text);
                    // The header is the byte length shifted left with the low bit set, marking an
                    // inline value rather than a reference: "ab" has 2 UTF-8 bytes, giving (2 <<
                    // 1) | 1 = 5. Only one header byte is written, so a string part must stay at
                    // 63 bytes or fewer to fit a single U29 byte.
                    bytes.Add((byte)((utf8.Length << 1) | 1));
                    bytes.AddRange(utf8);
                }
                else
                {
                    // Non-string parts go through Convert.ToByte, so the markers are ints from 0
                    // to 255; anything larger throws OverflowException.
                    bytes.Add(Convert.ToByte(part));
                }
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Each hex input is paired with the value Deserialize must return. The integer cases sit
        /// around the U29 encoding: 127 in one byte, 128 needing two, and two negative results from
        /// sign extension.
        /// </summary>
        [Theory]
        [InlineData("00", null)]
        [InlineData("01", null)]
        [InlineData("02", false)]
        [InlineData("03", true)]
        [InlineData("047F", 127)]
        [InlineData("048100", 128)]
        [InlineData("04FFFFFFFF", -1)]
        [InlineData("04C0808000", -268435456)]
        [InlineData("053FF8000000000000", 1.5)]
        [InlineData("0601", "")]
        [InlineData("060BC3A974C3A9", "été")]
        public void Scalars(string aHex, object aExpected)
        {
            // Assert.Equal compares the boxed values, so integers must come back as int and
            // floating values as double for these cases to match.
            Assert.Equal(aExpected, AmfUtils.Deserialize(Convert.FromHexString(aHex)));
        }

        [Fact]
        public void ArraysAndDynamicObjects_UseTheStringAndObjectReferenceTables()
        {
            // [ "ab", <string ref 0>, { a: 1 }, <object ref 1>, [ x: 2, 7 ] ]
            byte[] data = Amf(0x09, 0x0B, 0x01, 0x06, "ab", 0x06, 0x00, 0x0A, 0x0B, 0x01, "a", 0x04, 0x01, 0x01, 0x0A, 0x02,
                0x09, 0x03, "x", 0x04, 0x02, 0x01, 0x04, 0x07);

            // An array with no associative part comes back as a List<object> in element order.
            List<object> list = Assert.IsType<List<object>>(AmfUtils.Deserialize(data));

            Assert.Equal(new object[] { "ab", "ab" }, list.Take(2));
            Dictionary<string, object> anonymous = Assert.IsType<Dictionary<string, object>>(list[2]);
            Assert.Equal(1, anonymous["a"]);
            // Same, not Equal: the object reference has to yield the very instance decoded
            // earlier.
            Assert.Same(anonymous, list[3]);
            // An array with an associative part becomes a Dictionary, with its dense elements
            // keyed by their index as a string, here "0" for 7.
            Assert.Equal(new Dictionary<string, object> { { "x", 2 }, { "0", 7 } }, list[4]);
        }

        [Fact]
        public void TypedObjects_FillTheRegisteredClassAndShareTraits()
        {
            // Registration maps the first alias to LocalizationId; the unregistered alias further
            // on falls back to a Dictionary, as the last assertion checks.
            LocalizationDriverAssembly.Initialize();
            // [ LocalizationId(general, UI_BTN_Ok), LocalizationId(<traits ref 0>: <string ref>, UI_BTN_Buy), Unknown{} ]
            byte[] data = Amf(0x09, 0x07, 0x01,
                0x0A, 0x23, "com.garrarel.snowstorm.localization.messaging.LocalizationId", "sectionName", "stringGuid", 0x06, "general", 0x06, "UI_BTN_Ok",
                0x0A, 0x01, 0x06, 0x06, 0x06, "UI_BTN_Buy",
                0x0A, 0x13, "com.unknown.Thing", "n", 0x04, 0x05);

            List<object> list = (List<object>)AmfUtils.Deserialize(data);

            LocalizationId first = Assert.IsType<LocalizationId>(list[0]);
            LocalizationId second = Assert.IsType<LocalizationId>(list[1]);
            Assert.Equal(("general", "UI_BTN_Ok"), (first.sectionName, first.stringGuid));
            // The second object reuses the first one's traits by reference and its section name by
            // string reference, so both fields must resolve through the tables.
            Assert.Equal(("general", "UI_BTN_Buy"), (second.sectionName, second.stringGuid));
            Assert.Equal(5, Assert.IsType<Dictionary<string, object>>(list[2])["n"]);
        }

        [Fact]
        public void LocalizationSection_VectorsAndByteArraysConvertToTheFieldTypes()
        {
            LocalizationDriverAssembly.Initialize();
            byte[] file = File.ReadAllBytes(Path.Combine(TestGame.ResourcesRoot, "Localization", "fr", "content.bytes"));

            // Shipped files are zlib-compressed AMF, so they are decompressed before
            // deserializing.
            LocalizationSection section = Assert.IsType<LocalizationSection>(AmfUtils.Deserialize(ZlibStream.UncompressBuffer(file)));

            Assert.Equal(("content", "fr-FR"), (section.sectionName, section.cultureCode));
            // Index invariants: resourceIdSortedByUTF runs parallel to sortedByUTF, every
            // sortedByGuid entry is a two-element pair, and the first elements of
            // sortedByResourceId are the ids 1..N in order, read as long, e.g. 1, 2, 3 for three
            // strings.
            Assert.Equal(section.sortedByUTF.Count, section.resourceIdSortedByUTF.Count);
            Assert.All(section.sortedByGuid, pair => Assert.Equal(2, pair.Count));
            Assert.Equal(Enumerable.Range(1, section.sortedByUTF.Count).Select(i => (long)i), section.sortedByResourceId.Select(pair => pair[0]));
            Assert.NotEmpty(section.guids);
            Assert.NotEmpty(section.strings);
        }

        [Theory]
        [InlineData("")]
        [InlineData("0609616263")]
        [InlineData("0602")]
        [InlineData("0A02")]
        [InlineData("1101")]
        public void DamagedData_ThrowsFormatException(string aHex)
        {
            // Includes empty input; any malformed or truncated input must raise FormatException
            // rather than another exception type.
            Assert.Throws<FormatException>(() => AmfUtils.Deserialize(Convert.FromHexString(aHex)));
        }

        [Fact]
        public void DamagedFile_FailsTheLoadAndLogsAnError()
        {
            LocalizationDriver driver = TestGame.Driver();
            string root = TestGame.NewTempDir();
            Directory.CreateDirectory(Path.Combine(root, "Localization", "en"));
            byte[] amf = ZlibStream.UncompressBuffer(File.ReadAllBytes(Path.Combine(TestGame.ResourcesRoot, "Localization", "en", "general.bytes")));
            // Half of the decompressed AMF is recompressed, so zlib succeeds and the failure comes
            // from the AMF reader; garbage.bytes isn't zlib data at all.
            File.WriteAllBytes(Path.Combine(root, "Localization", "en", "truncated.bytes"), ZlibStream.CompressBuffer(amf.Take(amf.Length / 2).ToArray()));
            File.WriteAllBytes(Path.Combine(root, "Localization", "en", "garbage.bytes"), Encoding.UTF8.GetBytes("not a localization file"));
            // Adds the temp folder as a resource root so the driver finds these two files;
            // "absent" has no file under any root.
            UnityEngine.Resources.AddRoot(root);

            List<bool> results = new List<bool>();
            List<string> errors = TestGame.Errors(() =>
            {
                driver.LoadSection("truncated", results.Add);
                driver.LoadSection("garbage", results.Add);
                driver.LoadSection("absent", results.Add);
            });

            // Every load reports false through its callback and none is added to
            // LoadedSectionNames.
            Assert.Equal(new[] { false, false, false }, results);
            Assert.Empty(driver.LoadedSectionNames);
            Assert.Equal(3, errors.Count);
            // Only the truncated file's message and the missing file's message are checked; the
            // path in the latter is relative to the resource root and has no extension.
            Assert.Contains("FormatException", errors[0]);
            Assert.Equal("File not found at path 'Localization/en/absent'.", errors[2]);
        }
    }
}
