using System;
using Zendaren.Drivers10.Fptr;

// A parameter id of this example's own; real ids come from the driver's documentation.
const int TextParam = 65536;

IFptr fptr = new Fptr();
Console.WriteLine($"version: {fptr.version()}, wrapper: {fptr.wrapperVersion()}");

fptr.setSettings(args.Length > 0 ? args[0] : "{\"Port\": \"USB\"}");
Console.WriteLine($"settings: {fptr.getSettings()}");

Console.WriteLine($"printText before open: {fptr.printText()}, error {fptr.errorCode()}: {fptr.errorDescription()}");

fptr.open();
fptr.setParam(TextParam, args.Length > 1 ? args[1] : "Hello, register");
Console.WriteLine($"printText: {fptr.printText()}, text: {fptr.getParamString(TextParam)}");
fptr.close();
fptr.destroy();
