// Client side of the Dropdown control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Dropdown = function (element) { this.element = element; };
