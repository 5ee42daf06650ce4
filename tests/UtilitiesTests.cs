/*
 * Small round-trip and edge-case checks on the string, CSV, parser, signature and serializer
 * helpers, each run directly without frames.
 */
using System;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void StringUtilsZipRoundTripsText()
    {
        // The text mixes non-ASCII letters, quotes and a newline, and its 5000 repeated characters
        // make sure the zipped form comes out shorter.
        var text = "Арктическая база; base \"arctic\"\n" + new string('x', 5000);
        var zipped = StringUtils.Zip(text);
        Assert.True(zipped.Length < text.Length);
        Assert.Equal(text, StringUtils.Unzip(zipped));
    }

    [Fact]
    public void CsvLinesKeepQuotedNewlinesAndTheLastShortLine()
    {
        // The quoted field spans a newline but stays in one line, and the last line, "c", is
        // returned even without a closing newline.
        var lines = CSVParser.GetLines("key;\"two\nlines\"\nb;1\nc");
        Assert.Equal(new[] { "key;\"two\nlines\"", "b;1", "c" }, lines);
        // A trailing newline does not add an empty third line.
        Assert.Equal(2, CSVParser.GetLines("a\nb\n").Count);
    }

    [Fact]
    public void CsvFieldsSplitOutsideQuotesAndUnescapeDoubledQuotes()
    {
        // The semicolon inside quotes does not split the field, doubled quotes become single ones,
        // and the two closing separators yield one empty field rather than two.
        Assert.Equal(new[] { "a", "x;\"y\"", "" }, CSVParser.GetLine("a;\"x;\"\"y\"\"\";;"));
    }

    [Fact]
    public void StringParsersParseRegisteredTypesAndRefuseOthers()
    {
        Assert.Equal(new[] { "a", " b" }, StringParsers.Parse<string[]>("a, b"));
        // long is not a registered type, and Assert.Throws demands exactly Exception, not a
        // subclass.
        Assert.Throws<Exception>(() => StringParsers.Parse<long>("1"));
    }
}

public class CryptoAndSerializationTests
{
    [Fact]
    public void DsaSignaturesVerifyOnlyForTheSignedData()
    {
        using (var dsa = new System.Security.Cryptography.DSACryptoServiceProvider(1024))
        {
            var data = System.Text.Encoding.UTF8.GetBytes("save file");
            // The private blob signs and the public blob verifies, which is the split a save check
            // would use.
            var signature = Crypto.GenerateDsaSignature(dsa.ExportCspBlob(true), data);
            var publicBlob = dsa.ExportCspBlob(false);
            Assert.True(Crypto.VerifyDsaSignature(publicBlob, data, signature));
            // Changing one letter of the data makes the same signature fail.
            Assert.False(Crypto.VerifyDsaSignature(publicBlob, System.Text.Encoding.UTF8.GetBytes("save filE"), signature));
        }
    }

    [Fact]
    public void FsJsonSerializerRoundTripsAndRefusesEmptyJson()
    {
        var range = new Range<int> { min = 2, max = 7 };
        string json;
        Assert.True(FullSerializer.fsJsonSerializer.TrySerialize(range, out json).Succeeded);
        Range<int> back;
        Assert.True(FullSerializer.fsJsonSerializer.TryDeserialize(json, out back).Succeeded);
        Assert.Equal(7, back.max);
        // An empty string must fail instead of yielding a default Range.
        Assert.True(FullSerializer.fsJsonSerializer.TryDeserialize("", out back).Failed);
    }
}
