// Client side of the Titlebar control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Titlebar = function (element) { this.element = element; };
