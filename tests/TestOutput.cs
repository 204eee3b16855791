using System;
using System.IO;

public static class TestOutput
{
    // What the stand-in's speaker prints from here on.
    public static StringWriter Capture()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }
}
