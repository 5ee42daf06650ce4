using System;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void StringParsersParseRegisteredTypesAndRefuseOthers()
    {
        Assert.Equal(new[] { "a", " b" }, StringParsers.Parse<string[]>("a, b"));
        Assert.Equal(42, StringParsers.Parse<int>("42"));
        Assert.Throws<Exception>(() => StringParsers.Parse<long>("1"));
    }
}
