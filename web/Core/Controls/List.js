// Client side of the List control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.List = function (element) { this.element = element; };
