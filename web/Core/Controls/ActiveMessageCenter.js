// Client side of the ActiveMessageCenter control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.ActiveMessageCenter = function (element) { this.element = element; };
