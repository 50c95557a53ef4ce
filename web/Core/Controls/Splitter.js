// Client side of the Splitter control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Splitter = function (element) { this.element = element; };
