/*
 * Rebuilds the launcher parameter string from a meeting link and reads it back. Each value is
 * Base64-encoded before AddParam joins it, and the test checks that the decoded values match the
 * link's.
 */
using System;
using System.Collections.Generic;
using Tools;
using Xunit;

public class LauncherLinkTests
{
    // The parameter string as CloudTimwp's App builds it from a meeting link, read back as the client reads it.
    [Fact]
    public void LauncherParametersReadBackToTheLinkValues()
    {
        Dictionary<string, string> link = UriHelper.GetUrlParam(new Uri("cloudzst://join?key=rk%2B7ab&portal=portal.example:8080&pin=").Query);
        string key = string.Empty;
        foreach (string item in new[] { "key", "portal", "pin" })
            key = UriHelper.AddParam(key, item, Base64.StringToBase64(link[item]));

        // The assembled string may hold no whitespace or double quote.
        Assert.DoesNotMatch("[\\s\"]", key);
        Dictionary<string, string> read = UriHelper.GetUrlParam(key);
        // The escaped %2B in the link comes back as a plain plus sign.
        Assert.Equal("rk+7ab", Base64.Base64ToString(read["key"]));
        Assert.Equal("portal.example:8080", Base64.Base64ToString(read["portal"]));
        Assert.Equal("", Base64.Base64ToString(read["pin"]));
    }

    /// <summary>
    /// Base64 padding keeps its trailing '=' because only the first '=' splits; the same pairs are
    /// read from a bare query or a full URL.
    /// </summary>
    [Theory]
    [InlineData("key=YWI=&pin=")]
    [InlineData("http://portal.example/join?key=YWI=&pin=")]
    public void GetUrlParamSplitsOnTheFirstEqualsAndKeepsEmptyValues(string url)
    {
        Dictionary<string, string> read = UriHelper.GetUrlParam(url);
        Assert.Equal("YWI=", read["key"]);
        Assert.Equal("", read["pin"]);
    }
}
