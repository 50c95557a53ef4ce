// Client side of the Panel control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Panel = function (element) { this.element = element; };
