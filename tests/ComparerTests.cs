using System.Collections.Generic;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ComparerTests
{
    // J16 rule: text is compared character by character with digits after other characters; numbers by value.
    [Fact]
    public void TextPutsDigitsAfterLettersAndNumbersCompareByValue()
    {
        var list = new List<object> { "1a", "b2", "a1", "ab" };
        list.Sort(new IParameterValueComparer());
        Assert.Equal(new object[] { "ab", "a1", "b2", "1a" }, list);
        Assert.True(new IParameterValueComparer().Compare(2.5, 10.0) < 0);
        Assert.True(new IParameterValueComparer().Compare(10, 9) > 0);
    }
}
