using System;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void StringUtilsZipRoundTripsText()
    {
        var text = "Арктическая база; base \"arctic\"\n" + new string('x', 5000);
        var zipped = StringUtils.Zip(text);
        Assert.True(zipped.Length < text.Length);
        Assert.Equal(text, StringUtils.Unzip(zipped));
    }

    [Fact]
    public void CsvLinesKeepQuotedNewlinesAndTheLastShortLine()
    {
        var lines = CSVParser.GetLines("key;\"two\nlines\"\nb;1\nc");
        Assert.Equal(new[] { "key;\"two\nlines\"", "b;1", "c" }, lines);
        Assert.Equal(2, CSVParser.GetLines("a\nb\n").Count);
    }

    [Fact]
    public void CsvFieldsSplitOutsideQuotesAndUnescapeDoubledQuotes()
    {
        Assert.Equal(new[] { "a", "x;\"y\"", "" }, CSVParser.GetLine("a;\"x;\"\"y\"\"\";;"));
    }

    [Fact]
    public void StringParsersParseRegisteredTypesAndRefuseOthers()
    {
        Assert.Equal(new[] { "a", " b" }, StringParsers.Parse<string[]>("a, b"));
        Assert.Throws<Exception>(() => StringParsers.Parse<long>("1"));
    }
}
