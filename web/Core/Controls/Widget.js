// Client side of the Widget control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Widget = function (element) { this.element = element; };
