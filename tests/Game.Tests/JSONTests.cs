/*
 * Checks ST_JSONParameters against the reply shape that ServerAPI reads (status, message,
 * content), against text that is not a JSON object, and against parameters built in code and read
 * back from their text.
 */
using System;
using Xunit;

public class JSONTests {
    [Fact]
    public void ServerReplyReadsAsTheServerAPIExpects() {
        ST_JSONParameters aReply = new ST_JSONParameters("{\"status\":0,\"message\":{\"code\":\"E1\"},\"content\":[{\"id\":\"7\",\"rank\":2}]}");
        Assert.True(aReply.Is());
        Assert.Equal(0, aReply.GetInt("status"));
        // A message that is a map is not a string: ServerAPI catches this and reads the map.
        Assert.Throws<InvalidCastException>(() => aReply.GetString("message"));
        // The message map is read through GetMap and its direct dictionary.
        Assert.Equal("E1", aReply.GetMap("message").GetDirect()["code"]);
        ST_JSONList aContent = aReply.GetList("content");
        Assert.Equal(1, aContent.GetCount());
        // content is a list of maps, and rank in the first map is read as a number.
        Assert.Equal(2, aContent.GetMap(0).GetInt("rank"));
    }

    [Fact]
    public void TextThatIsNoObjectGivesEmptyParameters() {
        // A JSON value other than an object, markup and a null string each give parameters whose
        // Is() is false rather than an exception.
        Assert.False(new ST_JSONParameters("true").Is());
        Assert.False(new ST_JSONParameters("<html>").Is());
        Assert.False(new ST_JSONParameters((string)null).Is());
    }

    [Fact]
    public void BuiltParametersReadBack() {
        ST_JSONParameters aData = new ST_JSONParameters();
        aData.AddString("Kind", "ENERGY_REQUEST");
        aData.AddInt("StageID", 3);
        // GetParameters gives the text form; parsed again, it must give back the string and the
        // int as they were added.
        ST_JSONParameters aRead = new ST_JSONParameters(aData.GetParameters());
        Assert.Equal("ENERGY_REQUEST", aRead.GetString("Kind"));
        Assert.Equal(3, aRead.GetInt("StageID"));
    }
}
