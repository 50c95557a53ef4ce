// Sample editor script.
Tridion.Type.registerNamespace("Sample.Commands");
Sample.Commands.Refresh = function () { };
