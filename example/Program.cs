// The start: builds the scene and reads typed commands from standard input, one a line.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        SceneBuilder.build();
        Console.WriteLine("Scene loaded. Commands: set PATH VALUE | call PATH TYPE.METHOD [ARG...] | click PATH | wait SECONDS | show PATH");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            CommandHost.run(line);
        }
    }
}
