// Stand-in for the phone: starts the app and reads the user's commands from standard input (see the README).
using System;
using ValleRo.Host;

var driver = new AppDriver();
Console.WriteLine(driver.Start());
Console.WriteLine(driver.Run("screen"));
string line;
while (!driver.Quit && (line = Console.ReadLine()) != null)
{
    var text = driver.Run(line);
    if (text.Length > 0) Console.WriteLine(text);
}
