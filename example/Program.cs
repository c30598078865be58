// Starts the assessment: Name=Value arguments set the settings, then one command a line on standard input.
using System;
using System.IO;

Host host;
try
{
    host = Host.Start(args);
}
catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is IOException)
{
    Console.Error.WriteLine(e.Message);
    Console.Error.WriteLine("Usage: Name=Value ... (the fields of Variables, Language=French, Input=FILE)");
    return 2;
}

string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        // A false result ends the session; a bad command only prints the command list, and reading
        // goes on.
        if (!host.Execute(line, Console.Out))
            break;
    }
    catch (Exception e) when (e is ArgumentException || e is FormatException)
    {
        Console.WriteLine("Commands: " + Host.Commands);
    }
}
return 0;
