// Client side of the Popup control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Popup = function (element) { this.element = element; };
